/*
 * The quick and full erase flags are both settable; the erase type is read-only.
 */
using EngineLib;

namespace DotNetCommon.Interfaces {
    internal interface IEraseMode {
        bool IsQuickErase { get; set; }
        bool IsFullErase { get; set; }
        EraseDiskType CurrentEraseType { get; }
    }
}
