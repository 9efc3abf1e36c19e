/*
 * Start and finish callbacks for single files. Finishing reports error and warning codes, plus the
 * old and new items when sending or the saved path when receiving.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFTFileProgressEvents {
		void OnFileSendingStarted(TTaskIdent taskId, string Path);
		void OnFileSendingFinished(TTaskIdent taskId, int err, int warn, TFSItem oldItem, TFSItem newItem);
		void OnFileReceivingStarted(TTaskIdent taskId, string Path, string tmpPath);
		void OnFileReceivingFinished(TTaskIdent taskId, int err, int warn, string savedToPath, string FormattedPath);
	}
}
