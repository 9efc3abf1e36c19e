/*
 * Wizard page model for creating a writable disc image file in MDX or MDS format, sized for a CD
 * or DVD target, with a name and path for IC. ImagePath is the central value: it is seeded from
 * the configured images folder, given the current extension and passed through
 * CorrectPathAndGetUniqueFileName whenever the image type changes or Browse or Next runs, and
 * checked against free space on its partition. Entries and the image path's directory survive
 * between instances through static fields filled by SaveFieldStates and read by LoadFieldStates.
 * Next creates the target folder and file before handing over to the base.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using DotNetCommon.ViewModel.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
	public class WritableROMVM : DTWizardPageBaseVM, IBrowseImageFileModel
	{
		private string _imageNameInIc;
		private string _pathInIc;
		/// <summary>
		/// Base name for new images; the extension is added separately from CurrentImageTypeStr.
		/// </summary>
		static string RomDefaultFileName = "NewWritable";
		private string _imagePath;

		/// <summary>
		/// Static, so saved entries outlive the page instance and are shared by all instances.
		/// </summary>
		private static string saved_ImageNameInIC;
		private static string saved_PathInIC;
		private static string saved_ImagePath;

		public string ImagePath
		{
			get
			{
				return _imagePath;
			}

			set
			{
				if (value == _imagePath)
					return;
				_imagePath = value;
				OnPropertyChanged("ImagePath");
				OnPropertyChanged("NextIsEnabled");
			}
		}

		#region Commands
		private RelayCommand _browse;
		public ICommand BrowseCommand
		{
			get
			{
				// Created on first access and reused afterwards.
				return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute));
			}
		}

		private void Browse()
		{
			// Normalizes the extension first so the seeded file name matches the dialog filter.
			RefreshExtension();
			var picker = new Microsoft.Win32.SaveFileDialog();
			picker.Filter = EngineHelper.GetSingleReadMaskByExtension(CurrentImageTypeStr.ToLower());
			// Any exception from FileInfo, such as a null or malformed ImagePath, falls back to
			// the default file name.
			try
			{
				FileInfo fileInfo = new FileInfo(ImagePath);
				if (fileInfo.Directory != null && fileInfo.Directory.Exists)
				{
					picker.InitialDirectory = fileInfo.Directory.FullName;
				}
				picker.FileName = fileInfo.Name;
			}
			catch (Exception)
			{
				picker.FileName = WritableROMVM.RomDefaultFileName + ".mdx";
			}
			// ShowDialog returns a nullable bool; only an explicit true replaces the path.
			if (picker.ShowDialog() == true)
			{
				ImagePath = picker.FileName;
			}
		}

		private bool BrowseCanExecute()
		{
			return true;
		}
		#endregion //Commands

		#region WritableVM Properties
		/// <summary>
		/// Defaults to CD; CanMoveToNextPage handles only CD and DVD and throws for anything else.
		/// </summary>
		private WritableDiscType _imageTargetDiscType = WritableDiscType.CD;
		public WritableDiscType ImageTargetDiscType
		{
			get
			{
				return _imageTargetDiscType;
			}

			set
			{
				if (_imageTargetDiscType == value)
					return;

				_imageTargetDiscType = value;
				OnPropertyChanged("ImageTargetDiscType");
				OnPropertyChanged("NextIsEnabled");
			}
		}

		public string ImageNameInIC
		{
			get
			{
				return _imageNameInIc;
			}

			set
			{
				if (_imageNameInIc == value)
					return;

				_imageNameInIc = value;
				OnPropertyChanged("ImageNameInIC");
				OnPropertyChanged("NextIsEnabled");
			}
		}

		public string PathInIC
		{
			get
			{
				return _pathInIc;
			}

			set
			{
				if (_pathInIc == value)
					return;

				_pathInIc = value;
				OnPropertyChanged("PathInIC");
			}
		}

		/// <summary>
		/// Reads the AddToIC setting, defaulting to 1; CanMoveToNextPage treats any nonzero value
		/// as on.
		/// </summary>
		public int ShouldAddImageToIC
		{
			get { return BaseApp.settings.GetInt("AddToIC", "", 1); }
		}
		#endregion //WritableVM Properties

		public WritableROMVM(DTWizardBase wizard)
			: base(wizard)
		{
		}

		public override void OnShowPage()
		{
			Refresh();
			base.OnShowPage();
		}

		public override void SetInitialValues()
		{
			ImageNameInIC = DTLocalization.GetString(8383);
			PathInIC = DTLocalization.GetString(5073);
			// First holds only the folder; the next line appends the default name and extension by
			// plain concatenation, so any separator must already end the folder string.
			ImagePath = Settings.IsCustomFoldersChecked ? Settings.VirtualBurnerCustomFolder : Settings.DefaultImagesFolder;
			ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath + WritableROMVM.RomDefaultFileName + "." + CurrentImageTypeStr);

			base.SetInitialValues();
		}

		protected override void LoadFieldStates()
		{
			base.LoadFieldStates();
			ImageNameInIC = saved_ImageNameInIC;
			PathInIC = saved_PathInIC;
			try
			{
				// Only the directory of the saved path is reused; the file name restarts from the
				// default. Any exception leaves ImagePath as it was.
				string directory = Path.GetDirectoryName(saved_ImagePath) + "\\";
				ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(directory + WritableROMVM.RomDefaultFileName + "." + CurrentImageTypeStr);
			}
			catch (Exception)
			{

			}
		}

		public override void SaveFieldStates()
		{
			base.SaveFieldStates();
			saved_ImageNameInIC = ImageNameInIC;
			saved_PathInIC = PathInIC;
			saved_ImagePath = ImagePath;
		}

		public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
		{
			// When the wizard is neither unlocked nor fully unlocked, all checks are skipped and
			// Next is allowed.
			if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
				return true;

			if (!WizardPageValidations.IsPathParamsValid(this))
				return false;

			// With adding to IC on, a blank or whitespace-only image name blocks Next with a
			// warning.
			if (Convert.ToBoolean(ShouldAddImageToIC) && ImageNameInIC.Trim() == "")
			{
				ErrorMessageImage = MessageBoxImage.Warning;
				ErrorText.TranslationId = 5284;
				return false;
			}

			long availiableSpace = 0;
			long reqSpace = 0;

			// The target type picks the full capacity to report and a smaller minimum that must be
			// free on the destination partition.
			switch (ImageTargetDiscType)
			{
				case WritableDiscType.CD:
					availiableSpace = CD_700_MB_IN_BYTES;
					reqSpace = LIMIT_100_MB_IN_BYTES;
					break;
				case WritableDiscType.DVD:
					availiableSpace = DVD_4448_MB_IN_BYTES;
					reqSpace = LIMIT_1_GB_IN_BYTES;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			// A nonzero result means the partition lacks the requested space; missing even the
			// minimum blocks Next with a warning.
			if (Validators.ValidateDestinationPartitionAvailiableSpace(ImagePath, reqSpace) != 0)
			{
				ErrorText.TranslationId = 9090;
				ErrorText.FormatString = EngineHelper.GetFileSizeString(availiableSpace);
				ErrorDescription.TranslationId = 9091;
				ErrorMessageImage = MessageBoxImage.Warning;

				return false;
			}

			// Having the minimum but not the full capacity only informs: the message is set and
			// the base decides, called with resetErrorState false and its default
			// notifyLinkedModel rather than the caller's. E.g. a CD target whose free space lies
			// between LIMIT_100_MB_IN_BYTES and CD_700_MB_IN_BYTES ends here.
			if (Validators.ValidateDestinationPartitionAvailiableSpace(ImagePath, availiableSpace) != 0)
			{
				ErrorText.TranslationId = 9090;
				ErrorText.FormatString = EngineHelper.GetFileSizeString(availiableSpace);
				ErrorDescription.TranslationId = 9091;
				ErrorMessageImage = MessageBoxImage.Information;

				return base.CanMoveToNextPage(false);
			}

			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
		}

		public override bool MoveNextPageCommandExecute()
		{
			BaseApp.m_License.CheckLicense(TCheckType.Regular);

			if (!Wizard.CheckFeatureState())
				return false;

			RefreshExtension();

			// The folder and file are created before the base move; if that fails the method
			// returns false.
			if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
				return false;

			ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath);
			return base.MoveNextPageCommandExecute();
		}

		public void RefreshExtension()
		{
			// Swaps in the current extension, then passes the result through
			// CorrectPathAndGetUniqueFileName; the ImagePath setter skips notifications when
			// nothing changed.
			ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(EngineHelper.AddChangeExtension(ImagePath, CurrentImageTypeStr));
		}

		public string CurrentImageTypeStr
		{
			get
			{
				// A null selection and MDX both give mdx; only MDS gives mds.
				if (CurrentImageType != null && CurrentImageType.Value == WritableImageType.MDS)
					return "mds";

				return "mdx";
			}
		}

		private ObservableCollection<ViewModelItem<WritableImageType>> _availableImageTypes;
		public ObservableCollection<ViewModelItem<WritableImageType>> AvailableImageTypes
		{
			get
			{
				// Built on first read; building also selects MDX, which rewrites ImagePath through
				// the CurrentImageType setter.
				if (_availableImageTypes == null)
					CreateAvailableImageTypes();

				return _availableImageTypes;
			}
		}

		private ViewModelItem<WritableImageType> _currentImageType;
		public ViewModelItem<WritableImageType> CurrentImageType
		{
			get
			{
				return _currentImageType;
			}
			set
			{
				if (_currentImageType == value)
					return;

				_currentImageType = value;
				OnPropertyChanged("CurrentImageType");
				// Changing the type rewrites ImagePath's extension right away.
				RefreshExtension();
			}
		}

		private void CreateAvailableImageTypes()
		{
			if (_availableImageTypes == null)
				_availableImageTypes = new ObservableCollection<ViewModelItem<WritableImageType>>();

			// Clearing makes a rebuild start from just the two fixed entries.
			_availableImageTypes.Clear();
			_availableImageTypes.Add(new ViewModelItem<WritableImageType>("MDX", WritableImageType.MDX));
			_availableImageTypes.Add(new ViewModelItem<WritableImageType>("MDS", WritableImageType.MDS));
			// Selecting the first entry, MDX, runs the setter and so refreshes ImagePath.
			CurrentImageType = _availableImageTypes.ElementAt(0);
		}
	}
}
