/*
 * Checks that UserPreferences reads confirmation settings from the engine settings store,
 * including one kept under an older stored name. It also checks that Reload picks up values
 * written to the store later and raises change notifications.
 */
using System;
using System.Collections.Generic;
using DotNetCommon.Tests.Stubs;
using Xunit;

namespace DotNetCommon.Tests
{
    public class UserPreferencesTests
    {
        [Fact]
        public void LoadsStoredValuesUnderTheirOldNamesAndReloadsWhatAnotherInstanceSaved()
        {
            var store = new SettingsStandIn();
            // The value is stored under "AskRemoveVD" in the GUI namespace, yet it is read into
            // ConfirmUnmountAll.
            store.SetInt("AskRemoveVD", "GuiNamespace", 0);
            // The constructor takes the engine's ISettings, which other assemblies cannot name.
            var prefs = (UserPreferences)Activator.CreateInstance(typeof(UserPreferences), store.AsEngineSettings());

            // With nothing stored for them, ConfirmExitGui starts false and ConfirmRemoveAll
            // starts true.
            Assert.False(prefs.ConfirmUnmountAll.Value);
            Assert.False(prefs.ConfirmExitGui.Value);
            Assert.True(prefs.ConfirmRemoveAll.Value);

            // The same store object stays behind prefs. Changes made to it here take effect only
            // after Reload.
            store.SetInt("AskRemoveVD", "GuiNamespace", 1);
            store.SetInt("ConfirmExit", "GuiNamespace", 1);
            var changed = new List<string>();
            prefs.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            prefs.Reload();

            Assert.True(prefs.ConfirmUnmountAll.Value);
            Assert.True(prefs.ConfirmExitGui.Value);
            // The handler is attached before Reload, so the notification for the reloaded value is
            // caught.
            Assert.Contains("ConfirmUnmountAll", changed);
        }
    }
}
