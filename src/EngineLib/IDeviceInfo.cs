namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IDeviceInfo Interface
    /// This interface is defined as parent for all physical device (CD-Rom, storage) interfaces.
    /// Provides access to the physical device characteristics.
    /// </summary>
    [
        ComImport,
        Guid("AC265ACE-C759-4596-95FE-A31881C71213"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface IDeviceInfo {
		/// <summary>
        /// Gets vendor name.
        /// </summary>
        /// <returns>String that contains device manufacturer name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetVendor();

        /// <summary>
        /// Gets model name.
        /// </summary>
        /// <returns>String that contains device model name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetModel();

        /// <summary>
        /// Gets revision.
        /// </summary>
        /// <returns>String that contains device revision.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetRevision();

        /// <summary>
        /// Gets device buffer size in bytes.
        /// </summary>
        /// <returns>Device buffer size in bytes.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        UInt32 GetBufferSizeInBytes();

        /// <summary>
        /// Gets a supported write formats.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        UInt32 GetDeviceWriteFormats();

        /// <summary>
        /// Gets supported read formats.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        UInt32 GetDeviceReadFormats();

        /// <summary>
        /// Gets supported write modes.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        UInt32 GetDeviceWriteModes();

        /// <summary>
        /// Gets supported read modes.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        UInt32 GetDeviceReadModes();

        /// <summary>
        /// Gets maximum device read or write speed
        /// </summary>
        /// <param name="IsReadSpeed">If nonzero, read speed requested, else returns maximum write speed.</param>
        /// <returns>Maximum device speed.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TSpeed GetMaxSpeed(
                           [In]  Int32 IsReadSpeed);

        /// <summary>
        /// Gets the number of device supported read or write speed levels.
        /// </summary>
        /// <param name="IsReadSpeed">If nonzero, read speed requested, else returns supported write speed.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetSupportedSpeedsCount(
                                      [In]  Int32 IsReadSpeed);

        /// <summary>
        /// Gets the value of a supported read or write speed .
        /// </summary>
        /// <param name="IsReadSpeed">If nonzero, read speeds map requested, else returns write speeds map.</param>
        /// <param name="idx">Index of requested speed value</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TSpeed GetSupportedSpeed(
                                 [In]  Int32 IsReadSpeed, 
                                 [In]  Int32 idx);

        /// <summary>
        /// Gets a flag that indicates whether a device supports a buffer-underrun protection or not.
        /// </summary>
        /// <returns>If nonzero, device supports the buffer-underrun protection.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetBufUnderrunProtectionSupporting();
        
        /// <summary>
        /// Gets the current media code.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        DiskType GetDiskType();

        /// <summary>
        /// Gets the current device disk status.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TMediaDiskStatus GetDiskStatus();

        /// <summary>
        /// Gets a media type name.
        /// </summary>
        /// <returns>Media type name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetDiskTypeStr();

        /// <summary>
        /// Gets a simple media type name.
        /// </summary>
        /// <returns>Simple media type name.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetSimpleDiskTypeStr();
        
        /// <summary>
        /// Gets a disk file system type.
        /// </summary>
        /// <returns>Disk file system type.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TDiskFileSystem GetDiskFileSystem();
        
        /// <summary>
        /// Checks whether the disk is writable.
        /// </summary>
        /// <returns>If nonzero, a current disk is writable.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetDiskIsWritable();

        /// <summary>
        /// Checks whether the disk is blank.
        /// </summary>
        /// <returns>If nonzero, a current disk is blank.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetDiskIsBlank();

        /// <summary>
        /// Gets a current disk free space.
        /// </summary>
        /// <returns>Current disk free space in bytes.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int64 GetDiskFreespace();

        /// <summary>
        /// Checks whether a current disk is a CD or DVD drive.
        /// </summary>
        /// <returns>If nonzero, a disk is CD or DVD drive.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetDiskIsCD();

        /// <summary>
        /// Gets a current media sessions information.
        /// </summary>
        /// <returns>IMediaInfo object with media sessions information.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IMediaInfo GetMediaInfo();

        /// <summary>
        /// Gets a disk media codes.
        /// </summary>
        /// <returns>Disk media codes string.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetMediaCode();
    };
}
