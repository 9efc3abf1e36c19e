/*
 * Holds three on/off choices (finalize, delete files and verify) and lists each as a label row in
 * that order.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class DeviceInfoPreferences : IWizardPreferences
    {
        public bool Finalize;
        public bool DeleteFiles;
        public bool Verify;


        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();


            // The bool overload writes fixed English Yes or No, not localized text.
            preferences.Add(new UIPreference(DTLocalization.GetString(8043), Finalize));
            preferences.Add(new UIPreference(DTLocalization.GetString(8292), DeleteFiles));
            preferences.Add(new UIPreference(DTLocalization.GetString(4450), Verify));

            return preferences;
        }


    }
}
