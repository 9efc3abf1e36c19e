/*
 * One callback delivering a thumbnail path for a file URI, with an error code.
 */
namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferThumbnailEvents {
		void OnThumbnailGot(string devId, string forFileUri, string thumbnailPath, int err);
	}	
}
