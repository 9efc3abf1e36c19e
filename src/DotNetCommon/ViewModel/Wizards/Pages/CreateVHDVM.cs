using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using BaseApp = DotNetCommon.BaseApp;


namespace DotNetCommon.ViewModel.Wizards.Pages
{
	/// <summary>
	/// Class CreateVHDVM.
	/// </summary>
	public class CreateVHDVM : Base.DTWizardPageBaseVM, IBrowseImageFileModel, ISizeSelectionControls, IDriveFormatting
	{
		/// <summary>
		/// Fields
		/// </summary>
		#region Fields

		private static string VHDDefaultFileName = "NewVHD.vhd";
		/// <summary>
		/// Used as the label by SetInitialValues; the file name default is separate, so changing
		/// one does not change the other.
		/// </summary>
		private static string VHDDefaultLabel = "NewVHD";

		SizeMeasurement _sizeMeasurement;

		HDDFS _FileSystem;
		HDDTD _vHD_MBR; // object of class enum, Master boot record / Traditional disk layout

		string _imagePath;
		string _vHDLabel;

		bool _dynamicIsChecked;
		bool _fixedIsChecked;
		uint _size;
		bool _mountAsRemovable;
		bool _mountAsFixedHdd;

		DispatcherTimer _refreshTimer;

		//Previously saved states
		private static SizeMeasurement saved_SizeMeasurement;
		private static uint saved_Size;
		private static bool saved_DynamicIsChecked;
		private static string saved_DriveLabel;
		private static HDDFS saved_FileSystem;
		private static bool saved_MountAsRemovable;
		private static HDDTD saved_VHD_MBR; // object of class enum, Master boot record / Traditional disk layout
		private static string saved_ImagePath;


		#endregion //Fields

		/// <summary>
		/// Overriden properties
		/// </summary>
		#region Properties

		public bool DynamicIsChecked
		{
			get => _dynamicIsChecked;
			set
			{
				if (_dynamicIsChecked == value)
				{
					return;
				}

				_dynamicIsChecked = value;
				OnPropertyChanged(nameof(DynamicIsChecked));

			}
		}

		public bool FixedIsChecked
		{
			get => _fixedIsChecked;
			set
			{
				if (_fixedIsChecked == value)
				{
					return;
				}

				_fixedIsChecked = value;
				OnPropertyChanged(nameof(FixedIsChecked));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public bool MountAsRemovable
		{
			get => _mountAsRemovable;
			set
			{
				if (_mountAsRemovable == value)
				{
					return;
				}

				_mountAsRemovable = value;
				OnPropertyChanged(nameof(MountAsRemovable));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public bool MountAsFixedHDD
		{
			get => _mountAsFixedHdd;
			set
			{
				if (_mountAsFixedHdd == value)
				{
					return;
				}

				// Any change of mount mode, on or off, forces the MBR layout, overriding whatever
				// VHD_MBR held before.
				VHD_MBR = HDDTD.MBR;

				_mountAsFixedHdd = value;
				OnPropertyChanged(nameof(MountAsFixedHDD));
				OnPropertyChanged(nameof(VHD_MBR));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public uint Size
		{
			get => _size;
			set
			{
				if (_size == value)
				{
					return;
				}

				_size = value;

				OnPropertyChanged(nameof(Size));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public bool IsSizeSelectionEnabled => true;  //currently, there isn't a restriction .. -.-

		public SizeMeasurement SizeMeasurement
		{
			get => _sizeMeasurement;
			set
			{
				if (value == _sizeMeasurement)
				{
					return;
				}
				_sizeMeasurement = value;
				OnPropertyChanged(nameof(SizeMeasurement));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public HDDFS FileSystem
		{
			get => _FileSystem;
			set
			{
				if (_FileSystem == value)
				{
					return;
				}

				_FileSystem = value;
				OnPropertyChanged(nameof(FileSystem));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public HDDTD VHD_MBR
		{
			get => _vHD_MBR;
			set
			{
				if (_vHD_MBR == value)
				{
					return;
				}

				_vHD_MBR = value;
				OnPropertyChanged(nameof(VHD_MBR));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public string ImagePath
		{
			get => _imagePath;
			set
			{
				if (value == _imagePath)
				{
					return;
				}

				_imagePath = value;
				OnPropertyChanged(nameof(ImagePath));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		public bool IsFormatting => true;

		public string DriveLabel
		{
			get => _vHDLabel;
			set
			{
				if (_vHDLabel == value)
				{
					return;
				}

				_vHDLabel = value;
				OnPropertyChanged(nameof(DriveLabel));
				OnPropertyChanged(nameof(NextIsEnabled));
			}
		}

		private bool _prevPageExists;

		/// <summary>
		/// Gets or sets a value indicating whether [previous page exists].
		/// </summary>
		/// <value><c>true</c> if [previous page exists]; otherwise, <c>false</c>.</value>
		public bool PrevPageExists
		{
			get => _prevPageExists;
			set
			{
				if (_prevPageExists == value)
				{
					return;
				}

				_prevPageExists = value;
				// This raises the change for the field name, not for PrevPageExists, so bindings
				// to the property do not see it.
				OnPropertyChanged(nameof(_prevPageExists));
			}
		}

		RelayCommand _browse;

		public ICommand BrowseCommand => _browse ?? (_browse = new
			RelayCommand(Browse, BrowseCanExecute));

		/// <summary>
		/// Opens a browse image dialog.
		/// </summary>
		private void Browse()
		{
			var dlg = new Microsoft.Win32.SaveFileDialog();

			var fileExtension = ".vhd";
			var fileFormat = DTLocalization.GetString((int)ResStringMessage.BrowseDialogFilterVHD);
			dlg.Filter = fileFormat + " (*" + fileExtension + ")|*" + fileExtension;
			try
			{
				// FileInfo throws on an empty, null or malformed path; the catch then falls back
				// to the default file name with no initial directory.
				var fi = new FileInfo(ImagePath);

				if (fi.Directory != null && fi.Directory.Exists) //check if directory exists
				{
					dlg.InitialDirectory = fi.Directory.FullName;
				}
				dlg.FileName = fi.Name;
			}
			catch (System.Exception)
			{
				dlg.FileName = VHDDefaultFileName;
			}


			// Show save file dialog box
			var result = dlg.ShowDialog();

			// Process save file dialog box results
			if (result == true)
			{
				// Save document ..
				ImagePath = dlg.FileName;
			}
		}

		private bool BrowseCanExecute()
		{
			return true;
		}

		#endregion //Overriden properties


		/// <summary>
		/// Initializes a new instance of the <see cref="CreateVHDVM"/> class.
		/// </summary>
		/// <param name="wizard">The wizard.</param>
		public CreateVHDVM(DTWizardBase wizard)
			: base(wizard)
		{
			// Ticks once a second while the page is shown and re-raises NextIsEnabled, so the
			// button state follows conditions that no property setter reports.
			_refreshTimer = new DispatcherTimer();
			_refreshTimer.Tick += (sender, args) =>
			{
				OnPropertyChanged(nameof(NextIsEnabled));
			};
			_refreshTimer.Interval = new System.TimeSpan(0, 0, 1);
			_prevPageExists = false;
		}

		/// <summary>
		/// PageShown calls this function.
		/// </summary>
		public override void OnShowPage()
		{
			_refreshTimer.Start();
			base.OnShowPage();
		}

		/// <summary>
		/// Overrides method with inherited from DTWizardPageBaseVM object.
		/// </summary>
		public override void SetInitialValues()
		{
			base.SetInitialValues();

			// Order matters: FixedIsChecked and MountAsFixedHDD are derived from values set just
			// above, so they must come after them.
			SizeMeasurement = SizeMeasurement.MB;
			Size = 1000; //1000 MB initial
			DynamicIsChecked = true;
			DriveLabel = VHDDefaultLabel;
			FileSystem = HDDFS.NTFS;
			MountAsRemovable = true;
			VHD_MBR = HDDTD.MBR;
			FixedIsChecked = !DynamicIsChecked;
			MountAsFixedHDD = !MountAsRemovable;
			ErrorText.TranslationId = 0;
			// The folder setting is concatenated with the file name with no separator added, so it
			// is expected to end in a separator.
			ImagePath = Utils.Settings.IsCustomFoldersChecked ? Utils.Settings.VHDCustomFolder : Utils.Settings.DefaultImagesFolder;
			ImagePath = Utils.EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath + VHDDefaultFileName, false);
		}

		/// <summary>
		/// Saves field states.
		/// </summary>
		public override void SaveFieldStates()
		{
			base.SaveFieldStates();

			// now lets save the state of all fields 
			saved_SizeMeasurement = SizeMeasurement;
			saved_Size = Size;
			saved_DynamicIsChecked = DynamicIsChecked;
			saved_DriveLabel = DriveLabel;
			saved_FileSystem = FileSystem;
			saved_MountAsRemovable = MountAsRemovable;
			saved_VHD_MBR = VHD_MBR;
			saved_ImagePath = ImagePath;
		}

		/// <summary>
		/// Loads field states.
		/// </summary>
		protected override void LoadFieldStates()
		{
			base.LoadFieldStates();
			SizeMeasurement = saved_SizeMeasurement;
			Size = saved_Size;
			DynamicIsChecked = saved_DynamicIsChecked;
			DriveLabel = saved_DriveLabel;
			FileSystem = saved_FileSystem;
			MountAsRemovable = saved_MountAsRemovable;
			VHD_MBR = saved_VHD_MBR;
			FixedIsChecked = !DynamicIsChecked;
			MountAsFixedHDD = !MountAsRemovable;
			ErrorText.TranslationId = 0;
			//safe
			try
			{

				// Only the folder of the saved path is kept; the file name is reset to the default
				// and made unique, so returning to the page never reuses a name already taken.
				var path = Path.GetDirectoryName(saved_ImagePath);
				ImagePath =
					Utils.EngineHelper.CorrectPathAndGetUniqueFileName(path + @"\" + VHDDefaultFileName, true);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Call this method after SwitchToCurrentOperationWizardPage method.
		/// </summary>
		/// <param name="resetData">if set to <c>true</c> [reset data].</param>
		public override void LoadFromProfile(bool resetData) 
		{
			base.LoadFromProfile(resetData);
			//target object
			var options = Wizard.Preferences.GetPreferences(typeof(CreateVHDPreferences)) as CreateVHDPreferences;
			// With no stored preferences the page falls back to the defaults and skips the profile
			// values.
			if (options == null)
			{
				SetInitialValues();
				return;
			}
			//Load from profile
			SizeMeasurement = options.SizeMeasurement;
			Size = options.Size;
			DynamicIsChecked = options.IsDynamic;
			FixedIsChecked = !options.IsDynamic;
			DriveLabel = options.Label;
			FileSystem = options.FileSystem;
			MountAsRemovable = options.MountAsRemovable;
			MountAsFixedHDD = !MountAsRemovable;
			VHD_MBR = options.VhdMbr;
			ErrorText.TranslationId = 0;
			//safe
			try
			{
				var path = Path.GetDirectoryName(options.ImagePath);
				ImagePath =
					Utils.EngineHelper.CorrectPathAndGetUniqueFileName(path + @"\" + VHDDefaultFileName, true);
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Call this method to save profile after changing options.
		/// </summary>
		public override void SaveToProfile()
		{
			base.SaveToProfile();
			var options = new CreateVHDPreferences()
			{
				Size = Size,
				IsDynamic = DynamicIsChecked,
				MountAsRemovable = MountAsRemovable,
				Label = DriveLabel,
				ImagePath = ImagePath,
				VhdMbr = VHD_MBR,
				FileSystem = FileSystem,
				SizeMeasurement = SizeMeasurement
			};
			Wizard.Preferences.AddPreferences(options);

		}

		public override void OnHidePage()
		{
			_refreshTimer.Stop();
			base.OnHidePage();
		}
		/// <summary>
		/// Execute the command MovePrevPageCommand
		/// </summary>
		public override bool MovePrevPageCommandExecute()
		{
			return _prevPageExists;
		}

		/// <summary>
		/// Validates the data for this page.
		/// </summary>
		/// <param name="resetErrorState">if set to <c>true</c> [reset error state].</param>
		/// <param name="notifyLinkedModel">if set to <c>true</c> [notify linked model].</param>
		/// <returns></returns>
		public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
		{
			// When the wizard is locked, validation is skipped and Next is always allowed.
			if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
			{
				return true;
			}

			if (!WizardPageValidations.IsPathParamsValid<CreateVHDVM>(this))
			{
				return false;
			}

			if (!WizardPageValidations.IsVHDSizeValid<CreateVHDVM>(this, FixedIsChecked))
			{
				return false;
			}

			var validateVHDLabel = Validators.ValidateVHDLabel(DriveLabel);
			if (validateVHDLabel != 0)
			{
				ErrorMessageImage = MessageBoxImage.Hand;
				ErrorText.TranslationId = validateVHDLabel;
				return false;
			}

			
			// Labels are limited by file system: up to 32 characters for NTFS and 11 for FAT32.
			if (FileSystem == HDDFS.NTFS && DriveLabel.Count() > 32)
			{
				ErrorMessageImage = MessageBoxImage.Hand;
				ErrorText.TranslationId = (int)ResStringMessage.LblError_Label_Max_32_Characters_Allowed;
				return false;
			}

			if (FileSystem == HDDFS.FAT32 && DriveLabel.Count() > 11)
			{
				ErrorMessageImage = MessageBoxImage.Hand;
				// "Label must be max. 11 characters long when the FAT32 file system is selected.";
				ErrorText.TranslationId = (int)ResStringMessage.Error_Label_Must_Be_Max_11_Characters_When_Using_Fat32_file_system;
				return false;
			}
			//Starting not initialized
			if (!WizardPageValidations.IsProfileValid<CreateVHDVM>(this, typeof(CreateVHDPreferences)))
			{
				//base class validation
				return base.CanMoveToNextPage(false, true);
			}
			//base class validation
			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
		}


		/// <summary>
		/// Call it when the next button is about to close the Wizard
		/// </summary>
		/// <returns><c>true</c> if the next button is clicked, <c>false</c> otherwise.</returns>
		public override bool MoveNextPageCommandExecute()
		{
			BaseApp.m_License.CheckLicense(EngineLib.TCheckType.Regular);

			if (!Wizard.CheckFeatureState())
				return false;

			// The extension is forced before the folder is created, then again with a unique name,
			// so an existing file is never overwritten.
			ImagePath = Utils.EngineHelper.AddChangeExtension(ImagePath, "vhd");
			//Create folder if doesn't exist
			if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
			{
				return false;
			}

			//Now file is parsed if file exists
			ImagePath = Utils.EngineHelper.CorrectPathAndGetUniqueFileName(Utils.EngineHelper.AddChangeExtension(ImagePath, "vhd"), false);

			return base.MoveNextPageCommandExecute();
		}

		public override void SetNextButtonText()
		{
			// A value of -1 means no forced text, and the base label is used.
			if (ForcedNextButtonTranslationId != -1)
			{
				_nextButtonText.TranslationId = ForcedNextButtonTranslationId;
			}
			else
			{
				base.SetNextButtonText();
			}
		}

	}

} //end of file
