/*
 * Shared node behavior for a checkbox file-system tree: name, full path, indentation, size and a
 * shell-derived icon, each raising change notifications for bindings. Setting IsChecked runs
 * OnIsCheckedChanged, which by default pushes a size delta up the parent chain, and then
 * UpdateParentTree, which checks or unchecks the ancestors. Ancestors are changed through
 * IsCheckedInternal, so marking a parent does not push its state back down into its other
 * children. A folder's Size starts at zero and changes only through these deltas from below.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.FileSystem;
using JalraLia.NET.Common.ViewModel.BindableBase;

namespace DotNetCommon.FSExplorer
{
    public abstract class BaseFSExplorerItem : ZBindableBase
    {
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);

        public const uint SHGFI_ICON = 0x000000100;     // get icon
        public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public override string ToString()
        {
            return _name;
        }

        private string _path;

        public string FullPath
        {
            get { return _path; }
            set
            {
                if (_path == value)
                    return;
                _path = value;
                OnPropertyChanged();
            }
        }

        private ImageSource _icon;
        private int _indentationLevel;
        private FSExplorerFolderItem _parent;
        /// <summary>
        /// Derived folder and root code writes this field directly to change the state without
        /// running the IsChecked setter.
        /// </summary>
        protected bool _isChecked;

        public FSExplorerFolderItem Parent
        {
            get { return _parent; }
            set
            {
                if (_parent == value)
                    return;
                _parent = value;
                OnPropertyChanged();
            }
        }
        private long _size;
        public string SizeDisplayString => EngineHelper.GetFileSizeString(Size);

        public long Size
        {
            get { return _size; }
            set
            {
                if (_size == value)
                    return;
                _size = value;
                OnPropertyChanged();
                OnPropertyChanged("SizeDisplayString");
            }
        }

        public virtual bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (SetProperty(ref _isChecked, value))
                {
                    // The returned task is not awaited, so for a folder, loading and checking its
                    // children may still be running when UpdateParentTree starts.
                    OnIsCheckedChanged();
                    UpdateParentTree();
                }
            }
        }

        /// <summary>
        /// Used on ancestors. It updates the state, the size deltas and the IsChecked notification,
        /// but skips OnIsCheckedChanged and UpdateParentTree.
        /// </summary>
        protected bool IsCheckedInternal
        {
            set
            {
                if (_isChecked == value)
                    return;
                _isChecked = value;
                RecalculateSize();
                OnPropertyChanged("IsChecked");
            }
        }
        protected internal virtual async Task OnIsCheckedChanged()
        {
            RecalculateSize();
        }

        /// <summary>
        /// Pushes this node's size change to every ancestor. Checking adds Size only for files,
        /// while unchecking subtracts Size for files and folders alike. Example: checking a
        /// 100-byte file under a folder at 0 and a root at 0 leaves both at 100, and unchecking it
        /// brings both back to 0. A node without a parent changes nothing.
        /// </summary>
        protected internal void RecalculateSize()
        {
            if (Parent != null)
            {
                long sizeDelta = 0;
                if (IsChecked)
                {
                    if (!IsFolder)
                        sizeDelta += Size;
                }
                else
                {
                    sizeDelta -= Size;
                }
                FSExplorerFolderItem currentParent = Parent;
                while (currentParent != null)
                {
                    currentParent.Size += sizeDelta;
                    currentParent = currentParent.Parent;
                }
            }
        }

        public int IndentationLevel
        {
            get { return _indentationLevel; }
            set
            {
                if (_indentationLevel == value)
                    return;
                _indentationLevel = value;
                OnPropertyChanged();
                OnPropertyChanged("ExpanderLeftMargin");
            }
        }
        private const int INDENTATION_WIDTH_COEFFICIENT = 10;

        /// <summary>
        /// Example: IndentationLevel 3 gives a left margin of 30.
        /// </summary>
        public double ExpanderLeftMargin => _indentationLevel * INDENTATION_WIDTH_COEFFICIENT;

        public virtual ImageSource DefaultRootImageSource => Application.Current.TryFindResource("Folder") as ImageSource;
        public virtual ImageSource DefaultFolderIconSource => Application.Current.TryFindResource("Folder") as ImageSource;
        public virtual ImageSource DefaultFileIconSource => Application.Current.TryFindResource("File") as ImageSource;

        /// <summary>
        /// Root is tested before folder because a root is also a folder. Files get a 16-by-16 image
        /// built from the shell icon once and then cached in _icon.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                if (IsRoot) return DefaultRootImageSource;
                if (IsFolder) return DefaultFolderIconSource;
                if (_icon == null)
                {
                    var shinfo = new SHFILEINFO();
                    // The shell is asked only when File.Exists(Name) holds. Otherwise hIcon stays
                    // zero and the default file image is returned, with nothing cached, so the
                    // test repeats on the next read.
                    if (File.Exists(Name))
                        SHGetFileInfo(Name, 0, ref shinfo, (uint) System.Runtime.InteropServices.Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
                    if (shinfo.hIcon != IntPtr.Zero || (int) shinfo.hIcon != 0)
                    {
                        using (System.Drawing.Icon ico = System.Drawing.Icon.FromHandle(shinfo.hIcon))
                        {
                            _icon = Imaging.CreateBitmapSourceFromHIcon(ico.Handle, Int32Rect.Empty,
                                BitmapSizeOptions.FromWidthAndHeight(16, 16));
                        }
                        DestroyIcon(shinfo.hIcon); // Cleanup the icon
                    }
                }
                if (_icon == null)
                    return DefaultFileIconSource;
                return _icon;
            }
        }


        /// <summary>
        /// These are runtime type tests, so a root reports both IsRoot and IsFolder.
        /// </summary>
        public bool IsRoot => this is FSExplorerRootItem;
        public bool IsFolder => this is FSExplorerFolderItem;
        public bool IsFile => this is FSExplorerFileItem;

        /// <summary>
        /// Name is the last path segment: C:\Data\a.txt gives a.txt, and a drive root such as C:\
        /// gives an empty string, which the root constructors replace. Setting Parent here triggers
        /// no size or check updates.
        /// </summary>
        public BaseFSExplorerItem(string path, FSExplorerFolderItem parent, int indentationLevel)
        {
            FullPath = path; 
            Name = System.IO.Path.GetFileName(path);
            IndentationLevel = indentationLevel;
            Parent = parent;
        }

        /// <summary>
        /// Walks up one level at a time. A checked node checks its parent and recurses. An
        /// unchecked node unchecks its parent only when IsAnyChildrenChecked finds nothing still
        /// checked below it, so one remaining checked file keeps its ancestors checked.
        /// </summary>
        protected void UpdateParentTree()
        {
            if (Parent == null)
                return;
                if (IsChecked)
                {
                    Parent.IsCheckedInternal = true;
                    Parent.UpdateParentTree();
                }
                else
                {


                    // ReSharper disable once PossibleNullReferenceException
                    if (!Parent.IsAnyChildrenChecked())
                    {
                        Parent.IsCheckedInternal = false;
                        Parent.UpdateParentTree();
                    }
                }


        }

        public void CheckOnlyItem()
        {
            IsChecked = true;
        }
    }
}
