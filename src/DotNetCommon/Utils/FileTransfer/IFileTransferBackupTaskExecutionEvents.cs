/*
 * Running-backup callbacks keyed by TBackupTaskBaseInfo: start, finish with an error code, and
 * separate send and receive progress.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferBackupTaskExecutionEvents {
		void OnBackupTaskStarted(TBackupTaskBaseInfo info);
		void OnBackupTaskFinished(TBackupTaskBaseInfo info, int err);
		void OnSendingBackupProgress(TBackupTaskBaseInfo info, TTaskProgressInfo progress);
		void OnReceivingBackupProgress(TBackupTaskBaseInfo info, TTaskProgressInfo progress);
	}	
}
