namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IGrabParameters Interface
    /// 
    /// This interface is defined as for disk to image saving parameters.
    /// </summary>
    [
        ComImport,
        Guid("66C5F962-9B7D-45D7-9585-19F70DDCA9B3"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IGrabParameters {
        
        /// <summary>
        /// Sets the <see cref="IMediaProcessLogHandler">handler</see> for logging read/write process
        /// </summary>
        /// <param name="pVal">The <see cref="IMediaProcessLogHandler">log handler</see> to perform logging.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetLogHandler(
                           [In]  [MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
        
        /// <summary>
        /// Sets a device to read a disk to an image.
        /// </summary>
        /// <param name="pDevice">A device to read a disk to an image.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetDevice(
                       [In]  [MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pDevice);

        /// <summary>
        /// Sets a grabbing speed.
        /// </summary>
        /// <param name="nKbInSec">Speed in KByte/sec.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetSpeed(
                      [In]  TSpeed nKbInSec);

        /// <summary>
        /// Sets a profile.
        /// </summary>
        /// <param name="pVal">A video recorder profile.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetProfile(
                        [In]  [MarshalAs(UnmanagedType.Interface)] IGrabberProfile pVal);

        /// <summary>
        /// Gets an output image file name.
        /// </summary>
        /// <returns>An output image file name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void GetOutputFileName(
                               [MarshalAs(UnmanagedType.BStr)]  out  String pbsFileName);

        /// <summary>
        /// Sets a name of the image to which a disk's content will be saved.
        /// </summary>
        /// <param name="bsFileName">An image file name to save</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetOutputFileName(
                               [In]  [MarshalAs(UnmanagedType.BStr)] String bsFileName);

        /// <summary>
        /// Sets split image file parameters.
        /// For example, to burn images on the 700 Mb or 4,7Gb disks.
        /// Flag <c>bSplitImage</c> should be <c>true</c>.
        /// </summary>
        /// <param name="bSplitImage">If nonzero, an image will be written to multiple files</param>
        /// <param name="nSplitSizeInKb">Size of output image parts in Kbytes</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetSplitInfo(
                          [In]  Int32 bSplitImage, 
                          [In]  Int32 nSplitSizeInKb);

        /// <summary>
        /// Sets a flag that indicates whether to encrypt an image or not.
        /// Sets a password to encrypt an image.
        /// </summary>
        /// <param name="bCryptPassword">If nonzero, an image will be encrypted.</param>
        /// <param name="bsPassword">A password to encrypt a image.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetPassword(
                         [In]  Int32 bCryptPassword, 
                         [In]  [MarshalAs(UnmanagedType.BStr)] String bsPassword);

        /// <summary>
        /// Sets a flag that indicates whether to compress or not to compress an image.
        /// </summary>
        /// <param name="bCompress">If nonzero, the image compression is enabled.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetCompress(
                         [In]  Int32 bCompress);
        /// <summary>
        /// Enables or disables deleting image file when <c>Execute</c> or <c>GrabToImage</c> failed
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetDeleteImageOnError(
                                   [In]  Int32 bDeleteImageOnError);
        
        /// <summary>
        /// Sets two device options for the grab: whether to lock the device and whether to open it
        /// exclusively. Both are passed as Int32 flags, as the other switches in this interface
        /// are, rather than as bool. Because the interface is declared InterfaceIsIUnknown, each
        /// method is called through its slot in the native vtable, and that slot follows
        /// declaration order. Moving, inserting or removing a method here would make calls reach
        /// the wrong native method.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetDeviceAdditionalOptions(
                                        [In]  Int32 bLockDevice, 
                                        [In]  Int32 bOpenExclusively);

        /// <summary>
        /// Set asynchronous flag
        /// </summary>
        /// <param name="bAsynch">If this value is <c>true</c> then the <c>Execute()</c> method will run in a separate thread.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void SetAsynchronous(
                             [In]  Int32 bAsynch);

    };
}
