/*
 * Folder nodes list their directory on pool threads into Children, with subfolders first and then
 * files, sorted by name. Without virtualization the root lists the whole tree at construction.
 * With virtualization, a folder lists itself the first time it is expanded while its parent is
 * expanded. Checking a folder loads its children if needed and pushes the state down, while the
 * base class pushes it up. StopRefresh sets IsForceRefreshStop across the loaded subtree; the next
 * check that sees the flag abandons its work and clears it. Unchecked paths can be exported and
 * reapplied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;

namespace DotNetCommon.FSExplorer
{
    public class FSExplorerFolderItem : BaseFSExplorerItem
    {
        private ObservableCollection<BaseFSExplorerItem> _children;
        public ObservableCollection<BaseFSExplorerItem> Children => _children;
        /// <summary>
        /// False before the first listing, because a null Children makes the comparison false.
        /// </summary>
        public bool HasItems => Children?.Count > 0;
        protected bool _isExpanded;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                OnPropertyChanged();
                CheckRulesAndRefresh();
            }
        }

        private bool _isVirtualizationEnabled;

        public bool IsVirtualizationEnabled
        {
            get { return _isVirtualizationEnabled; }
            set
            {
                if (_isVirtualizationEnabled == value)
                    return;
                _isVirtualizationEnabled = value;
                OnPropertyChanged();
            }
        }

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Without virtualization, the root lists the whole subtree from its constructor. The task
        /// is not awaited, so the constructor can return before any children exist.
        /// </summary>
        public FSExplorerFolderItem(string path, FSExplorerFolderItem parent, int indentationLevel, bool isVirtualizationEnabled = false) : base(path, parent, indentationLevel)
        {
            IsVirtualizationEnabled = isVirtualizationEnabled;
            // Child folders created while listing pass a parent, so they do not list themselves
            // here. The parent's RefreshChildrenForChildren fills them instead.
            if(!IsVirtualizationEnabled && parent == null)
                RefreshViewAndChildren();
        }
        /// <summary>
        /// Each check that finds this set clears it before returning, so a later refresh or check
        /// on the node runs normally.
        /// </summary>
        protected bool IsForceRefreshStop;

        /// <summary>
        /// The children receive this folder's state before the base class adjusts ancestor sizes.
        /// Under virtualization this lists every unlisted folder below, since each folder child
        /// repeats the same step.
        /// </summary>
        protected internal override async Task OnIsCheckedChanged()
        {
            await InitChildrenAndSetIsCheckedState();
            await base.OnIsCheckedChanged();
        }
      
        /// <summary>
        /// Only direct children are touched, on a pool thread. Each child's own setter carries the
        /// change further down and back up.
        /// </summary>
        public async Task UncheckChildren()
        {
            await Task.Run(() =>
            {
                foreach (var item in Children)
                {
                    item.IsChecked = false;
                }

            });
        }

        /// <summary>
        /// Depth first: a folder's descendants are checked before the folder itself. An unlisted
        /// folder is skipped here, and its own check then lists and checks its children through
        /// OnIsCheckedChanged.
        /// </summary>
        public async Task CheckChildren()
        {
            if (Children == null)
                return;
            foreach (var item in Children)
            {
                if(item.IsFolder)
                    await ((FSExplorerFolderItem)item).CheckChildren();
                await Task.Run(() =>
                {
                    item.CheckOnlyItem();
                });
            }
        }

        /// <summary>
        /// A listed but empty folder gives true, and an unlisted one gives false. Each item's
        /// IsChecked is tested on the next iteration or after the loop, and a folder item must also
        /// pass the recursive test. Example: if a is checked and b is unchecked, the loop ends with
        /// res false.
        /// </summary>
        public bool IsAllChildrenChecked()
        {
            var res = true;
            if(Children == null)
                return false;
            foreach (var item in Children)
            {
                if(item.IsFolder)
                    res = ((FSExplorerFolderItem) item).IsAllChildrenChecked();
                if(!res)
                    return false;
                res = item.IsChecked;
            }
            return res;
        }

        /// <summary>
        /// For a folder child only its descendants count, not its own flag, so a checked empty
        /// folder adds nothing. The loop stops at the first hit.
        /// </summary>
        public bool IsAnyChildrenChecked()
        {
            var res = false;
            if (Children == null)
                return false;
            foreach (var item in Children)
            {
                if (item.IsFolder)
                    res = ((FSExplorerFolderItem) item).IsAnyChildrenChecked();
                else
                    res = item.IsChecked;
                if (res)
                    break;
            }
            return res;
        }
        public async Task InitChildrenAndSetIsCheckedState()
        {
            if (Children == null)
            {
                await RefreshViewAndChildren();
            }
            if(Children==null)
                return;
            await SetChildrenIsCheckedState();
        }

        /// <summary>
        /// Folder children get the state through the field, a manual notification and an awaited
        /// OnIsCheckedChanged, which skips UpdateParentTree. File children go through the setter,
        /// so each file adjusts ancestor sizes and runs UpdateParentTree.
        /// </summary>
        protected async Task SetChildrenIsCheckedState()
        {
            if (IsForceRefreshStop)
            {
                IsForceRefreshStop = false;
                return;
            }
            if(Children == null)
                return;
            IsRefreshing = true;
            foreach (var child in Children)
            {
                if (IsForceRefreshStop)
                {
                    IsForceRefreshStop = false;
                    return;
                }
                if (child is FSExplorerFolderItem)
                {
                    ((FSExplorerFolderItem)child)._isChecked = IsChecked;
                    child.OnPropertyChanged("IsChecked");
                    await child.OnIsCheckedChanged();
                }
                else
                    child.IsChecked = IsChecked;
            }
            IsRefreshing = false;
        }

        


        /// <summary>
        /// A fresh collection replaces any earlier children, so calling this again relists from
        /// scratch. Without virtualization, subfolders are then listed one after another, depth
        /// first.
        /// </summary>
        private async Task RefreshViewAndChildren()
        {

         IsRefreshing = true;
         InitChildrenCollection();
         await FillChildrenCollection();
         if (!IsVirtualizationEnabled)
             await RefreshChildrenForChildren();
         IsRefreshing = false;
        }

        private async Task RefreshChildrenForChildren()
        {
            foreach (BaseFSExplorerItem child in Children)
            {
                if (IsForceRefreshStop)
                {
                    IsForceRefreshStop = false;
                    return;
                }
                if (child.IsFolder)
                    await ((FSExplorerFolderItem)child).RefreshViewAndChildren();
            }
        }

        /// <summary>
        /// This function checks rules of Refreshing Folder Items and calls RefreshViewAndChildren if it can 
        /// It is called in the setter of IsExpanded.
        /// On IsExpanded = true the function tries to refresh view and child folders if this is the root or the parent is expanded.
        /// </summary>
        private async Task CheckRulesAndRefresh()
        {
            // After the first listing Children is not null, so later expansions reuse it. The root
            // has no Parent and passes the test through IsRoot.
            if (IsVirtualizationEnabled && IsExpanded && Children == null)
            {
                if (IsRoot ||  Parent.IsExpanded)
                  await  RefreshViewAndChildren();
            }
        }
        private void InitChildrenCollection()
        {
            _children = new ObservableCollection<BaseFSExplorerItem>();
            Children.CollectionChanged += ((sender, args) =>
            {
                OnPropertyChanged("HasItems");
            });
            OnPropertyChanged("Children");
        }

        private async Task FillChildrenCollection()
        {
            if (IsForceRefreshStop)
            {
                IsForceRefreshStop = false;
                return;
            }

            IEnumerable<string> directories = await EnumerateDirectories(FullPath);
            foreach (string dir in directories)
            {
                // Directory paths of 218 characters or more are skipped, as are file paths of 230
                // or more below.
                if (dir.Length >= 218)
                    continue;
                var fileInfo = new FileInfo(dir);
                // Reparse points such as junctions and symbolic links are not added, so the tree
                // does not follow them.
                if (fileInfo.Attributes.HasFlag(FileAttributes.ReparsePoint))
                    continue;
                // This applies only at level 0. C:\ plus the name gives C:\System Volume
                // Information, and only that exact ordinal match is skipped.
                if (IndentationLevel == 0 && dir.Contains("System Volume Information"))
                {
                    string rootSystemVolumeInfoPath = Path.GetPathRoot(dir) + "System Volume Information";
                    if (string.Compare(rootSystemVolumeInfoPath, dir, StringComparison.Ordinal) == 0)
                        continue;
                }
                if (IsForceRefreshStop)
                {
                    IsForceRefreshStop = false;
                    return;
                }

                var newItem = new FSExplorerFolderItem(dir, this, IndentationLevel + 1, IsVirtualizationEnabled);
                Children.Add(newItem);
                // After each Add, _children becomes a new collection ordered folders first (true
                // sorts above false when descending) and then by Name, and the next Add goes into
                // that new instance. Example: subfolders added as Beta, Alpha end up as Alpha,
                // Beta, with every file after them.
                _children = new ObservableCollection<BaseFSExplorerItem>(Children.OrderByDescending(i => i.IsFolder)
                    .ThenBy(i => i.Name));
                OnPropertyChanged("Children");
            }


            IEnumerable<string> files = await EnumerateFiles(FullPath);
            foreach (string file in files)
            {
                if (IsForceRefreshStop)
                {
                    IsForceRefreshStop = false;
                    return;
                }

                if (file.Length >= 230)
                    continue;
                var newItem = new FSExplorerFileItem(file, this, IndentationLevel + 1);
                Children.Add(newItem);
                _children = new ObservableCollection<BaseFSExplorerItem>(Children.OrderByDescending(i => i.IsFolder)
                    .ThenBy(i => i.Name));
                OnPropertyChanged("Children");
            }
        }

        /// <summary>
        /// Reaches only descendants that are already listed.
        /// </summary>
        public void StopRefresh()
        {
            IsForceRefreshStop = true;
            Children?.ForEach((ch =>
            {
                (ch as FSExplorerFolderItem)?.StopRefresh();
            }));
        }
        /// <summary>
        /// Gives full paths of unchecked items to exclude them
        /// </summary>
        /// <returns></returns>
        public List<string> GetUncheckedChildren()
        {
            var res  = new List<string>();
            FillUnckeckedItemsForFolder(res);
            return res;
        }
        /// <summary>
        /// Recursive
        /// </summary>
        /// <param name="uncheckedItems"></param>
        protected void FillUnckeckedItemsForFolder(List<string> uncheckedItems)
        {
            // An unchecked item is added and its contents are not visited, so an unchecked folder
            // appears once rather than once per file inside it. Example: a checked folder A
            // holding an unchecked file f, next to an unchecked folder B, gives A\f and B.
            foreach (BaseFSExplorerItem child in Children)
            {
                if (!child.IsChecked)
                    uncheckedItems.Add(child.FullPath);
                else if (child.IsFolder && child.IsChecked)
                    ((FSExplorerFolderItem)child).FillUnckeckedItemsForFolder(uncheckedItems);
            }
        }

        public void SetUncheckedChildren(List<String> pathList)
        {
            // Each direct child is checked first and cascades down through its own unawaited
            // OnIsCheckedChanged. The listed paths are then unchecked one by one, and paths that
            // are not found are ignored.
            CheckAllChildren();
            foreach (String s in pathList)
            {
                BaseFSExplorerItem item = FindItemBypath(s);
                if (item != null)
                    item.IsChecked = false;
            }
        }

        

        private void CheckAllChildren()
        {
            foreach (BaseFSExplorerItem item in Children)
            {
                item.IsChecked = true;
            }
        }

        /// <summary>
        /// Returns the first exact ordinal FullPath match. The search goes depth first into any
        /// folder whose path occurs anywhere in the target, and if that branch finds nothing, later
        /// siblings are tried.
        /// </summary>
        private BaseFSExplorerItem FindItemBypath(string path)
        {
            foreach (BaseFSExplorerItem child in Children)
            {
                if (String.Equals(path, child.FullPath))
                {
                    return child;
                }
                if (child.IsFolder && path.Contains(child.FullPath))
                {
                    var res = ((FSExplorerFolderItem)child).FindItemBypath(path);
                    if (res != null)
                        return res;
                }
            }
           return null;
        }
        
        


#region Static methods

        /// <summary>
        /// Simple and fast async "Directory.EnumerateDirectories" 
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static async Task<IEnumerable<string>> EnumerateDirectories(string path)
        {
            // Any exception from the call is traced and becomes an empty sequence, so an
            // unreadable folder shows no subfolders. EnumerateFiles below does the same for files.
            return await Task.Run(() =>
            {
                try
                {
                    return Directory.EnumerateDirectories(path);
                }
                catch (Exception e)
                {
                    Tracer.TraceException(e, "EnumerateDirectories");
                    return Enumerable.Empty<string>();
                }
            });
        }
        private static async Task<IEnumerable<string>> EnumerateFiles(string path)
        {
            return await Task.Run(() =>
            {
                try
                {
                    return Directory.EnumerateFiles(path);
                }
                catch (Exception e)
                {
                    Tracer.TraceException(e, "EnumerateFiles");
                    return Enumerable.Empty<string>();
                }
            });
        } 
        #endregion
    }
}
