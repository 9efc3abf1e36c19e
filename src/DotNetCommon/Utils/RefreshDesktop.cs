/*
 * Tells the Windows shell that file type associations have changed, by calling SHChangeNotify in
 * shell32 through P/Invoke. The two enums carry the shell's event and flag values as unsigned
 * integers. Refresh is the only caller shown, and it sends one association event with no items.
 */
using System;
using System.Runtime.InteropServices;

namespace DotNetCommon.Utils
{
   /// <summary>
   /// Has no access modifier, so the class is internal to its assembly. Its members are all static.
   /// </summary>
   class RefreshDesktop 
   {
        /// <summary>
        /// SHCNE is the subset of SHCNE_ notification events that can be delivered as events.
        /// </summary>
        public enum SHCNE : uint
        {
            SHCNE_RENAMEITEM = 0x00000001,
            SHCNE_CREATE = 0x00000002,
            SHCNE_DELETE = 0x00000004,
            SHCNE_MKDIR = 0x00000008,
            SHCNE_RMDIR = 0x00000010,
            SHCNE_MEDIAINSERTED = 0x00000020,
            SHCNE_MEDIAREMOVED = 0x00000040,
            SHCNE_DRIVEREMOVED = 0x00000080,
            SHCNE_DRIVEADD = 0x00000100,
            SHCNE_NETSHARE = 0x00000200,
            SHCNE_NETUNSHARE = 0x00000400,
            SHCNE_ATTRIBUTES = 0x00000800,
            SHCNE_UPDATEDIR = 0x00001000,
            SHCNE_UPDATEITEM = 0x00002000,
            SHCNE_SERVERDISCONNECT = 0x00004000,
            SHCNE_UPDATEIMAGE = 0x00008000,
            SHCNE_DRIVEADDGUI = 0x00010000,
            SHCNE_RENAMEFOLDER = 0x00020000,
            SHCNE_FREESPACE = 0x00040000,

            SHCNE_EXTENDED_EVENT = 0x04000000,
            SHCNE_ASSOCCHANGED = 0x08000000,
            /// <summary>
            /// These are OR masks of single bits above. For example, SHCNE_DISKEVENTS combines the
            /// create, delete, rename, directory, attribute and update bits.
            /// </summary>
            SHCNE_DISKEVENTS = 0x0002381F,
            SHCNE_GLOBALEVENTS = 0x0C0581E0,
            SHCNE_ALLEVENTS = 0x7FFFFFFF,
            SHCNE_INTERRUPT = 0x80000000
        }

        /// <summary>
        /// Flags for SHChangeNotify's uFlags.
        /// </summary>
        public enum SHCNF : uint
        {
            SHCNF_IDLIST = 0x0000,
            SHCNF_PATHA = 0x0001,
            SHCNF_PRINTERA = 0x0002,
            SHCNF_DWORD = 0x0003,
            SHCNF_PATHW = 0x0005,
            SHCNF_PRINTERW = 0x0006,
            /// <summary>
            /// SHCNF_TYPE masks the low byte, which says what kind of items are passed. The flush
            /// flags below can be ORed onto that byte.
            /// </summary>
            SHCNF_TYPE = 0x00FF,

            SHCNF_FLUSH = 0x1000,
            SHCNF_FLUSHNOWAIT = 0x2000
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern void SHChangeNotify(uint wEventId, UInt32 uFlags, IntPtr dwItem1, IntPtr dwItem2);

        public static void Refresh()
        {
            // A uFlags of 0 is SHCNF_IDLIST. The association event refers to no particular item,
            // so both item pointers are zero.
            RefreshDesktop.SHChangeNotify((uint)RefreshDesktop.SHCNE.SHCNE_ASSOCCHANGED, 0, IntPtr.Zero, IntPtr.Zero);
        }
    }
}
