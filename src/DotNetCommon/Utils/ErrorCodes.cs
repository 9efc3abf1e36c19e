/*
 * Integer result codes for virtual device operations, with zero as success. Codes up to 4323 form
 * a sparse low range, and a second block runs from 8194 upward in steps of one. Because they are
 * const ints, their values are compiled into callers, so renumbering one requires every user to be
 * rebuilt.
 */
namespace DotNetCommon.Utils {
	public static class ErrorCodes {
		public const int VIRTUAL_SCSI_SUCCESS = 0;
		/// <summary>
		/// The low codes are sparse, so values between them, such as 1 or 6, match no constant.
		/// </summary>
		public const int VIRTUAL_SCSI_FILE_NOT_FOUND = 2;
		public const int VIRTUAL_SCSI_INVALID_BUS = 3;
		public const int VIRTUAL_SCSI_TOO_MANY_OPEN_FILES = 4;
		public const int VIRTUAL_SCSI_ACCESS_DENIED = 5;
		public const int VIRTUAL_SCSI_INSUFFICIENT_RESOURCES = 8;
		public const int VIRTUAL_SCSI_GEN_FAILURE = 31;
		public const int VIRTUAL_SCSI_SHARING_VIOLATION = 32;
		public const int VIRTUAL_SCSI_NOT_SUPPORTED = 50;
		public const int VIRTUAL_SCSI_NOT_EXIST = 55;
		public const int VIRTUAL_SCSI_INVALID_PARAMETER = 87;
		public const int VIRTUAL_SCSI_IO_TIMEOUT = 121;
		public const int VIRTUAL_SCSI_ALREADY_EXISTS = 183;
		public const int VIRTUAL_SCSI_OPERATION_ABORTED = 995;
		public const int VIRTUAL_SCSI_IO_PENDING = 997;
		public const int VIRTUAL_SCSI_ERROR_BUS_RESET = 1111;
		public const int VIRTUAL_SCSI_ERROR_IO_DEVICE = 1117;
		public const int VIRTUAL_SCSI_ERROR_LOGON_FAILURE = 1326;
		public const int VIRTUAL_SCSI_ERROR_PASSWORD_REQUIRED = 1514;
		public const int VIRTUAL_SCSI_ERROR_INVALID_PASSWORD = 1515;
		public const int VIRTUAL_SCSI_ERROR_UNRECOGNIZED_MEDIA = 1785;
		public const int VIRTUAL_SCSI_ERROR_IN_USE = 2404;
		/// <summary>
		/// A required reboot can be reported by this code or by 8196, so a test for one value
		/// misses the other.
		/// </summary>
		public const int VIRTUAL_SCSI_ERROR_REBOOT_REQUIRED = 3010;
		public const int VIRTUAL_SCSI_MEDIUM_NOT_ACCESSIBLE = 4323;
		/// <summary>
		/// Consecutive from 8194 through 8208; 8209 is skipped, and numbering resumes at 8210.
		/// </summary>
		public const int VIRTUAL_SCSI_UNABLE_TO_CREATEDEVICE = 8194;
		public const int VIRTUAL_SCSI_MAX_SCSI_DEVICE_ADDED = 8195;
		public const int VIRTUAL_SCSI_REBOOT_REQUIRED = 8196;
		public const int VIRTUAL_SCSI_PHYS_DEVICE_ALREADY_ATTACHED = 8197;
		public const int VIRTUAL_SCSI_MAX_IDE_DEVICE_ADDED = 8198;
		public const int VIRTUAL_SCSI_MAX_DT_DEVICE_ADDED = 8199;
		public const int VIRTUAL_SCSI_MAX_HDD_DEVICE_ADDED = 8200;
		public const int VIRTUAL_SCSI_MAX_VIRTUAL_DEVICE_ADDED = 8201;
		public const int VIRTUAL_ISCSI_TARGET_ALREADY_MOUNTED = 8202;
		public const int VIRTUAL_SCSI_EMPTY_IMAGE_FILE = 8203;
		public const int VIRTUAL_SCSI_CUE_NOT_EXIST = 8204;
		public const int VIRTUAL_SCSI_NO_ARCHIVE_VOLUMES = 8205;
		public const int VIRTUAL_SCSI_AUDIO_IMAGE_UNSUPPORTED_TYPE = 8206;
		public const int VIRTUAL_SCSI_SIGN_CHECK_ERROR = 8207;
		public const int VIRTUAL_SCSI_LICENSE_CHECK_ERROR = 8208;
		public const int VIRTUAL_MASHINE_DISK_NOT_SUPPORTED = 8210;
		public const int VIRTUAL_MASHINE_DISK_SNAPSHOTS_NOT_SUPPORTED = 8211;
		public const int VIRTUAL_MASHINE_DISK_READONLY_NOT_SUPPORED = 8212;

		/// <summary>
		/// Follows 8212 directly, continuing the second block.
		/// </summary>
		public const int VIRTUAL_SERVICE_STOPPED = 8213;
	}
}
