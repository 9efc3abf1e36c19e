/*
 * Checks that PreferencesList writes wizard preferences to a file and reads them back, and that it
 * refuses a file holding types it does not expect. CreateVHDPreferences is not reachable by name
 * from this assembly, so it is created and its fields set through reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using Xunit;

namespace DotNetCommon.Tests
{
    public class PreferencesListTests
    {
        [Fact]
        public void ProfileSavedFromAWizardLoadsBack()
        {
            var vhdType = typeof(PreferencesList).Assembly.GetType("DotNetCommon.ViewModel.Wizards.Pages.Preferences.CreateVHDPreferences");
            // The true argument lets Activator use a non-public parameterless constructor.
            var vhd = (IWizardPreferences)Activator.CreateInstance(vhdType, true);
            // Label and Size are found as public instance fields. Size must be a uint, so 20u is
            // stored and later expected as 20u.
            vhdType.GetField("Label").SetValue(vhd, "Backup");
            vhdType.GetField("Size").SetValue(vhd, 20u);
            var profile = new PreferencesList();
            profile.AddPreferences(vhd);
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(profile.Serialize(path));

                var loaded = new PreferencesList();
                Assert.True(loaded.Deserialize(path));
                // Preferences are looked up by their exact type, so the loaded instance is found
                // with the same reflected Type.
                var back = loaded.GetPreferences(vhdType);
                Assert.Equal("Backup", vhdType.GetField("Label").GetValue(back));
                Assert.Equal(20u, vhdType.GetField("Size").GetValue(back));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProfileHoldingOtherTypesIsRefused()
        {
            var path = Path.GetTempFileName();
            try
            {
                // BinaryFormatter writes a list holding a preference type from this test assembly
                // that carries a Version payload. It is written straight to the file, not through
                // PreferencesList.
                using (var stream = File.OpenWrite(path))
                    new BinaryFormatter().Serialize(stream, new List<IWizardPreferences> { new ForeignPreferences { Payload = new Version(1, 0) } });

                var loaded = new PreferencesList();
                // Deserialize reports failure, and the GetPreferences check below expects nothing
                // from the rejected file to be loaded.
                Assert.False(loaded.Deserialize(path));
                Assert.Null(loaded.GetPreferences(typeof(ForeignPreferences)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Marked Serializable so BinaryFormatter can write it. It returns an empty UI list because
        /// only its type and payload matter here.
        /// </summary>
        [Serializable]
        public class ForeignPreferences : IWizardPreferences
        {
            public object Payload;
            public List<UIPreference> GetUIPreferences() => new List<UIPreference>();
        }
    }
}
