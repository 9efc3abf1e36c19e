/*
 * Checks the file-dialog filter strings EngineHelper builds from the image and audio formats
 * EngineStandIn reports. DTLocalization is set to return "#" plus the id, so localized parts show
 * up as their ids. Each test sets that provider and installs its own engine, because both are
 * shared static state.
 */
using System.Collections.Generic;
using DotNetCommon.Tests.Stubs;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace DotNetCommon.Tests
{
    public class EngineHelperFilterTests
    {
        /// <summary>
        /// Each entry is "patterns|description". Only some of these kinds should reach a given
        /// filter.
        /// </summary>
        private static readonly string[] EngineImages =
        {
            "*.mds;*.mdf|Media Descriptor", "*.iso|Standard ISO", "*.vhd|Virtual Hard Disk", "*.wav;*.flac|Audio", "*.zip|Zip"
        };

        [Theory]
        [InlineData(ImagesType.AllDiscImagesExcludeAudio,
            "#5080|*.mds;*.mdf;*.iso|Media Descriptor(*.mds;*.mdf)|*.mds;*.mdf|Standard ISO(*.iso)|*.iso", "*.mds *.mdf *.iso")]
        [InlineData(ImagesType.VhdImages, "Virtual Hard Disk(*.vhd)|*.vhd", "*.vhd")]
        public void OpenImageFilterListsOnlyTheKindsShown(ImagesType type, string filter, string patterns)
        {
            // Showing ids instead of real text makes the expected filters independent of any
            // language resources.
            DTLocalization.StringProvider = id => "#" + id;
            new EngineStandIn(EngineImages).Install();
            // The list starts with a stale "*.old" entry. The later equality shows the call
            // replaces the list's contents with the shown patterns instead of appending.
            var masks = new List<string> { "*.old" };

            Assert.Equal(filter, EngineHelper.GetReadImageMask(type, masks));
            Assert.Equal(patterns.Split(' '), masks);
        }

        [Fact]
        public void AudioFilterStartsWithAllSupportedAndEndsWithAllFiles()
        {
            DTLocalization.StringProvider = id => "#" + id;
            new EngineStandIn(EngineImages, new[] { "*.wav|Wave", "*.flac|FLAC" }).Install();

            // The audio filter opens with an id for all supported patterns joined by semicolons.
            // Then come the formats, each as description, space, bracketed pattern. It closes with
            // a catch-all "*.*" entry under its own id.
            Assert.Equal("#4667 (*.wav;*.flac)|*.wav;*.flac|Wave (*.wav)|*.wav|FLAC (*.flac)|*.flac|#4042 (*.*)|*.*",
                EngineHelper.GetSupportedAudioMask());
        }
    }
}
