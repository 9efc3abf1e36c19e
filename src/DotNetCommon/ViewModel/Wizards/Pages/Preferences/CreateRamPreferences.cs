/*
 * Holds size with its unit, label, file system and persistence choices, and lists them as four
 * label/value rows in that fixed order.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class CreateRamPreferences : IWizardPreferences
    {
        public uint Size;
        public bool IsPersistent;
        public string Label;

        public HDDFS FileSystem;
        public SizeMeasurement SizeMeasurement;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();


            // Size and unit merge into one value such as "512 MB"; any unit other than MB is
            // written as GB.
            preferences.Add(new UIPreference(DTLocalization.GetString(5094), Size, SizeMeasurement));
            preferences.Add(new UIPreference(DTLocalization.GetString(5108), Label));

            preferences.Add(new UIPreference(DTLocalization.GetString(5430), FileSystem.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9127), IsPersistent));

            return preferences;
        }
        

    }
}
