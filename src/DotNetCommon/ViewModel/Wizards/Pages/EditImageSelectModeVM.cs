/*
 * A wizard page view model for choosing between creating a new image and editing an existing one,
 * and for choosing a file or audio layout for a new image. The choices are paired radio flags:
 * only the new-image and file flags are saved in static fields, and their opposites are rebuilt
 * from them on restore. Validation requires a non-blank path that Validators accepts only when
 * editing an existing image. Whether the image has a simple file system is decided by asking the
 * engine for its audio length.
 */
using System.Windows;
using EngineLib;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class EditImageSelectModeVM : DTWizardPageBaseVM 
	{
		string _imagePath;
        /// <summary>
        /// No equality check here, so every assignment raises both notifications, even when the
        /// value is unchanged.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

		bool _editAnExistingImagecIsChecked;
		public bool EditAnExistingImagecIsChecked
		{
			get { return _editAnExistingImagecIsChecked; }
    		set
			{
				if(_editAnExistingImagecIsChecked == value)
					return;

				_editAnExistingImagecIsChecked = value;

				OnPropertyChanged("NextIsEnabled");
					
				OnPropertyChanged("EditAnExistingImagecIsChecked");
			}
		}

		bool _createNewImageIsChecked;
		public bool CreateNewImageIsChecked
		{
			get { return _createNewImageIsChecked; }
    		set
			{
				if(_createNewImageIsChecked == value)
					return;

				_createNewImageIsChecked = value;

				OnPropertyChanged("NextIsEnabled");
					
				OnPropertyChanged("CreateNewImageIsChecked");
			}
		}

		bool _fileFSIsChecked;
		public bool FileFSIsChecked
		{
			get { return _fileFSIsChecked; }
    		set
			{
				if(_fileFSIsChecked == value)
					return;

				_fileFSIsChecked = value;

				OnPropertyChanged("FileFSIsChecked");
			}
		}

		bool _audioFSIsChecked;
		public bool AudioFSIsChecked
		{
			get { return _audioFSIsChecked; }
    		set
			{
				if(_audioFSIsChecked == value)
					return;

				_audioFSIsChecked = value;

				OnPropertyChanged("AudioFSIsChecked");
			}
		}

		/// <summary>
		/// For an existing image, the answer comes from the image file itself. For a new image, it
		/// comes from the file-system radio. Neither checked gives false.
		/// </summary>
		public bool IsCurrentImageSimpleFileSystem
		{
			get
			{
				bool result = false;
				if(EditAnExistingImagecIsChecked)
					result = CheckExistingImageIsSimpleFileSystem();
				else if(FileFSIsChecked)
					result = true;
				return result;
			}
		}

		#region OldData
		static bool saved_CreateNewImageIsChecked;
		static bool saved_FileFSIsChecked;
		#endregion OldData

		public EditImageSelectModeVM(DTWizardBase wizard) : base(wizard) { }

		public override void SetInitialValues()
		{
			base.SetInitialValues();
			CreateNewImageIsChecked = true;
            EditAnExistingImagecIsChecked = false;
			FileFSIsChecked = true;
            AudioFSIsChecked = false;
		}

		public override void SaveFieldStates() //save data into memory
		{
			base.SaveFieldStates();
			
			saved_CreateNewImageIsChecked = CreateNewImageIsChecked;
			saved_FileFSIsChecked = FileFSIsChecked;
		}

		/// <summary>
		/// Each pair is restored from one saved flag, so the two radios in a pair always end up
		/// opposite.
		/// </summary>
		protected override void LoadFieldStates() //restore saved data
		{
			base.LoadFieldStates();

			CreateNewImageIsChecked = saved_CreateNewImageIsChecked;
			EditAnExistingImagecIsChecked = ! CreateNewImageIsChecked;
			FileFSIsChecked = saved_FileFSIsChecked;
			AudioFSIsChecked = ! FileFSIsChecked;			
		}
		public override bool MovePrevPageCommandExecute()
		{
			return false;
		}
		#region CustomValidation

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
			if(!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
				return true;
			// The path is only checked when editing an existing image. Creating a new image skips
			// straight to the base checks.
			if (EditAnExistingImagecIsChecked)
			{
				if (ImagePath == null || ImagePath.Trim() == "")
				{
					ErrorText.TranslationId = 8724;
					ErrorDescription.TranslationId = 8725;
					ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}

				// A non-zero result is a translation id and is used directly as the error text.
				int validimagepath = Validators.ValidateExistingImagePath(ImagePath);
				if(validimagepath != 0)
				{
					ErrorText.TranslationId = validimagepath;
					ErrorDescription.TranslationId = 8728;
					ErrorMessageImage = MessageBoxImage.Warning;
					return false;
				}
			}
			return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

		/// <summary>
		/// An image with any audio length other than 0 counts as not a simple file system.
		/// </summary>
		public bool CheckExistingImageIsSimpleFileSystem()
		{

			IImageInfo imageInfo;
			EngineHelper.DaemonEngine.GetImageInfo(ImagePath, out imageInfo);

			if (imageInfo.GetMediaInfo().GetAudioLen() != 0)
				return false;
			else return true;
		}
    	#endregion CustomValidation
    }
}
