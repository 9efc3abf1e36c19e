/*
 * File opening callbacks, for partially downloaded files and by URI, each with the original path.
 */
using ElriNex;


namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferGeneralEvents {
		void OnOpenPartiallyDownloadedFile(TTaskIdent tId, string fileToOpen, string originalFilePath);
		void OnOpenFile(TTaskIdent tId, string fileUri, string originalFilePath);
	}
}
