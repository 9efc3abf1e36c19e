/*
 * Computes a drive's size in bytes from its geometry, using the Win32 drive-geometry control code,
 * so no file system is needed on the volume. GetUnformattedDeviceTotalSize opens the volume device
 * by letter and has DeviceIoControl fill a native buffer. It then copies that buffer into
 * DiskGeometry and multiplies cylinders, tracks, sectors and bytes per sector. Any failure is
 * written to the trace and the result is 0.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    class UnformattedDiskHelper
    {
        /// <summary>
        /// The field order and widths follow the native geometry layout: one 64-bit cylinder count,
        /// then four 32-bit values, 24 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)] //Muss sequential sein
        internal struct DiskGeometry
        {
            public Int64 Cylinders;
            public Int32 MediaType;
            public Int32 TracksPerCylinder;
            public Int32 SectorsPerTrack;
            public Int32 BytesPerSector;
        }

        internal static class NativeMethods
        {
            /// <summary>
            /// Only read access is requested. The share flags let the open proceed alongside other
            /// handles on the volume.
            /// </summary>
            internal const UInt32 FileAccessGenericRead = 0x80000000;
            internal const UInt32 FileShareWrite = 0x00000002;
            internal const UInt32 FileShareRead = 0x00000001;
            internal const UInt32 CreationDispositionOpenExisting = 3;
            /// <summary>
            /// Control code for reading drive geometry. It takes no input buffer, which is why the
            /// call below passes a zero pointer and a size of 0.
            /// </summary>
            internal const UInt32 IoCtlDiskGetDriveGeometry = 0x70000;
            
            [DllImport("Kernel32.dll", EntryPoint = "CreateFile", SetLastError = true, CharSet = CharSet.Auto)]
            public static extern SafeFileHandle CreateFile(
                string fileName,
                UInt32 fileAccess,
                UInt32 fileShare,
                IntPtr securityAttributes,
                UInt32 creationDisposition,
                UInt32 flags,
                IntPtr template);

            [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
            public static extern Int32 DeviceIoControl(
                SafeFileHandle device,
                UInt32 controlCode,
                IntPtr inBuffer,
                UInt32 inBufferSize,
                IntPtr outBuffer,
                UInt32 outBufferSize,
                ref UInt32 bytesReturned,
                IntPtr overlapped);
        };

        public static Int64 GetUnformattedDeviceTotalSize(char letter)
        {
            Int64 totalSize = 0;
            // The \\.\X: form opens the volume device itself, not a file on it.
            SafeFileHandle safeHandle = NativeMethods.CreateFile(@"\\.\" + letter + ":", NativeMethods.FileAccessGenericRead, NativeMethods.FileShareRead | NativeMethods.FileShareWrite,
                                                                 IntPtr.Zero, NativeMethods.CreationDispositionOpenExisting, 0, IntPtr.Zero);
            if (safeHandle.IsInvalid)
            {
                // GetLastWin32Error is meaningful here because the CreateFile import sets
                // SetLastError.
                Tracer.TraceWrite("CreateFile failed with error: " + Marshal.GetLastWin32Error(), false);
                return totalSize;
            }

            // The buffer size comes from the managed layout, 24 bytes, so it matches the size
            // handed to DeviceIoControl.
            Int32 size = Marshal.SizeOf(typeof(DiskGeometry));
            IntPtr geometryPtr = Marshal.AllocHGlobal(size);

            UInt32 bytesReturned = 0;
            if (NativeMethods.DeviceIoControl(
                       safeHandle, // handle to device
                                NativeMethods.IoCtlDiskGetDriveGeometry, // dwIoControlCode
                                IntPtr.Zero, // lpInBuffer
                                0, // nInBufferSize
                                geometryPtr, // output buffer
                                (UInt32)size, // size of output buffer
                                ref bytesReturned, // number of bytes returned
                                IntPtr.Zero) == 0) // OVERLAPPED structure
            {
                Tracer.TraceWrite("DeviceIoControl failed with error: " + Marshal.GetLastWin32Error(), false);
                // The handle is released on this failure path too, and the result stays 0.
                safeHandle.Dispose();
                return totalSize;
            }

            safeHandle.Dispose();

            // The native buffer is copied into the managed struct before the buffer is freed on
            // the next step.
            DiskGeometry disk = (DiskGeometry)Marshal.PtrToStructure(
                        geometryPtr, typeof(DiskGeometry));

            Marshal.FreeHGlobal(geometryPtr);

            // Casting the first factor to Int64 makes every multiplication 64-bit. For example,
            // 255 tracks, 63 sectors and 512 bytes give 8,225,280 bytes per cylinder, and 1,000
            // cylinders give 8,225,280,000 bytes, which is beyond the Int32 range.
            Int64 bytesPerCylinder = (Int64)disk.TracksPerCylinder * disk.SectorsPerTrack * disk.BytesPerSector;
            totalSize = disk.Cylinders * bytesPerCylinder;
            return totalSize;
        }
    }
}
