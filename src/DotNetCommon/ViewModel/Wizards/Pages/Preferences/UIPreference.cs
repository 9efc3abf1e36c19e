/*
 * Turns one setting into a label plus a display string. Each constructor overload takes a
 * different value type and formats it, mostly through private switch helpers that map enum members
 * to fixed or localized text. Preference classes build lists of these rows. Unlisted enum values
 * fall back to a default string instead of throwing, and booleans become fixed English Yes/No.
 */
using System.Text;

namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	public class UIPreference
    {
		public string Label { get; set; } //Full label string shown in the gui
		/// <summary>
		/// Text that is already formatted and shown beside Label; every constructor sets it.
		/// </summary>
		public string Value { get; set; }
		public UIPreference(string label, string value)
        {
            Label = label;
            // The string is stored as given, so a null value stays null.
            Value = value;
        }
        public UIPreference(string label, bool value)
        {
            Label = label;
            Value = value ? "Yes" : "No";
        }
        public UIPreference(string label, int value)
        {
            Label = label;
            // Callers cast uint sizes and counts to int to reach this overload, e.g. 5 becomes
            // "5".
            Value = string.Format("{0}", value);
        }

        public UIPreference(string label, DotNetCommon.Enums.BootType value)
        {
            Label = label;
            // Boot types map to fixed, unlocalized text.
            Value = GetBootTypeString(value);
        }

        public UIPreference(string label, DotNetCommon.Enums.DiscType value)
        {
            Label = label;
            Value = GetDiscTypeString(value);
        }

        public UIPreference(string label, EngineLib.DiskFileSystemType value)
        {
            Label = label;
            Value = GetDiskFileSystemTypeString(value);
        }
        public UIPreference(string label, AudioProjectVM.PauseLength value)
        {
            Label = label;
            Value = GetPauseString(value);
        }

        public UIPreference(string label, uint size, Enums.SizeMeasurement value)
        {
            Label = label;
            // Only MB is written as MB and every other unit prints GB, e.g. 4 with MB gives "4
            // MB".
            Value = string.Format("{0} {1}", size, value == Enums.SizeMeasurement.MB ? "MB" : "GB");
        }

        public UIPreference(string label, EngineLib.TEmulationType value)
        {
            Label = label;
            Value = GetEmulationString(value);
        }
        public UIPreference(string label, bool value, int type)
        {
            Label = label;
            if (value)
            {
                // When enabled, type 0 picks one localized string and any other type picks
                // another. When disabled the value is plain No.
                Value = type == 0? JalraLia.NET.Common.Localization.DTLocalization.GetString(5202) : JalraLia.NET.Common.Localization.DTLocalization.GetString(5203);
            }
            else
            {
                Value = "No";
            }
        }
        public UIPreference(string label, OSImageType value)
        {
            Label = label;
            // Linux and Windows images each get their own localized text.
            Value = GetOSImageString(value);
        }
        /// <summary>
        /// Private, and called only from the OSImageType constructor.
        /// </summary>
        private static string GetOSImageString(OSImageType imageType)
        {
            // Unlisted image types fall through to a third localized string.
            switch (imageType)
            {
                case OSImageType.LinuxOSImage:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9054);
                case OSImageType.WindowsOSImage:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9053);
                default:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(6674);
            }
        }
        private static string GetDiskFileSystemTypeString(EngineLib.DiskFileSystemType fileSystem)
        {
            // fsISO9660 and any unlisted value both show "ISO9660 + Joliet"; only fsUDF shows
            // "UDF".
            switch (fileSystem)
            {
                case EngineLib.DiskFileSystemType.fsISO9660:
                    return "ISO9660 + Joliet";
                case EngineLib.DiskFileSystemType.fsUDF:
                    return "UDF";
                default:
                    return "ISO9660 + Joliet";
            }
        }
        private static string GetBootTypeString(DotNetCommon.Enums.BootType bootType)
        {
            // Any unlisted boot type is shown as "MBR + UEFI", the same as MBRUEFI.
            switch (bootType)
            {
                case DotNetCommon.Enums.BootType.MBRUEFI:
                    return "MBR + UEFI";
                case DotNetCommon.Enums.BootType.GPTUEFI:
                    return "GPT + UEFI";
                case DotNetCommon.Enums.BootType.MBRBIOS:
                    return "MBR + BIOS";
                default:
                    return "MBR + UEFI";
            }
        }
        private static string GetDiscTypeString(DotNetCommon.Enums.DiscType type)
        {
            // Disc types show a capacity string, e.g. DVD gives "4.38 GB"; unlisted types get a
            // localized fallback.
            switch (type)
            {
                case DotNetCommon.Enums.DiscType.CD:
                    return "700 MB";
                case DotNetCommon.Enums.DiscType.DVD:
                    return "4.38 GB";
                case DotNetCommon.Enums.DiscType.DVD_DL:
                    return "7.96 GB";
                case DotNetCommon.Enums.DiscType.BD:
                    return "23.3 GB";
                default:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(10520);
            }
        }
        private static string GetPauseString(AudioProjectVM.PauseLength pause)
        {
            // None and any unlisted length share the same localized string.
            switch (pause)
            {
                case AudioProjectVM.PauseLength.None:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9032);
                case AudioProjectVM.PauseLength.Pause_1:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9033);
                case AudioProjectVM.PauseLength.Pause_2:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9034);
                case AudioProjectVM.PauseLength.Pause_3:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9035);
                case AudioProjectVM.PauseLength.Pause_4:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9036);
                case AudioProjectVM.PauseLength.Pause_5:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9037);
                default:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(9032);
            }
        }
        private static string GetEmulationString(EngineLib.TEmulationType type)
        {
            // etNoEmulation and any unlisted type share the same localized string.
            switch (type)
            {
                case EngineLib.TEmulationType.etNoEmulation:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8109);
                case EngineLib.TEmulationType.et120diskette:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8110);
                case EngineLib.TEmulationType.et144diskette:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8111);
                case EngineLib.TEmulationType.et288diskette:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8112);
                case EngineLib.TEmulationType.etHardDrive:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8113);
                default:
                    return JalraLia.NET.Common.Localization.DTLocalization.GetString(8109);
            }
        }
    }


}
