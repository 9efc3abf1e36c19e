/*
 * Holds compression, split and image type/path choices and lists them as label/value rows. The
 * split-size row is added only when splitting is checked.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class EditImageAdvancedPreferences : IWizardPreferences
    {
        /// <summary>
        /// Int flag: zero is shown as No and any other value as Yes.
        /// </summary>
        public int CompressImage = 0;
        public uint SplitSize = 0;
        public bool IsSplitFileChecked = false;
        public string ImagePath;
        public MakeDiscImageAdvancedParamsVM.ImageType ImageType;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(9108), CompressImage == 0 ? false : true));
            preferences.Add(new UIPreference(DTLocalization.GetString(9107), IsSplitFileChecked));
            if (IsSplitFileChecked)
            {
                // The split size is formatted as a plain number with no unit.
                preferences.Add(new UIPreference(DTLocalization.GetString(5201), (int)SplitSize));
            }
            // ImageType is shown by its enum member name via ToString.
            preferences.Add(new UIPreference(DTLocalization.GetString(4159), ImageType.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9106), ImagePath));


            return preferences;
        }


    }
}
