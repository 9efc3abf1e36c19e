/*
 * Wraps one engine node as a bindable tree item, keeping its display name in step with the node
 * and re-sorting its siblings after a rename. Renaming runs through IsEditing: entering edit mode
 * saves the current name, and leaving it validates the new name, checks for a duplicate in the
 * node's parent list and restores the saved name on failure. Sorting is recursive over Children
 * and reads fsItem.type, so every child must have an fsItem. The sort key and direction are static
 * and shared by all items, so a re-sort after a rename reuses whatever sort the user last chose
 * anywhere in the tree.
 */
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Utils;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Windows.Threading;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;

namespace DotNetCommon.ViewModel.FileSystem
{
    public class FSItem : FSItemBase
    {
        /// <summary>
        /// Identity of the item for Equals and GetHashCode. The constructor sets a new value, so
        /// two separately built items never compare equal unless this field is reassigned.
        /// </summary>
        public Guid Guid;

        /// <summary>
        /// Engine node that the item mirrors. The FileName setter writes the name into it, and both
        /// sorts and the duplicate check read it.
        /// </summary>
        public EngineLib.INode fsItem = null;
        /// <summary>
        /// Key used by SortBySizeViaBubbles. Items that keep 0 sort as the smallest.
        /// </summary>
        public long SizeInBytes = 0; //set only if item is from Image

        //For bottom bar, and to detect if usb disk is full, only for files, always is some path to physical file, if
        // implemented correctly this path is eighter in local temp, or from usb disk.
        //Normal path for real data, such as on drive C ect. is in FullPath variable
        public string SourceFileName { get; set; }

        //If was editing, restore originak file name
        string FileNameBeforeEdit = null;

        #region Properties:

        public SortableObservableCollection<FSItem> Children
        {
            get { return _children; }
            set
            {
                if (_children == value)
                    return;
                _children = value;
                OnPropertyChanged("Children");
            }
        }

        private string fileName;
        /// <summary>
        /// Validates, trims and stores the name, then copies it to fsItem.Name. Validation is
        /// skipped for the root. An invalid name shows a message, leaves edit mode and keeps the
        /// old name.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                if (fileName == value)
                    return;

                if (!IsRoot && !DSUtils.IsFileFolderNameValid(value.Trim()))
                {
                    DTMessageBox.Show(_ownerWindow, DTLocalization.GetString(524));
                    IsEditing = false;
                    if(_ownerControl != null)
                    {
                        _ownerControl.Focus();
                    }
                    return;
                }

                //This is root file name and must be exactly 16 chars (spaces are needed):
                if (value != null)
                {
                    fileName = value.Trim();
                    if (IsRoot && fileName.Length > 16)
                    {
                        // Root names are cut to 16 characters and trimmed again, so
                        // "ABCDEFGHIJKLMNOPQR" becomes "ABCDEFGHIJKLMNOP".
                        fileName = fileName.Substring(0, 16).Trim();
                    }
                }

                if (fsItem != null)
                {
                    fsItem.Name = fileName;
                }

                OnPropertyChanged("FileName");
            }
        }

        private string sizeField;
        public string Size
        {
            get { return sizeField; }
            set
            {
                if (sizeField == value)
                    return;

                sizeField = value;
                OnPropertyChanged("Size");
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // The root ignores changes and keeps the expanded state set by the constructor.
                if (isExpanded == value || IsRoot)
                    return;

                isExpanded = value;
                //expanding/collapsing items isn't renaming them:
                isEditing = false;
                OnPropertyChanged("IsEditing");
                OnPropertyChanged("IsExpanded");
            }
        }

        private bool isMarked;
        public bool IsMarked
        {
            get { return isMarked; }
            set
            {
                if (isMarked == value)
                    return;

                isMarked = value;
                OnPropertyChanged("IsMarked");
            }
        }

        private  bool isImported;
        public bool IsImported
        {
            get { return isImported; }
            set
            {
                if (isImported == value)
                    return;

                isImported = value;
                OnPropertyChanged("IsImported");
            }
        }

        private bool _isImportedFromImage;
        public bool IsImportedFromImage
        {
            get { return _isImportedFromImage; }
            set
            {
                if (_isImportedFromImage == value)
                    return;

                _isImportedFromImage = value;
                OnPropertyChanged("IsImportedFromImage");
            }
        }

        private bool isMarkedAsBoot;
        public bool IsMarkedAsBoot
        {
            get { return isMarkedAsBoot; }
            set
            {
                if (isMarkedAsBoot == value)
                    return;

                isMarkedAsBoot = value;
                OnPropertyChanged("IsMarkedAsBoot");
            }
        }

        private bool _bSelected;
        public bool bSelected
        {
            get { return _bSelected; }
            set
            {
                if (_bSelected == value)
                    return;

                _bSelected = value;
                OnPropertyChanged("bSelected");
            }
        }

        //property for drag&drop support, hold onl when item is direct child
        //of root!, should be managed carefully in some operations
        public FSItem Parent { get; set; }

        private bool isEditing;
        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                // The rename checks below run only on a true-to-false change.
                if (value == isEditing)
                    return;

                //store file name to restore:
                if(!isEditing)
                {
                    FileNameBeforeEdit = FileName;
                }

                isEditing = value;

                if(!isEditing)
                {
                    //check if comple file name is removed:
                    string fileNameOnly = "";
                    try //maybe can not substring if name is id id is to short:
                    {
                        // Strips the extension to see whether any base name is left. "doc.txt"
                        // gives "doc", and ".txt" gives "", which restores the saved name.
                        fileNameOnly = fileName.Substring(0, fileName.Length - System.IO.Path.GetExtension(fileName).Length).Trim();
                    }
                    catch(Exception ex)
                    {

                    }
                    if (fileNameOnly == "")
                    {
                        //restore file name if file name is empty:
                        FileName = FileNameBeforeEdit;
                    }
                    
                    //check if file already exist:
                    if(fsItem != null)
                    {
                        EngineLib.INodeList nl;
                        fsItem.GetParentNodeList(out nl);

                        // Assigning FileNameBeforeEdit below goes back through the FileName
                        // setter, so the restored name is also pushed to fsItem.
                        if(DotNetCommon.Utils.EngineHelper.NodeExistInNodeList(FileName, fsItem, nl))
                        {
                            DTMessageBox.Show(_ownerWindow, DTLocalization.GetString(525));

                            //restore file name for item already existing:
                            FileName = FileNameBeforeEdit;
                            if (_ownerControl != null)
                            {
                                _ownerControl.Focus();
                            }
                        }
                    }

                    if(Parent != null)
                    {
                        // Re-sorts the parent with the last shared sort mode. A name sort runs
                        // only if the name actually changed, but a size sort runs on every edit
                        // exit.
                        if(bSortByName)
                        {
                            if (FileName != FileNameBeforeEdit)
                            {
                                Parent.SortByName(bDescending);
                            }

                        }
                        else
                        {
                            Parent.SortBySize(bDescending);
                        }
                    }
                }

                OnPropertyChanged("IsEditing");
            }
        }
        #endregion

        #region Methods:

        //Recursive and slow
        public void SortByName(bool isDescending = false)
        {
            bSortByName = true;
            bDescending = isDescending;

            // The wait dialog wraps the recursive sort, which walks every descendant.
            WaitDialog.ShowDialogStatic();
            SortByNameRecursive();
            WaitDialog.TryCloseWaitDialog();
        }

        private void SortByNameRecursive()
        {
            if (bDescending)
            {
                // The comparer puts itImageFile nodes after nodes of another type in both
                // directions, and orders same-type nodes by FileName. Ascending, "b.txt", "a.txt"
                // and folder "z" end up as z, a.txt, b.txt.
                Children.Sort((Item1, Item2) => Item1.fsItem.type == Item2.fsItem.type ? Item2.FileName.CompareTo(Item1.FileName) : Item1.fsItem.type == EngineLib.ImageType.itImageFile ? 1 : -1);
            }
            else
            {
                Children.Sort((Item1, Item2) => Item1.fsItem.type == Item2.fsItem.type ? Item1.FileName.CompareTo(Item2.FileName) : Item1.fsItem.type == EngineLib.ImageType.itImageFile ? 1 : -1);
            }

            if(Children.Count > 0)
            {
                for(int i = 0; i < Children.Count; i++)
                {
                    if(Children[i].Children.Count > 0)
                    {
                        Children[i].SortByNameRecursive();
                    }
                }
            }
        }

        public void SortBySize(bool isDescending)
        {
            bSortByName = false;
            bDescending = isDescending;
            // Unlike SortByName, no wait dialog is shown.
            SortBySizeViaBubbles();
        }

        //Bubble sort isnt good, but it is fast, and it is recursive and it doest sort folders and files
        public void SortBySizeViaBubbles()
        {
            // The delegate returns true for a pair of different types when item is itImageFile
            // (descending) or is not (ascending). For a same-type pair it returns true when item
            // is smaller (descending) or larger (ascending). For example, ascending with 300 bytes
            // before 100 bytes returns true.
            Children.SortViaBubbels(delegate(FSItem item, FSItem itemNext)
            {
                if (item.fsItem.type != itemNext.fsItem.type)
                {
                    if (bDescending)
                    {
                        if (item.fsItem.type == EngineLib.ImageType.itImageFile)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (item.fsItem.type != EngineLib.ImageType.itImageFile)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (bDescending)
                    {
                        if (item.SizeInBytes < itemNext.SizeInBytes)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (item.SizeInBytes > itemNext.SizeInBytes)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            );

            //recursion:
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i].Children.Count > 0)
                {
                    // Recurses only into children that have their own children.
                    Children[i].SortBySizeViaBubbles();
                }
            }

        }

        FSTreeModel _ownerTreeModel;
        Window _ownerWindow;
        /// <summary>
        /// Resolved through the owner tree model on every read. Callers null-check the result
        /// before focusing it.
        /// </summary>
        private FrameworkElement _ownerControl
        {
            get
            {
                return _ownerTreeModel.OwnerControl.Value;
            }
        }

        SortableObservableCollection<FSItem> _children = new SortableObservableCollection<FSItem>();
        /// <summary>
        /// Static, so the last sort request from any item decides how every item re-sorts after a
        /// rename.
        /// </summary>
        private static bool bSortByName = true;
        private static bool bDescending = false;

        #endregion Methods

        #region Constructors:

        public FSItem(Window ownerWindow, FSTreeModel ownerTreeModel)
        {
            _ownerWindow = ownerWindow;
            _ownerTreeModel = ownerTreeModel;

            // Backing fields are set directly, so no change notifications fire and the root check
            // in IsExpanded is bypassed.
            isExpanded = true;
            isEditing = false;
            Guid = Guid.NewGuid();
        }

        #endregion Constructors

        #region Overrides:

        public override bool Equals(object obj)
        {
            FSItem item = obj as FSItem;
            if (item == null)
            {
                return false;
            }

            return Guid.Equals(item.Guid);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        #endregion Overrides

        public override System.Windows.Media.ImageSource DefaultRootImageSource
        {
            get
            {
                // Uses the "ProjectRoot" resource in place of the base "Folder". A missing
                // resource yields null.
                return Application.Current.TryFindResource("ProjectRoot") as System.Windows.Media.ImageSource;
            }
        }
    }
}
