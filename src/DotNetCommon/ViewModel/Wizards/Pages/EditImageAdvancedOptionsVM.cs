/*
 * A wizard page view model for the advanced options of a new disc image: output path, image
 * format, compression, file splitting, password and boot parameters. Choosing a format through
 * CurrentImageType sets which option controls are enabled and rewrites the extension on ImagePath,
 * so most state changes flow through that setter. The page restores its values from static saved_*
 * fields when it is revisited and from the wizard's preference store when it loads a profile.
 * CanMoveToNextPage runs the shared WizardPageValidations checks in a fixed order.
 * MoveNextPageCommandExecute then creates the target file before the wizard advances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JalraLia.NET.Common.Interfaces;
using DotNetCommon.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using DotNetCommon.Utils;
using EngineLib;
using ImageType = DotNetCommon.ViewModel.Wizards.Pages.MakeDiscImageAdvancedParamsVM.ImageType;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class EditImageAdvancedOptionsVM : DTWizardPageBaseVM, IPasswordSetModel, IBrowseImageFileModel, ISplitFileControls, IBootableControls
    {
        #region BrowseImageFile

        /// <summary>
        /// Created on first read of BrowseCommand and then reused, so bindings always get the same
        /// command instance.
        /// </summary>
        RelayCommand _browse;

        /// <summary>
        /// A new Binding is built from the current ImagePath string on every read, so it reflects
        /// the path at the time the binding is requested.
        /// </summary>
        public Binding BrowsedFilePath { get { return new Binding(ImagePath); } }

        public System.Windows.Input.ICommand BrowseCommand
        {
            get
            {
                if (_browse == null)
                    _browse = new RelayCommand(Browse, BrowseCanExecute);
                return _browse;
            }
        }

        /// <summary>
        /// Opens a save dialog whose default name and filter match the selected format, and writes
        /// the chosen file name back to ImagePath only when the user confirms.
        /// </summary>
        void Browse()
        {
            #region GetFiltersString

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                FileName = ImagePath,
            };

            string curImageExtension = "";
            // If the extension does not match the selected format it is swapped. For example,
            // "D:\img\disk.iso" with MDS selected gives ".iso", and "iso" differs from "mds", so
            // the name becomes "D:\img\disk.mds". The comparison is case-sensitive, so ".MDS" is
            // also replaced by ".mds".
            if (Path.HasExtension(saveFileDialog.FileName))
            {
                curImageExtension = Path.GetExtension(saveFileDialog.FileName);
                if (curImageExtension.Substring(1) != CurrentImageTypeStr.ToLower())
                {
                    saveFileDialog.FileName = saveFileDialog.FileName.Substring(0, saveFileDialog.FileName.Length - curImageExtension.Length);
                    curImageExtension = "." + CurrentImageTypeStr.ToLower();
                    saveFileDialog.FileName += curImageExtension;
                }
            }
            else
                curImageExtension = "." + CurrentImageTypeStr.ToLower();

            string finalFilter = "";
            // Only the listed extensions get a localized description in front of the pattern. Any
            // other extension gets just " (*.ext)|*.ext".
            switch (curImageExtension)
            {
                case ".mdx":
                    finalFilter = DTLocalization.GetString(64518);
                    break;
                case ".mds":
                case ".mdf":
                    finalFilter = DTLocalization.GetString(64505);
                    break;
                case ".iso":
                    finalFilter = DTLocalization.GetString(64501);
                    break;
                case ".ape":
                    finalFilter = DTLocalization.GetString(64589);
                    break;
            }
            finalFilter += " (*" + curImageExtension + ")|*" + curImageExtension;
            saveFileDialog.Filter = finalFilter;
            #endregion

            // FileInfo throws on a null or malformed path. In that case the dialog falls back to
            // the fixed default name instead of the current path.
            try
            {
                var fi = new FileInfo(ImagePath);
                if (fi.Directory != null && fi.Directory.Exists)
                    saveFileDialog.InitialDirectory = fi.Directory.FullName;
                saveFileDialog.FileName = fi.Name;
            }
            catch (Exception)
            {
                saveFileDialog.FileName = "NewImage.mdx";
            }

            // Show save file dialog box
            var result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                // Save document
                ImagePath = saveFileDialog.FileName;
            }
        }

        bool BrowseCanExecute()
        {
            return true;
        }

        public DeviceInfo DeviceInfoDataContext { get; set; }

        #endregion BrowseImageFile


        private int _compressImage;
        /// <summary>
        /// An integer compression setting. RefreshIsEnabledForAdvancedControls forces it to 0 for
        /// formats without compression.
        /// </summary>
        public int CompressImage
        {
            get { return _compressImage; }
            set
            {
                if (_compressImage == value)
                    return;

                _compressImage = value;

                OnPropertyChanged("CompressImage");
            }
        }

        bool _isSplitFileChecked;
        /// <summary>
        /// Also raises SplitSize and NextIsEnabled, because checking or unchecking splitting
        /// changes which values the validation looks at.
        /// </summary>
        public bool IsSplitFileChecked
        {
            get { return _isSplitFileChecked; }
            set
            {
                if (_isSplitFileChecked == value)
                    return;

                _isSplitFileChecked = value;

                OnPropertyChanged("IsSplitFileChecked");

                OnPropertyChanged("SplitSize");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        bool _isSplitFileEnabled;
        public bool IsSplitFileEnabled
        {
            get { return _isSplitFileEnabled; }
            set
            {
                if (_isSplitFileEnabled == value)
                    return;

                _isSplitFileEnabled = value;

                OnPropertyChanged("IsSplitFileEnabled");
            }
        }

        uint _splitSize;
        /// <summary>
        /// The split size is used together with IsSplitFileChecked in IsSplitParamsValid. Its
        /// initial value here is 700.
        /// </summary>
        public uint SplitSize
        {
            get { return _splitSize; }
            set
            {
                if (_splitSize == value)
                    return;

                _splitSize = value;

                OnPropertyChanged("SplitSize");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Always optional on this page, so the password group can be left unchecked.
        /// </summary>
        public bool IsSetPasswordOptional
        {
            get { return true; }
        }

        bool _isSetPasswordEnabled;
        public bool IsSetPasswordEnabled
        {
            get { return _isSetPasswordEnabled; }
            set
            {
                if (_isSetPasswordEnabled == value)
                    return;

                _isSetPasswordEnabled = value;

                OnPropertyChanged("IsSetPasswordEnabled");
            }
        }

        bool _isSetPasswordChecked;
        public bool IsSetPasswordChecked
        {
            get { return _isSetPasswordChecked; }
            set
            {
                if (_isSetPasswordChecked == value)
                    return;

                _isSetPasswordChecked = value;

                OnPropertyChanged("IsSetPasswordChecked");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        string _password;
        /// <summary>
        /// Password and PasswordConfirm both raise NextIsEnabled, because IsPasswordParamsValid
        /// compares the two.
        /// </summary>
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value)
                    return;

                _password = value;

                OnPropertyChanged("Password");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        string _passwordConfirm;
        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                if (_passwordConfirm == value)
                    return;

                _passwordConfirm = value;

                OnPropertyChanged("PasswordConfirm");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string IsSetPasswordCheckBoxTooltip
        {
            get { return null; }
        }

        private bool _compressImageEnabled;
        public bool CompressImageEnabled
        {
            get { return _compressImageEnabled; }
            set
            {
                if (_compressImageEnabled == value)
                    return;

                _compressImageEnabled = value;

                OnPropertyChanged("CompressImageEnabled");
            }
        }

        string _imagePath;
        /// <summary>
        /// The full output path, including file name and extension. It is rewritten whenever the
        /// format changes and each time the page restores or loads its state.
        /// </summary>
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (_imagePath == value)
                    return;

                _imagePath = value;

                OnPropertyChanged("ImagePath");

                OnPropertyChanged("NextIsEnabled");
            }
        }

        string _loadSegment;
        /// <summary>
        /// The boot load segment is kept as a hexadecimal string. OnShowPage fills it from the
        /// project with ToString("X").
        /// </summary>
        public string LoadSegment
        {
            get { return _loadSegment; }
            set
            {
                if (_loadSegment == value)
                    return;

                _loadSegment = value;
                OnPropertyChanged("LoadSegment");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        uint _sectorsCount;
        public uint SectorsCount
        {
            get { return _sectorsCount; }
            set
            {
                if (_sectorsCount == value)
                    return;

                _sectorsCount = value;
                OnPropertyChanged("SectorsCount");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        bool _isBootable;
        public bool IsBootable
        {
            get { return _isBootable; }
            set
            {
                if (_isBootable == value)
                    return;

                _isBootable = value;

                OnPropertyChanged("IsBootable");
            }
        }


        public EditImageAdvancedOptionsVM(DTWizardBase wizard) : 
            base(wizard)
        {
        }

        /// <summary>
        /// The base defaults are applied first. The path is then built in two steps: first the
        /// folder (custom or default, chosen by the settings flag), then the default label and the
        /// extension of the current format, made unique by EngineHelper.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            
            LoadSegment = "7C0";
            SectorsCount = 1;
            CompressImage = 0;
            IsSplitFileChecked = false;
            SplitSize = 700;
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;
            ImagePath = Settings.IsCustomFoldersChecked ? Settings.ImagesCustomFolder : Settings.DefaultImagesFolder;
            // If no format has been selected yet, CurrentImageTypeStr returns "mdx", so the
            // initial name ends in ".mdx".
            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath + ImageDefaultLabel + "." + CurrentImageTypeStr, false);
        }

        /// <summary>
        /// The saved_* fields are static, so values saved by one instance are restored by any later
        /// instance of this page in the same process.
        /// </summary>
        protected override void LoadFieldStates() //restore saved data
        {
            LoadSegment = saved_LoadSegment;
            SectorsCount = saved_SectorsCount;
            CompressImage = saved_CompressImage;
            IsSplitFileEnabled = saved_IsSplitFileChecked;
            ImagePath = saved_ImagePath;
            SplitSize = saved_SplitSize;

            base.LoadFieldStates();

            // Passwords are never stored in the saved fields, so they are always cleared when the
            // page is revisited.
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;


            // First throws when no available format matches the saved one, for example when the
            // wizard offers no ISO. The catch then keeps the restored ImagePath and the current
            // format.
            try
            {
                CurrentImageType = AvailableImageTypes.First(item => item.Value == saved_CurrentImageType);
                // The path is rebuilt from the saved folder with the default label. For example,
                // "D:\Images\Disk.mds" becomes "D:\Images\NewImage.mds", which EngineHelper may
                // then make unique.
                var path = Path.GetDirectoryName(ImagePath) + "\\";
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(path + ImageDefaultLabel + "." + CurrentImageTypeStr, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The base state is saved first, then this page's fields. The format is saved as its enum
        /// value, not as the list item, because each instance builds its own item list.
        /// </summary>
        public override void SaveFieldStates() //save data into memory
        {
            base.SaveFieldStates();

            saved_LoadSegment = LoadSegment;
            saved_SectorsCount = SectorsCount;
            saved_CompressImage = CompressImage;
            saved_ImagePath = ImagePath;
            saved_IsSplitFileChecked = IsSplitFileChecked;
            saved_SplitSize = SplitSize;
            saved_CurrentImageType = CurrentImageType.Value;
        }

        /// <summary>
        /// Without stored preferences for this page the defaults are used instead, and the base
        /// profile loading is skipped as well.
        /// </summary>
        public override void LoadFromProfile(bool resetData)
        {
            EditImageAdvancedPreferences properties = Wizard.Preferences.GetPreferences(typeof(EditImageAdvancedPreferences))  as EditImageAdvancedPreferences;
            if (properties == null)
            {
                SetInitialValues();
                return;
            }

            base.LoadFromProfile(resetData); 

            if (resetData)
            {
                Password = PasswordConfirm = "";
                IsSetPasswordChecked = false;
            }
            
            CompressImage = properties.CompressImage;
            IsSplitFileEnabled = properties.IsSplitFileChecked;
            ImagePath = properties.ImagePath;
            SplitSize = properties.SplitSize;
            // The first available format is set before the lookup, so a failed match below still
            // leaves a valid selection.
            CurrentImageType = AvailableImageTypes.FirstOrDefault();
            try
            {
                CurrentImageType = AvailableImageTypes.First(item => item.Value == properties.ImageType);
                var path = Path.GetDirectoryName(ImagePath) + "\\";
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(path + ImageDefaultLabel + "." + CurrentImageTypeStr, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compression, path, split state, split size and format are written to the profile.
        /// Passwords and boot parameters are not.
        /// </summary>
        public override void SaveToProfile()
        {
            base.SaveToProfile();
            var properties = new EditImageAdvancedPreferences
            {
                CompressImage = CompressImage,
                ImagePath = ImagePath,
                IsSplitFileChecked = IsSplitFileChecked,
                SplitSize = SplitSize,
                ImageType = CurrentImageType.Value
            };


            Wizard.Preferences.AddPreferences(properties);
        }
        /// <summary>
        /// Boot settings are read from the data project each time the page is shown. This
        /// overwrites any edits to LoadSegment, SectorsCount and the emulation type.
        /// </summary>
        public override void OnShowPage()
        {
            if (Wizard is CreateDataImageWizard)
            {
                IsBootable = ((CreateDataImageWizard)Wizard).WriteDataProjectVM.IsBootable;
            }
            if (IsBootable)
            {
                TEmulationType etype;
                ushort load_segment, sectors_count;
                
                ((CreateDataImageWizard)Wizard).WriteDataProjectVM.ProjectTree.GetBootParameters(out etype, out load_segment, out sectors_count);
                // The indexes must follow the order in which CreateEmulationTypesCollection adds
                // the items. Any emulation value not listed throws.
                switch (etype)
                {
                    case TEmulationType.etNoEmulation:
                        CurrentEmulationType = EmulationTypesCollection[0];
                        break;
                    case TEmulationType.et120diskette:
                        CurrentEmulationType = EmulationTypesCollection[1];
                        break;
                    case TEmulationType.et144diskette:
                        CurrentEmulationType = EmulationTypesCollection[2];
                        break;
                    case TEmulationType.et288diskette:
                        CurrentEmulationType = EmulationTypesCollection[3];
                        break;
                    case TEmulationType.etHardDrive:
                        CurrentEmulationType = EmulationTypesCollection[4];
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                LoadSegment = load_segment.ToString("X");
                SectorsCount = sectors_count;
            }
            base.OnShowPage();
        }


        /// <summary>
        /// Setting the format to the first entry also runs the enable refresh and the extension
        /// rewrite, so ImagePath can change here as well.
        /// </summary>
        public void Clear()
        {
            CurrentImageType = AvailableImageTypes.ElementAt(0);
            CompressImage = 0;
            SplitSize = 700;
            IsSplitFileChecked = false;
            IsSetPasswordChecked = false;
            Password = PasswordConfirm = "";
        }

        #region OldData
        static string saved_LoadSegment;
        static uint saved_SectorsCount;
        static int saved_CompressImage;
        static string saved_ImagePath;
        static bool saved_IsSplitFileChecked;
        static uint saved_SplitSize;
        static ImageType saved_CurrentImageType;
        #endregion OldData
        private static string ImageDefaultLabel = "NewImage";

        /// <summary>
        /// While the wizard is neither unlocked nor fully unlocked, every check is skipped and the
        /// page always allows moving on.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            // The checks run in order and stop at the first failure: password, path, boot
            // settings, free space for the planned project size, then splitting.
            if (!WizardPageValidations.IsPasswordParamsValid(this, true))
                return false;
            if (!WizardPageValidations.IsPathParamsValid(this))
                return false;

            if (!WizardPageValidations.IsBootableParamsValid(this))
                return false;

            // The free space check only runs for data or audio image wizards. Each reads the
            // planned size from its own project view model.
            var caller = Wizard as CreateDataImageWizard;
            if (caller != null)
            {
                if (!WizardPageValidations.IsFileSaveAlowedSpaceValidation(this, caller.WriteDataProjectVM.PlannedSpace))
                    return false;
            }

            var audiocaller = Wizard as CreateAudioImageWizard;
            if (audiocaller != null)
            {
                if (!WizardPageValidations.IsFileSaveAlowedSpaceValidation(this, audiocaller._audioProjectVM.PlannedSpace))
                    return false;
            }

            if (!WizardPageValidations.IsSplitParamsValid(this))
                return false;

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }
        /// <summary>
        /// The folder and file are created before advancing. If that fails, the page stays open.
        /// The extension is then aligned with the selected format one last time.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
                return false;
            RefreshExtension();
            return base.MoveNextPageCommandExecute();
        }

        /// <summary>
        /// The extension is replaced with the selected format's extension, and the result is passed
        /// through EngineHelper for a unique file name.
        /// </summary>
        public void RefreshExtension()
        {
            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(EngineHelper.AddChangeExtension(ImagePath, CurrentImageTypeStr), false);
        }

        /// <summary>
        /// MDX enables compression and password but turns splitting off. MDS enables compression,
        /// password and the split option, and keeps the split check state. Any other format
        /// disables all three, resets compression to 0 and unchecks password and split.
        /// </summary>
        void RefreshIsEnabledForAdvancedControls()
        {
            if (CurrentImageType.Value == ImageType.MDX || CurrentImageType.Value == ImageType.MDS)
            {
                CompressImageEnabled = true;
                IsSetPasswordEnabled = true;
            }
            else
            {
                CompressImageEnabled = false;
                CompressImage = 0;
                IsSetPasswordEnabled = false;
                IsSetPasswordChecked = false;
                IsSplitFileEnabled = false;
                IsSplitFileChecked = false;
            }


            // Applied after the common branch, so these format-specific split rules override it.
            if (CurrentImageType.Value == ImageType.MDS)
                IsSplitFileEnabled = true;

            if (CurrentImageType.Value == ImageType.MDX)
            {
                IsSplitFileEnabled = false;
                IsSplitFileChecked = false;
            }
        }
        #region ImageProperties


        /// <summary>
        /// The extension without a dot, derived from the selected format. It falls back to "mdx"
        /// when nothing is selected or the value is not listed.
        /// </summary>
        public string CurrentImageTypeStr 
        {
            get
            {
                if (CurrentImageType == null)
                {
                    return "mdx";
                }
                switch (CurrentImageType.Value)
                {
                    case ImageType.MDX:
                        return "mdx";
                    case ImageType.APE:
                        return "ape";
                    case ImageType.ISO:
                        return "iso";
                    case ImageType.MDS:
                        return "mds";
                }
                return "mdx";
            }
        }

        #region AvailableImageTypes

        ObservableCollection<ViewModelItem<ImageType>> _availableImageTypes;
        /// <summary>
        /// The list is built on first read, and building it also selects the first format.
        /// </summary>
        public ObservableCollection<ViewModelItem<ImageType>> AvailableImageTypes
        {
            get
            {
                if (_availableImageTypes == null)
                    CreateAvailableImageTypes();
                return _availableImageTypes;
            }
        }

        ViewModelItem<ImageType> _currentImageType;
        /// <summary>
        /// Changing the format refreshes the enabled options and the path extension, in that order.
        /// </summary>
        public ViewModelItem<ImageType> CurrentImageType
        {
            get { return _currentImageType; }
            set
            {
                if (_currentImageType == value)
                    return;

                _currentImageType = value;

                OnPropertyChanged("CurrentImageType");

                RefreshIsEnabledForAdvancedControls();

                RefreshExtension();
            }
        }

        /// <summary>
        /// MDX and MDS are always offered. ISO is added only in the data image wizard. The first
        /// entry, MDX, becomes the selection.
        /// </summary>
        void CreateAvailableImageTypes()
        {
            if (_availableImageTypes == null)
                _availableImageTypes = new ObservableCollection<ViewModelItem<ImageType>>();
            else
                return;
            _availableImageTypes.Add(new ViewModelItem<ImageType>(4523, ImageType.MDX));
            _availableImageTypes.Add(new ViewModelItem<ImageType>(5429, ImageType.MDS));
            if (Wizard is CreateDataImageWizard)
            {
                _availableImageTypes.Add(new ViewModelItem<ImageType>(5428, ImageType.ISO));
            }
            CurrentImageType = _availableImageTypes.ElementAt(0);

            OnPropertyChanged("AvailableImageTypes");
        }

        #endregion AvailableImageTypes

        #region AvailableEmulationTypes
        List<ViewModelItem<TEmulationType>> _emulationTypesCollection;
        public List<ViewModelItem<TEmulationType>> EmulationTypesCollection
        {
            get
            {
                if (_emulationTypesCollection == null)
                    CreateEmulationTypesCollection();
                return _emulationTypesCollection;
            }
        }

        /// <summary>
        /// The order of the items here sets the indexes used in OnShowPage. The default is assigned
        /// to the field directly, so no change notification is raised.
        /// </summary>
        void CreateEmulationTypesCollection()
        {
            _emulationTypesCollection = new List<ViewModelItem<TEmulationType>>();
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8109, TEmulationType.etNoEmulation));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8110, TEmulationType.et120diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8111, TEmulationType.et144diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8112, TEmulationType.et288diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8113, TEmulationType.etHardDrive));
            _currentEmulationType = _emulationTypesCollection[1];
        }

        ViewModelItem<TEmulationType> _currentEmulationType;
        public ViewModelItem<TEmulationType> CurrentEmulationType
        {
            get { return _currentEmulationType; }
            set
            {
                if (_currentEmulationType == value)
                    return;

                _currentEmulationType = value;

                OnPropertyChanged("CurrentEmulationType");
            }
        }
        #endregion AvailableEmulationTypes

        #endregion ImageProperties

    }
}
