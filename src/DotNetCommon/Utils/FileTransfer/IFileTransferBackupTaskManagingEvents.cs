/*
 * Backup task list callbacks. Add passes the full TBackupTaskInfo, while other calls pass
 * TBackupTaskBaseInfo. They cover status, last result and last backup time updates, and a bulk
 * removal result.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferBackupTaskManagingEvents {
		void OnBackupTaskRemoved(TBackupTaskBaseInfo info);
		void OnBackupTaskAdded(TBackupTaskInfo info);
		void OnBackupTaskCurrentStatusUpdated(TBackupTaskBaseInfo info, EBackupTaskStatus status);
		void OnBackupTaskLastStatusUpdated(TBackupTaskBaseInfo info, EBackupTaskChangingEvent status, int err);
		void OnBackupTaskLastBackupTimeUpdated(TBackupTaskBaseInfo info, uint time);
		void OnBackupTasksRemoveFinished(int err);
	}	
}
