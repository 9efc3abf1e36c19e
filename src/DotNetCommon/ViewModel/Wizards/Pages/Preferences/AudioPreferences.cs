/*
 * Holds an audio wizard's choices and turns them into label/value rows for display, in a fixed
 * order. Three empty subclasses reuse the same fields and rows under their own serializable types.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	public class AudioPreferences : IWizardPreferences
    {
        public bool IsAddPause = false;
        public bool IsDAOMode = false;
        public AudioProjectVM.PauseLength Pause;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(9031), IsAddPause));
            // The pause-length row is added only when pauses are enabled; otherwise Pause is left
            // out of the list.
            if (IsAddPause)
            {
                preferences.Add(new UIPreference(DTLocalization.GetString(8116), Pause));
            }
            preferences.Add(new UIPreference(DTLocalization.GetString(9238), IsDAOMode));


            return preferences;
        }
    }

    [Serializable]
    class CreateAudioPreferences : AudioPreferences { }
    [Serializable]
    public class BurnAudioPreferences : AudioPreferences { }
    [Serializable]
    public class EditAudioImagePreferences : AudioPreferences { }
}
