/*
 * Holds a single label and lists it as one label/value row. The string is passed through
 * unchanged, so null stays null.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using System;
using System.Collections.Generic;
using System.Text;

namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
    [Serializable]
    class USBCollectionDevicePreferences : IWizardPreferences
    {
        public string Label;
        

        public List<UIPreference> GetUIPreferences()
        {
            
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(5108), Label));

            return preferences;
        }

    }

}
