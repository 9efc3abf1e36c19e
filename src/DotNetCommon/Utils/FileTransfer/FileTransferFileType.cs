/*
 * File categories 0 to 6, with OTHER and UNKNOWN kept distinct.
 */
namespace DotNetCommon.Utils.FileTransfer {
	public enum FileTransferFileType {
		BOOK = 0,
		DOCUMENT = 1,
		VIDEO = 2,
		MUSIC = 3,
		IMAGE = 4,
		OTHER = 5,
		UNKNOWN = 6
	}
}
