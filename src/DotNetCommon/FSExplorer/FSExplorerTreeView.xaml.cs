/*
 * Hosts a file tree whose state lives in an FSExplorerVM that the constructor creates. Changing
 * RootPath or IsRootPathValid rebuilds the tree through Reinit. Reinit saves the unchecked paths,
 * rebuilds asynchronously, then restores them and applies any exception list that arrived before a
 * root existed. Setting the transport property gives that transport a back reference to this
 * control. The refresh counter reached through the transport is raised for the duration of each
 * rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.FSExplorer
{
    public partial class FSExplorerTreeView : UserControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty RootPathProperty = DependencyProperty.Register(
            "RootPath", typeof(string), typeof(FSExplorerTreeView),
            new PropertyMetadata(null, OnRootPathChanged));

        public static readonly DependencyProperty FSExplorerTransportForVMProperty = DependencyProperty.Register(
            "FSExplorerTransportForVM", typeof(FSExplorerTransportForVM), typeof(FSExplorerTreeView),
            new PropertyMetadata(null, FSExplorerTransportChangedCallback));

        public static readonly DependencyProperty IsRootPathValidProperty = DependencyProperty.Register(
            "IsRootPathValid", typeof(bool), typeof(FSExplorerTreeView),
            new PropertyMetadata(false, OnIsRootPathValidChanged));

        /// <summary>
        /// Holds the view model; the constructor sets it, so it is not null unless it is replaced
        /// from outside.
        /// </summary>
        public static readonly DependencyProperty FSExplorerTreeViewDataContextProperty = DependencyProperty.Register(
            "FSExplorerTreeViewDataContext", typeof(FSExplorerVM), typeof(FSExplorerTreeView),
            new PropertyMetadata(null));

        /// <summary>
        /// Exception list received while the tree had no root; only the latest one is kept, and it
        /// is applied once after the next rebuild completes.
        /// </summary>
        private List<string> _pendingSetExceptionList;

        private static void OnRootPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FSExplorerTreeView explorerTreeView)
            {
                return;
            }

            explorerTreeView.Reinit();
        }

        private static void FSExplorerTransportChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FSExplorerTreeView explorerTreeView)
            {
                return;
            }

            // Only a non-null new transport is linked; the previous transport keeps its reference
            // to this control.
            if (e.NewValue is FSExplorerTransportForVM transport)
            {
                transport.FSExplorerTreeView = explorerTreeView;
            }
        }

        public FSExplorerTransportForVM FSExplorerTransportForVM
        {
            get => (FSExplorerTransportForVM)GetValue(FSExplorerTransportForVMProperty);
            set => SetValue(FSExplorerTransportForVMProperty, value);
        }
        public string RootPath
        {
            get => (string)GetValue(RootPathProperty);
            set => SetValue(RootPathProperty, value);
        }

        private static void OnIsRootPathValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not FSExplorerTreeView explorerTreeView)
            {
                return;
            }

            explorerTreeView.Reinit();
        }

        public bool IsRootPathValid
        {
            get => (bool)GetValue(IsRootPathValidProperty);
            set => SetValue(IsRootPathValidProperty, value);
        }

        public FSExplorerVM FSExplorerTreeViewDataContext
        {
            get => (FSExplorerVM)GetValue(FSExplorerTreeViewDataContextProperty);
            set => SetValue(FSExplorerTreeViewDataContextProperty, value);
        }
        #endregion Dependency Properties

        public FSExplorerTreeView()
        {
            InitializeComponent();
            FSExplorerTreeViewDataContext = new FSExplorerVM();
        }

        /// <summary>
        /// Returns null when no root item exists.
        /// </summary>
        public List<string> GetExceptedFileFolders()
        {
            return FSExplorerTreeViewDataContext.RootItems.FirstOrDefault()?.GetUncheckedChildren();
        }

        /// <summary>
        /// Before the first root is built the list is parked, not merged; a second call before the
        /// rebuild replaces it.
        /// </summary>
        public void SetExceptionFolders(List<string> pathList)
        {
            if (!FSExplorerTreeViewDataContext.RootItems.Any())
            {
                _pendingSetExceptionList = pathList;
                return;
            }

            FSExplorerTreeViewDataContext.RootItems.FirstOrDefault()?.SetUncheckedChildren(pathList);
        }

        public event EventHandler OnInitReinitCancelled;
        /// <summary>
        /// Called from both property callbacks, so changing both RootPath and IsRootPathValid to
        /// new values triggers two rebuilds.
        /// </summary>
        void Reinit()
        {
            // Used by both branches: when the wait dialog is cancelled, it empties the tree and
            // raises OnInitReinitCancelled with a null sender and null args.
            var cancelAction = new Action(
                () =>
                {
                    // Clear the tree
                    FSExplorerTreeViewDataContext.ReinitInit(null, null);
                    OnInitReinitCancelled?.Invoke(null, null);
                });
            // Cached before the tree is cleared so the unchecked state can be reapplied by path
            // once the new tree exists.
            FSExplorerTreeViewDataContext.CacheUncheckedItems();
            if (!IsRootPathValid)
            {
                // An invalid root clears the tree; with a null path ReinitInit creates no root
                // item and shows no dialog.
                FSExplorerTreeViewDataContext.ReinitInit(null, cancelAction);
                return;
            }

            // A valid but blank path does nothing here: the old tree stays in place and the
            // counter is not touched.
            if (!String.IsNullOrWhiteSpace(RootPath))
            {
                FSExplorerTransportForVM.NumOfRefreshThreads++;
                // ContinueWith runs whether the rebuild finished, faulted or was cancelled, so
                // each increment above is matched by a decrement.
                FSExplorerTreeViewDataContext
                   .ReinitInit(RootPath, cancelAction)
                   .ContinueWith(t =>
                   {
                       // The decrement, restore and pending list are handled on the UI thread
                       // because the continuation can run on a pool thread, while the tree items
                       // back the view.
                       ThreadHelper.ExecuteInMainDispatcher(() =>
                       {
                           FSExplorerTransportForVM.NumOfRefreshThreads--;
                           FSExplorerTreeViewDataContext.RestoreUncheckedItems();
                           if (_pendingSetExceptionList != null)
                           {
                               SetExceptionFolders(_pendingSetExceptionList);
                               _pendingSetExceptionList = null;
                           }
                       }, true);
                   });
            }
        }

        /// <summary>
        /// Returns -1 when no root exists, a value kept apart from a real size of 0.
        /// </summary>
        public long GetTotalSizeForSelectedItems()
        {
            return FSExplorerTreeViewDataContext.RootItems.FirstOrDefault()?.Size ?? -1;
        }
    }
}
