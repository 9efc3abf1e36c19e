/*
 * Holds OS image type, file system and boot type choices and lists them as three label/value rows
 * in that order.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using System;
using System.Collections.Generic;
using System.Text;

namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
    [Serializable]
    class WriteImageUSBPreferences : IWizardPreferences
    {
        public bool IsFormatting = false;

        public HDDFS FileSystem;
        public BootType BootType;
        public OSImageType OSType;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();


            preferences.Add(new UIPreference(DTLocalization.GetString(5199), OSType));
            // FileSystem shows its enum member name, while OSType and BootType go through
            // overloads that map them to display text.
            preferences.Add(new UIPreference(DTLocalization.GetString(5430), FileSystem.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(6065), BootType));

            return preferences;
        }
    }

}
