/*
 * Checks CueFile's parsing of cue sheets written to a throwaway file in the temp folder. The first
 * test covers album fields, per-track fields and index positions. The second covers a path with no
 * file and an empty file. Each test deletes its file in a finally block so a failed assertion
 * leaves nothing behind.
 */
using System.IO;
using DotNetCommon.Utils;
using Xunit;

namespace DotNetCommon.Tests
{
    public class CueFileTests
    {
        [Fact]
        public void ParsesAlbumTracksAndIndexes()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cue");
            // Track 02 has no FILE line of its own, so its sFile must come from the FILE line
            // above both tracks. Its PERFORMER line overrides the album performer for that track
            // only.
            File.WriteAllLines(path, new[]
            {
                "PERFORMER \"The Band\"",
                "TITLE \"The Album\"",
                "FILE \"album.wav\" WAVE",
                "  TRACK 01 AUDIO",
                "    TITLE \"First\"",
                "    INDEX 01 00:02:00",
                "  TRACK 02 AUDIO",
                "    TITLE \"Second\"",
                "    PERFORMER \"Guest\"",
                "    INDEX 00 01:02:03",
                "    INDEX 01 01:04:00",
            });
            try
            {
                var cue = new CueFile();
                Assert.True(cue.ParseCueFile(path));
                Assert.Equal("The Band", cue.GetPerformer());
                Assert.Equal("The Album", cue.GetTitle());
                Assert.Equal(2, cue.GetTracksCount());
                Assert.Equal("First", cue.GetTrackInfo(0).sTitle);
                // The INDEX 01 at 00:02:00 is 150 frames at 75 frames per second, yet nIndex1 is
                // expected to be 0: positions are counted from the first track's start.
                Assert.Equal(0, cue.GetTrackInfo(0).nIndex1);
                var second = cue.GetTrackInfo(1);
                Assert.Equal(2, second.nTrackId);
                Assert.Equal("Guest", second.sPerformer);
                Assert.Equal("album.wav", second.sFile);
                // At 75 frames per second, 01:02:03 is 62 × 75 + 3 = 4653 frames and 01:04:00 is
                // 4800. Less the 150 of track one's start, these are 4503 and 4650.
                Assert.Equal(4503, second.nIndex0);
                Assert.Equal(4650, second.nIndex1);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RejectsMissingAndEmptySheets()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cue");
            // The random name has not been written yet, so this call meets a missing file. The
            // empty file is created only afterwards.
            Assert.False(new CueFile().ParseCueFile(path));
            File.WriteAllText(path, "");
            try
            {
                Assert.False(new CueFile().ParseCueFile(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
