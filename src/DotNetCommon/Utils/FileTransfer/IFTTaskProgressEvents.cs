/*
 * Task-level transfer callbacks. Sending has a preparing notice, a start with device name and file
 * count, TTaskProgressInfo updates, and a finish with an error code and repeat and initiator
 * flags. Receiving has the same minus preparing, with an error-only finish.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFTTaskProgressEvents {
		void OnPreparingSendingTask(TTaskIdent taskId, string devName);
		void OnNonGalleryFilesSend(TTaskIdent taskId, string devName, int fileCnt);
		void OnSendingTaskStarted(TTaskIdent taskId, string devName, int fileCnt);
		void OnSendingTaskProgress(TTaskIdent taskId, TTaskProgressInfo progress);
		void OnSendingTaskFinished(TTaskIdent taskId, int err, bool repeat, bool isInitiator);
		void OnReceivingTaskStarted(TTaskIdent taskId, string devName, int fileCnt);
		void OnReceivingTaskProgress(TTaskIdent taskId, TTaskProgressInfo progress);
		void OnReceivingTaskFinished(TTaskIdent taskId, int err);
	}	
}
