using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Small helpers: opening links, checking names and addresses, and converting texts.
    /// </summary>
    public static class DSUtils
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Opens the address in the user's default browser.
        /// </summary>
        public static void GoUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        public static void GoUrl(Uri uri)
        {
            GoUrl(uri.AbsoluteUri);
        }

        /// <summary>
        /// Creates the folders of path and checks that the file there can be written, creating it
        /// if it is missing. With deleteCreatedFile a file created only for this check is removed
        /// again; an existing file is left as it was. Returns false when any step fails.
        /// </summary>
        public static bool TryCreateFolderAndFile(string path, bool deleteCreatedFile)
        {
            try
            {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                bool existed = File.Exists(path);
                using (new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                }
                if (deleteCreatedFile && !existed)
                    File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a zero-terminated UTF-16 text out of a fixed-size buffer of the engine.
        /// </summary>
        public static string GetStringFromUshortArray(ushort[] buffer)
        {
            if (buffer == null)
                return string.Empty;
            var text = new StringBuilder(buffer.Length);
            foreach (ushort character in buffer)
            {
                if (character == 0)
                    break;
                text.Append((char)character);
            }
            return text.ToString();
        }

        /// <summary>
        /// True for one "@" with a non-empty name before it and a dotted domain after it, and no
        /// spaces.
        /// </summary>
        public static bool CheckEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && EmailRegex.IsMatch(email);
        }

        /// <summary>
        /// True for a non-empty file or folder name without characters Windows forbids in names.
        /// </summary>
        public static bool IsFileFolderNameValid(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// The Base64 form of the text's UTF-8 bytes.
        /// </summary>
        public static string StrToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// The text whose UTF-8 bytes the Base64 string holds; the reverse of StrToBase64.
        /// </summary>
        public static string Base64ToStr(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
