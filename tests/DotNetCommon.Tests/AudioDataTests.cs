/*
 * Checks the BeginEdit/EndEdit/CancelEdit cycle of AudioData: which properties a cancel rolls
 * back, and that ending or cancelling with no edit open is ignored.
 */
using DotNetCommon.ViewModel.Wizards.Pages;
using Xunit;

namespace DotNetCommon.Tests
{
    public class AudioDataTests
    {
        [Fact]
        public void CancelEditRestoresTheEditedColumnsOnly()
        {
            var track = new AudioData { Index = 1, Name = "Intro", Author = "Band", Pause = "2", Duration = "03:10" };
            track.BeginEdit();
            track.Index = 5;
            track.Name = "Outro";
            track.Author = "Guest";
            track.Pause = "0";
            track.Duration = "04:00";
            track.CancelEdit();

            // Duration keeps 04:00 because it is not among the columns a cancel restores, and
            // IsEditMode is expected to be false once the edit closes.
            Assert.Equal(new object[] { 1, "Intro", "Band", "2", "04:00", false },
                new object[] { track.Index, track.Name, track.Author, track.Pause, track.Duration, track.IsEditMode });
        }

        [Fact]
        public void EndOrCancelWithoutAnOpenEditChangesNothing()
        {
            var track = new AudioData { Index = 1, Name = "Intro", Author = "Band", Pause = "2" };
            // No edit is open yet, so this EndEdit must change nothing.
            track.EndEdit();
            track.BeginEdit();
            track.Name = "Outro";
            track.EndEdit();
            // The edit was already ended, so this CancelEdit must not turn the name back to Intro.
            track.CancelEdit();

            Assert.Equal(new object[] { 1, "Outro", "Band", "2" },
                new object[] { track.Index, track.Name, track.Author, track.Pause });
        }
    }
}
