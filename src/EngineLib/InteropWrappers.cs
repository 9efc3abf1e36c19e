/*
 * Declares the enums and fixed-layout structs that pass to and from native code, so every value
 * and field offset must match the native side exactly. All enums are int-sized, and all structs
 * use sequential layout with explicit packing. Text travels either as fixed-length inline UInt16
 * arrays or as BSTR pointers, and yes/no fields are declared as int or byte rather than bool.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace EngineLib
{
	/// <summary>
	/// Members have no explicit values, so each takes its position counting from zero (ivValid is
	/// 3); inserting or reordering members changes the numbers the native side sees.
	/// </summary>
	public enum ImageValidation : int
	{
		ivNotValidated,
		ivNotExist,
		ivNotValid,
		ivValid,
		ivPasswordProtected,
		ivNetImage
	}

	/// <summary>
	/// Implicit numbering makes dtMediaTypeUnknown equal to 19, so any new member has to go exactly
	/// where the native list puts it.
	/// </summary>
	public enum MediaType : int
	{
		dtMediaTypeCDROM,
		dtMediaTypeCD_R,
		dtMediaTypeCD_RW,
		dtMediaTypeDVD_ROM,
		dtMediaTypeDVD_RAM,
		dtMediaTypeDVD_R,
		dtMediaTypeDVD_RW,
		dtMediaTypeDVDpR,
		dtMediaTypeDVDpRW,
		dtMediaTypeDDCD,
		dtMediaTypeDDCD_R,
		dtMediaTypeDDCD_RW,
		dtMediaTypeBDROM,
		dtMediaTypeBD_R,
		dtMediaTypeBD_RE,
		dtMediaTypeHD_DVD_ROM,
		dtMediaTypeHD_DVD_RAM,
		dtMediaTypeHD_DVD_R,
		dtMediaTypeHD_DVD_RW,
		dtMediaTypeUnknown
	}

	/// <summary>
	/// mrSuccess is 0 by position, so a default or zero-initialized MountResult reads as success.
	/// </summary>
	public enum MountResult : int
	{
		mrSuccess,
		mrFailed,
		mrInvalidPassword,
		mrAccessDenied
	}

	public enum TCheckType : int
	{
		Regular,
		Offline,
		Online
	}

	/// <summary>
	/// Pack = 4 keeps int fields on 4-byte boundaries, and each ByValArray is stored inline with
	/// exactly SizeConst elements, so the struct is large: Message alone takes 2048 × 2 = 4096
	/// bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TCheckingResultInfo
	{
		/// <summary>
		/// lcrSuccess is 0, so a default TCheckingResultInfo reports success here before native
		/// code fills it in.
		/// </summary>
		public TLicenseCheckingResult Result;
		public int IsSuccessResult;
		public TLicenseType LicenseType;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
		public UInt16[] Message;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public UInt16[] URL;
		public int NewVersionAvailable;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public UInt16[] UpdateURL;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
		public UInt16[] UpdateNotes;
		/// <summary>
		/// 33 UInt16 values take 66 bytes, so Pack = 4 inserts 2 padding bytes before
		/// PaidMajorVersion.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
		public UInt16[] PaidSerial;
		public int PaidMajorVersion;
		public int TrialDaysLeft;
		public TServerMessageType MessageType;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] 
		public UInt16[] MessageOpenLinkBtnText;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public UInt16[] MessageCloseBtnText;
		public int MessageHideCloseBtn;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
		public UInt16[] OfferText;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public UInt16[] OfferLink;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] OfferButtonText;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] 
		public UInt16[] OfferFeature;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public UInt16[] AdditionalURL;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] AdditionalURLText;
		public int FeaturesCount;
		/// <summary>
		/// FeatureState is laid out inline 50 times, so its own size feeds directly into the offset
		/// of every field after this one.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
		public FeatureState[] FeaturesStates;
		public int ConfigurationInstances;
		public int IsInstanceActivated;
		public int IsInstanceMajorUpgraded;
		public int IsProlonged;
	}

	public enum TDeviceTypes : int
	{
		dtPhysical,
		dtDTPro,
		dtDTLite,
		dtAlcohol,
		dtNero
	}

	/// <summary>
	/// Pack = 1 with four byte fields gives a 4-byte struct with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct TDiskFileSystem
	{
		public byte bUDFPresent; 
		public byte bJolietPresent; 
		public byte bISO9660Present; 
		public byte bElToritoBootRecordPresent; 
	};

	public enum TEmulationType : int
	{
		etNoEmulation,
		et120diskette,
		et144diskette,
		et288diskette,
		etHardDrive
	}

	/// <summary>
	/// Every field is a UInt16 array, so Pack = 2 adds no padding: (8192 + 1024 + 4 × 256) × 2 =
	/// 20480 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct THTMLOffer
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8192)]
		public UInt16[] OfferText;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public UInt16[] OfferLink;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] OfferButtonText;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] OfferFeature;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] AdditionalURL;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public UInt16[] AdditionalURLText;
	}

	/// <summary>
	/// At Pack = 4, Serial fills bytes 0 to 65, 2 padding bytes put License at 68, HardwareId spans
	/// 76 to 205, and 2 more padding bytes put TrialDaysLeft at 208, for 224 bytes overall.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TInstanceInfo
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
		public UInt16[] Serial;
		public TLicenseType License;
		public TLicenseType SecondLicenseType;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 65)]
		public UInt16[] HardwareId;
		public int TrialDaysLeft;
		public int VerifiedLicense;
		public int OEMLicense;
		public int OEMHardware;
	}

	public enum TLicenseCheckingResult : int
	{
		lcrSuccess,
		lcrFailed,
		lcrInvalidLicense,
		lcrRequestEmail,
		lcrTryLater,
		lcrTrialExpired,
		lcrConnectionError,
		lcrUncheckedWarning,
		lcrUncheckedTimeout,
		lcrSystemIdChanged,
		lcrOnAnotherSystemId,
		lcrNetServiceUnsupportedVersion,
		lcrApplicationIsCorrupted,
		lcrNetServiceConnectionError,
		lcrTrialWarning,
		lcrNotActivated,
		lcrUpdatePeriodRanOut,
		lcrDataFileSavingError,
		lcrSerialIsOld,
		lcrEmptyMultilicenseInstances,
		lcrSubscriptionAuthError,
		lcrUserAlreadyExists,
		lcrSubscriptionExpired,
		lcrSubscriptionDifferentOwner,
		lcrBlockedUser,
		lcrDTNetConnectionError,
		lcrEmailNotConfirmed,
		lcrPasswordChanged,
		lcrNeedLogin,
		lcrBlockedLicense,
		lcrWrongRegion
	}

	/// <summary>
	/// Values 0 to 4 are implicit and ltSubscription is set to 8, so 5 to 7 have no name; a native
	/// value in that gap still casts to TLicenseType without error.
	/// </summary>
	public enum TLicenseType : int
	{
		ltNotSelected,
		ltFree,
		ltTrial,
		ltPaid,
		ltPending,
		ltSubscription=8
	}

	public enum TMediaDiskStatus : int
	{
		msEmpty,
		msIncomplete,
		msComplete
	}

	public enum TMediaProcessLogMessageType : int
	{
		lmtInformation,
		lmtError
	}

	/// <summary>
	/// Fields come in pairs, each value followed by an int whose name ends in Exist; all 14 are
	/// 4-byte ints at Pack = 4, so the struct is 56 bytes with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TProfileParams
	{
		public int nRetries;
		public int bRetriesExist;
		public int nRetryLogic;
		public int bRetryLogicExist;
		public int nSplitSize;
		public int bSplitSizeExist;
		public int nDpmSpeed;
		public int bDpmSpeedExist;
		public int nSubchannel;
		public int bSubchannelExist;
		public int bDpmHighPrecision;
		public int bDpmHighPrecisionExist;
		public int bHEC;
		public int bHECExist;
	}

	public enum TServerMessageType : int
	{
		smtError,
		smtWarning,
		smtInfo
	}

	/// <summary>
	/// In a 64-bit process Pack = 8 puts 4 padding bytes after ulSpeedInKBps so pSpeedX sits at
	/// offset 8 (16 bytes in all); in a 32-bit process the pointer follows directly (8 bytes).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct TSpeed
	{
		public UInt32 ulSpeedInKBps;
		/// <summary>
		/// Marshaled as a raw address only; the marshaler does not copy or free the memory it
		/// points to.
		/// </summary>
		public IntPtr pSpeedX;
	}

	/// <summary>
	/// SessionIdx is 4 bytes but TrackIdx is 8, so Pack = 8 inserts 4 padding bytes between them;
	/// TrackType and SectorsNum then share one 8-byte slot before Size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct TTrackInfo
	{
		public int SessionIdx;
		public Int64 TrackIdx;
		public TTrackType TrackType;
		public int SectorsNum;
		public Int64 Size;
		public Int64 Index;
		public Int64 IndexLength;
		public Int64 Index00;
		public Int64 Index01;
		/// <summary>
		/// The BSTR fields make this struct non-blittable, so the marshaler converts between string
		/// and a BSTR pointer each time the struct crosses the boundary.
		/// </summary>
		[MarshalAs(UnmanagedType.BStr)]
		public string bsCDTextAuthor;
		[MarshalAs(UnmanagedType.BStr)]
		public string bsCDTextTitle;
	}

	public enum TTrackType : int
	{
		ttMaintenance,
		ttAudio,
		ttMode1,
		ttMode2,
		ttMode2Form1,
		ttMode2Form2
	}

	public enum TypeDeviceState: int
	{
		/// <summary>
		/// These values are explicit, so the numbers do not depend on member order.
		/// </summary>
		vdsEmpty = 0,
		vdsMediaPresent = 1,
		vdsEjected = 2
	}
}
