using System;
using DotNetCommon.Tests.Stubs;
using EngineLib;
using Xunit;

namespace DotNetCommon.Tests
{
    public class LicenseInfoTests
    {
        [Fact]
        public void RefusedOrUnfinishedCheckIsNotClean()
        {
            var engine = new EngineStandIn(new string[0]);
            engine.Install();
            engine.CheckActivation(TCheckType.Regular, out TCheckingResultInfo refused);
            var warning = refused;
            warning.IsSuccessResult = 1;
            warning.Result = TLicenseCheckingResult.lcrTrialWarning;

            Assert.False(IsClean(refused));
            Assert.False(IsClean(warning));
        }

        /// <summary>
        /// LicenseInfo is internal to DotNetCommon; this is what LicenseManager does with a result.
        /// </summary>
        private static bool IsClean(TCheckingResultInfo result)
        {
            var type = typeof(DotNetCommon.License.LicenseManager).Assembly.GetType("DotNetCommon.License.LicenseInfo");
            var info = Activator.CreateInstance(type, true);
            type.GetMethod("GetLicenseInfo").Invoke(info, new object[] { result });
            return (bool)type.GetMethod("IsCheckActivationClean").Invoke(info, null);
        }
    }
}
