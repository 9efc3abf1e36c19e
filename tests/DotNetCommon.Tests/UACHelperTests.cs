using System;
using JalraLia.NET.Common.AdminRightsFeatures;
using Xunit;

namespace DotNetCommon.Tests
{
    public class UACHelperTests
    {
        [Fact]
        public void VersionChecksAreFalseOffWindows()
        {
            // Another system's version number (a Linux kernel 6.x, say) must not pass as Windows 8.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return;
            Assert.False(UACHelper.IsWindows8OrHigher());
            Assert.False(UACHelper.IsWindows10OrHigher());
            Assert.False(UACHelper.IsUACTurnedOn());
        }
    }
}
