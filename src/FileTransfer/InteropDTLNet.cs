using FileTransfer;

using IWshRuntimeLibrary;

using Shell32;

namespace FileTransfer
{
	/// <summary>
	/// Numbers go over the wire between devices, so existing values must never be renumbered.
	/// </summary>
	public enum DTError
	{
		DTERR_SUCCESS = 0,
		DTERR_FAILED = 1,
		DTERR_VERSION_PROTOCOL_HIGHER = 2,
		DTERR_VERSION_PROTOCOL_LOWER = 3,
		DTERR_CONN_LOST = 4,
		DTERR_DATA_FAILED = 5,
		DTERR_CANCELED_BY_REMOTE = 6,
		DTERR_CANCELED_BY_USER = 7,
		DTERR_SERVICE_WASNT_INIT = 8,
		DTERR_CONNECT_FAILED = 9,
		DTERR_AUTH_REJECT = 10,
		DTERR_AUTH_MAC_GUI_IS_OFF = 11,
		DTERR_AUTH_WIN_GUI_IS_OFF = 12,
		DTERR_FEATURE_NOT_SUPPORTED = 13,
		DTERR_BACKUP_TASK_NOT_EXISTS = 14,
		DTERR_EXPECTED_DEVID_DIFFERS = 15,
		DTERR_CONN_LOST_RECONNECT_PENDING = 16,
		DTERR_FAILED_TIMEOUT = 17,
		DTERR_FAILED_NOT_FOUND = 18,
		// FileSystem Errors
		FSERR_FILESYSTEM = 1000,
		FSERR_HASH_IS_DIFF = 1001,
		FSERR_FREESPACE = 1002,
		FSERR_PERMISSIONS = 1003,
		FSERR_NO_ACCESS_TO_STORAGE = 1004,
		FSERR_NOT_SUPPORTED_FILE_SIZE = 1005,
		FSERR_NO_ACCESS_TO_FILE = 1006,
		FSERR_PATH_LENGTH_TOO_LARGE = 1007,
		FSERR_NO_ACCESS_TO_CONTENT = 1008,
		FSERR_NO_ACCESS_TO_CATEGORY = 1009,
		FSERR_NO_CATEGORIES_FOUND = 1010,
		FSERR_CONFIRMATION_NEEDED = 1011,
		FSERR_EOF = 1012,
		/// <summary>
		/// ERR_UNKNOWN is the top of the range; add any new code below it.
		/// </summary>
		ERR_UNKNOWN = 3000 // should be the last one     
	};

	public enum DTWarning
	{
		DTWARN_SUCCESS = 0,
		DTWARN_PATH_SHORTENED = 1,
		DTWARN_PATH_CHANGED = 2,
		DTWARN_PATH_NOT_UNIQUE = 3,
	};

	public enum DiscoveryType
	{
		/// <summary>
		/// Values are fixed explicitly because the peers on both ends must agree on them.
		/// </summary>
		eUdpDiscovery = 0,
		eUdpDiscoveryWithAdd = 1,	//Add Host -> UDP discovery -> TCP discovery
		eTCPDiscovery = 2,
	}

	public enum LogLevel
	{
		eNoneLogLvl = 0,
		eCriticalLevel = 1,
		eNotifyLevel = 2,
		eNotifyXMLData = 3,
		ePingLevel = 4,
		eAllLogLevel = 5
	};

	public enum NetDeviceType 
	{
		eUnknownDevType = 0,
		eWindowsDevType = 1,
		eAndroidDevType = 2,
		eIOSDevType = 3,
		eMACDevType = 4,
		eAndroidTV = 5,
	}

	public enum eAccessLevel
	{
		/// <summary>
		/// Zero is the default, so a fresh or unset value reads as "request".
		/// </summary>
		enRequest	= 0,	// No access info recorded
		enAllow		= 1,	// Access to this storage allowed
		enBlock		= 2		// Access to this storage blocked
	}

	public enum eAuthResult
	{
		eAuthAccepted = 0,
		eAuthRejected = 1,
		eAuthGuiIsOff = 2
	}

	public enum eAuthType
	{
		enTransfer = 0,
		enBrowse = 1,
		enSyncBackup = 2,
		enStream = 3
	}


	public enum eFSCategory  
	{
		enGallery = 0,			//Windows Only
		enInternalStorage = 1,	//New MAC Roots (384) 
		enDownloads = 2,		//All OS
		enOtherCat = 3,			//All OS
		enAlbums = 4,			//Android: "Albums", Windows: "Top Level Folders"
		enSDCard = 5,			//Android Only
		enImages = 6,			//Android Only
		enVideos = 7,			//Android Only
	}
}
