namespace EngineLib {
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IPhysicalDevice Interface
    /// 
    /// A physical drive as the engine sees it (CD/DVD/BD drive or storage device). The program
    /// also implements it for USB drives, so the engine's parameter objects can be handed either.
    /// </summary>
    [
        ComImport,
        Guid("48E32C91-FC02-48D2-A001-13F70C61452D"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        TypeIdentifier
    ]
    public interface IPhysicalDevice {
        /// <summary>
        /// Gets the device characteristics and the current media.
        /// </summary>
        /// <param name="pSkipMediaInfo">If nonzero, the media information is not read.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IDeviceInfo GetDeviceInfo(
                                  [In]  Int32 pSkipMediaInfo);

        /// <summary>
        /// Gets the device identifier, stable between two device list reads.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetDeviceId();

        /// <summary>
        /// Reads the device information again.
        /// </summary>
        /// <param name="pForce">If nonzero, the information is read even when it is up to date.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void RefreshDeviceInfo(
                               [In]  Int32 pForce);

        /// <summary>
        /// Gets the system name of the device.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetSysName();

        /// <summary>
        /// Gets whether the device is empty, holds a media or is ejected.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TypeDeviceState GetState();

        /// <summary>
        /// Gets the identifier the device events report.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetId();

        /// <summary>
        /// Gets the drive letter as a single ASCII character.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        SByte GetLetter();

        /// <summary>
        /// Gets vendor name.
        /// </summary>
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
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetRevision();

        /// <summary>
        /// Gets the volume name.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetVolumeName();

        /// <summary>
        /// Gets the SCSI target id.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetTargetId();

        /// <summary>
        /// Gets the SCSI port number.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetPortNumber();

        /// <summary>
        /// Gets the SCSI path id.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetPathId();

        /// <summary>
        /// Gets the SCSI logical unit number.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 GetLun();

        /// <summary>
        /// Gets the symbolic links of the device.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.Interface)
        ]
        IStringList GetSymLinks();

        /// <summary>
        /// Gets the label of the current media.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetMediaLabel();

        /// <summary>
        /// Gets whether the device is physical or a virtual device, and of which kind.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        TDeviceTypes GetType();

        /// <summary>
        /// Gets the name of the device driver.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        [
            return: MarshalAs(UnmanagedType.BStr)
        ]
        String GetDriverName();

        /// <summary>
        /// Checks whether the device has a SCSI address.
        /// </summary>
        /// <returns>If nonzero, the SCSI address members are meaningful.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 HasSCSIAddress();

        /// <summary>
        /// Ejects the media.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void Eject();

        /// <summary>
        /// Loads (closes the tray of) the device.
        /// </summary>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void Load();

        /// <summary>
        /// Checks whether the device information is up to date.
        /// </summary>
        /// <returns>If nonzero, no refresh is needed.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 IsDeviceInfoUpToDate();

        /// <summary>
        /// Gets the icon of the media's autorun.
        /// </summary>
        /// <param name="phIcon">Icon handle.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void RetrieveAutorunIcon(
                                 out  IntPtr phIcon);

        /// <summary>
        /// Checks whether the device is a physical ATAPI drive.
        /// </summary>
        /// <returns>1 for a physical ATAPI drive.</returns>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        Int32 IsPhysicalATAPIDevice();
    };
}
