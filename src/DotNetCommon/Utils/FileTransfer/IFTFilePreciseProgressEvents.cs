/*
 * Per-file progress callbacks for sending, receiving and subscribing, each carrying the task id, a
 * path and an int value.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFTFilePreciseProgressEvents {
		void OnFileSendingUpdateProgress(TTaskIdent taskId, string FormattedPath, int value);
		void OnFileReceivingUpdateProgress(TTaskIdent taskId, string FormattedPath, int value);
		void OnFileSubscribedToProgress(TTaskIdent taskId, string Path, int value);
	}
}
