/*
 * Checks EngineHelper's text formatting of sizes and durations and its handling of file names and
 * extensions. Sizes are checked through both the long and ulong overloads wherever the value fits.
 * Localized unit names are replaced by their ids.
 */
using System.Globalization;
using System.IO;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace DotNetCommon.Tests
{
    public class EngineHelperFormatTests
    {
        /// <summary>
        /// Worked cases: 1536 / 1024 = 1.5 and 51712 / 1024 = 50.5. 123456789 / 1024² ≈ 117.74 is
        /// shown as 117, so once three digits are used the fraction is cut, not rounded.
        /// 5497558138880 / 1024³ = 5120 stays in the last unit even with four digits. A negative
        /// size keeps its sign.
        /// </summary>
        [Theory]
        [InlineData(0L, "0 #10546")]
        [InlineData(1536L, "1.5 #4105")]
        [InlineData(51712L, "50.5 #4105")]
        [InlineData(123456789L, "117 #4106")]
        [InlineData(-1536L, "-1.5 #4105")]
        [InlineData(5497558138880L, "5120 #4107")]
        public void FileSizeKeepsThreeDigitsInTheLargestUnitUpToGigabytes(long size, string text)
        {
            // The invariant culture fixes the decimal separator as a dot, so "1.5" matches on any
            // machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            DTLocalization.StringProvider = id => "#" + id;

            Assert.Equal(text, EngineHelper.GetFileSizeString(size));
            // The ulong overload cannot take a negative value, so only non-negative sizes are cast
            // and compared.
            if (size >= 0)
                Assert.Equal(text, EngineHelper.GetFileSizeString((ulong)size));
        }

        [Theory]
        [InlineData(65L, "01:05")]
        [InlineData(3725L, "01:02:05")]
        public void TimeShowsHoursOnlyFromOneHour(long seconds, string text)
        {
            // 3725 seconds is 1 h 2 min 5 s. 65 seconds is below an hour, so only minutes and
            // seconds appear.
            Assert.Equal(text, EngineHelper.FormatTime(seconds));
        }

        [Theory]
        [InlineData(@"C:\Images\disk(3).iso", "disk.iso", 3, "disk")]
        [InlineData("disk(a).iso", "disk(a).iso", -1, "disk(a)")]
        [InlineData("disk(3)x.iso", "disk(3)x.iso", 3, "disk(3)x")]
        [InlineData("(2).iso", ".iso", 2, "(2)")]
        public void NumberInBracesIsTakenOffOnlyBeforeTheExtension(string path, string withoutNumber, int number, string catalogName)
        {
            // The folder part of the path is dropped from the result, and a "(n)" is removed only
            // when it sits right before the extension. In "disk(3)x.iso" the number is still read
            // as 3 but the name is left whole.
            Assert.Equal(withoutNumber, EngineHelper.GetFileNameWithoutNumerationInBraces(path));
            Assert.Equal(number, EngineHelper.GetFileNameNumerationfromBraces(path));
            // Where removing the number would leave an empty name, as with "(2).iso", the name
            // keeps the bracketed number.
            Assert.Equal(catalogName, EngineHelper.GetDesiredICNameFromPath(path));
        }

        [Fact]
        public void ExtensionIsReplacedOrMadeFromNothing()
        {
            // An empty path still gets the dot and the new extension; a path with an extension has
            // it replaced and keeps its folder.
            Assert.Equal(".iso", EngineHelper.AddChangeExtension("", "iso"));
            Assert.Equal(Path.Combine("Images", "disk.iso"), EngineHelper.AddChangeExtension(Path.Combine("Images", "disk.mds"), "iso"));
        }
    }
}
