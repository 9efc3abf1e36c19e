// The engine's type library is not in the sources: this interface's GUID and its members are
// unknown. The Guid below was freshly generated only so that the attribute has a value. No caller
// reads a member, so none is declared.
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// List of strings returned by the engine, such as IPhysicalDevice.GetSymLinks.
    /// </summary>
    [Guid("61475894-A80B-4125-8D4D-765066BAD1B6")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IStringList
    {
    }
}
