/*
 * Passes tree requests between a view model and its FSExplorerTreeView. Exception folders set
 * before the tree view is assigned are held in _pendingSetExceptionList and applied once when it
 * arrives. NumOfRefreshThreads is a counter whose being above zero drives IsTreeRefreshing.
 */
using System.Collections.Generic;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace DotNetCommon.FSExplorer
{
    public class FSExplorerTransportForVM : ZBindableBase
    {
        private FSExplorerTreeView _fsExplorerTreeView;

        public FSExplorerTreeView FSExplorerTreeView
        {
            get { return _fsExplorerTreeView; }
            set
            {
                _fsExplorerTreeView = value;
                OnPropertyChanged();
                // A pending list is applied only when a non-null view arrives, and it is then
                // dropped, so it is used once.
                if (_fsExplorerTreeView != null && _pendingSetExceptionList != null)
                {
                    SetExceptionFolders(_pendingSetExceptionList);
                    _pendingSetExceptionList = null;
                }

            }
        }

        public bool IsTreeRefreshing => NumOfRefreshThreads > 0;

        private int _numOfRefreshThreads;

        public int NumOfRefreshThreads
        {
            get { return _numOfRefreshThreads; }
            set
            {
                if (_numOfRefreshThreads == value)
                    return;
                _numOfRefreshThreads = value;
                OnPropertyChanged();
                OnPropertyChanged("IsTreeRefreshing");
            }
        }

        private  List<string> _pendingSetExceptionList = null;
        public List<string> GetExceptedFileFolders()
        {
            return FSExplorerTreeView.GetExceptedFileFolders();
        }
        public void SetExceptionFolders(List<string> pathList)
        {
            if (FSExplorerTreeView == null)
            {
                // A later call before the view arrives replaces this list rather than adding to
                // it.
                _pendingSetExceptionList = pathList;
            }
            else
            {
                FSExplorerTreeView.SetExceptionFolders(pathList);
            }
        }

        public long GetTotalSizeForSelectedItems()
        {
            return _fsExplorerTreeView.GetTotalSizeForSelectedItems();
        }
    }
}
