namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IEraseParameters Interface
    /// 
    /// This interface is defined as disk erasing parameters.
    /// </summary>
    [
        ComImport,
        Guid("0BDEEDDF-B549-447F-BA86-0CFF75590384"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IEraseParameters {
        /// <summary>
        /// Sets a device with a disk to erase.
        /// </summary>
        /// <param name="pPhysicalDevice">A device with a disk to erase.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetDevice(
                       [In]  [MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pPhysicalDevice);
        /// <summary>
        /// Sets a disk erasing type.
        /// </summary>
        /// <param name="EraseDiskType">A disk erasing type.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetEraseType(
                          [In]  EraseDiskType EraseDiskType);

        /// <summary>
        /// Sets a disk erasing speed.
        /// </summary>
        /// <param name="nSpeed">Speed in KByte/sec.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetEraseSpeed(
                           [In]  TSpeed nSpeed);
        
        /// <summary>
        /// Sets a flag that indicates whether to start the operation asynchronously or synchronously.
        /// </summary>
        /// <param name="bAsynch">
        /// If this value is <c>true</c> then the <c>Execute()</c> method will run in a separate thread.
        /// </param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetAsynchronous(
                             [In]  Int32 bAsynch);

        /// <summary>
        /// Sets the <see cref="IMediaProcessLogHandler"/> handler for logging disk erasing process.
        /// </summary>
        /// <param name="pVal">The <see cref="IMediaProcessLogHandler"/> log handler to perform logging.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetLogHandler(
                           [In]  [MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
    };
}
