namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IDeviceManager Interface
    /// 
    /// This interface is defined as the root interface for accessing and managing physical devices in the DTLiteHelper library.
    /// </summary>
    [
        ComImport,
        Guid("E6DD8CEA-7441-4F9E-B7C3-9C035BF7755E"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IDeviceManager {
        /// <summary>
        /// Gets an interface for accessing the collection of the physical devices.
        /// </summary>
        /// <returns>IPhysicalDeviceCollection interface</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IPhysicalDeviceCollection GetPhysicalDevices();

        /// <summary>
        /// Subscribes the client application to receive notifications about device status changes.
        /// </summary>
        /// <param name="pEventHandler">A procedure that will handle notifications about device status changes</param>
        /// <param name="pContext">A client-defined pointer that will be passed to the <c>pEventHandler</c> handler</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void DevicesMonitorAddHandler(
                                      [In]  IntPtr pEventHandler, 
                                      [In]  IntPtr pContext);

        /// <summary>
        /// Refreshes state of all devices.
        /// </summary>
        /// <param name="wait">If its value is equal to 0 (zero),
        /// then the current thread will be blocked until the information is updated.
        /// Wait value in milliseconds</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void RefreshDevices(
                            [In]  Int32 wait);
    };
}
