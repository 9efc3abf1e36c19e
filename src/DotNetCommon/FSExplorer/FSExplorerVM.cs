/*
 * Holds the tree's root items and the commands that check or uncheck the whole tree. ReinitInit
 * empties the collection and adds a root only for an existing directory, awaiting its expansion
 * behind a cancellable wait dialog. CacheUncheckedItems and RestoreUncheckedItems are called
 * around a rebuild to carry unchecked items across by full path. The commands act on the first
 * root item only, and their can-execute checks also update the check-all label's translation id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;

namespace DotNetCommon.FSExplorer
{
    public class FSExplorerVM : NotifyPropertyChangedObject
    {
        // Fields
        private ObservableCollection<FSExplorerRootItem> _rootItems = new ObservableCollection<FSExplorerRootItem>();
        /// <summary>
        /// Label whose TranslationId is switched between 5085 and 5086 by the check-all command and
        /// by ReinitInit; the instance itself is never replaced.
        /// </summary>
        private Localizable _checkAllLocalizable;
        private bool _isAnyItemChecked;
        private RelayCommand _checkAll;
        private RelayCommand _unCheckAll;
        /// <summary>
        /// Full paths collected by CacheUncheckedItems; it keeps the previous cache when the tree
        /// was empty at caching time.
        /// </summary>
        private List<string> _uncheckedList;

        // Properties
        public ICommand CheckAllCommand
        {
            get
            {
                return _checkAll ?? (_checkAll = new RelayCommand(() => CheckAll(),
                           () => CheckAllCanExecute()));
            }
        }

        public Localizable CheckAllLocalizable
        {
            get { return _checkAllLocalizable; }
        }

        public bool IsAnyItemChecked
        {
            get { return _isAnyItemChecked; }
            set
            {
                // The change notification is raised only when the value actually changes.
                if (_isAnyItemChecked == value) return;
                _isAnyItemChecked = value;
                OnPropertyChanged(nameof(IsAnyItemChecked));
            }
        }

        private void CheckAll()
        {
            // Fire-and-forget: the command returns at once while the bulk check runs under a wait
            // dialog.
            _ = CheckAllAsync();
        }

        private async Task CheckAllAsync()
        {
            // Toggles the tree: if any child is unchecked, every child is checked; otherwise every
            // child is unchecked. The label id is set before the wait dialog opens.
            if (!RootItems.FirstOrDefault().IsAllChildrenChecked())
            {
                _checkAllLocalizable.TranslationId = 5086;
                WaitDialog.ShowDialogStatic();
                await RootItems?.FirstOrDefault()?.CheckChildren();
                WaitDialog.TryCloseWaitDialog();
            }
            else
            {
                _checkAllLocalizable.TranslationId = 5085;
                WaitDialog.ShowDialogStatic();
                await RootItems?.FirstOrDefault()?.UncheckChildren();
                WaitDialog.TryCloseWaitDialog();
            }
        }

        /// <summary>
        /// Runs each time the command system requeries, so the label id follows the tree even
        /// without a click: 5085 while some child is unchecked, 5086 once all children are checked.
        /// </summary>
        private bool CheckAllCanExecute()
        {
            if (!RootItems.Any()) return false;

            if (!RootItems.FirstOrDefault().IsAllChildrenChecked())
            {
                _checkAllLocalizable.TranslationId = 5085;
            }
            else
            {
                _checkAllLocalizable.TranslationId = 5086;
            }

            return true;
        }

        public ICommand UnCheckAllCommand
        {
            get
            {
                return _unCheckAll ?? (_unCheckAll = new RelayCommand(() => UnCheckAll(),
                           () => UnCheckAllCanExecute()));
            }
        }

        private void UnCheckAll()
        {
            // Not awaited and shows no wait dialog, unlike CheckAllAsync.
            RootItems?.FirstOrDefault()?.UncheckChildren();
        }

        /// <summary>
        /// Enabled only when a root exists and all of its children are checked.
        /// </summary>
        private bool UnCheckAllCanExecute()
        {
            if (RootItems?.FirstOrDefault() is null)
            {
                return false;
            }
            if (RootItems.FirstOrDefault().IsAllChildrenChecked())
            {
                return true;
            }
            return false;
        }

        public ObservableCollection<FSExplorerRootItem> RootItems
        {
            get => _rootItems;
            set
            {
                if (_rootItems == value) return;
                _rootItems = value;
                OnPropertyChanged(nameof(RootItems));
            }
        }

        public FSExplorerVM()
        {
            _checkAllLocalizable = new();
        }

        /// <summary>
        /// A null path only clears the tree; otherwise the returned task completes after the new
        /// root has been checked and expanded and the dialog is closed.
        /// </summary>
        public async Task ReinitInit(string rootPath, Action cancelAction)
        {
            // Refresh is stopped on each old root before the collection is cleared.
            RootItems.ForEach(ri => ri.StopRefresh());
            RootItems.Clear();

            // A missing directory leaves the collection empty and shows no dialog.
            if (!string.IsNullOrWhiteSpace(rootPath) && new DirectoryInfo(rootPath).Exists)
            {
                // Create Explorer Items
                var rootItem = new FSExplorerRootItem(rootPath, 0, true);
                RootItems.Add(rootItem);
                // The dialog's cancel callback stops this root's refresh and then runs
                // cancelAction, which the tree view uses to clear the tree.
                WaitDialog.ShowDialogStatic(DTLocalization.GetString(8278), DTLocalization.GetString(5005), () =>
                {
                    rootItem.StopRefresh();
                    cancelAction();
                }, true);

                await rootItem.CheckAndExpand();
                WaitDialog.TryCloseWaitDialog();
                _checkAllLocalizable.TranslationId = 5086;
                // The CheckAllLocalizable reference does not change, so this notification is what
                // makes bindings re-read the label.
                OnPropertyChanged(nameof(CheckAllLocalizable));
            }
        }

        /// <summary>
        /// Starts a fresh list only when roots exist; with an empty tree the previous list
        /// survives, so clearing and then rebuilding still restores the earlier state.
        /// </summary>
        public void CacheUncheckedItems()
        {
            if (RootItems.Count > 0)
            {
                _uncheckedList = new();
            }

            foreach (var item in RootItems)
            {
                _uncheckedList.AddRange(GetUnCheckedItems(item));
            }
        }

        /// <summary>
        /// Does nothing until a cache has been taken at least once.
        /// </summary>
        public void RestoreUncheckedItems()
        {
            if (_uncheckedList == null)
            {
                return;
            }

            foreach (var item in RootItems)
            {
                CheckFilesInFolder(item);
            }
        }

        /// <summary>
        /// Walks all descendants depth first. For root R with unchecked folder R\A, which holds
        /// unchecked file R\A\x and checked file R\A\y, the result is R\A then R\A\x. A folder
        /// being unchecked does not stop its children from being visited.
        /// </summary>
        private List<string> GetUnCheckedItems(BaseFSExplorerItem folder)
        {
            var uncheckedList = new List<string>();
            var folderItem = folder as FSExplorerFolderItem;
            if (folderItem.Children != null)
            {
                foreach (var item in folderItem.Children)
                {
                    if (item.IsChecked == false)
                    {
                        uncheckedList.Add(item.FullPath);
                    }

                    if (item.IsFolder)
                    {
                        uncheckedList.AddRange(GetUnCheckedItems(item));
                    }
                }
            }
            return uncheckedList;
        }

        /// <summary>
        /// Only ever sets IsChecked to false for cached paths; items not in the list keep the state
        /// the rebuild gave them.
        /// </summary>
        private void CheckFilesInFolder(BaseFSExplorerItem folder)
        {
            var folderItem = folder as FSExplorerFolderItem;
            if (folderItem.Children == null)
            {
                return;
            }

            foreach (var item in folderItem.Children)
            {
                if (_uncheckedList.Contains(item.FullPath))
                {
                    item.IsChecked = false;
                }
                if (item.IsFolder)
                {
                    CheckFilesInFolder(item);
                }
            }
        }
    }
}
