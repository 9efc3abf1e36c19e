/*
 * Backup setup callbacks keyed by a device id string, covering init, category fetch, task creation
 * and folder requests. Each finishing or result call carries an int error code.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferBackupCreationEvents {
		void OnBackupCreationInitStarted(string devId);
		void OnBackupCreationInitFinished(string devId, string devName, int err);
		void OnBackupCategoriesGot(string devId, TFTCategoriesList catList, int err);
		void OnBackupTaskCreationStarted(string devId, string devName);
		void OnBackupTaskCreationFinished(string devId, int err);
		void OnRequestFoldersStarted(string devId);
		void OnRequestFoldersFinished(string devId, TFSList list, int err);
	}
}
