/*
 * A dialog that picks where a wizard's preference set is saved as a .bin file. It lists the given
 * preferences and binds to itself. It proposes a default path under the images folder, creating
 * that folder if it is missing. A save dialog lets the user change the path. Every change to
 * ImagePath re-runs the path check that enables OK, so the path must be rooted, must not be an
 * existing folder, and must have an existing parent folder.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows.Controls;
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.Utils;

namespace DotNetCommon.View.SecondaryWindows
{ 
    /// <summary>
    /// Interaction logic for WizardProfileDialog.xaml
    /// </summary>
    public partial class WizardProfileDialog : BaseSecondaryWindow
    {
        /// <summary>
        /// Used to build the default file name, both in the constructor and in Browse when the
        /// current path cannot be parsed.
        /// </summary>
        private string _wizardName = "";

        private ObservableCollection<UIPreference> _preferences = new ObservableCollection<UIPreference>();

        public ObservableCollection<UIPreference> Preferences
        {
            get
            {
                return _preferences;
            }
        }

        string _imagePath;
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }

            set
            {
                // Assigning the same value returns early, so there is no re-check and no change
                // notification.
                if (_imagePath == value)
                {
                    return;
                }
                _imagePath = value;
                // Validation runs before the notification, so the OK state is already correct when
                // bindings refresh.
                UpdateOkButton();
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        RelayCommand _browse;

        public ICommand BrowseCommand
        {
            get
            {
                return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute));
            }
        }

        void Browse()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = ImagePath;
            // A path with another extension has it swapped for .bin, so "C:\p\wiz.xml" becomes
            // "C:\p\wiz.bin". A path without an extension is left as it is.
            string defExt = ".bin";
            if (Path.HasExtension(dlg.FileName))
            {
                string ext = Path.GetExtension(dlg.FileName);
                if(ext != defExt)
                {
                    dlg.FileName = dlg.FileName.Substring(0, dlg.FileName.Length - ext.Length) + defExt;
                }
            }
            string strFilter = DTLocalization.GetString(6666);
            // The filter pairs the localized caption with the .bin pattern, giving "<caption>
            // (*.bin)|*.bin".
            strFilter += " (*" + defExt + ")|*" + defExt;
            dlg.Filter = strFilter;

            try
            {
                // The dialog starts in the current path's folder if that folder exists.
                FileInfo file = new FileInfo(ImagePath);
                if(file.Directory != null && file.Directory.Exists)
                {
                    dlg.InitialDirectory = file.Directory.FullName;
                }
                dlg.FileName = file.Name;
            }
            catch (Exception)
            {
                // If ImagePath cannot be turned into a FileInfo, for example when it is empty or
                // null, the dialog falls back to the wizard's default file name.
                dlg.FileName = _wizardName + PreferencesList.PreferencesDefaultName;
            }

            if (dlg.ShowDialog() == true)
            {
                // Only a confirmed choice changes the path, and the setter then re-validates it.
                ImagePath = dlg.FileName;
            }
        }

        bool BrowseCanExecute()
        {
            return true;
        }

        public WizardProfileDialog(List<UIPreference> preferences, string wizardName)
        {
            // InitializeComponent must run before ImagePath is assigned below, because the setter
            // touches OkButton.
            InitializeComponent();

            foreach (UIPreference pref in preferences)
            {
                _preferences.Add(pref);
            }

            // The dialog is its own binding source for Preferences, ImagePath and BrowseCommand.
            DataContext = this;

            var path = Settings.DefaultImagesFolder + PreferencesList.PreferencesDefaultFolder;
            path = DotNetCommon.Utils.EngineHelper.CorrectPathAndGetUniqueFileName(path, false);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            _wizardName = wizardName;
            // _wizardName is set first because the default file name is built from it.
            ImagePath = DotNetCommon.Utils.EngineHelper.CorrectPathAndGetUniqueFileName(path + "\\" + _wizardName + PreferencesList.PreferencesDefaultName, false);
        }

        protected override void OkButton_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.OK;
            Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            WindowResult = MessageBoxResult.Cancel;
            Close();
        }

        private void UpdateOkButton()
        {
            bool buttonEnabled = false;

            try
            {
                string name = Path.GetFileName(ImagePath);
                // For example, "C:\Images\wiz.bin" enables OK when C:\Images exists, while a
                // relative "wiz.bin" or an existing folder path leaves it disabled.
                if (Path.IsPathRooted(ImagePath) && !Directory.Exists(ImagePath))
                {
                    FileInfo file = new FileInfo(ImagePath);
                    if (file.Directory != null && file.Directory.Exists)
                    {
                        buttonEnabled = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            OkButton.IsEnabled = buttonEnabled;
        }
    }
}
