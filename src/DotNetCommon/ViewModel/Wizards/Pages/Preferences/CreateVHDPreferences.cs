/*
 * Holds size with unit, dynamic flag, label, file system, VhdMbr, removable-mount flag and image
 * path, and lists all seven as label/value rows in that order. Both flags are shown as localized
 * text chosen by the flag rather than as Yes/No.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class CreateVHDPreferences : IWizardPreferences
    {
        public uint  Size;
        public bool IsDynamic;
        public bool MountAsRemovable;
        public string Label;
        public string ImagePath;

        public HDDTD VhdMbr;
        public HDDFS FileSystem;
        public SizeMeasurement SizeMeasurement;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();


            preferences.Add(new UIPreference(DTLocalization.GetString(5094), Size, SizeMeasurement));
            // IsDynamic picks between two localized strings here, instead of using the bool
            // overload that would give plain Yes/No.
            preferences.Add(new UIPreference(DTLocalization.GetString(5095), IsDynamic ? DTLocalization.GetString(8449) : DTLocalization.GetString(8451)));
            preferences.Add(new UIPreference(DTLocalization.GetString(5108), Label));
            // Enum values use ToString, so these rows show the member name as declared.
            preferences.Add(new UIPreference(DTLocalization.GetString(5430), FileSystem.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9117), VhdMbr.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9105), MountAsRemovable ? DTLocalization.GetString(8822): DTLocalization.GetString(8823)));
            preferences.Add(new UIPreference(DTLocalization.GetString(9106), ImagePath));

            return preferences;
        }
    }
}
