/*
 * Checks Validators, which return 0 for an accepted value and a nonzero code for a rejected one,
 * plus a drag-and-drop check that returns a bool. Paths live in the temp folder, and the
 * drag-and-drop case also installs an EngineStandIn with two format masks.
 */
using System.IO;
using DotNetCommon.Tests.Stubs;
using DotNetCommon.Utils;
using Xunit;

namespace DotNetCommon.Tests
{
    public class ValidatorsTests
    {
        [Fact]
        public void DestinationNeedsAFileNameAndMayBeInANewFolder()
        {
            var folder = Path.GetTempPath();
            // A full path to a file in an existing folder is accepted.
            Assert.Equal(0, Validators.ValidateDestinationImagePath(Path.Combine(folder, "new.iso")));
            // A bare file name with no folder is rejected.
            Assert.Equal(8511, Validators.ValidateDestinationImagePath("new.iso"));
            // A random folder that does not exist yet is accepted, so the check does not require
            // the folder to exist.
            Assert.Equal(0, Validators.ValidateDestinationImagePath(Path.Combine(folder, Path.GetRandomFileName(), "new.iso")));
            // GetTempPath ends with a separator, so this path names a folder with no file name and
            // is rejected.
            Assert.Equal(8511, Validators.ValidateDestinationImagePath(folder));
        }

        [Fact]
        public void SizeMustFitTheFreeSpaceOfTheVolume()
        {
            var path = Path.Combine(Path.GetTempPath(), "new.iso");
            Assert.Equal(0, Validators.ValidateDestinationPartitionAvailiableSpace(path, 1));
            // One byte always fits, while long.MaxValue exceeds any volume's free space and is
            // rejected with its own code.
            Assert.Equal(4438, Validators.ValidateDestinationPartitionAvailiableSpace(path, long.MaxValue));
        }

        [Fact]
        public void LabelRefusesCharactersWindowsForbids()
        {
            Assert.Equal(0, Validators.ValidateVHDLabel("Backup 2"));
            // A space is allowed in a label, but a dot is rejected.
            Assert.Equal(8726, Validators.ValidateVHDLabel("Backup.2"));
        }

        [Fact]
        public void DroppedFileMustExistAndMatchAShownFormat()
        {
            // Only these two formats are listed, so whether a file is accepted depends on which of
            // them the image type allows.
            new EngineStandIn(new[] { "*.mds;*.mdf|Media Descriptor", "*.vhd|Virtual Hard Disk" }).Install();
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "game.MDF"), "");
                File.WriteAllText(Path.Combine(folder, "disk.vhd"), "");
                // The upper-case ".MDF" still matches "*.mdf", so the match ignores case.
                Assert.True(Validators.ValidateDragNDropImage(Path.Combine(folder, "game.MDF"), ImagesType.AllDiscImages));
                // The VHD file exists but is not a disc image format, so it is refused. The
                // missing "gone.mds" is refused even though its extension would match.
                Assert.False(Validators.ValidateDragNDropImage(Path.Combine(folder, "disk.vhd"), ImagesType.AllDiscImages));
                Assert.False(Validators.ValidateDragNDropImage(Path.Combine(folder, "gone.mds"), ImagesType.AllDiscImages));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
