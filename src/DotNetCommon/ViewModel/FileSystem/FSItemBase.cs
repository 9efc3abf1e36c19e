/*
 * Base for file-tree items. It holds change-notifying name, path and root/folder flags and derives
 * IsFile from the flags. It picks an icon: the root and folders get application resources, and a
 * file gets its small shell icon from SHGetFileInfo, converted to a WPF image and cached.
 * IndentationLevel drives a left margin that grows by 10 units per level.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using JalraLia.NET.Common.Utils.Clases;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DotNetCommon.ViewModel.FileSystem
{
    public abstract class FSItemBase : NotifyPropertyChangedObject
    {
        #region Properties:

        /// <summary>
        /// Flag values for SHGetFileInfo. The Icon getter passes SHGFI_ICON | SHGFI_SMALLICON,
        /// which is 0x101.
        /// </summary>
        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_LARGEICON = 0x000000000;
        public const uint SHGFI_SMALLICON = 0x000000001;
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        string _name = null;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        string _path = null;
        public string FullPath
        {
            get { return _path; }
            set
            {
                if (_path == value)
                    return;

                _path = value;
                OnPropertyChanged("FullPath");
            }
        }

        bool _isRoot = false;
        public bool IsRoot
        {
            get { return _isRoot; }
            set
            {
                if (_isRoot == value)
                    return;

                _isRoot = value;

                OnPropertyChanged("IsRoot");
                // IsFile depends on this flag, so bindings on it are refreshed too.
                OnPropertyChanged("IsFile");
            }
        }

        bool _isFolder = false;
        public bool IsFolder
        {
            get { return _isFolder; }
            set
            {
                if (_isFolder == value)
                    return;

                _isFolder = value;
                OnPropertyChanged("IsFolder");
                OnPropertyChanged("IsFile");
            }
        }

        public bool IsFile
        {
            // Not root and not folder. The root is never a file, even if IsFolder is false.
            get { return !IsFolder && !IsRoot; }
        }

        ImageSource _icon;
        public ImageSource Icon
        {
            get
            {
                if (IsRoot)
                    return DefaultRootImageSource;

                if (IsFolder)
                    return DefaultFolderIconSource;

                if (_icon == null)
                {
                    SHFILEINFO shinfo = new SHFILEINFO();
                    // FullPath is preferred and Name is the fallback. The shell is asked only when
                    // that path names an existing file.
                    if (File.Exists(FullPath ?? Name))
                    {
                        IntPtr res = SHGetFileInfo(FullPath ?? Name, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_SMALLICON);
                    }

                    if ((shinfo.hIcon != IntPtr.Zero) || ((int)shinfo.hIcon != 0))
                    {
                        // Copies the handle into a 16x16 BitmapSource. DestroyIcon then frees the
                        // handle that SHGetFileInfo returned, since the caller owns it.
                        using (System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(shinfo.hIcon))
                        {
                            _icon = Imaging.CreateBitmapSourceFromHIcon(myIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16));
                        }
                        DestroyIcon(shinfo.hIcon);
                    }
                }

                // A failed lookup is not cached, so the shell query repeats on each read until an
                // icon is found.
                if (_icon == null)
                    return DefaultFileIconSource;

                return _icon;
            }
        }

        public virtual ImageSource DefaultRootImageSource
        {
            get { return Application.Current.TryFindResource("Folder") as ImageSource; }
        }
        public virtual ImageSource DefaultFolderIconSource
        {
            get { return Application.Current.TryFindResource("Folder") as ImageSource; }
        }
        public virtual ImageSource DefaultFileIconSource
        {
            get { return Application.Current.TryFindResource("File") as ImageSource; }
        }

        int _indentationLevel = 0;
        const int INDENTATION_WIDTH_COEFFICIENT = 10;
        public int IndentationLevel
        {
            get { return _indentationLevel; }
            set
            {
                if (_indentationLevel == value)
                    return;

                _indentationLevel = value;

                OnPropertyChanged("IndentationLevel");
                OnPropertyChanged("ExpanderLeftMargin");
            }
        }
        public double ExpanderLeftMargin
        {
            get
            {
                // Ten units per level. Level 3 gives a margin of 30.
                return _indentationLevel * INDENTATION_WIDTH_COEFFICIENT;
            }
        }

        #endregion Properties

        #region Methods:

        /// <summary>
        /// Fills the SHFILEINFO struct, including hIcon, for the given path and flags.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// Releases an icon handle returned by SHGetFileInfo.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);
        #endregion Methods
    }
}
