/*
 * Holds output format, splitting, compression, sector-clearing and image-path choices and turns
 * them into label/value rows for display. The split-size row is added only when splitting is on.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	public class ConverterPreferences : IWizardPreferences
    {
        /// <summary>
        /// Stored as an int flag; zero is shown as No and any nonzero value as Yes.
        /// </summary>
        public int IsCompressData = 0;
        public uint SplitSize = 0;
        public bool IsSplitFile = false;
        public bool IsClearSectors = false;
        public string ImagePath;
        public OutputFormat CurrentFormat;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(4159), CurrentFormat.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9107), IsSplitFile));
            if (IsSplitFile)
            {
                // The size goes through the int overload, which writes plain digits with no unit,
                // e.g. 700 becomes "700".
                preferences.Add(new UIPreference(DTLocalization.GetString(5201), (int)SplitSize));
            }
            preferences.Add(new UIPreference(DTLocalization.GetString(9108), IsCompressData == 0 ? false: true));
            preferences.Add(new UIPreference(DTLocalization.GetString(9116), IsClearSectors));
            preferences.Add(new UIPreference(DTLocalization.GetString(9106), ImagePath));
            return preferences;
        }
    }
}
