namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IDiskCopyParameters Interface
    /// 
    /// This interface is defined as for disk to image saving parameters.
    /// </summary>
    [
        ComImport,
        Guid("60068EE1-19CB-4CD3-8B81-7DB32C8AC606"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IDiskCopyParameters {
        /// <summary>
        /// Sets a device to read a disk to an image.
        /// </summary>
        /// <param name="pDevice">A device to read a disk to an image.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetReadDevice(
                           [In]  [MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);

        /// <summary>
        /// Sets a device to write an image to another disk.
        /// </summary>
        /// <param name="pDevice">A device to write an image to another disk.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetWriteDevice(
                            [In]  [MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);

        /// <summary>
        /// Sets image file name.
        /// </summary>
        /// <param name="bsImageFileName">An image file name.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetImageFileName(
                              [In]  [MarshalAs(UnmanagedType.BStr)] String bsImageFileName);

        /// <summary>
        /// Sets a disk reading speed.
        /// </summary>
        /// <param name="nSpeed">Speed in KByte/sec.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetReadSpeed(
                          [In]  TSpeed nSpeed);
        
        /// <summary>
        /// Sets the <see cref="IMediaProcessLogHandler"/> handler for logging disk read and image write process.
        /// </summary>
        /// <param name="pVal">The <see cref="IMediaProcessLogHandler">log handler</see> to perform logging.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetLogHandler(
                           [In]  [MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);

        /// <summary>
        /// Sets a flag that indicates whether to delete the source disk after the successful saving
        /// </summary>
        /// <param name="bDeleteSource">
        /// If nonzero, the source disk will be deleted after the successful saving,
        /// else the disk will be untouched.
        /// </param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetDeleteSource(
                             [In]  Int32 bDeleteSource);

        /// <summary>
        /// Sets a flag that indicates whether to close a disk or DVD afer the successful writing.
        /// </summary>
        /// <param name="bFinalize">
        /// If nonzero, the source disk session will be finalized after the successful writing,
        /// else the disk will be untouched
        /// </param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetFinalize(
                         [In]  Int32 bFinalize);

        /// <summary>
        /// Sets a flag that indicates whether to write an image to a disk while it is being read and saved As an image.
        /// </summary>
        /// <param name="bFlyCopy">If nonzero, write an image to a disk while it is being read and saved As an image.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetFlyCopy(
                        [In]  Int32 bFlyCopy);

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
        /// Sets a number of copies
        /// </summary>
        /// <param name="nNumberOfCopies">Number of copies</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetNumberOfCopies(
                               [In]  UInt32 nNumberOfCopies);
    };
}
