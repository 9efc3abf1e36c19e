/*
 * Lets the user turn a wizard profile on and pick a profile file. UseCustomProfile and ProfilePath
 * are plain proxies to the DTWizardBase held in Wizard, so Wizard must be assigned before either
 * is read. Browsing opens a file dialog for .bin files and stores the chosen path. The wizard then
 * loads it, and either every page reloads from the profile or the preferences are cleared when
 * none match the wizard's profile type. After each change the current page re-evaluates whether
 * Next is enabled.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Properties;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.View.WizardControls
{
	/// <summary>
	/// Interaction logic for ProfileControl.xaml
	/// </summary>
	public partial class ProfileControl : INotifyPropertyChanged
	{
		#region Wizard
		public static readonly DependencyProperty WizardProperty =
			DependencyProperty.Register("Wizard", typeof(DTWizardBase), typeof(ProfileControl), new PropertyMetadata(null));

		public DTWizardBase Wizard
		{
			get { return (DTWizardBase)GetValue(WizardProperty); }
			set { SetValue(WizardProperty, value); }
		}

		#endregion
		#region public bool UseCustomProfile { get; set; }
		/// <summary>
		/// This is not a dependency property. It reads and writes Wizard.UseProfile directly and
		/// throws if Wizard is null.
		/// </summary>
		public bool UseCustomProfile
		{
			get { return Wizard.UseProfile; }
			set
			{
				if (Wizard.UseProfile == value)
				{
					return;
				}

				Wizard.UseProfile = value;
				// Toggling notifies ProfilePath and asks the current page, if any, to recompute
				// its Next state.
				OnPropertyChanged("ProfilePath");
				Wizard.CurrentPage?.Model.RefreshNextIsEnabled();
			}
		}

		#endregion

		#region public string ProfilePath { get; set; }
		public string ProfilePath
		{
			get { return Wizard.ProfilePath; }
			set
			{
				// The equality check skips redundant writes and change notifications.
				if (Wizard.ProfilePath == value)
				{
					return;
				}

				Wizard.ProfilePath = value;
				OnPropertyChanged();
			}
		}
		#endregion

		#region public ICommand BrowseProfileCommand
		private RelayCommand _browseProfile;
		public ICommand BrowseProfileCommand
		{
			// The command is created on first access and reused afterwards. Its can-execute check
			// always returns true.
			get { return _browseProfile ?? (_browseProfile = new RelayCommand(BrowseProfile, BrowseProfileCanExecute)); }
		}
		#endregion

		public ProfileControl()
		{
			InitializeComponent();
		}

		#region Methods: Command execution wizard buttons

		private void BrowseProfile()
		{
			// The dialog's start folder comes from a fallback chain. With no stored path, a
			// default folder is built from settings. Otherwise the stored file's directory is
			// used, and any exception on the way falls back to the default.
			var defaultFolder = Wizard.ProfilePath;
			if (string.IsNullOrEmpty(defaultFolder))
			{
				defaultFolder = EngineHelper.CorrectPathAndGetUniqueFileName(Settings.DefaultImagesFolder + PreferencesList.PreferencesDefaultFolder, false);
			}
			else
			{
				try
				{
					var file = new FileInfo(defaultFolder);
					defaultFolder = file.Directory.FullName;
				}
				catch (Exception)
				{
					defaultFolder = EngineHelper.CorrectPathAndGetUniqueFileName(Settings.DefaultImagesFolder + PreferencesList.PreferencesDefaultFolder, false);
				}
			}

			// A failure to create the folder is ignored, and the dialog opens anyway.
			try
			{
				if (!Directory.Exists(defaultFolder))
				{
					Directory.CreateDirectory(defaultFolder);
				}
			}
			catch (Exception)
			{
			}

			// The filter is a localized description followed by " (*.bin)|*.bin".
			string ext = ".bin";
			string filters = DTLocalization.GetString(6666);
			filters += " (*" + ext + ")|*" + ext;

			var openFileDialog = new Microsoft.Win32.OpenFileDialog
			{
				Filter = filters,
				InitialDirectory = defaultFolder
			};

			// A cancelled or closed dialog returns false or null, and nothing changes.
			if (openFileDialog.ShowDialog().GetValueOrDefault())
			{
				// The path is stored before LoadWizardProfile so the wizard loads the newly chosen
				// file.
				ProfilePath = openFileDialog.FileName;
				
				Wizard.LoadWizardProfile();
				// Pages reload only when preferences exist for Wizard.ProfileType. Otherwise the
				// loaded preferences are discarded.
				if (IsCorrectPreferences())
				{
					foreach (WizardPageViewAndModel page in Wizard.Pages)
					{
						page.Model.LoadFromProfile(false);
					}
				}
				else
				{
					Wizard.Preferences.Clear();
				}
				Wizard.CurrentPage?.Model.RefreshNextIsEnabled();
			}
		}

        /// <summary>
        /// This returns true when the preferences store has an entry for the wizard's profile type.
        /// </summary>
        private bool IsCorrectPreferences()
        {
            var preferences = Wizard.Preferences.GetPreferences(Wizard.ProfileType);
         
            return preferences != null;
        }

		private bool BrowseProfileCanExecute()
		{
			return true;
		}
        #endregion

	    #region INotifyPropertyChanged

	    public event PropertyChangedEventHandler PropertyChanged;

	    /// <summary>
	    /// With CallerMemberName, a call from a property setter notifies that property's own name.
	    /// </summary>
	    [NotifyPropertyChangedInvocator]
	    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
	    {
	        var handler = PropertyChanged;
	        handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	    }

	    #endregion
	}
}
