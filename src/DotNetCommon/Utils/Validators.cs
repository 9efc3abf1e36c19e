using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Checks of paths, sizes and labels entered on wizard pages. The int checks return 0 when the
    /// value passes and otherwise the translation id of the message to show.
    /// </summary>
    public static class Validators
    {
        private const int ID_INVALID_DESTINATION_PATH = 8511;
        private const int ID_IMAGE_NOT_FOUND = 8725;
        private const int ID_FILE_TOO_BIG_FOR_FAT32 = 8729;
        private const int ID_NOT_ENOUGH_SPACE = 4438;
        private const int ID_INVALID_LABEL = 8726;

        /// <summary>
        /// The largest file a FAT32 volume can hold, 4 GiB less one byte.
        /// </summary>
        private const long FAT32_MAX_FILE_SIZE = 4294967295;

        public static readonly Regex NumericRegex = new Regex(@"^[0-9]+$");

        /// <summary>
        /// Characters Windows does not allow in a volume label.
        /// </summary>
        private static readonly char[] LabelInvalidChars = { '*', '?', '/', '\\', '|', '.', ',', ';', ':', '+', '=', '[', ']', '<', '>', '"' };

        /// <summary>
        /// Success (null) for a non-empty run of digits.
        /// </summary>
        public static ValidationResult ValidateNumeric(string value)
        {
            if (value != null && NumericRegex.IsMatch(value))
                return ValidationResult.Success;
            return new ValidationResult("Not a number");
        }

        /// <summary>
        /// A file to be written: a full path with a file name, valid characters, and not the name of
        /// an existing folder. A missing folder passes; the pages create it before writing.
        /// </summary>
        public static int ValidateDestinationImagePath(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path) || !Path.IsPathRooted(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                    return ID_INVALID_DESTINATION_PATH;
                var fileName = Path.GetFileName(path);
                var directory = Path.GetDirectoryName(path);
                if (!DSUtils.IsFileFolderNameValid(fileName)
                    || string.IsNullOrEmpty(directory) || Directory.Exists(path))
                    return ID_INVALID_DESTINATION_PATH;
            }
            catch (Exception)
            {
                return ID_INVALID_DESTINATION_PATH;
            }
            return 0;
        }

        public static int ValidateExistingImagePath(string path)
        {
            try
            {
                return File.Exists(path) ? 0 : ID_IMAGE_NOT_FOUND;
            }
            catch (Exception)
            {
                return ID_IMAGE_NOT_FOUND;
            }
        }

        /// <summary>
        /// Refuses a file larger than FAT32 allows when the destination volume is FAT32.
        /// </summary>
        public static int ValidateFat32DestinationImageSize(string path, long size)
        {
            var drive = GetDrive(path);
            if (drive != null && drive.IsReady && string.Equals(drive.DriveFormat, "FAT32", StringComparison.OrdinalIgnoreCase)
                && size > FAT32_MAX_FILE_SIZE)
                return ID_FILE_TOO_BIG_FOR_FAT32;
            return 0;
        }

        /// <summary>
        /// Refuses a size that does not fit into the free space of the destination volume. A path
        /// whose volume cannot be read is not refused here; the path check reports it.
        /// </summary>
        public static int ValidateDestinationPartitionAvailiableSpace(string path, long size)
        {
            var drive = GetDrive(path);
            if (drive != null && drive.IsReady && drive.AvailableFreeSpace < size)
                return ID_NOT_ENOUGH_SPACE;
            return 0;
        }

        public static int ValidateVHDLabel(string label)
        {
            if (!string.IsNullOrEmpty(label) && label.IndexOfAny(LabelInvalidChars) >= 0)
                return ID_INVALID_LABEL;
            return 0;
        }

        /// <summary>
        /// True for an existing file whose name matches one of the open-dialog masks of the given
        /// kind of image.
        /// </summary>
        public static bool ValidateDragNDropImage(string path, ImagesType imagesType)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            var masks = new List<string>();
            EngineHelper.GetReadImageMask(imagesType, masks);
            var fileName = Path.GetFileName(path);
            return masks.Any(mask => MaskToRegex(mask).IsMatch(fileName));
        }

        private static Regex MaskToRegex(string mask)
        {
            return new Regex("^" + Regex.Escape(mask.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
        }

        private static DriveInfo GetDrive(string path)
        {
            try
            {
                var root = Path.GetPathRoot(path);
                return string.IsNullOrEmpty(root) ? null : new DriveInfo(root);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
