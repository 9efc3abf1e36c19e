/*
 * Wizard preferences with no settings of their own: GetUIPreferences returns a new empty list on
 * each call.
 */
using System;
using System.Collections.Generic;

namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
    [Serializable]
    public class BurnImagePreferences : IWizardPreferences
    {

        public List<UIPreference> GetUIPreferences()
        {
            return new List<UIPreference>();
        }

    }
}
