/*
 * Mirrors the Windows shell's SHFILEINFO layout, so field order and types must stay as they are
 * for marshaling.
 */
using System;
using System.Runtime.InteropServices;
using DotNetCommon.Utils;
using System.Drawing.Imaging;

namespace DotNetCommon.ViewModel.FileSystem {
    public struct SHFILEINFO {
        public IntPtr hIcon;
        public int    iIcon;
        public uint   dwAttributes;
        
        /// <summary>
        /// Inline text buffer of 260 characters; szTypeName below gets 80.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String szDisplayName;
        
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public String szTypeName;
    }
}
