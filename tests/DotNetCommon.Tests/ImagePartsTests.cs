/*
 * Checks how EngineHelper finds all files that make up one image, and how it finds the descriptor
 * file for a data file. Each case creates empty files in a fresh temp folder, since only their
 * names and presence matter. It then compares full paths and deletes the folder again.
 */
using System;
using System.IO;
using System.Linq;
using DotNetCommon.Tests.Stubs;
using DotNetCommon.Utils;
using Xunit;

namespace DotNetCommon.Tests
{
    public class ImagePartsTests
    {
        /// <summary>
        /// Numbered volumes are collected only while they continue without a gap. With a.md3 but no
        /// a.md2, the list ends at a.md1. The main file comes first, then the companion files in
        /// the order given.
        /// </summary>
        [Theory]
        [InlineData("a.mds", "a.mdf a.md0 a.md1 a.md3", "a.mds a.mdf a.md0 a.md1")]
        [InlineData("a.mdf", "a.mds", "a.mdf a.mds")]
        [InlineData("a.bin", "a.cue", "a.bin a.cue")]
        [InlineData("a.zip", "a.z01 a.z02", "a.zip a.z01 a.z02")]
        [InlineData("a.rar", "a.r00 a.r01 a.s00", "a.rar a.r00 a.r01 a.s00")]
        [InlineData("a.rar", "", "a.rar")]
        [InlineData("a.7z.001", "a.7z.002 a.7z.003", "a.7z.001 a.7z.002 a.7z.003")]
        [InlineData("a.b6t", "a.b6i a.b00 a.b01 a.b02 a.b03 a.b04 a.b05 a.b06 a.b07 a.b08 a.b09 a.b10",
            "a.b6t a.b6i a.b00 a.b01 a.b02 a.b03 a.b04 a.b05 a.b06 a.b07 a.b08 a.b09 a.b10")]
        public void ImagePartsAreFoundUpToTheFirstMissingVolume(string image, string others, string parts)
        {
            // An EngineStandIn with no image masks is installed, so no engine format list
            // contributes to the result.
            new EngineStandIn(new string[0]).Install();
            InFolder(image, others, folder =>
                Assert.Equal(parts.Split(' ').Select(p => Path.Combine(folder, p)),
                    EngineHelper.GetImagePartsFileNames(Path.Combine(folder, image))));
        }

        /// <summary>
        /// A data file maps to its descriptor when one is present beside it, as .bin to .cue or
        /// .md1 to .mds. With no descriptor, as for a.img, the file itself is returned.
        /// </summary>
        [Theory]
        [InlineData("a.bin", "a.cue", "a.cue")]
        [InlineData("a.md1", "a.mds", "a.mds")]
        [InlineData("a.b01", "a.b6t", "a.b6t")]
        [InlineData("a.img", "", "a.img")]
        public void DataFileLeadsToItsDescriptor(string image, string others, string descriptor)
        {
            InFolder(image, others, folder =>
                Assert.Equal(Path.Combine(folder, descriptor), EngineHelper.GetImageMetaFileName(Path.Combine(folder, image))));
        }

        /// <summary>
        /// Writes the image and each space-separated name in others as empty files. It runs the
        /// test with the folder path and removes the folder recursively even if the test fails.
        /// </summary>
        private static void InFolder(string image, string others, Action<string> test)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                // Empty entries are removed so an empty others string adds no file.
                foreach (var name in (image + " " + others).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    File.WriteAllText(Path.Combine(folder, name), "");
                test(folder);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
