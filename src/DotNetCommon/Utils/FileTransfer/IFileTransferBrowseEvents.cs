/*
 * Remote browsing callbacks keyed by device id, covering content requests, SMB browsing, removal,
 * folder creation, rename, download and import. They come mostly as start and finish pairs whose
 * finish carries an int error code.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferBrowseEvents {
		void OnRequestContentStarted(string devId);
		/// <summary>
		/// Content listing reports through three calls that each carry a list and an error code:
		/// placeholders, continuing batches and the finishing list.
		/// </summary>
		void OnAddProgressPlaceholders(string devId, TPlaceholdersList list, int err);
		void OnRequestContentContinues(string devId, TFSList list, int err);
		void OnRequestContentFinished(string devId, TFSList list, int err);
		void OnStartedBrowsingSmb(string devId, string devName);
		void OnFinishedBrowsingSmb(string devId, int err);
		void OnRemoveFilesStarted(string devId);
		void OnFileRemoved(string devId, int err, string Path);
		void OnRemoveFilesFinished(string devId, int err);
		void OnMkDirStarted(string devId);
		void OnMkDirFinished(string devId, string parentPath, TFSItem newItem, int err);
		void OnRenameFileStarted(string devId);
		void OnRenameFileFinished(string devId, string oldPath, TFSItem newItem, int err);
		void OnDownloadTaskStarted(TTaskIdent tId, string devName);
		void OnDownloadTaskFinished(TTaskIdent tId, int err);
		void OnFileImported(string devId, string oldPath, TFSItem newItem, int err);
		void OnWillBeSentToAnotherCategory(string devId);		
	}	
}
