/*
 * Keeps a tree of FSItem objects for display in step with a project tree held by an engine through
 * ITree, INode and INodeList. A hidden container item holds one visible root item that has no
 * engine node, and most methods use that visible root as the default parent. DisplayTree copies an
 * existing engine tree into items, while CreateFolder, Remove and AddFiles change both the engine
 * tree and the items to match. AddFiles walks disk paths recursively and can run from a worker
 * thread, handing each engine or item change to the main dispatcher. Item sizes are cached as
 * bytes and text, and are refreshed from the engine by UpdateSizes or adjusted in place by
 * FixParentSize when items move.
 */
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using EngineLib;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Localization;

namespace DotNetCommon.ViewModel.FileSystem
{
    public class FSTreeModel : NotifyPropertyChangedObject
    {
        /// <summary>
        /// 0x100000000 is 4,294,967,296 bytes; AddFiles rejects files strictly larger than this
        /// unless the current file system is UDF.
        /// </summary>
        private const long SIZE_4GB = 0x100000000;
        /// <summary>
        /// Hidden container whose Children always holds the visible root item at index 0; the
        /// container itself is never shown or listed by GetAllItems.
        /// </summary>
        private FSItem root;
        private ITree _projectTree;
        private Window _ownerWindow;
        public Wrapper<FrameworkElement> OwnerControl;

        /// <summary>
        /// Set through SetFileSystem and read only by the size limit check in AddFiles.
        /// </summary>
        private DiskFileSystemType m_CurrentFS;

        public FSTreeModel( ITree projectTree, Window ownerWindow, Wrapper<FrameworkElement> ownerControl)
        {
            // The hidden container gets no engine node or flags; only its single child is treated
            // as the tree's root.
            root = new FSItem( ownerWindow, this);
            _projectTree = projectTree;
            _ownerWindow = ownerWindow;
            OwnerControl = ownerControl;

            // The visible root has a null fsItem, which GetEngineNodeList maps to the engine's
            // root node list and which stops the upward walk in UpdateSizes.
            root.Children.Add(new FSItem(_ownerWindow, this) { IsRoot = true, fsItem = null, FileName = NewLabel() });
        }

        public void SetFileSystem(DiskFileSystemType FSType)
        {
            m_CurrentFS = FSType;
        }

        /// <summary>
        /// Recursively scans engine node lists and returns the largest file size found, or 0 for an
        /// empty tree. Imported nodes are skipped whole, including any folder below them, and only
        /// the file size is compared, not the imported size. Example: top-level file of 20 bytes
        /// plus a folder holding files of 10 and 30 bytes gives max(20, max(10, 30)) = 30.
        /// </summary>
        public long GetMaxFileSize(INodeList pNodeList = null)
        {
            long maxSize = 0;

            if (pNodeList == null)
            {
                INodeList tempNodeList;
                _projectTree.GetRootNodeList(out tempNodeList);
                // A null argument means the first call, so the scan starts from the project's root
                // node list; recursive calls always pass a folder's list.
                pNodeList = tempNodeList;//ref root only for initial call
            }

            int count;
            pNodeList.Count(out count);

            INode tempNode;
            for (int j = 0; j < count; j++)
            {
                pNodeList.GetItem(j, out tempNode);
                ImageType typeTemp;
                typeTemp = tempNode.type;
                if (tempNode.Imported == true)
                { 
                    continue;
                }
                if (typeTemp == ImageType.itFolder)
                {
                    INodeList nodeListTemp;
                    tempNode.GetNodeList(out nodeListTemp);

                    // Folders contribute only the largest file inside them, not their total size.
                    maxSize = Math.Max(maxSize, GetMaxFileSize(nodeListTemp));
                }
                else
                {
                    if (tempNode.Imported == false)
                    {
                        long lFileSize, lImportedSize;
                        tempNode.GetSize(out lFileSize, out lImportedSize);

                         maxSize = Math.Max(lFileSize, maxSize);
                    }
                }
            }
            return maxSize;
        }

        /// <summary>
        /// Only the item tree is reset to a fresh visible root with a new label; no _projectTree
        /// call is made here.
        /// </summary>
        public void ClearTree()
        {
            root.Children.Clear();
            root.Children.Add(new FSItem(_ownerWindow, this) { IsRoot = true, fsItem = null, FileName = NewLabel() });
        }

        public string NewLabel()
        {
            // The date text follows the current culture's short date format.
            return "New " + DateTime.Now.ToShortDateString();
        }

        /// <summary>
        /// With no parent given, sorting starts at the visible root; how far down it reaches is
        /// decided by FSItem.SortBySize.
        /// </summary>
        public void SortBySize(bool isDescending, FSItem parentItem = null)
        {
            if (parentItem == null)
                parentItem = root.Children[0];
            parentItem.SortBySize(isDescending);
        }

        public void SortByName(bool isDescending, FSItem parentItem = null)
        {
            if (parentItem == null)
                parentItem = root.Children[0];
            parentItem.SortByName(isDescending);
        }

        /// <summary>
        /// Adds a signed byte delta to an item and then to each ancestor, refreshing the size text
        /// each time. The walk stops before the visible root, so the root's cached size is never
        /// changed here. Negative deltas are used when an item leaves a folder.
        /// </summary>
        private void FixParentSize(FSItem item, long bytes)
        {
            if (item == root.Children[0])
                return;
            item.SizeInBytes += bytes;
            item.Size = EngineHelper.GetFileSizeString(item.SizeInBytes);

            if (item.Parent != null)
                FixParentSize(item.Parent, bytes);
        }


        /// <summary>
        /// Moves an item under a new folder item and keeps cached folder sizes consistent; only the
        /// FSItem tree is changed here, with no _projectTree call. Example: a 100 byte item leaving
        /// folder A (300 bytes) for folder B (50 bytes) leaves A at 200 and B at 150, and a shared
        /// ancestor gets -100 and then +100.
        /// </summary>
        public void MoveNode(FSItem source, FSItem target)
        {
            FSItem sourceItem = source;
            source.Parent.Children.Remove(source);
            // The item's Parent still points to the old folder here, which is why its reassignment
            // must come after this call.
            FixParentSize(source.Parent, -source.SizeInBytes);

            sourceItem.Parent = target;
            // Indentation is reset only on the moved item; its own children keep their old levels.
            sourceItem.IndentationLevel = target.IndentationLevel + 1;

            target.Children.Add(sourceItem);
            FixParentSize(target, source.SizeInBytes);
        }

        /// <summary>
        /// Builds items for each node in an engine node list and recurses into folders, appending
        /// below the given parent without clearing it first. Folders are inserted at a running
        /// index and files appended, so folders come first and each group keeps engine order.
        /// Example: nodes [file a, folder X, file b, folder Y] on an empty parent give X, Y, a, b.
        /// </summary>
        public void DisplayTree(FSItem parent, INodeList nodeList)
        {
            if (parent == null)
                parent = root.Children[0];

            int count;
            nodeList.Count(out count);

            int folderCount = 0;

            for (int j = 0; j < count; j++)
            {
                INode tempNode;
                nodeList.GetItem(j, out tempNode);

                long lFileSize = 0;
                long lImportedSize = 0;
                bool isImported = false;
                bool isImportedFromImage = false;

                tempNode.GetSize(out lFileSize, out lImportedSize);
                int nBoot;
                int isBoot;
                // Only the second value is used: any nonzero value marks the item as the boot
                // image.
                tempNode.IsBoot(out nBoot, out isBoot);

                // Imported means the node came from an existing image, while Burnt or PickedUp set
                // the separate IsImported flag.
                if (tempNode.Imported)
                    isImportedFromImage = true;
                if (tempNode.Burnt || tempNode.PickedUp)
                    isImported = true;

                if (tempNode.type == ImageType.itFolder)
                {
                    FSItem folder = new FSItem( _ownerWindow, this)
                    {
                        IsFolder = true,
                        fsItem = tempNode,
                        IsImported = isImported,
                        IsImportedFromImage = isImportedFromImage,
                        FileName = tempNode.Name,
                        bSelected = false,
                        IsMarked = false,
                        IsMarkedAsBoot = Convert.ToBoolean(isBoot),
                        IsExpanded = false,
                        IsEditing = false,
                        Parent = parent,
                        Size = EngineHelper.GetFileSizeString(lImportedSize + lFileSize),
                        SizeInBytes = lImportedSize + lFileSize,
                        IndentationLevel = parent.IndentationLevel + 1
                    };
                    // Inserting at folderCount keeps this call's folders ahead of files already
                    // appended by this same loop.
                    parent.Children.Insert(folderCount, folder);
                    folderCount++;

                    INodeList tempNodeList;
                    tempNode.GetNodeList(out tempNodeList);
                    DisplayTree(folder, tempNodeList);
                }
                else
                {
                    FSItem child = new FSItem( _ownerWindow, this)
                    {
                        IsFolder = false,
                        fsItem = tempNode,
                        IsImported = isImported,
                        IsImportedFromImage = isImportedFromImage,
                        FileName = tempNode.Name,
                        SourceFileName = tempNode.NodeSource,
                        bSelected = false,
                        IsMarked = false,
                        IsMarkedAsBoot = Convert.ToBoolean(isBoot),
                        IsExpanded = false,
                        IsEditing = false,
                        Parent = parent,
                        Size = EngineHelper.GetFileSizeString(lImportedSize + lFileSize),
                        SizeInBytes = lImportedSize + lFileSize,
                        IndentationLevel = parent.IndentationLevel + 1
                    };
                    // Only file items are remembered as the current boot item; if several files
                    // report boot, the last one built wins.
                    if (Convert.ToBoolean(isBoot))
                        prevMarkedBootItem = child;

                    parent.Children.Add(child);
                }
            }
        }

        /// <summary>
        /// The item MarkItemAsBoot last acted on, used to decide between toggling and moving the
        /// boot mark. Example: marking item A with none before sets A; marking A again clears the
        /// engine boot image and A's flag; a third time sets both again; marking B then clears A's
        /// flag and sets B.
        /// </summary>
        private FSItem prevMarkedBootItem;
        /// <summary>
        /// The engine is told about the new boot image before the UI flags change. Marking the item
        /// that is already the boot item flips its flag in the UI, and the engine's boot image is
        /// cleared or set to match.
        /// </summary>
        public void MarkItemAsBoot(FSItem item)
        {
            // Unmarking happens only when the same item is marked again while its flag is on; in
            // every other case the engine receives this item's node.
            bool unmark = prevMarkedBootItem == item && item.IsMarkedAsBoot;
            _projectTree.SetBootImage(0, unmark ? null : item.fsItem);
            if (prevMarkedBootItem != null)
            {
                if (prevMarkedBootItem == item)
                {
                    item.IsMarkedAsBoot = !item.IsMarkedAsBoot;
                }
                else
                    prevMarkedBootItem.IsMarkedAsBoot = false;
            }

            if (prevMarkedBootItem != item)
            {
                item.IsMarkedAsBoot = true;
            }
            prevMarkedBootItem = item;
        }

        /// <summary>
        /// A null argument returns the hidden container's children, which is the list holding only
        /// the visible root. The argument must otherwise be an FSItem, since the cast result is
        /// used directly.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
                parent = root;
            return (parent as FSItem).Children;
        }

        public bool HasChildren(object parent)
        {
            // The argument must be a non-null FSItem; unlike GetChildren there is no default for
            // null.
            return (parent as FSItem).Children.Count > 0;
        }

        public ObservableCollection<FSItem> Root
        {
            get
            {
                // Exposes the hidden container's children, so bindings see the visible root as the
                // only top-level item.
                return root.Children;
            }
        }


        /// <summary>
        /// Finds the engine node list into which new nodes for this item should go. A folder gives
        /// its own list, a file gives the list it sits in and moves the ref argument to its parent
        /// item, and the visible root gives the project's root list. Example: asking to add into
        /// file f inside folder X returns X's list and sets item to X, so callers then add the new
        /// item beside f.
        /// </summary>
        private  INodeList GetEngineNodeList(ref FSItem item)
        {
            INodeList nodeList = null;
            if (item.fsItem != null)
            {
                if (item.fsItem.type == ImageType.itFolder)
                    item.fsItem.GetNodeList(out nodeList);
                else
                {
                    item.fsItem.GetParentNodeList(out nodeList);
                    item = item.Parent;
                }
            }
            else
            {
                _projectTree.GetRootNodeList(out nodeList);
            }

            return nodeList;
        }

        public FSItem CreateFolder(FSItem item, string folderName)
        {
            INodeList nodeList = GetEngineNodeList(ref item);
            // The name is made unique against the list the folder goes into, so existing siblings
            // keep their names.
            folderName = EngineHelper.GetUniqueFolderName(nodeList, folderName);
            INode node;

            _projectTree.AddNodeAsFolder(nodeList, out node);
            node.Name = folderName;

            FSItem folderItem = new FSItem( _ownerWindow, this)
            {
                IsFolder = true,
                fsItem = node,
                IsImported = false,
                FileName = node.Name,
                bSelected = false,
                IsMarked = false,
                IsExpanded = false,
                IsEditing = false,
                Parent = item,
                Size = "",
                SizeInBytes = 0,
                IndentationLevel = item.IndentationLevel + 1
            };

            // New folders go to the front of the children, matching DisplayTree's folders-first
            // order; the engine node itself is added by AddNodeAsFolder.
            item.Children.Insert(0, folderItem);

            return folderItem;
        }

        public void Remove(FSItem item)
        {
            // The visible root has no engine node, so it cannot be removed this way.
            if (!item.IsRoot)
            {
                _projectTree.DeleteNode(item.fsItem);

                FSItem parentItem = item.Parent;
                parentItem.Children.Remove(item);

                // Sizes are re-read from the engine up the parent chain after the deletion rather
                // than subtracted locally.
                UpdateSizes(parentItem);
            }
        }

        public void RemoveAll()
        {
            // Only the items under the visible root are cleared; no _projectTree call is made
            // here.
            root.Children[0].Children.Clear();
        }

        /// <summary>
        /// With fromThread set, the action is handed to ThreadHelper.ExecuteInMainDispatcher;
        /// otherwise it runs inline on the caller's thread. Callers read locals that the action
        /// assigns right after this returns.
        /// </summary>
        private void ExecuteInProperThread(Action d, bool fromThread)
        {
            if (fromThread)
                ThreadHelper.ExecuteInMainDispatcher(d, true);
            else
                d();
        }

        /// <summary>
        /// Adds disk files and folders under an item, recursing into folders with the same
        /// replaceAction passed by ref, so an answer such as ReplaceAll or LeaveAll carries into
        /// subfolders and back to callers. Each engine or item change goes through
        /// ExecuteInProperThread, so the method can run on a worker thread with fromThread set.
        /// </summary>
        public void AddFiles(FSItem parentItem, StringCollection fileNames, ref AddReplaceResult replaceAction, bool fromThread = false)
        {
            // Passed to the duplicate-name dialog and cleared for the rest of this call after a
            // Leave or undefined answer; it is local, so each recursive call starts again with
            // true.
            bool bApplyActionToAllFiles = true;
            foreach (var fileName in fileNames)
            {
                // Cancellation is checked before each path, so names already handled stay added.
                if (WaitDialog.CancelationPending) //User wants to stop
                    return;

                try //(too long path, folder with restricted access)
                {
                    var systemVolumeInformationPath = Path.GetPathRoot(fileName) + "System Volume Information";

                    // Skips only the System Volume Information folder at the root of a drive;
                    // folders with that name at other depths are still added.
                    if (string.Compare(fileName, systemVolumeInformationPath, StringComparison.OrdinalIgnoreCase) == 0)
                        continue;

                    INodeList nodeList = null;
                    // If parentItem is a file item, this moves parentItem to that file's folder
                    // for the rest of the loop and for the final UpdateSizes.
                    ExecuteInProperThread(() => { nodeList = GetEngineNodeList(ref parentItem); }, fromThread);

                    try //1) Не удалось прочесть оригинал  2) неправильное имя(размер имени) для удержания .udf
                    {
                        FileInfo fi = new FileInfo(fileName);

                        INode newNode = null;
                        if ((fi.Attributes & FileAttributes.Directory) != 0) //'fileName' is a folder
                        {
                            // Reparse points such as junctions and symbolic links are skipped, so
                            // linked folders are not followed.
                            if (fi.Attributes.HasFlag(FileAttributes.ReparsePoint))
                                continue;

                            string name = fi.Name;

                            // A drive root has an empty Name, so the path is cut at the first
                            // occurrence of each character that is invalid in a name. Example:
                            // "D:\" is cut at '\' to "D:" and then at ':' to "D".
                            if (fi.Name == "") //Was 'disk'
                            {
                                name = fileName;
                                var trimChars = "/\\:*?\"<>|";
                                for (int j = 0; j < trimChars.Length; j++)
                                {
                                    int trimInd;
                                    if ((trimInd = name.IndexOf(trimChars.ElementAt(j))) >= 0)
                                        name = name.Remove(trimInd);
                                }
                            }

                            // An existing child with the same name is reused, so adding a folder
                            // twice merges its contents instead of creating a copy.
                            FSItem childFolder = parentItem.Children.FirstOrDefault(item => item.FileName == name); //Try to find folder, add new otherwise.
                            if (childFolder == null)
                            {
                                ExecuteInProperThread(() => { childFolder = CreateFolder(parentItem, name); }, fromThread);
                            }
                            DirectoryInfo fileP = new DirectoryInfo(fileName);

                            StringCollection pathColl = new StringCollection();
                            try
                            {
                                // Subfolders are listed before files, so they are processed first
                                // in the recursive call.
                                foreach (var d in fileP.GetDirectories())
                                    pathColl.Add(d.FullName);
                                foreach (var f in fileP.GetFiles())
                                    pathColl.Add(f.FullName);

                            }
                            catch (Exception ex)
                            {
                                string a = ex.Message;
                                // If the folder cannot be listed it is skipped, but a folder item
                                // created just above stays in the tree.
                                continue;
                            }


                            if (!WaitDialog.CancelationPending)
                                AddFiles(childFolder, pathColl, ref replaceAction, fromThread);

                        }
                        else //'fileName' is a file
                        {
                            INode tempNode = null;
                            long fileSize = fi.Length;

                            // Looks up an existing file node with the same name in the target
                            // engine list.
                            ExecuteInProperThread(() => { nodeList.FindFileNode(fi.Name, out tempNode); }, fromThread);

                            if (tempNode != null) //File with same name is already added to project
                            {
                                //Ask contextDialog what to do with files with same name
                                AddReplaceResult tempResult = AddReplaceResult.NotDefined;
                                // ReplaceAll, LeaveAll and None are sticky answers, so the dialog
                                // is not shown again once one of them is given.
                                if (replaceAction != AddReplaceResult.ReplaceAll && replaceAction != AddReplaceResult.LeaveAll && replaceAction != AddReplaceResult.None)
                                {
                                    var bsFileName = "'" + fi.Name + "'";

                                    ExecuteInProperThread(() => { tempResult = AddReplaceDialog.Show(_ownerWindow, bsFileName, false, bApplyActionToAllFiles); }, fromThread);

                                    replaceAction = tempResult;
                                }

                                // None stops this loop at this duplicate, but the final
                                // UpdateSizes still runs. As replaceAction is passed by ref,
                                // callers keep adding names without a clash and stop at their next
                                // duplicate too.
                                if (replaceAction == AddReplaceResult.None)
                                    break;

                                if (replaceAction == AddReplaceResult.Leave || replaceAction == AddReplaceResult.NotDefined)
                                    bApplyActionToAllFiles = false;


                                // Keeping the original reuses the existing node and only picks up
                                // its engine size, so nothing new is added below.
                                if (replaceAction == AddReplaceResult.Leave || replaceAction == AddReplaceResult.LeaveAll || replaceAction == AddReplaceResult.NotDefined) //Action is LeaveOriginal
                                {
                                    ExecuteInProperThread(() =>
                                    {
                                        newNode = tempNode;
                                        long fSize = 0, iSize = 0;
                                        newNode.GetSize(out fSize, out iSize);
                                        fileSize = fSize + iSize;
                                    }, fromThread);
                                }
                                else  //Action is Replace
                                {
                                    //remove tempNode
                                    foreach (var itemTemp in parentItem.Children)
                                    {
                                        // The item whose engine node matches the duplicate is
                                        // removed before the engine node is deleted, leaving
                                        // newNode null so the file is added fresh below.
                                        if (itemTemp.fsItem == tempNode)
                                        {
                                            ExecuteInProperThread(() =>
                                            {
                                                parentItem.Children.Remove(itemTemp);
                                            }, fromThread);

                                            break;
                                        }
                                    }

                                    ExecuteInProperThread(() => { _projectTree.DeleteNode(tempNode); }, fromThread);
                                }
                            }
                            //else newnode == null 

                            //Add File
                            if (newNode == null)
                            {
                                ExecuteInProperThread(() =>
                                {
                                    // The check is strictly greater, so a file of exactly
                                    // 4,294,967,296 bytes is still accepted. A rejected file shows
                                    // a message and returns only from this action, so the loop
                                    // goes on with the next name.
                                    if (fileSize > SIZE_4GB && m_CurrentFS != DiskFileSystemType.fsUDF)
                                    {
                                        DTMessageBox.Show(_ownerWindow, DTLocalization.GetString(531), MessageBoxButton.OK, MessageBoxImage.Hand);
                                        return;
                                    }

                                    _projectTree.AddNodeAsFile(nodeList, out newNode);
                                    newNode.Name = fi.Name;
                                    newNode.NodeSource = fileName;
                                    // The size comes from the disk file, or from the engine when
                                    // an existing node is kept.
                                    newNode.Size = fileSize;

                                    parentItem.Children.Add(new FSItem( _ownerWindow, this)
                                    {
                                        IsFolder = false,
                                        fsItem = newNode,
                                        IsImported = false,
                                        FileName = newNode.Name,
                                        SourceFileName = fileName,
                                        IsEditing = false,
                                        Parent = parentItem,
                                        Size = EngineHelper.GetFileSizeString(fileSize),
                                        SizeInBytes = fileSize,
                                        IndentationLevel = parentItem.IndentationLevel + 1
                                    });
                                }, fromThread);
                            }
                        }//' if File'
                    }//'try Add'
                    catch (IOException)
                    {
                        // Any IOException ends the whole call, including the final UpdateSizes,
                        // while other exceptions are reported below and skip only the current file.
                        return;
                    }
                    catch (Exception) //Одна из причин: не удалось получить дату добавленного исходного файла.
                    {
                        // Rethrown to the outer handler, which shows a message and goes on with
                        // the next name.
                        throw;
                    }
                }//end:'try i'
                catch (Exception)//Не удалось добавить файл
                {
                    // This dispatcher call always passes false, unlike the ones routed through
                    // ExecuteInProperThread.
                    ThreadHelper.ExecuteInMainDispatcher(() =>
                    {
                        DTMessageBox.Show(DTLocalization.GetString(6280), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }, false);
                }
            }//' foreach fileName'

            // Each recursive call refreshes its own parent chain, so sizes are correct from the
            // deepest folder up to the visible root's children.
            UpdateSizes(parentItem, fromThread);
        }

        /// <summary>
        /// Re-reads file plus imported size from the engine for the item and each ancestor,
        /// stopping at the first item with no engine node, normally the visible root. Example: for
        /// a file in X/Y, Y and then X are refreshed, and the walk stops at the root. ProjectSize
        /// change is raised even when the item is the root itself and nothing is refreshed.
        /// </summary>
        private void UpdateSizes(FSItem item, bool fromThread = false)
        {
            while (item.fsItem != null)
            {
                long Size = 0, ImportedSize = 0;

                ExecuteInProperThread(() =>
                {
                    item.fsItem.GetSize(out Size, out ImportedSize);
                    long newSize = Size + ImportedSize;
                    item.Size = EngineHelper.GetFileSizeString(newSize);

                    item.SizeInBytes = newSize;
                    // The loop advances only through this assignment inside the action, so the
                    // action must have run before the loop condition is checked again.
                    item = item.Parent;
                }, fromThread);
            }
            OnPropertyChanged("ProjectSize");
        }


        /// <summary>
        /// With bOnlyVisible set, items are listed parent first and only expanded items are
        /// entered; otherwise every item is listed with children before their parent. Example: A
        /// (expanded, child a1) and B (collapsed, child b1) give A, a1, B when visible, and a1, A,
        /// b1, B otherwise.
        /// </summary>
        private void FillItemsList(List<FSItem> allItems, FSItem item, bool bOnlyVisible)
        {
            foreach (var childItem in item.Children)
            {
                if (bOnlyVisible)
                    allItems.Add(childItem);

                if (!bOnlyVisible || childItem.IsExpanded)
                    FillItemsList(allItems, childItem, bOnlyVisible);

                if (!bOnlyVisible)
                    allItems.Add(childItem);
            }
        }

        public IEnumerable<FSItem> GetAllItems(bool bOnlyVisible = true)
        {
            // Because this is an iterator, the list is built when enumeration starts, not when the
            // method is called, and later tree changes do not affect an enumeration already begun.
            List<FSItem> allItems = new List<FSItem>();

            // Starting from the hidden container means the visible root is listed but the
            // container itself never is.
            FillItemsList(allItems, root, bOnlyVisible);

            foreach (var item in allItems)
                yield return item;
        }

        public long ProjectSize
        {
            get
            {
                INodeList nodeList;
                _projectTree.GetRootNodeList(out nodeList);

                long lFileSize, lImportedSize;
                uint files, folders;
                nodeList.GetFullSize(out lFileSize, out lImportedSize, out files, out folders);

                // Only the file size is returned; the imported size and the file and folder counts
                // are not used.
                return lFileSize;
            }
        }
    }
}
