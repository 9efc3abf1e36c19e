/*
 * Holds project name, disc type, file system, emulation type, load segment and sector count, and
 * lists all six as label/value rows. Three empty subclasses reuse it unchanged under their own
 * serializable types.
 */
using JalraLia.NET.Common.Localization;
using DotNetCommon.Enums;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class DataPreferences : IWizardPreferences
    {
        public uint SectorsCount;
        public string LoadSegment;
        public string ProjectName;
        public DiscType DiscType;
        public EngineLib.DiskFileSystemType FileSystem;
        public EngineLib.TEmulationType EmulationType;

        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(6664), ProjectName));
            // DiscType goes to its own overload, so the row shows a capacity such as "700 MB" for
            // CD rather than the enum name.
            preferences.Add(new UIPreference(DTLocalization.GetString(5094), DiscType));
            preferences.Add(new UIPreference(DTLocalization.GetString(5430), FileSystem));
            // TrimEnd strips any trailing colons from the localized label, e.g. "Label:" becomes
            // "Label".
            preferences.Add(new UIPreference(DTLocalization.GetString(4607).TrimEnd(new char[] { ':' }), EmulationType));
            preferences.Add(new UIPreference(DTLocalization.GetString(4608).TrimEnd(new char[] { ':' }), LoadSegment));
            preferences.Add(new UIPreference(DTLocalization.GetString(4609).TrimEnd(new char[] { ':' }), (int)SectorsCount));

            return preferences;
        }


    }
    [Serializable]
    class CreateDataPreferences : DataPreferences { }
    [Serializable]
    class BurnDataPreferences : DataPreferences { }
    [Serializable]
    class EditImagePreferences : DataPreferences { }
}
