/*
 * Checks how UsbInfo presents a drive through the engine's device interfaces. It uses the real
 * volume of the temp folder, and every engine call goes through the reflection helper below.
 */
using System.IO;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using Xunit;

namespace DotNetCommon.Tests
{
    public class UsbInfoTests
    {
        [Fact]
        public void EngineSeesTheDriveAsUsedMediaOfItsSize()
        {
            // The drive of the temp folder is used because it surely exists on any test machine.
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetTempPath()));
            var usb = new UsbInfo(new USBDevice(drive) { FriendlyName = "Stick" });

            var deviceInfo = Call(usb, "IPhysicalDevice", "GetDeviceInfo", 0);
            Assert.Equal("Stick", Call(deviceInfo, "IDeviceInfo", "GetDiskTypeStr"));
            Assert.Equal(0, Call(deviceInfo, "IDeviceInfo", "GetDiskIsBlank"));
            // The media size is the used space, total minus free, not the drive's capacity.
            Assert.Equal(drive.TotalSize - drive.AvailableFreeSpace,
                Call(Call(deviceInfo, "IDeviceInfo", "GetMediaInfo"), "IMediaInfo", "GetSize"));
            // A UsbInfo made directly from a DriveInfo, with no friendly name, reports "USB
            // Unknown" as its disk type.
            Assert.Equal("USB Unknown", Call(Call(new UsbInfo(drive), "IPhysicalDevice", "GetDeviceInfo", 0), "IDeviceInfo", "GetDiskTypeStr"));
        }

        /// <summary>
        /// The engine interfaces are embedded interop types of DotNetCommon, so they are called
        /// through reflection.
        /// </summary>
        private static object Call(object target, string engineInterface, string method, params object[] args) =>
            typeof(EngineHelper).Assembly.GetType("EngineLib." + engineInterface).GetMethod(method).Invoke(target, args);
    }
}
