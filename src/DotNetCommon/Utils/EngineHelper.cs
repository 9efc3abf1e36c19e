/*
 * Static helpers around a native disc-imaging engine, which is reached through the lazily created
 * DaemonEngine property, plus path, extension and formatting utilities. The engine-backed methods
 * read the engine's lists of supported image and audio types to build file-dialog filter strings.
 * They also inspect image media for audio tracks or extra sessions, and look up or add entries in
 * the image catalog. The path helpers work out which companion files belong to a multi-file image,
 * which descriptor file stands for it, and which file or folder names are still free, mostly by
 * probing numbered neighbours with File.Exists. The only shared state is the cached engine
 * interface; the other methods keep no state, apart from the file system effects of the create,
 * copy and delete helpers.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using JalraLia.NET.Common.Localization;
using System.Windows;
using EngineLib;
using System.Management;
using System.Reflection;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    public static class EngineHelper
    {
        /// <summary>
        /// Cached engine interface. It stays null until DaemonEngine is first read, and GetDTEngine
        /// fills it in place through its ref parameter.
        /// </summary>
        static private IDaemonProEngine _daemonEngine = null;

        /// <summary>
        /// Native export that writes the engine interface into the ref argument; this class never
        /// uses the pointer it returns.
        /// </summary>
        [DllImport("engine.dll")]
        private static extern IntPtr GetDTEngine(ref IDaemonProEngine pDaemonEngine);

        /// <summary>
        /// Native open-file dialog that hands back an unmanaged array of string pointers and their
        /// count. MarshalUnmananagedStrArray2ManagedStrArray converts that array to managed strings
        /// and frees it.
        /// </summary>
        [DllImport("DTCommonRes.dll", CharSet = CharSet.Auto)]
        static extern void ShowFileDialogEx(
            string lpszTitle, string lpszFilter, out IntPtr UnmanagedStringArray, out int iStringsCountReceiver);

        /// <summary>
        /// Every engine call in this class goes through this property, so the first read creates
        /// the interface.
        /// </summary>
        public static IDaemonProEngine DaemonEngine
        {
            get
            {
                if (_daemonEngine == null)
                {
                    // If the native call leaves the field null, the property returns null and
                    // tries again on the next read.
                    GetDTEngine(ref _daemonEngine);
                }

                return _daemonEngine;
            }
        }

        /// <summary>
        /// Builds a display title such as "(E:) Vendor Model (Label)" from the drive letter, the
        /// device info and the media label. With media present, the label is appended only when it
        /// is not empty. Without media, a localized string in parentheses takes the label's place.
        /// </summary>
        public static string GetPhysicalDeviceName(IPhysicalDevice physicalDevice)
        {
            char chrDriveLetter = Convert.ToChar(physicalDevice.GetLetter());
            string strTitle;
            string sLabel = physicalDevice.GetMediaLabel();
            IDeviceInfo pDeviceInfo;
            // Vendor and model come only from the first device info entry, at index 0.
            pDeviceInfo = physicalDevice.GetDeviceInfo(0);
            string sVendor = pDeviceInfo.GetVendor();
            string sModel = pDeviceInfo.GetModel();
            if (physicalDevice.GetState() == TypeDeviceState.vdsMediaPresent)
            {
                strTitle = "(" + Convert.ToString(chrDriveLetter) + ":) " + sVendor + " " + sModel;
                if (sLabel != "")
                {
                    strTitle = strTitle + " (" + sLabel + ")";
                }
            }
            else
            {
                strTitle = "(" + Convert.ToString(chrDriveLetter) + ":) " + sVendor + " " + sModel + " (" +
                                                          DTLocalization.GetString(4129) + ")";
            }
            return strTitle;
        }

        /// <summary>
        /// Reads the speed text from the struct's native string pointer, using the platform's
        /// default character set.
        /// </summary>
        public static string GetSpeed(TSpeed speed)
        {
            return Marshal.PtrToStringAuto(speed.pSpeedX);
        }

        /// <summary>
        /// Maps each ImagesType to a fixed set of hide flags and passes them to the flag-based
        /// overload, which builds the actual filter. The optional masks list is passed through and
        /// refilled there with the individual patterns that end up in the filter.
        /// </summary>
        public static string GetReadImageMask(ImagesType type, List<string> masks = null)
        {
            string sMask = null;

            switch (type)
            {
                case ImagesType.AllDiscImages:
                    sMask = GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: false, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: false, hideIsz: false, hideImg: false, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: false, hideToast: true);
                    break;
                case ImagesType.AllImgEngineImages:
                    sMask = GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: false, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: false, hideIsz: false, hideImg: false, hideWim: true,
                        hideBin: false, hideDaa: true, hideOtherImages: false, hideCue: false, hideUif: true, hideToast: false);
                    break;
                case ImagesType.AllMountDiscImages:
                    // On OS major version 10 or newer, the zip, rar and 7z masks stay visible in
                    // the mount filter. On older versions they are hidden, as in AllDiscImages.
                    sMask = Environment.OSVersion.Version.Major >= 10
                        ? GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: false, hideVhd: true,
                            hideVmdk: true, hideVdi: true, hideTc: true, hideZip: false, hideRar: false, hide7z: false,
                            hideIscsi: true, hideIso: false, hideIsz: false, hideImg: false, hideWim: false,
                            hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: false, hideToast: true)
                        : GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: false, hideVhd: true,
                            hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                            hideIscsi: true, hideIso: false, hideIsz: false, hideImg: false, hideWim: false,
                            hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: false, hideToast: true);
                    break;
                case ImagesType.AllDiscImagesExcludeAudio:
                    sMask = GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: true, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: false, hideIsz: false, hideImg: false, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: true, hideToast: true);
                    break;
                case ImagesType.AudioOnly:
                    sMask = GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: false, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: true, hideIsz: true, hideImg: true, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: true, hideToast: true);
                    break;
                // Leaves mdx, mds/mdf, wim, bin, daa and uif masks visible, along with any mask
                // that no flag tests for. It hides iso, isz, img, audio, cue and the
                // b5t/b6t/bwt/ccd/nrg/cdi group.
                case ImagesType.DtImages:
                    sMask = GetReadImageMask(masks, hideMdx: false, hideMds: false, hideAudio: true, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: true, hideIsz: true, hideImg: true, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: true, hideCue: true, hideUif: false, hideToast: true);
                    break;
                // Leaves iso, img, wim, bin, daa and uif visible. It hides the md-family, isz,
                // audio, cue and the other third-party group.
                case ImagesType.BootableImages:
                    sMask = GetReadImageMask(masks, hideMdx: true, hideMds: true, hideAudio: true, hideVhd: true,
                        hideVmdk: true, hideVdi: true, hideTc: true, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: false, hideIsz: true, hideImg: false, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: true, hideCue: true, hideUif: false, hideToast: true);
                    break;
                // Leaves only the disk-style masks visible (vhd, vmdk, vdi, tc/hc), plus uif and
                // any mask that no flag tests for.
                case ImagesType.VhdImages:
                    sMask = GetReadImageMask(masks, hideMdx: true, hideMds: true, hideAudio: true, hideVhd: false,
                        hideVmdk: false, hideVdi: false, hideTc: false, hideZip: true, hideRar: true, hide7z: true,
                        hideIscsi: true, hideIso: true, hideIsz: true, hideImg: true, hideWim: true,
                        hideBin: true, hideDaa: true, hideOtherImages: true, hideCue: true, hideUif: false, hideToast: true);
                    break;
                // Hides nothing but toast. This case passes no masks list, so for an unmapped type
                // the caller's list is neither cleared nor filled.
                default:
                    sMask = GetReadImageMask(hideMdx: false, hideMds: false, hideAudio: false, hideVhd: false,
                        hideVmdk: false, hideVdi: false, hideTc: false, hideZip: false, hideRar: false, hide7z: false,
                        hideIscsi: false, hideIso: false, hideIsz: false, hideImg: false, hideWim: false,
                        hideBin: false, hideDaa: false, hideOtherImages: false, hideCue: false, hideUif: false, hideToast: true);
                    break;
            }

            return sMask;
        }

        /// <summary>
        /// Builds a file-dialog filter from the engine's supported image list, skipping each entry
        /// whose mask contains an extension whose hide flag is set. Each kept entry adds a
        /// "Description(mask)|mask" pair. With more than one kept entry, a localized combined entry
        /// listing all kept masks joined by ';' goes first. Example: if the engine reports "ISO"
        /// with "*.iso" and "MDX" with "*.mdx", the result is
        /// "&lt;text&gt;|*.iso;*.mdx|ISO(*.iso)|*.iso|MDX(*.mdx)|*.mdx".
        /// </summary>
        public static string GetReadImageMask(List<string> masks = null, bool hideMdx = false, bool hideMds = false,
            bool hideAudio = false, bool hideVhd = false, bool hideVmdk = false,
            bool hideVdi = false, bool hideTc = false, bool hideZip = false, bool hideRar = false, bool hide7z = false,
            bool hideIscsi = false, bool hideIso = false, bool hideIsz = false, bool hideImg = false, bool hideWim = false,
            bool hideBin = false, bool hideDaa = false, bool hideOtherImages = false, bool hideCue = false, bool hideUif = false, bool hideToast = true)
        {
            string sSupportedImageMask = "";
            ISupportedImages pSupportedImagesList = DaemonEngine.GetSupportedImages();
            int iSupportedImagesNum = pSupportedImagesList.GetCount();
            string sCommonMask = "";
            string sMasks = "";
            int totalMasksCount = 0;

            // Cleared first so that the list holds only the patterns from this call.
            masks?.Clear();

            for (int i = 0; i < iSupportedImagesNum; i++)
            {
                // The tests below are plain substring checks on the mask text. So ".iso" also
                // matches a mask containing ".iso.wv", and ".vhd" also matches ".vhdx".
                string currentMask = pSupportedImagesList.GetItem(i).GetMask();

                if (hideMdx && currentMask.Contains(".mdx"))
                    continue;

                if (hideMds && (currentMask.Contains(".mds") || currentMask.Contains(".mdf")))
                    continue;

                if (hideVhd && currentMask.Contains(".vhd"))
                    continue;

                if (hideTc && (currentMask.Contains(".tc") || currentMask.Contains(".hc")))
                    continue;

                if (hideIscsi && currentMask.Contains(".iscsi"))
                    continue;

                if (hideZip && currentMask.Contains(".zip"))
                    continue;

                if (hideRar && currentMask.Contains(".rar"))
                    continue;

                if (hide7z && currentMask.Contains(".7z"))
                    continue;

                // Split volumes whose first part is .001 are grouped with 7z and hidden by the
                // same flag.
                if (hide7z && currentMask.Contains(".001"))
                    continue;

                if (hideVmdk && currentMask.Contains(".vmdk"))
                    continue;

                if (hideVdi && currentMask.Contains(".vdi"))
                    continue;

                if (hideWim && currentMask.Contains(".wim"))
                    continue;

                if (hideBin && currentMask.Contains(".bin"))
                    continue;

                if (hideDaa && currentMask.Contains(".daa"))
                    continue;

                if (hideIso && currentMask.Contains(".iso"))
                    continue;

                if (hideUif && currentMask.Contains(".uif"))
                    continue;

                if (hideToast && currentMask.Contains(".toast"))
                    continue;

                if (hideIsz && currentMask.Contains(".isz"))
                    continue;

                if (hideImg && currentMask.Contains(".img"))
                    continue;

                // Because && binds tighter than ||, the ".iso.wv" exception guards only the ".wv"
                // test. A mask containing .flac, .ape or .wav is skipped whenever hideAudio is
                // set.
                if (hideAudio && (currentMask.Contains(".flac") || currentMask.Contains(".ape") ||
                                  currentMask.Contains(".wav") || currentMask.Contains(".wv") &&
                                  !currentMask.Contains(".iso.wv")))
                    continue;

                if (hideOtherImages && (currentMask.Contains(".b5t") || currentMask.Contains(".b6t") ||
                                        currentMask.Contains(".bwt") || currentMask.Contains(".ccd") ||
                                        currentMask.Contains(".nrg") || currentMask.Contains(".cdi")))
                    continue;

                if (hideCue && (currentMask.Contains(".cue")))
                    continue;

                // Counts the kept entries; the combined first entry is added only when this count
                // exceeds one.
                ++totalMasksCount;

                sCommonMask = sCommonMask + pSupportedImagesList.GetItem(i).GetDescription();
                sCommonMask = sCommonMask + "(" + currentMask + ")|" + currentMask;
                sMasks += currentMask;
                // One mask can hold several ';'-separated patterns, and they are added to the
                // caller's list one by one.
                masks?.AddRange(currentMask.Split(';'));

                // A separator follows every kept entry except the engine's last one. If the last
                // entries were skipped, a trailing ';' and '|' remain, and the trims after the
                // loop remove them.
                if (i >= iSupportedImagesNum - 1)
                    continue;

                sMasks += ";";
                sCommonMask += "|";
            }

            // Last() needs a non-empty string, so at least one entry must survive the filters
            // before this point.
            if (sMasks.Last() == ';')
                sMasks = sMasks.Remove(sMasks.Length - 1, 1);

            if (sCommonMask.Last() == '|')
                sCommonMask = sCommonMask.Remove(sCommonMask.Length - 1, 1);

            // With a single kept entry there is no combined entry, and the result is just that
            // entry's pair.
            if (totalMasksCount > 1)
            {
                sSupportedImageMask = DTLocalization.GetString(5080);

                sSupportedImageMask = sSupportedImageMask + "|" + sMasks + "|";
            }

            sSupportedImageMask += sCommonMask;
            return sSupportedImageMask;
        }

        /// <summary>
        /// Builds one filter pair for a single extension, with a localized description for the few
        /// extensions listed and none for any other. Example: "mds" gives "&lt;text&gt;
        /// (*.mds)|*.mds", while "xyz" gives " (*.xyz)|*.xyz".
        /// </summary>
        public static string GetSingleReadMaskByExtension(string extension)
        {
            string mask = "";

            // Leading dots are removed, so ".mds" and "mds" give the same result.
            extension = extension.TrimStart('.');

            // Matching is case-sensitive, so "MDS" falls through to the empty description.
            switch (extension)
            {
                case "mdx":
                    mask = DTLocalization.GetString(64518);
                    break;

                case "mds":
                case "mdf":
                    mask = DTLocalization.GetString(64505);
                    break;

                case "iso":
                case "iso.wv":
                    mask = DTLocalization.GetString(64501);
                    break;

                case "ape":
                    mask = DTLocalization.GetString(64589);
                    break;
            }

            mask += " (*." + extension + ")|*." + extension;

            return mask;
        }

        /// <summary>
        /// Builds an audio filter in three parts: a localized combined entry listing all masks,
        /// then one "Description (mask)|mask|" pair per engine audio type, then an all-files entry.
        /// Each pair already ends with '|', so the all-files entry can follow directly. Only the
        /// joined mask list drops its separator after the last item. With zero audio types, the
        /// combined entry shows empty parentheses.
        /// </summary>
        public static string GetSupportedAudioMask()
        {
            ISupportedAudioFiles pSupportedAudioFilesList;
            pSupportedAudioFilesList = DaemonEngine.GetSupportedAudio();
            int iSupportedAudioNum = pSupportedAudioFilesList.GetCount();
            string sCommonMask = "";
            string sMasks = "";
            for (int l = 0; l < iSupportedAudioNum; l++)
            {
                ISupportedAudio pSupportedAudio = pSupportedAudioFilesList.GetItem(l);
                string sMask = pSupportedAudio.GetMask();
                string sAudioDescription = pSupportedAudio.GetDescription();
                sAudioDescription = sAudioDescription + " (" + sMask + ")";
                sCommonMask = sCommonMask + sAudioDescription + "|" + sMask + "|";
                sMasks += sMask;
                if (l < iSupportedAudioNum - 1)
                {
                    sMasks += ";";
                }
            }
            return
                DTLocalization.GetString(4667) + " (" + sMasks + ")|" + sMasks + "|" +
                sCommonMask + DTLocalization.GetString(4042) + " (*.*)|*.*";
        }

        /// <summary>
        /// Cuts a number to about three significant digits without rounding up. Below 10 it keeps
        /// two decimals (1.499 → 1.49), below 100 one decimal (23.47 → 23.4), and otherwise none
        /// (512.9 → 512). Negative values truncate toward zero, and ToString follows the current
        /// culture's decimal separator.
        /// </summary>
        static private string CorrectedStringSizeFromDecimal(double fileSize)
        {
            if (fileSize < 10)
                return (Math.Truncate(fileSize * 100) / 100).ToString();
            else if (fileSize < 100)
                return (Math.Truncate(fileSize * 10) / 10).ToString();
            else
                return (Math.Truncate(fileSize)).ToString();
        }

        /// <summary>
        /// Formats a byte count with one of four localized unit suffixes, chosen by powers of 1024
        /// and capped at the fourth. Example: for 1536 the base-1024 log is about 1.06, which
        /// floors to 1, and 1536/1024 = 1.5, giving "1.5 " plus the second suffix. The sign is
        /// applied after scaling, so -1536 gives "-1.5" with the same suffix.
        /// </summary>
        public static string GetFileSizeString(long fileSize)
        {
            string[] suffix = { DTLocalization.GetString(10546), DTLocalization.GetString(4105), DTLocalization.GetString(4106), DTLocalization.GetString(4107) };

            // Zero is handled here because the logarithm of zero is negative infinity.
            if (fileSize == 0)
                return "0 " + suffix[0];
            long bytes = Math.Abs(fileSize);
            int suffixPosition = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
            suffixPosition = (suffixPosition > 3) ? 3 : suffixPosition;
            // Rounding to two places comes first, and CorrectedStringSizeFromDecimal then
            // truncates. For example, a scaled value of 9.996 rounds to 10 and is shown as "10".
            double decvalue = Math.Round((bytes / Math.Pow(1024, suffixPosition)), 2);

            return CorrectedStringSizeFromDecimal((Math.Sign(fileSize) * decvalue)) + " " + suffix[suffixPosition];
        }

        /// <summary>
        /// Same steps as the signed overload, for unsigned counts. Sizes beyond the fourth unit
        /// stay in that unit, so 2^50 bytes shows as "1024" with the fourth suffix.
        /// </summary>
        public static string GetFileSizeString(ulong fileSize)
        {
            string[] suffix = { DTLocalization.GetString(10546), DTLocalization.GetString(4105), DTLocalization.GetString(4106), DTLocalization.GetString(4107) };

            if (fileSize == 0)
                return "0 " + suffix[0];

            int suffixPosition = Convert.ToInt32(Math.Floor(Math.Log(fileSize, 1024)));
            suffixPosition = (suffixPosition > 3) ? 3 : suffixPosition;
         
            return CorrectedStringSizeFromDecimal(Math.Round(fileSize / Math.Pow(1024, suffixPosition), 2)) + " " + suffix[suffixPosition];
        }

        /// <summary>
        /// Inserts thousands separators from the right, stepping back three characters at a time.
        /// Example: "1234567" starts at index 6, inserts at 4 to give "1234,567", then at 1 to give
        /// "1,234,567". Strings of three or fewer characters come back unchanged.
        /// </summary>
        static string DivideFileString(string sString)
        {
            int i = sString.Length - 1;
            while (i > 2)
            {
                i = i - 3;
                sString = sString.Insert(i + 1, ",");
            }
            return sString;
        }

        /// <summary>
        /// Formats seconds as mm:ss, or as hh:mm:ss when there is at least one whole hour, padding
        /// each part to two digits. Example: 125 → "02:05"; 3725 → 62 minutes, 1 hour → "01:02:05".
        /// </summary>
        public static string FormatTime(long nSeconds)
        {
            var sec = Convert.ToString(nSeconds % 60);
            if (sec.Length == 1)
                sec = "0" + sec;

            var min = nSeconds / 60;
            var mins = Convert.ToString(min % 60);
            if (mins.Length == 1) mins = "0" + mins;

            var hour = min / 60;
            if (hour == 0)
                return mins + ":" + sec;

            var hours = Convert.ToString(hour % 60);
            if (hours.Length == 1) hours = "0" + hours;

            return hours + ":" + mins + ":" + sec;
        }

        /// <summary>
        /// Joins the detected file systems into one label. ISO9660 is added with a leading space
        /// when present, while Joliet and UDF get " +" in front only when text is already there.
        /// Example: boot record, ISO9660 and Joliet give "Bootable ISO9660 + Joliet"; Joliet alone
        /// gives " Joliet" with a leading space.
        /// </summary>
        public static string GetFileSystemString(TDiskFileSystem type)
        {
            string sFileSystemType = "";

            if (type.bElToritoBootRecordPresent == 1)
                sFileSystemType = sFileSystemType + "Bootable";
            if (type.bISO9660Present == 1)
                sFileSystemType = sFileSystemType + " ISO9660";
            if (type.bJolietPresent == 1)
            {
                if (sFileSystemType != "")
                    sFileSystemType = sFileSystemType + " +";
                sFileSystemType = sFileSystemType + " Joliet";
            }
            if (type.bUDFPresent == 1)
            {
                if (sFileSystemType != "")
                    sFileSystemType = sFileSystemType + " +";
                sFileSystemType = sFileSystemType + " UDF";
            }

            return sFileSystemType;
        }

        /// <summary>
        /// Checks the node against the list under its own current name.
        /// </summary>
        public static bool NodeExistInNodeList(INode item, INodeList pNodeList)
        {
            return NodeExistInNodeList(item.Name, item, pNodeList);
        }

        /// <summary>
        /// Looks up a node of the same kind as item under newNodename. It reports a conflict only
        /// when the match is a different object, so checking an item against its own name is not a
        /// conflict. Only folders and image files are handled; any other node type throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static bool NodeExistInNodeList(string newNodename, INode item, INodeList pNodeList)
        {
            INode pNode;

            switch (item.type)
            {
                case ImageType.itFolder:
                    pNodeList.FindFolderNode(newNodename, out pNode);
                    break;
                case ImageType.itImageFile:
                    pNodeList.FindFileNode(newNodename, out pNode);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Reference comparison: the found node must be a distinct object from item to count.
            return (pNode != null && pNode != item);
        }

        /// <summary>
        /// Returns sFolderName when the list has no folder of that name, otherwise the first free
        /// "name(n)" with n starting at 2. Example: with "New" and "New(2)" taken, the result is
        /// "New(3)". Only folder nodes are checked, not files.
        /// </summary>
        public static string GetUniqueFolderName(INodeList pNodeList, string sFolderName)
        {
            
            string sName = sFolderName;
            INode pNode;

            long nCounter = 1;

            do
            {
                pNodeList.FindFolderNode(sName, out pNode);
                if (pNode == null) break;
                
                // The counter is incremented before it is used, so the first numbered candidate is
                // (2), not (1).
                nCounter++;

                // The name is rebuilt from the original each time, so suffixes never pile up as
                // "New(2)(3)".
                sName = sFolderName;
                sName += "(";
                sName += nCounter.ToString();
                sName += ")";
                
            } while (pNode != null);

            return sName;
        }

        /// <summary>
        /// Returns a full path to a file name that does not exist yet, inserting "(n)" before the
        /// extension with n starting at 2. With needDeleteNumerationInBraces, an existing "(n)" is
        /// stripped first, and the path is rebuilt even when the given file is absent. On any
        /// exception, including a name with no '.' that needs numbering, it returns the normalized
        /// path, or the raw input if normalizing itself failed.
        /// </summary>
        public static string CorrectPathAndGetUniqueFileName(string filePath, bool needDeleteNumerationInBraces = false)
        {
            try
            {
                var file = new FileInfo(filePath);
                filePath = file.FullName;

                // A free name is kept as it is unless the caller asked for the numbering to be
                // stripped.
                if (!needDeleteNumerationInBraces && !File.Exists(filePath))
                    return filePath;

                string fileDirectory;
                try
                {
                    fileDirectory = file.Directory.FullName;
                }
                catch (Exception)
                {
                    // Directory can be null or can throw for unusual paths; in that case the
                    // search falls back to Settings.DefaultImagesFolder.
                    fileDirectory = Settings.DefaultImagesFolder;
                }

                // FileInfo.Name holds no directory part, so removing up to the last backslash
                // keeps the whole name.
                var fileNameWithExtension = needDeleteNumerationInBraces ? GetFileNameWithoutNumerationInBraces(file.Name) : file.Name.Remove(0, file.Name.LastIndexOf('\\') + 1);

                // The base name is taken once from the starting name, so every candidate is built
                // from it afresh: "a.iso" → "a(2).iso" → "a(3).iso", never "a(2)(3).iso".
                var fileName = fileNameWithExtension.Remove(fileNameWithExtension.LastIndexOf('.'));

                var iterator = 2;

                while (File.Exists(fileDirectory + "\\" + fileNameWithExtension))
                {
                    var extensionName = fileNameWithExtension.Remove(0, fileNameWithExtension.LastIndexOf('.'));
                    fileNameWithExtension = string.Format("{0}({2}){1}", fileName, extensionName, iterator++);
                }

                return new FileInfo(fileDirectory + "\\" + fileNameWithExtension).FullName;
            }

            catch (Exception)
            {
                return filePath;
            }

        }

        /// <summary>
        /// Strips the directory part, then removes the first "(...)" group when it is followed
        /// directly by '.' and Validators.ValidateNumeric returns null for its content. Example,
        /// assuming the validator accepts "2": "C:\x\disc(2).iso" becomes "disc(2).iso", with '('
        /// at 4, ')' at 6 and '.' at 7. The content is "2", so the result is "disc.iso". Only the
        /// first '(' and the first ')' are looked at.
        /// </summary>
        public static string GetFileNameWithoutNumerationInBraces(string input)
        {
            input = input.Remove(0, input.LastIndexOf('\\') + 1);

            var contentStartIndex = input.IndexOf('(');
            var contentEndIndex = input.IndexOf(')');
            var braceContent = string.Empty;

            // Content is captured only when '(' comes before ')' and ')' is followed directly by
            // '.'. So "disc(2).iso" qualifies, while "disc(2)x.iso" leaves the content empty.
            if (contentStartIndex != -1 && contentEndIndex != -1 && contentEndIndex - contentStartIndex > 0 && contentEndIndex + 1 < input.Length)
                if (input[contentEndIndex + 1] == '.')
                    braceContent = input.Substring(contentStartIndex + 1, contentEndIndex - contentStartIndex - 1);

            // When the validator returns a non-null result, the name is returned with only its
            // directory removed.
            if (Validators.ValidateNumeric(braceContent) != null)
                return input;


            
            return input.Remove(contentStartIndex, contentEndIndex - contentStartIndex + 1);
        }

        /// <summary>
        /// Extracts the number in the first "(...)" of the file name, returning -1 when
        /// Validators.ValidateNumeric returns non-null for the content. Unlike the stripping
        /// method, no '.' is needed after ')'. Example: "disc(3).iso" gives content "3" and returns
        /// 3.
        /// </summary>
        public static int GetFileNameNumerationfromBraces(string input)
        {
            input = input.Remove(0, input.LastIndexOf('\\') + 1);

            var contentStartIndex = input.IndexOf('(');
            var contentEndIndex = input.IndexOf(')');
            var braceContent = string.Empty;

            if (contentStartIndex != -1 && contentEndIndex != -1 && contentEndIndex - contentStartIndex > 0)
                braceContent = input.Substring(contentStartIndex + 1, contentEndIndex - contentStartIndex - 1);

            if (Validators.ValidateNumeric(braceContent) != null)
                return -1;
            return Convert.ToInt32(braceContent);
            
        }


        /// <summary>
        /// IMPORTANT: passed image path should be fully qualified
        /// </summary>
        /// <param name="imagePath"></param>
        public static IImageInfo GetImageInfoForICImage(string imagePath)
        {
            // The catalog search compares imagePath with each item's file-name field; when no item
            // matches, the method returns null.
            IImageInfo imageInfo = null;
            IDaemonProEngine deamonEngine = EngineHelper.DaemonEngine;
            
            ITreeItems items;
            deamonEngine.GetImageCatalog().GetRootFolder(out items);
            ITreeItem pItem;
            items.FindItem(imagePath, FieldType.ftFileName, out pItem);
            if (pItem != null)
            {
                pItem.GetImageInfo(out imageInfo);
            }
            return imageInfo;
        }

        /// <summary>
        /// Picks a catalog display name: the file name without its "(n)" numbering and without its
        /// extension. If stripping leaves nothing, the plain name without extension is used
        /// instead. Example, assuming the validator accepts "1": "(1).iso" → ".iso" → "", so the
        /// result is "(1)".
        /// </summary>
        public static string GetDesiredICNameFromPath(string path)
        {
            var name = Path.GetFileNameWithoutExtension(GetFileNameWithoutNumerationInBraces(path));
            if (string.IsNullOrEmpty(name))
                name = Path.GetFileNameWithoutExtension(path);
            return name;
        }

        /// <summary>
        /// Asks the engine for the image's info and returns true when any track on its media is an
        /// audio track. It returns false when the engine gives no image info or no media info.
        /// </summary>
        static bool CheckIsAudioImage(string imageName)
        {
            IImageInfo imageInfo;
            DaemonEngine.GetImageInfo(imageName, out imageInfo);
            if (imageInfo != null)
            {
                // For paths starting with two backslashes, validation is refreshed with the
                // network pass kind before media info is read.
                if (imageName.Length > 2 && imageName.Substring(0, 2) == @"\\")
                    imageInfo.RefreshValidation((int)TypeValidationKind.vtNetworkPass);

                // try to get media info if it is a pure network path
                var mediaInfo = imageInfo.GetMediaInfo();

                if (mediaInfo != null)
                {
                    for (int i = 0; i < mediaInfo.GetTracksNum(); i++)
                        if (mediaInfo.GetTrack(i, (int) TTrackDif.tdTrackObject).TrackType == TTrackType.ttAudio)
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the audio check either directly or through ThreadHelper.ExecuteInMainDispatcher,
        /// with true as that call's second argument. The result is read from the captured rBool,
        /// which stays false unless the lambda has run.
        /// </summary>
        static public bool IsAudioImage(string imageName, bool executeViaMainDispatcher = false)
        {
            bool rBool = false;
            if (executeViaMainDispatcher)
                ThreadHelper.ExecuteInMainDispatcher(() => rBool = CheckIsAudioImage(imageName), true);
            else
                rBool = CheckIsAudioImage(imageName);
            return rBool;
        }

        /// <summary>
        /// Same lookup and network refresh as CheckIsAudioImage, but true only when the media
        /// reports more than one session.
        /// </summary>
        static bool CheckIsMultisessionImage(string imageName)
        {
            IImageInfo imageInfo;
            DaemonEngine.GetImageInfo(imageName, out imageInfo);
            if (imageInfo != null)
            {
                if (imageName.Length > 2 && imageName.Substring(0, 2) == @"\\")
                    imageInfo.RefreshValidation((int)TypeValidationKind.vtNetworkPass);

                // try to get media info if it is a pure network path
                var mediaInfo = imageInfo.GetMediaInfo();

                if (mediaInfo != null && mediaInfo.GetSessionsNum() > 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Thread routing and result capture work as in IsAudioImage, around the session check.
        /// </summary>
        static public bool IsMultisessionImage(string imageName, bool executeViaMainDispatcher = false)
        {
            bool rBool = false;
            if (executeViaMainDispatcher)
                ThreadHelper.ExecuteInMainDispatcher(() => rBool = CheckIsMultisessionImage(imageName), true);
            else
                rBool = CheckIsMultisessionImage(imageName);
            return rBool;
        }

        /// <summary>
        /// True only for a CD-type disc with at least one track where every track is audio; a
        /// single data track makes it false. CheckIsAudioImage, by contrast, needs just one audio
        /// track.
        /// </summary>
        public static bool IsAudioCD(IDeviceInfo deviceInfo)
        {
            if (!IsCDDisc(deviceInfo.GetDiskType()))
                return false;

            IMediaInfo mediaInfo = deviceInfo.GetMediaInfo();

            var tracksCount = mediaInfo.GetTracksNum();

            // An empty track list would pass the all-audio loop trivially, so zero tracks is ruled
            // out first.
            if (tracksCount == 0)
                return false;

            for (int i = 0; i < tracksCount; i++)
            {
                if (mediaInfo.GetTrack(i, (int)TTrackDif.tdTrackObject).TrackType != TTrackType.ttAudio)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The CD family: read-only, recordable and rewritable, including the DD variants.
        /// </summary>
        public static bool IsCDDisc(DiskType diskType)
        {
            if (diskType == DiskType.dtCDRW ||
                diskType == DiskType.dtCDR ||
                diskType == DiskType.dtCDROM ||
                diskType == DiskType.dtDDCDR ||
                diskType == DiskType.dtDDCDROM ||
                diskType == DiskType.dtDDCDRW)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rewritable media across CD, DVD, HD DVD and Blu-ray, with DVD-RAM counted here.
        /// </summary>
        public static bool IsRWDisc(DiskType diskType)
        {
            if (diskType == DiskType.dtCDRW ||
                diskType == DiskType.dtDVDRWRO ||
                diskType == DiskType.dtDVDRWSR ||
                diskType == DiskType.dtDVDPLUSRW ||
                diskType == DiskType.dtDDCDRW ||
                diskType == DiskType.dtHDDVDRW ||
                diskType == DiskType.dtDVDRAM ||
                diskType == DiskType.dtBDRE)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Write-once media; together with IsRWDisc it makes up IsWritableDisc. Read-only types
        /// such as dtCDROM are in neither list.
        /// </summary>
        public static bool IsRDisc(DiskType diskType)
        {
            if (diskType == DiskType.dtCDR ||
                diskType == DiskType.dtDVDR ||
                diskType == DiskType.dtDVDR_DL ||
                diskType == DiskType.dtDVDPLUSR ||
                diskType == DiskType.dtDVDPLUSR_DL ||
                diskType == DiskType.dtHDDVDR ||
                diskType == DiskType.dtBDR)
            {
                return true;
            }

            return false;
        }

        public static bool IsWritableDisc(DiskType diskType)
        {
            return IsRWDisc(diskType) || IsRDisc(diskType);
        }

        #region Settings

        /// <summary>
        /// Returns the per-user application data folder when IsLocal and the all-users one
        /// otherwise, with a fixed subfolder appended. A trailing backslash is added so callers can
        /// concatenate a file name directly.
        /// </summary>
        public static string GetSettingsFolder(bool IsLocal)
        {
            //get base folder local/system
            var sSettingsFolder = IsLocal ? 
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) : 
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // CreateDirectory below does nothing if the folder already exists, so each call
            // creates it only on demand.
            sSettingsFolder += "\\DAEMON Tools Lite";

            // create directory if not exists
            Directory.CreateDirectory(sSettingsFolder);
            return sSettingsFolder + "\\";
        }

        #endregion

        /// <summary>
        /// False for the listed virtual-disk, container, iSCSI, archive and wim extensions; true
        /// for everything else, including paths with no extension. The comparison is
        /// case-sensitive, so ".VHD" returns true, unlike IsVHD.
        /// </summary>
        public static bool IsSPTDImage(string imagePath)
        {
            string ext = Path.GetExtension(imagePath);
            if (ext == ".vhd" || ext == ".iscsi" || ext == ".tc" || ext == ".hc" ||
                ext == ".vmdk" || ext == ".vdi" || ext == ".zip" || ext == ".rar" ||
                ext == ".7z" || ext == ".001" || ext == ".wim")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The extension checks in this group lower-case with ToLowerInvariant before comparing. An
        /// empty or null extension counts as no match.
        /// </summary>
        public static bool IsVHD(string imagePath)
        {
            var extension = Path.GetExtension(imagePath);
            return !string.IsNullOrEmpty(extension) && extension.ToLowerInvariant() == ".vhd";
        }

        public static bool IsVMDK(string imagePath)
        {
            var extension = Path.GetExtension(imagePath);
            return !string.IsNullOrEmpty(extension) && extension.ToLowerInvariant() == ".vmdk";
        }

        public static bool IsVDI(string imagePath)
        {
            var extension = Path.GetExtension(imagePath);
            return !string.IsNullOrEmpty(extension) && extension.ToLowerInvariant() == ".vdi";
        }

        public static bool IsTrueCrypt(string imagePath)
        {
            var extension = Path.GetExtension(imagePath);
            if (!string.IsNullOrEmpty(extension))
            {
                if (extension.ToLowerInvariant() == ".tc" || extension.ToLowerInvariant() == ".hc")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Groups the disk-style formats vhd, vmdk, tc/hc and vdi; null returns false before any
        /// extension is read.
        /// </summary>
        public static bool IsHDD(string imagePath)
        {
            if (imagePath == null)
                return false;

            return IsVHD(imagePath) || IsVMDK(imagePath) || IsTrueCrypt(imagePath) || IsVDI(imagePath);
        }

        /// <summary>
        /// True for zip, rar, 7z and wim, and for split-volume extensions that are all digits
        /// (".001") or 'z' followed by digits (".z01"). ".r00" does not match, since it starts with
        /// 'r'.
        /// </summary>
        public static bool IsArchive(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            bool result = false;
            if (!string.IsNullOrEmpty(extension))
            {
                extension = extension.ToLowerInvariant();
                result = extension == ".zip" || extension == ".rar" || extension == ".7z" || extension == ".wim";
                if (!result)
                {
                    if (extension.Length > 1)
                    {
                        // The dot is dropped so that the rest can be parsed as a number.
                        extension = extension.Substring(1);
                        int index = 0;
                        result = Int32.TryParse(extension, out index);
                        if (!result && extension.Length > 1 && extension[0] == 'z')
                        {
                            result = Int32.TryParse(extension.Substring(1), out index);
                        }
                    }
                }
            }
            return result;
        }

        public static bool IsZIP(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            return extension != null && 
                   !string.IsNullOrEmpty(extension) &&
                   extension.ToLowerInvariant() == ".zip";
        }

        /// <summary>
        /// Only daa and uif extensions are flagged here, compared case-insensitively.
        /// </summary>
        public static bool IsEngineUnsupported(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            if (!string.IsNullOrEmpty(extension))
            {
                if (extension.ToLowerInvariant() == ".daa" || extension.ToLowerInvariant() == ".uif")
                    return true;
            }
            return false;
        }

        public static bool IsWIM(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            return extension != null && 
                   !string.IsNullOrEmpty(extension) &&
                   extension.ToLowerInvariant() == ".wim";
        }

        public static bool IsRAR(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            return extension != null && 
                   !string.IsNullOrEmpty(extension) &&
                   extension.ToLowerInvariant() == ".rar";
        }

        /// <summary>
        /// Treats ".001" as 7z, matching the grouping in GetReadImageMask.
        /// </summary>
        public static bool Is7Z(string imagePath)
        {
            if (imagePath == null)
                return false;

            var extension = Path.GetExtension(imagePath);
            if (!string.IsNullOrEmpty(extension))
            {
                if (extension.ToLowerInvariant() == ".7z" || extension.ToLowerInvariant() == ".001") 
                    return true;
            }
            return false;
        }

        public static bool IsISCSI(string imagePath)
        {
            var extension = Path.GetExtension(imagePath);
            return !string.IsNullOrEmpty(extension) && extension.ToLowerInvariant() == ".iscsi";
        }

        /// <summary>
        /// Deletes the image and, for an .mds descriptor, also the .mdf beside it and its numbered
        /// parts. Each part name replaces the tail of ".mdf" with the counter: 0 → ".md0", 42 →
        /// ".m42", 999 → ".999". File.Delete does not throw for a missing file, so absent parts are
        /// passed over. Only IOException is swallowed; other exceptions reach the caller.
        /// </summary>
        public static void DeleteImageFile(string sFileName)
        {
            try
            {
                File.Delete(sFileName);
                string sExt = Path.GetExtension(sFileName);
                // Cuts the first occurrence of the extension text out of the path to get the name
                // without extension. With no extension, the name is left unchanged.
                string sNameWithoutExt = sFileName.Remove(sFileName.IndexOf(sExt), sExt.Length);
                if (sExt.ToLower() == ".mds")
                {
                    File.Delete(sNameWithoutExt + ".mdf");
                    for (int i = 0; i < 1000; i++)
                    {                        
                        string sCounter = i.ToString();
                        sExt = ".mdf".Remove(4 - sCounter.Length) + sCounter;              
                        File.Delete(sNameWithoutExt + sExt);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Replaces or adds the extension, and Path.ChangeExtension accepts it with or without a
        /// dot. For an empty path the result is a dot plus desiredExtension, so "iso" gives ".iso"
        /// while ".iso" would give "..iso". Any exception leaves imagePath as it was passed in.
        /// </summary>
        public static string AddChangeExtension(string imagePath, string desiredExtension)
        {
            try
            {
                if (string.IsNullOrEmpty(imagePath))
                {
                    imagePath = "." + desiredExtension;
                }
                else
                {
                    imagePath = Path.ChangeExtension(imagePath, desiredExtension);
                }
            }
            catch (Exception)
            {
            }

            return imagePath;
        }

        /// <summary>
        /// Shows the native open dialog and returns the chosen paths, or null when the dialog
        /// reports zero strings.
        /// </summary>
        public static StringCollection ShowOpenDialog(string filter, string title)
        {
            int strCount = 0;
            IntPtr rPtr = IntPtr.Zero;
            ShowFileDialogEx(title, filter, out rPtr, out strCount);

            if (strCount == 0)
                return null;

            string[] items = null;
            MarshalUnmananagedStrArray2ManagedStrArray(rPtr, strCount, out items);

            StringCollection selFiles = new StringCollection();
            selFiles.AddRange(items);

            return selFiles;
        }

        /// <summary>
        /// Copies the array of native string pointers, converts each one as UTF-16, then frees each
        /// string and finally the array with FreeCoTaskMem. The native side therefore has to
        /// allocate them with CoTaskMemAlloc, ownership passes to this method, and the pointers
        /// must not be used after this call.
        /// </summary>
        static void MarshalUnmananagedStrArray2ManagedStrArray(
            IntPtr pUnmanagedStringArray, int StringCount, out string[] ManagedStringArray)
        {
            int i;
            IntPtr[] opStringsArray = new IntPtr[StringCount];
            ManagedStringArray = new string[StringCount];

            Marshal.Copy(pUnmanagedStringArray, opStringsArray, 0, StringCount);

            for (i = 0; i < StringCount; i++)
            {
                ManagedStringArray[i] = Marshal.PtrToStringUni(opStringsArray[i]);
                Marshal.FreeCoTaskMem(opStringsArray[i]);
            }

            Marshal.FreeCoTaskMem(pUnmanagedStringArray);
        }

        /// <summary>
        /// Lists every file that belongs to an image, starting with the given path and adding the
        /// companion files found next to it, chosen by extension. Companion names are built by
        /// appending to the path without its extension but with the dot kept: "C:\img\disc.mds" →
        /// "C:\img\disc." + "mdf". Numbered parts are probed in order and stop at the first missing
        /// number. A null path or a directory gives a one-element list, and any exception returns
        /// whatever has been collected so far.
        /// </summary>
        public static IEnumerable<string> GetImagePartsFileNames(string imagePath)
        {
            var resList = new List<string> { imagePath };

            if (imagePath == null)
                return resList;

            try
            {
                if (new DirectoryInfo(imagePath).Exists)
                    return resList;

                FileInfo fileInfo = new FileInfo(imagePath);
                String fileExtName = fileInfo.Extension.Replace(".", string.Empty).ToLowerInvariant();
                // The extension length is counted without its dot, so the Remove below keeps the
                // trailing dot.
                int extensionStart = fileInfo.FullName.Length - fileExtName.Length;
                String currentImageName = fileInfo.FullName.Remove(extensionStart);

                switch (fileExtName)
                {
                    case "mdf":
                        {
                            if (File.Exists(currentImageName + "mds"))
                                resList.Add(currentImageName + "mds");
                        }
                        break;
                    case "mds":
                        {
                            if (File.Exists(currentImageName + "mdf"))
                                resList.Add(currentImageName + "mdf");
                            if (File.Exists(currentImageName + "md0"))
                            {
                                // Probes .md0, .md1 and onward, stopping at the first gap; from 10
                                // up the names become .md10 and so on.
                                for (int i = 0; File.Exists(currentImageName + "md" + i); i++)
                                    resList.Add(currentImageName + "md" + i);
                            }
                        }
                        break;
                    case "cue":
                        {
                            // cueFile.FilePath is joined to the cue's directory; when ParseCueFile
                            // returns false, nothing is added.
                            var cueFile = new CueFile();
                            if (cueFile.ParseCueFile(imagePath))
                                resList.Add(fileInfo.Directory + "\\" + cueFile.FilePath);
                        }
                        break;
                    case "ape":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                resList.Add(currentImageName + "cue");
                        }
                        break;
                    case "wv":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                resList.Add(currentImageName + "cue");
                        }
                        break;
                    case "flac":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                resList.Add(currentImageName + "cue");
                        }
                        break;
                    case "wav":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                resList.Add(currentImageName + "cue");
                        }
                        break;
                    case "bin":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                resList.Add(currentImageName + "cue");
                        } break;
                    case "ccd":
                        {
                            if (File.Exists(currentImageName + "img"))
                                resList.Add(currentImageName + "img");
                            if (File.Exists(currentImageName + "sub"))
                                resList.Add(currentImageName + "sub");
                        } break;
                    case "bwt":
                        {
                            if (File.Exists(currentImageName + "bwi"))
                                resList.Add(currentImageName + "bwi");
                            if (File.Exists(currentImageName + "bws"))
                                resList.Add(currentImageName + "bws");
                        } break;
                    case "b6t":
                        {
                            if (File.Exists(currentImageName + "b6i"))
                                resList.Add(currentImageName + "b6i");
                            // Parts run .b00 to .b09 through "b0" + i. At i = 10 that gives
                            // ".b010", which ends the first loop, and the second loop continues
                            // with .b10, .b11 and onward.
                            if (File.Exists(currentImageName + "b00"))
                            {
                                for (int i = 0; File.Exists(currentImageName + "b0" + i); i++)
                                    resList.Add(currentImageName + "b0" + i);
                                if (File.Exists(currentImageName + "b10"))
                                {
                                    for (int i = 10; File.Exists(currentImageName + "b" + i); i++)
                                        resList.Add(currentImageName + "b" + i);
                                }
                            }
                        } break;
                    case "b5t":
                        {
                            if (File.Exists(currentImageName + "b5i"))
                                resList.Add(currentImageName + "b5i");
                            if (File.Exists(currentImageName + "b00"))
                            {
                                for (int i = 0; File.Exists(currentImageName + "b0" + i); i++)
                                    resList.Add(currentImageName + "b0" + i);
                                if (File.Exists(currentImageName + "b10"))
                                {
                                    for (int i = 10; File.Exists(currentImageName + "b" + i); i++)
                                        resList.Add(currentImageName + "b" + i);
                                }
                            }
                        } break;
                    // Split zip volumes .z01, .z02 and onward, two-digit padded, are added after
                    // the .zip as long as .z01 exists.
                    case "zip":
                        {
                            if (File.Exists(currentImageName + "z01"))
                            {
                                int i = 1;
                                do
                                {
                                    resList.Add(currentImageName + "z" + i.ToString("D2"));
                                    i++;
                                } while (File.Exists(currentImageName + "z" + i.ToString("D2")));
                            }
                        } break;
                    case "rar":
                        {
                            // Volumes are collected only when the engine reports a split image.
                            // Old-style names run .r00 to .r99 and then .s00 onward: after each
                            // gap the letter advances and numbering restarts at 00. The walk ends
                            // when the next letter's 00 is missing as well.
                            if (DaemonEngine.IsSplitImage(imagePath) != 0)
                            {
                                if (File.Exists(currentImageName + "r00"))
                                {
                                    char currentChar = 'r';
                                    int currentNum = 0;
                                    while (true)
                                    {
                                        resList.Add(currentImageName + currentChar + currentNum.ToString("D2"));
                                        currentNum++;
                                        if (!File.Exists(currentImageName + currentChar + currentNum.ToString("D2")))
                                        {
                                            currentChar++;
                                            currentNum = 0;
                                            if (!File.Exists(currentImageName + currentChar + currentNum.ToString("D2")))
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    if (currentImageName.Length >= 1)
                                    {
                                        try
                                        {
                                            // New-style names: the text between the last two dots
                                            // must start with "part", and its digit count sets the
                                            // padding. Example: "game.part03.rar" gives "part03"
                                            // with width 2, so the list becomes game.part01.rar,
                                            // game.part02.rar and onward while they exist. Part 1
                                            // is always added. A segment shorter than four
                                            // characters throws ArgumentOutOfRangeException, which
                                            // is caught below and leaves the list as it was.
                                            string temp = fileInfo.Name.Substring(0, fileInfo.Name.Length - 4);
                                            int indexOfdelimeter = temp.LastIndexOf('.');
                                            if (indexOfdelimeter != -1 && indexOfdelimeter != temp.Length)
                                            {
                                                temp = temp.Substring(indexOfdelimeter + 1, temp.Length - indexOfdelimeter - 1);
                                                if (temp.Substring(0, 4) == "part")
                                                {
                                                    int numberCount = temp.Substring(4, temp.Length - 4).Length;
                                                    string currentImageNameExcludePart = fileInfo.DirectoryName + '\\' + fileInfo.Name.Substring(0, indexOfdelimeter + 1);
                                                    int currentNum = 1;
                                                    // Clearing drops the given path, so the list holds
                                                    // the parts in order from part 1.
                                                    resList.Clear();
                                                    string currentFormat = "D" + numberCount.ToString();
                                                    do
                                                    {
                                                        resList.Add(currentImageNameExcludePart + "part" + currentNum.ToString(currentFormat) + '.' + fileExtName);
                                                        currentNum++;
                                                    } while (File.Exists(currentImageNameExcludePart + "part" + currentNum.ToString(currentFormat) + '.' + fileExtName));
                                                }
                                            }
                                        }
                                        catch (ArgumentOutOfRangeException) { }
                                        catch (FormatException) { }
                                    }
                                }
                            }
                        } break;
                    case "001":
                        {
                            try
                            {
                                // For "x.7z.001" the base is "x.7z.", and the two characters
                                // before its final dot are checked for "7z", or the three for
                                // "zip". The list is then rebuilt as .001, .002 and onward while
                                // the files exist.
                                if ((currentImageName.Length >= 5 &&
                                     currentImageName.Substring(currentImageName.Length - 3, 2) == "7z") ||
                                    (currentImageName.Length >= 6 &&
                                     currentImageName.Substring(currentImageName.Length - 4, 3) == "zip"))
                                {
                                    int i = 1;
                                    resList.Clear();
                                    do
                                    {
                                        resList.Add(currentImageName + i.ToString("D3"));
                                        i++;
                                    } while (File.Exists(currentImageName + i.ToString("D3")));
                                }
                            }
                            catch (ArgumentOutOfRangeException) { }
                        } break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            return resList;
        }

        /// <summary>
        /// Expands each path to all its part files and merges the results, keeping first-seen order
        /// and dropping duplicates compared case-insensitively.
        /// </summary>
        public static List<string> ExtendImagesPaths(StringCollection Paths)
        {
            List<string> rPaths = new List<string>();

            foreach (string currentPath in Paths)
                foreach (string currentImage in GetImagePartsFileNames(currentPath))
                    if (!rPaths.Contains(currentImage.ToLower(), StringComparer.OrdinalIgnoreCase))
                        rPaths.Add(currentImage);

            return rPaths;
        }

        /// <summary>
        /// Maps a part or track file to the descriptor file that stands for the image, when that
        /// descriptor exists beside it; otherwise the path comes back unchanged. The later checks
        /// override the switch result.
        /// </summary>
        public static string GetImageMetaFileName(string imagePath)
        {
            if (String.IsNullOrEmpty(imagePath))
                return imagePath;

            var result = imagePath;

            try
            {
                var fi = new FileInfo(imagePath);

                // check direct metafile
                var fileExtName = fi.Extension.Replace(".", string.Empty).ToLowerInvariant();
                int extensionStart = fi.FullName.Length - fileExtName.Length;
                // The trailing dot is kept, as in GetImagePartsFileNames, so an extension can be
                // appended directly.
                String currentImageName = fi.FullName.Remove(extensionStart);

                switch (fileExtName)
                {
                    case "ape":
                    case "wav":
                    case "bin":
                    case "flac":
                    case "wv":
                        {
                            if (File.Exists(currentImageName + "cue"))
                                result = currentImageName + "cue";
                            break;
                        }
                    case "img":
                    case "sub":
                        {
                            if (File.Exists(currentImageName + "ccd"))
                                result = currentImageName + "ccd";
                            break;
                        }
                    case "bwi":
                    case "bws":
                        {
                            if (File.Exists(currentImageName + "bwt"))
                                result = currentImageName + "bwt";
                            break;
                        }
                    case "b5i":
                        {
                            if (File.Exists(currentImageName + "b5t"))
                                result = currentImageName + "b5t";
                            break;
                        }
                    case "b6i":
                        {
                            if (File.Exists(currentImageName + "b6t"))
                                result = currentImageName + "b6t";
                            break;
                        }
                }

                // Any other extension containing "md" (mdf, md0, md12) maps to an existing .mds.
                if (fileExtName != "mds" && fileExtName.Contains("md") && File.Exists(currentImageName + "mds"))
                    result = currentImageName + "mds";

                // Any extension containing a digit, other than the two descriptor extensions
                // themselves, maps to an existing .b5t, or else to a .b6t. This covers .b00 parts,
                // and also .md0 or .001 when such a descriptor sits beside them.
                if (fileExtName != "b6t" && fileExtName != "b5t" && fileExtName.Any(Char.IsDigit))
                {
                    if (File.Exists(currentImageName + "b5t"))
                        result = currentImageName + "b5t";
                    else if (File.Exists(currentImageName + "b6t"))
                        result = currentImageName + "b6t";
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Copies Extractor.exe from this assembly's folder into imageDirectory, which is joined
        /// without a separator and so must end with one. The copy runs on a background task and
        /// overwrites any existing file. True means only that the source exists and the copy was
        /// started; a failure of the copy is not reported to the caller.
        /// </summary>
        public static bool CopyExtractor(string imageDirectory)
        {
            string extractorPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Extractor.exe";
            if (File.Exists(extractorPath))
            {
                // this should not block anything
                Task.Factory.StartNew(() =>
                {
                    File.Copy(extractorPath, imageDirectory + "Extractor.exe", overwrite: true);
                });

                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates an empty file under the first free name: fileName itself, then "name (1).ext",
        /// "name (2).ext" and onward up to (9998). Throws once every candidate has been skipped or
        /// has failed.
        /// </summary>
        public static string CreateFileWithUniqueName(string folder, string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            var ext = Path.GetExtension(fileName);
            var existingFiles = new HashSet<string>(Directory.GetFiles(folder));

            for (var i = 0; i < 9999; i++)
            {
                var current = i == 0 ? fileName : $"{name} ({i}){ext}";
                var path = Path.Combine(folder, current);

                // Names found in the folder snapshot are skipped without a try. The check is a
                // case-sensitive comparison against the full paths that Directory.GetFiles
                // returned.
                if (existingFiles.Contains(path))
                    continue;

                try
                {
                    // CreateNew throws IOException if the file appeared after the snapshot, so
                    // creation, not the snapshot, has the final say. The zero-byte file it leaves
                    // reserves the name for the caller.
                    new FileStream(path, FileMode.CreateNew, FileAccess.Write).Close();
                    return path;
                }
                catch (DirectoryNotFoundException)
                {
                    // These failures do not stop the loop; the next candidate is tried until one
                    // succeeds or the range runs out.
                    continue;
                }
                catch (DriveNotFoundException)
                {
                    continue;
                }
                catch (IOException)
                {
                    continue;
                }
            }

            throw new Exception("Could not create unique filename");
        }

        /// <summary>
        /// Maps each listed wizard type to the localization string id of its page description;
        /// types without a case give 0.
        /// </summary>
        public static int GetWizardPageDescriptionStrigConstByWizardType(ViewModel.Wizards.Base.ProjectType wizardType)
        {
            switch (wizardType)
            {
                case ViewModel.Wizards.Base.ProjectType.AddDrive:
                    return 9296;
                case ViewModel.Wizards.Base.ProjectType.BurnImage:
                    return 8918;
                case ViewModel.Wizards.Base.ProjectType.GrabImage:
                    return 8911;
                case ViewModel.Wizards.Base.ProjectType.CopyDisc:
                    return 8921;
                case ViewModel.Wizards.Base.ProjectType.EraseDisc:
                    return 8922;
                case ViewModel.Wizards.Base.ProjectType.CreateVHD:
                    return 8915;
                case ViewModel.Wizards.Base.ProjectType.ConvertImage:
                    return 8914;
                case ViewModel.Wizards.Base.ProjectType.BurnData:
                    return 8919;
                case ViewModel.Wizards.Base.ProjectType.WriteProtectedData:
                    return 8924;
                case ViewModel.Wizards.Base.ProjectType.BurnAudio:
                    return 8920;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountVhd:
                    return 6347;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountEmuType:
                    return 6348;
                case ViewModel.Wizards.Base.ProjectType.CreateRAMDisc:
                    return 8916;
                case ViewModel.Wizards.Base.ProjectType.WriteImageUSB:
                    return 8923;
                case ViewModel.Wizards.Base.ProjectType.CreateTrueCryptImage:
                    return 8917;
                case ViewModel.Wizards.Base.ProjectType.CreateVeraCryptImage:
                    return 6683;
                case ViewModel.Wizards.Base.ProjectType.WritableROM:
                    return 9225;
                case ViewModel.Wizards.Base.ProjectType.CreateDataImage:
                    return 8912;
                case ViewModel.Wizards.Base.ProjectType.CreateAudioImage:
                    return 8913;
                case ViewModel.Wizards.Base.ProjectType.EditDataImage:
                    return 6349;
                case ViewModel.Wizards.Base.ProjectType.EditAudioImage:
                    return 6350;
                case ViewModel.Wizards.Base.ProjectType.ScanThisPC:
                    return 9039;
                case ViewModel.Wizards.Base.ProjectType.Backup:
                    return 6477;
                case ViewModel.Wizards.Base.ProjectType.EditBackup:
                    return 6105;
                case ViewModel.Wizards.Base.ProjectType.GrabFormatUSB:
                    return 6302;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same scheme for the short page name; ScanThisPC and EditBackup have no case here and get
        /// 0.
        /// </summary>
        public static int GetWizardPageSmallNameStrigConstByWizardType(ViewModel.Wizards.Base.ProjectType wizardType)
        {
            switch (wizardType)
            {
                case ViewModel.Wizards.Base.ProjectType.BurnImage:
                    return 6427;
                case ViewModel.Wizards.Base.ProjectType.AddDrive:
                    return 6676;
                case ViewModel.Wizards.Base.ProjectType.GrabImage:
                    return 6428;
                case ViewModel.Wizards.Base.ProjectType.CopyDisc:
                    return 6429;
                case ViewModel.Wizards.Base.ProjectType.EraseDisc:
                    return 6445;
                case ViewModel.Wizards.Base.ProjectType.CreateVHD:
                    return 6430;
                case ViewModel.Wizards.Base.ProjectType.ConvertImage:
                    return 6446;
                case ViewModel.Wizards.Base.ProjectType.BurnData:
                    return 6431;
                case ViewModel.Wizards.Base.ProjectType.WriteProtectedData:
                    return 6432;
                case ViewModel.Wizards.Base.ProjectType.BurnAudio:
                    return 6433;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountVhd:
                    return 6434;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountEmuType:
                    return 6435;
                case ViewModel.Wizards.Base.ProjectType.CreateRAMDisc:
                    return 6436;
                case ViewModel.Wizards.Base.ProjectType.WriteImageUSB:
                    return 6447;
                case ViewModel.Wizards.Base.ProjectType.CreateTrueCryptImage:
                    return 6437;
                case ViewModel.Wizards.Base.ProjectType.CreateVeraCryptImage:
                    return 6682;
                case ViewModel.Wizards.Base.ProjectType.WritableROM:
                    return 6448;
                case ViewModel.Wizards.Base.ProjectType.CreateDataImage:
                    return 6438;
                case ViewModel.Wizards.Base.ProjectType.CreateAudioImage:
                    return 6439;
                case ViewModel.Wizards.Base.ProjectType.EditDataImage:
                    return 6440;
                case ViewModel.Wizards.Base.ProjectType.EditAudioImage:
                    return 6441;
                case ViewModel.Wizards.Base.ProjectType.Backup:
                    return 6442;
                case ViewModel.Wizards.Base.ProjectType.GrabFormatUSB:
                    return 6443;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Localization id of the full page name per wizard type, or 0 for types without a case.
        /// </summary>
        public static int GetWizardPageNameStrigConstByWizardType(ViewModel.Wizards.Base.ProjectType wizardType)
        {
            switch (wizardType)
            {
                case ViewModel.Wizards.Base.ProjectType.AddDrive:
                    return 6678;
                case ViewModel.Wizards.Base.ProjectType.BurnImage:
                    return 8898;
                case ViewModel.Wizards.Base.ProjectType.GrabImage:
                    return 8889;
                case ViewModel.Wizards.Base.ProjectType.CopyDisc:
                    return 8901;
                case ViewModel.Wizards.Base.ProjectType.EraseDisc:
                    return 8902;
                case ViewModel.Wizards.Base.ProjectType.CreateVHD:
                    return 8894;
                case ViewModel.Wizards.Base.ProjectType.ConvertImage:
                    return 8892;
                case ViewModel.Wizards.Base.ProjectType.BurnData:
                    return 8899;
                case ViewModel.Wizards.Base.ProjectType.WriteProtectedData:
                    return 8905;
                case ViewModel.Wizards.Base.ProjectType.BurnAudio:
                    return 9222;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountVhd:
                    return 6345;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountEmuType:
                    return 6346;
                case ViewModel.Wizards.Base.ProjectType.CreateRAMDisc:
                    return 9223;
                case ViewModel.Wizards.Base.ProjectType.WriteImageUSB:
                    return 8904;
                case ViewModel.Wizards.Base.ProjectType.CreateTrueCryptImage:
                    return 8896;
                case ViewModel.Wizards.Base.ProjectType.CreateVeraCryptImage:
                    return 6681;
                case ViewModel.Wizards.Base.ProjectType.WritableROM:
                    return 8906;
                case ViewModel.Wizards.Base.ProjectType.CreateDataImage:
                    return 8890;
                case ViewModel.Wizards.Base.ProjectType.CreateAudioImage:
                    return 9226;
                case ViewModel.Wizards.Base.ProjectType.EditDataImage:
                    return 9055;
                case ViewModel.Wizards.Base.ProjectType.EditAudioImage:
                    return 9056;
                case ViewModel.Wizards.Base.ProjectType.ScanThisPC:
                    return 9039;
                case ViewModel.Wizards.Base.ProjectType.Backup:
                    return 6194;
                case ViewModel.Wizards.Base.ProjectType.EditBackup:
                    return 6105;
                case ViewModel.Wizards.Base.ProjectType.GrabFormatUSB:
                    return 6285;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Localization id of the tab name per wizard type, or 0 for types without a case.
        /// </summary>
        public static int GetWizardTabNameStrigConstByWizardType(ViewModel.Wizards.Base.ProjectType wizardType)
        {
            switch (wizardType)
            {
                case ViewModel.Wizards.Base.ProjectType.AddDrive:
                    return 6676;
                case ViewModel.Wizards.Base.ProjectType.BurnImage:
                    return 9179;
                case ViewModel.Wizards.Base.ProjectType.GrabImage:
                    return 9175;
                case ViewModel.Wizards.Base.ProjectType.CopyDisc:
                    return 9182;
                case ViewModel.Wizards.Base.ProjectType.EraseDisc:
                    return 9183;
                case ViewModel.Wizards.Base.ProjectType.CreateVHD:
                    return 9184;
                case ViewModel.Wizards.Base.ProjectType.ConvertImage:
                    return 9178;
                case ViewModel.Wizards.Base.ProjectType.BurnData:
                    return 9180;
                case ViewModel.Wizards.Base.ProjectType.WriteProtectedData:
                    return 9189;
                case ViewModel.Wizards.Base.ProjectType.BurnAudio:
                    return 9181;
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountVhd:
                // Both advanced mount types share one tab name id.
                case ViewModel.Wizards.Base.ProjectType.AdvancedMountEmuType:
                    return 9174;
                case ViewModel.Wizards.Base.ProjectType.CreateRAMDisc:
                    return 9185;
                case ViewModel.Wizards.Base.ProjectType.WriteImageUSB:
                    return 9187;
                case ViewModel.Wizards.Base.ProjectType.CreateTrueCryptImage:
                    return 9186;
                case ViewModel.Wizards.Base.ProjectType.CreateVeraCryptImage:
                    return 6684;
                case ViewModel.Wizards.Base.ProjectType.WritableROM:
                    return 9188;
                case ViewModel.Wizards.Base.ProjectType.CreateDataImage:
                    return 8690;
                case ViewModel.Wizards.Base.ProjectType.CreateAudioImage:
                    return 8697;
                case ViewModel.Wizards.Base.ProjectType.EditDataImage:
                    return 9176;
                case ViewModel.Wizards.Base.ProjectType.EditAudioImage:
                    return 9177;
                case ViewModel.Wizards.Base.ProjectType.ScanThisPC:
                    return 8998;
                case ViewModel.Wizards.Base.ProjectType.Backup:
                    return 6156;
                case ViewModel.Wizards.Base.ProjectType.EditBackup:
                    return 6157;
                case ViewModel.Wizards.Base.ProjectType.GrabFormatUSB:
                    return 6285;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Treats an image as in use when it cannot be opened for writing, and closes the stream at
        /// once when it can. Any exception counts, so a missing directory or denied access also
        /// returns true.
        /// </summary>
        public static bool IsImageInUse(string fullName)
        {
            bool isInUse = false;
            try
            {
                using (File.OpenWrite(fullName))
                {
                    isInUse = false;
                }
            }
            catch (Exception)
            {
                isInUse = true;
            }

            return isInUse;
        }

        /// <summary>
        /// If no item has this file name, adds the file to the image catalog under a unique variant
        /// of its name without extension, taken from GetUniqueName. An existing item is renamed to
        /// the plain file name without extension. In both cases the item's path is set and
        /// validated before the name is assigned.
        /// </summary>
        public static void AddItemToIC(string fileName)
        {

                ITreeItems pRootFolder;
                DaemonEngine.GetImageCatalog().GetRootFolder(out pRootFolder);
                
                IImageCatalog pImageCatalog = DaemonEngine.GetImageCatalog();
                var pImage = (ITreeItem)null;

                pRootFolder.FindItem(fileName, FieldType.ftFileName, out pImage);

                string pName;

                if (pImage == null)
                {
                     var proposedItemName = fileName;
                     proposedItemName = Path.GetFileNameWithoutExtension(fileName);

                     pRootFolder.GetUniqueName(proposedItemName,out pName);
                     // AddItem fills pImage through its ref parameter with the new catalog item,
                     // which the following steps then set up.
                     pImageCatalog.AddItem(ref pImage);
                }
                else
                    pName = Path.GetFileNameWithoutExtension(fileName);

                IImageInfo pItemInfo;
                pImage.GetImageInfo(out pItemInfo);                

                pItemInfo.Path = fileName;

                pItemInfo.Validate();

                pImage.Name = pName;
        }

    }
}
