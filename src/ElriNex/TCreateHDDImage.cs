/*
 * Groups the fields of a disk image request: file name and size, fixed or dynamic sizing,
 * encryption format, hash and cipher algorithm ids and password, file system and quick-format
 * choice, boot record, label, key files and an SID string, in sequential Pack=8 layout.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TCreateHDDImage"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TCreateHDDImage
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsFileName;
        public long nImageSize;
        public int bDynamicSizeImage;
        public int bIsFixed;
        public int bCrypted;
        public ECryptFormat CryptFormat;
        public int nHashAlgId;
        public int nCryptAlgId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsPassword;
        public EHDDFSType formatFS;
        public int bQuickFormat;
        public int DriveBootRecord;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsLabel;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsKeyfiles;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsSID;
    }
}
