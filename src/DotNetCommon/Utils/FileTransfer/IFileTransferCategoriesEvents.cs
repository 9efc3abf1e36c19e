/*
 * Category discovery callbacks: a start, a call with a found TFSCategory, and a finish.
 */
using ElriNex;

namespace DotNetCommon.Utils.FileTransfer {
	public interface IFileTransferCategoriesEvents {
		void OnCategoriesRequestStarted(string devId);
		void OnCategoryFound(string devId, TFSCategory cat);
		void OnCategoriesRequestFinished(string devId, string devName, int err);
	}	
}
