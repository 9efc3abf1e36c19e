/*
 * Lists device emulation kinds with explicit values that skip 1, using -1 for not defined.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TDeviceEmulationType")]
    public enum TDeviceEmulationType
    {
        etNotDefine = -1,
        etStandard = 0,
        etSCSI = 2,
        etIDE = 3
    }
}
