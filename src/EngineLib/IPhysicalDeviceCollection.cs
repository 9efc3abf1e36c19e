namespace EngineLib {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IPhysicalDeviceCollection Interface
    /// 
    /// The physical devices the engine knows, got from IDeviceManager.GetPhysicalDevices.
    /// </summary>
    [
        ComImport,
        Guid("98D8B981-B2F1-48D8-80C2-F151770169E1"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        TypeIdentifier
    ]
    public interface IPhysicalDeviceCollection {
        /// <summary>
        /// Gets a number of devices in the collection.
        /// </summary>
        /// <returns>Collection size.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetCount();

        /// <summary>
        /// Gets a device by its index.
        /// </summary>
        /// <param name="Index">Index from 0 to <c>GetCount()</c> - 1.</param>
        /// <returns><see cref="IPhysicalDevice"/> object by index.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IPhysicalDevice GetItem(
                                [In]  Int32 Index);
    };
}
