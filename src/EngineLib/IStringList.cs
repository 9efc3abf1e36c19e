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
