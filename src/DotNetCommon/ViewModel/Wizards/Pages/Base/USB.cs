/*
 * Wraps a System.IO.DriveInfo for a removable drive and adapts it to the engine library's device
 * interfaces. USBDevice passes drive properties through when the drive is ready. Otherwise it
 * falls back to caller-set sizes and fixed strings, so a drive that isn't ready can still be
 * listed. UsbInfo implements IPhysicalDevice on top of that. GetDeviceInfo returns a nested
 * UsbDeviceInfo, and its GetMediaInfo returns a UsbMediaInfo. Both read back into the same
 * UsbInfo, so every size they report comes from the DriveInfo at the time of the call.
 */
using System;
using System.IO;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    // base class that provides properties for underlying DriveInfo object for querying information
    public class USBDevice
    {
        /// <summary>
        /// protected internal, so the UsbInfo copy constructor can take the DriveInfo of another
        /// USBDevice instance.
        /// </summary>
        protected internal readonly DriveInfo DriveInfo;

        /// <summary>
        /// Fallback values the size properties return while the drive is not ready. They stay 0
        /// unless a caller sets them.
        /// </summary>
        public long NotReadyAvailableFreeSpace;
        public long NotReadyTotalFreeSpace;
        public long NotReadyTotalSize;

        public long AvailableFreeSpace
        {
            get
            {
                // IsReady is checked first because DriveInfo throws IOException for space, format
                // and label queries on a drive that is not ready.
                if (DriveInfo.IsReady)
                {
                    return DriveInfo.AvailableFreeSpace;
                }
                return NotReadyAvailableFreeSpace;
            }
        }

        public string DriveFormat
        {
            get
            {
                if (DriveInfo.IsReady)
                {
                    return DriveInfo.DriveFormat;
                }
                // A drive that is not ready reports "RAW" instead of a file system name.
                return "RAW";
            }
        }

        public DriveType DriveType
        {
            get { return DriveInfo.DriveType; }
        }

        public bool IsReady
        {
            get { return DriveInfo.IsReady; }
        }

        public string Name
        {
            get { return DriveInfo.Name; }
        }

        public DirectoryInfo RootDirectory
        {
            get { return DriveInfo.RootDirectory; }
        }

        public long TotalFreeSpace
        {
            get
            {
                if (DriveInfo.IsReady)
                {
                    return DriveInfo.TotalFreeSpace;
                }
                return NotReadyTotalFreeSpace;
            }
        }

        public long TotalSize
        {
            get
            {
                if (DriveInfo.IsReady)
                {
                    return DriveInfo.TotalSize;
                }
                return NotReadyTotalSize;
            }
        }

        public string VolumeLabel
        {
            get
            {
                if (DriveInfo.IsReady)
                {
                    return DriveInfo.VolumeLabel;
                }
                // A drive that is not ready reports "Unformatted" instead of a label.
                return "Unformatted";
            }
        }

        public char Letter
        {
            // The first character of the root path, for example 'E' from "E:\".
            get { return RootDirectory.FullName[0]; }
        }

        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string FriendlyName { get; set; }
        public bool GPT { get; set; }
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// FriendlyName is left unset and stays null, which makes GetDiskTypeStr fall back to "USB
        /// Unknown".
        /// </summary>
        public USBDevice(DriveInfo driveInfo)
        {

            DeviceName = null;
            Id = null;
            GPT = false;
            IsReadOnly = false;

            DriveInfo = driveInfo;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class UsbInfo : USBDevice, IPhysicalDevice
    {
        public UsbInfo(DriveInfo driveInfo) : base(driveInfo)
        {

        }

        /// <summary>
        /// Shares the same DriveInfo and copies only the three identity strings. GPT, IsReadOnly
        /// and the NotReady fallbacks start at their defaults.
        /// </summary>
        public UsbInfo(USBDevice usbDevice) : base(usbDevice.DriveInfo)
        {
            DeviceName = usbDevice.DeviceName;
            Id = usbDevice.Id;
            FriendlyName = usbDevice.FriendlyName;
        }

        class UsbDeviceInfo : IDeviceInfo
        {

            /// <summary>
            /// Internal so UsbMediaInfo can reach the wrapped UsbInfo through this object.
            /// </summary>
            internal UsbInfo _usbInfo;

            public UsbDeviceInfo(UsbInfo usbInfo)
            {
                _usbInfo = usbInfo;
            }

            public long GetDiskFreespace()
            {
                // Uses TotalFreeSpace, which ignores per-user quotas, unlike AvailableFreeSpace.
                return _usbInfo.TotalFreeSpace;
            }

            /// <summary>
            /// Here 1 marks a drive as blank when all of its space is free. Any used byte gives 0.
            /// </summary>
            public int GetDiskIsBlank()
            {
                // A drive that is not ready with both fallbacks at 0 compares 0 == 0 and is
                // reported blank.
                return _usbInfo.TotalSize == _usbInfo.TotalFreeSpace ? 1 : 0;
            }

            public int GetDiskIsWritable()
            {
                // Reports 1 unconditionally.
                return 1;
            }

            public IMediaInfo GetMediaInfo()
            {
                // A new media object on each call, reading live values through this adapter.
                return new UsbMediaInfo(this);
            }

            public DiskType GetDiskType()
            {
                return DiskType.dtUNKNOWN;
            }

            public string GetDiskTypeStr()
            {
                return _usbInfo.FriendlyName != null ? _usbInfo.FriendlyName : "USB Unknown";
            }

            public TDiskFileSystem GetDiskFileSystem()
            {
                return new TDiskFileSystem();
            }

            public int GetSupportedSpeedsCount(int IsReadSpeed)
            {
                // Reports one supported speed. GetSupportedSpeed returns a default TSpeed for any
                // index and direction.
                return 1;
            }

            public TSpeed GetSupportedSpeed(int IsReadSpeed, int idx)
            {
                return new TSpeed();
            }

            public TMediaDiskStatus GetDiskStatus()
            {
                throw new NotImplementedException();
            }

            public int GetBufUnderrunProtectionSupporting()
            {
                throw new NotImplementedException();
            }

            public string GetVendor()
            {
                throw new NotImplementedException();
            }

            public string GetModel()
            {
                throw new NotImplementedException();
            }

            public string GetRevision()
            {
                throw new NotImplementedException();
            }

            public uint GetBufferSizeInBytes()
            {
                throw new NotImplementedException();
            }

            public uint GetDeviceReadFormats()
            {
                throw new NotImplementedException();
            }

            public uint GetDeviceReadModes()
            {
                throw new NotImplementedException();
            }

            public uint GetDeviceWriteFormats()
            {
                throw new NotImplementedException();
            }

            public uint GetDeviceWriteModes()
            {
                throw new NotImplementedException();
            }

            public int GetDiskIsCD()
            {
                throw new NotImplementedException();
            }

            public TSpeed GetMaxSpeed(int IsReadSpeed)
            {
                throw new NotImplementedException();
            }

            public string GetMediaCode()
            {
                throw new NotImplementedException();
            }

            public string GetSimpleDiskTypeStr()
            {
                throw new NotImplementedException();
            }
        }

        class UsbMediaInfo : IMediaInfo
        {
            private UsbDeviceInfo _usbDeviceInfo;

            public UsbMediaInfo(UsbDeviceInfo usbDeviceInfo)
            {
                _usbDeviceInfo = usbDeviceInfo;
            }

            public long GetSize()
            {
                // Used space is total size minus available free space. For example, a
                // 16,000,000,000-byte drive with 6,000,000,000 bytes available gives
                // 10,000,000,000.
                return _usbDeviceInfo._usbInfo.TotalSize - _usbDeviceInfo._usbInfo.AvailableFreeSpace;
            }

            public int GetAudioLen()
            {
                // A USB drive carries no audio tracks and is not a CD, so these report 0.
                return 0;
            }

            public int GetTracksNum()
            {
                return 0;
            }

            public int GetIsCD()
            {
                return 0;
            }

            public void GetMediaId(out string pbsMediaId)
            {
                throw new NotImplementedException();
            }

            public long GetSectorsNum()
            {
                throw new NotImplementedException();
            }

            public long GetSessionsNum()
            {
                throw new NotImplementedException();
            }

            public TTrackInfo GetTrack(int idx, int bCopyStrData)
            {
                throw new NotImplementedException();
            }

            public MediaType GetType()
            {
                throw new NotImplementedException();
            }

            public string GetTypeStr()
            {
                throw new NotImplementedException();
            }
        }

        public IDeviceInfo GetDeviceInfo(int pSkipMediaInfo)
        {
            // pSkipMediaInfo is not used, and each call builds a new adapter over this instance.
            return new UsbDeviceInfo(this);
        }

        public string GetDeviceId()
        {
            return Id;
        }

        /// <summary>
        /// Does nothing, since the values are read from DriveInfo on each access.
        /// </summary>
        public void RefreshDeviceInfo(int pForce)
        {

        }

        public string GetSysName()
        {
            return Name;
        }

        public TypeDeviceState GetState()
        {
            // Reports media present whether or not the drive is ready.
            return TypeDeviceState.vdsMediaPresent;
        }

        public string GetId()
        {
            return Id;
        }

        public sbyte GetLetter()
        {
            // Narrows the drive letter to a signed byte. ASCII letters (A = 65) fit below 127.
            return (sbyte)Letter;
        }

        public string GetVendor()
        {
            return "";
        }

        public string GetModel()
        {
            return "";
        }

        public string GetRevision()
        {
            throw new NotImplementedException();
        }

        public string GetVolumeName()
        {
            throw new NotImplementedException();
        }

        public int GetTargetId()
        {
            throw new NotImplementedException();
        }

        public int GetPortNumber()
        {
            throw new NotImplementedException();
        }

        public int GetPathId()
        {
            throw new NotImplementedException();
        }

        public int GetLun()
        {
            throw new NotImplementedException();
        }

        public IStringList GetSymLinks()
        {
            throw new NotImplementedException();
        }

        public string GetMediaLabel()
        {
            throw new NotImplementedException();
        }

        public TDeviceTypes GetType()
        {
            throw new NotImplementedException();
        }

        public string GetDriverName()
        {
            throw new NotImplementedException();
        }

        public int HasSCSIAddress()
        {
            throw new NotImplementedException();
        }

        public void Eject()
        {
            throw new NotImplementedException();
        }

        public void Load()
        {
            throw new NotImplementedException();
        }

        public int IsDeviceInfoUpToDate()
        {
            throw new NotImplementedException();
        }

        public void RetrieveAutorunIcon(out IntPtr phIcon)
        {
            throw new NotImplementedException();
        }

        public int IsPhysicalATAPIDevice()
        {
            throw new NotImplementedException();
        }
    }
}
