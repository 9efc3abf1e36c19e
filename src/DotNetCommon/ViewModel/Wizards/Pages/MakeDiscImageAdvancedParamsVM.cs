/*
 * Backs the advanced-options page of a disc-imaging wizard. It holds the chosen image format,
 * output path, grabber profile and read options, and raises change notifications so bound controls
 * and NextIsEnabled follow them. The image type drives the rest: changing CurrentImageType
 * re-applies the per-format enable rules, resets several options to 0 and rewrites the path's
 * extension. Because of that, LoadFieldStates and LoadFromProfile set the type before they restore
 * those options. Values come from defaults (SetInitialValues), from static fields shared by every
 * instance (SaveFieldStates, then LoadFieldStates), or from stored MakeDiscImagePreferences
 * (SaveToProfile, then LoadFromProfile). SetProfileParameters then copies the read options into
 * the selected engine grabber profile.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using EngineLib;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using JalraLia.NET.Common.Localization;
using System.Windows.Input;
using DotNetCommon.Interfaces;
using System.IO;
using System.Collections.ObjectModel;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using Microsoft.Win32;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    /// <summary>
    /// CanMoveToNextPage passes this instance to WizardPageValidations, which checks the password
    /// and split settings through the properties below.
    /// </summary>
    public class MakeDiscImageAdvancedParamsVM : DeviceInfo, IPasswordSetModel, ISplitFileControls, IBrowseImageFileModel
    {
        /// <summary>
        /// LoadFromProfile matches prefs.ImageType against these values, and CurrentImageTypeStr
        /// maps each value to a file extension.
        /// </summary>
        public enum ImageType : int
        {
            MDX = 0,
            MDS = 1,
            ISO = 2,
            APE = 3,
        }

        /// <summary>
        /// Base name for every generated image file; the extension from CurrentImageTypeStr is
        /// appended, and EngineHelper then corrects the result into a unique file name.
        /// </summary>
        private static string ImageDefaultFileName = "NewImage";

        /// <summary>
        /// These fields are static, so the snapshot written by SaveFieldStates outlives the
        /// instance and is shared by all instances; LoadFieldStates reads it back. The password is
        /// not part of the snapshot and is cleared on restore instead.
        /// </summary>
        private static IGrabberProfile saved_CurrentImagingProfile;
        private static int saved_CurrentSubChanelMode;
        private static int saved_DeleteOnFailure;
        private static int saved_CompressImage;
        private static bool saved_IsSplitFileChecked;
        private static uint saved_SplitSize;
        private static int saved_LockMedia;
        private static int saved_OpenDeviceExclusive;
        private static int saved_NumberOfRetries;
        private static bool saved_SkipBadBlocks = false;
        /// <summary>
        /// On restore only the directory of this path is reused; the file name is generated again.
        /// </summary>
        private static string saved_ImagePath;
        private static ViewModelItem<ImageType> saved_CurrentImageType;

        #region Options

        private bool _skipBadBlocks;
        /// <summary>
        /// When true, SetProfileParameters sets the profile's nRetryLogic to 2 plus
        /// SkipBadBlocksMode; when false, it sets it to 1.
        /// </summary>
        public bool SkipBadBlocks
        {
            get => _skipBadBlocks;
            set
            {
                if (value != _skipBadBlocks)
                {
                    _skipBadBlocks = value;
                    OnPropertyChanged(nameof(SkipBadBlocks));
                }
            }
        }

        private int _skipBadBlocksMode;
        /// <summary>
        /// Offset added to 2 for nRetryLogic: 0 gives 2 and 1 gives 3. LoadFromProfile and
        /// SaveToProfile persist it; the static snapshot does not.
        /// </summary>
        public int SkipBadBlocksMode
        {
            get => _skipBadBlocksMode;
            set
            {
                if (value != _skipBadBlocksMode)
                {
                    _skipBadBlocksMode = value;
                    OnPropertyChanged(nameof(SkipBadBlocksMode));
                }
            }
        }

        private int _deleteOnFailure;
        public int DeleteOnFailure
        {
            get => _deleteOnFailure;
            set
            {
                if (_deleteOnFailure != value)
                {
                    _deleteOnFailure = value;
                    OnPropertyChanged(nameof(DeleteOnFailure));
                }
            }
        }

        /// <summary>
        /// Within this class, only RefreshIsEnabledForAdvancedControls sets the enabled flag, from
        /// the image type; the checked flag holds the user's choice.
        /// </summary>
        private bool _isSplitFileEnabled;
        private bool _isSplitFileChecked;
        public bool IsSplitFileEnabled
        {
            get => _isSplitFileEnabled;
            set
            {
                if (_isSplitFileEnabled != value)
                {
                    _isSplitFileEnabled = value;
                    OnPropertyChanged(nameof(IsSplitFileEnabled));
                }
            }
        }

        /// <summary>
        /// Also re-raises SplitSize and NextIsEnabled, so controls bound to them are re-evaluated
        /// when splitting is switched on or off.
        /// </summary>
        public bool IsSplitFileChecked
        {
            get => _isSplitFileChecked;
            set
            {
                if (_isSplitFileChecked != value)
                {
                    _isSplitFileChecked = value;
                    OnPropertyChanged(nameof(IsSplitFileChecked));
                    OnPropertyChanged(nameof(SplitSize));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }

        private uint _splitSize;
        /// <summary>
        /// SetInitialValues defaults this to 700. A change re-raises NextIsEnabled because the
        /// split settings take part in the Next check.
        /// </summary>
        public uint SplitSize
        {
            get => _splitSize;
            set
            {
                if (_splitSize != value)
                {
                    _splitSize = value;
                    OnPropertyChanged(nameof(SplitSize));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }


        public bool IsSetPasswordOptional => true;

        private bool _isSetPasswordEnabled;

        /// <summary>
        /// RefreshIsEnabledForAdvancedControls enables this only for MDX and MDS.
        /// </summary>
        public bool IsSetPasswordEnabled
        {
            get => _isSetPasswordEnabled;
            set
            {
                if (_isSetPasswordEnabled != value)
                {
                    _isSetPasswordEnabled = value;
                    OnPropertyChanged(nameof(IsSetPasswordEnabled));
                }
            }
        }

        private bool _isSetPasswordChecked;

        /// <summary>
        /// Every image type change resets this to false, and each load method clears it again.
        /// </summary>
        public bool IsSetPasswordChecked
        {
            get => _isSetPasswordChecked;
            set
            {
                if (_isSetPasswordChecked != value)
                {
                    _isSetPasswordChecked = value;
                    OnPropertyChanged(nameof(IsSetPasswordChecked));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }

        private string _password;
        /// <summary>
        /// Password and PasswordConfirm both re-raise NextIsEnabled because they feed the password
        /// validation in CanMoveToNextPage.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }

        private string _passwordConfirm;
        public string PasswordConfirm
        {
            get => _passwordConfirm;
            set
            {
                if (_passwordConfirm != value)
                {
                    _passwordConfirm = value;
                    OnPropertyChanged(nameof(PasswordConfirm));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }

        public string IsSetPasswordCheckBoxTooltip => null;

        private int _lockMedia;

        /// <summary>
        /// Int flag that is reset to 0 on every image type change and enabled only for MDX and MDS;
        /// OpenDeviceExclusive below follows the same rules.
        /// </summary>
        public int LockMedia
        {
            get => _lockMedia;
            set
            {
                if (_lockMedia != value)
                {
                    _lockMedia = value;
                    OnPropertyChanged(nameof(LockMedia));
                }
            }
        }


        private int _openDeviceExclusive;

        public int OpenDeviceExclusive
        {
            get => _openDeviceExclusive;
            set
            {
                if (_openDeviceExclusive != value)
                {
                    _openDeviceExclusive = value;
                    OnPropertyChanged(nameof(OpenDeviceExclusive));
                }
            }
        }

        private int _currentImagingProfileIndex;
        /// <summary>
        /// Index into ImagingProfiles; setting it also selects that profile. The field is stored
        /// and notified before the indexer runs, so an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException with the index already changed.
        /// </summary>
        public int CurrentImagingProfileIndex
        {
            get => _currentImagingProfileIndex;
            set
            {
                if (_currentImagingProfileIndex != value)
                {
                    _currentImagingProfileIndex = value;
                    OnPropertyChanged(nameof(CurrentImagingProfileIndex));
                    CurrentImagingProfile = ImagingProfiles[_currentImagingProfileIndex].Value;
                }
            }
        }

        private IGrabberProfile _currentImagingProfile;
        /// <summary>
        /// A new profile refreshes the description text and the DPM, subchannel and hardware error
        /// correction visibilities. Assigning the profile that is already selected does nothing,
        /// visibilities included.
        /// </summary>
        public IGrabberProfile CurrentImagingProfile
        {
            get => _currentImagingProfile;
            set
            {
                if (_currentImagingProfile != value)
                {
                    _currentImagingProfile = value;
                    OnPropertyChanged(nameof(CurrentImagingProfile));
                    OnPropertyChanged(nameof(CurrentImagingProfileDescription));
                    RefreshImagingProfileVisibilities();
                }
            }
        }

        private ObservableCollection<ViewModelItem<IGrabberProfile>> _imagingProfiles;
        /// <summary>
        /// Built on first read from the engine's grabber profiles. Later reads return the same
        /// collection, so the list is not rebuilt afterwards.
        /// </summary>
        public ObservableCollection<ViewModelItem<IGrabberProfile>> ImagingProfiles
        {
            get 
            {
                if(null == _imagingProfiles)
                {
                    CreateImagingProfilesCollection();
                }
                return _imagingProfiles; 
            }
        }

        /// <summary>
        /// Empty when no profile is selected; otherwise the profile supplies a localization id that
        /// DTLocalization turns into display text.
        /// </summary>
        public string CurrentImagingProfileDescription
        {
            get 
            {
                if (CurrentImagingProfile == null)
                    return string.Empty;

                CurrentImagingProfile.GetDescriptionId(out int descriptionId);
                return DTLocalization.GetString(descriptionId);
            }
        }

        private int _numberOfRetries;
        public int NumberOfRetries
        {
            get => _numberOfRetries;
            set
            {
                if (_numberOfRetries != value)
                {
                    _numberOfRetries = value;
                    OnPropertyChanged(nameof(NumberOfRetries));
                }
            }
        }

        private int _hardwareErrorCorrection;

        /// <summary>
        /// SetProfileParameters writes this to the profile's bHEC only when the profile reports
        /// bHECExist.
        /// </summary>
        public int HardwareErrorCorrection
        {
            get => _hardwareErrorCorrection;
            set
            {
                if (_hardwareErrorCorrection != value)
                {
                    _hardwareErrorCorrection = value;
                    OnPropertyChanged(nameof(HardwareErrorCorrection));
                }
            }
        }

        private int _currentIgnoreErrorsMode;

        public int CurrentIgnoreErrorsMode
        {
            get => _currentIgnoreErrorsMode;
            set
            {
                if (_currentIgnoreErrorsMode != value)
                {
                    _currentIgnoreErrorsMode = value;
                    OnPropertyChanged(nameof(CurrentIgnoreErrorsMode));
                }
            }
        }

        private int _currentSubChanelMode;

        /// <summary>
        /// Holds one of the integer values listed in AvailiableSubChannels. It is written to
        /// nSubchannel only when the profile reports bSubchannelExist.
        /// </summary>
        public int CurrentSubChanelMode
        {
            get => _currentSubChanelMode;
            set
            {
                if (_currentSubChanelMode != value)
                {
                    _currentSubChanelMode = value;
                    OnPropertyChanged(nameof(CurrentSubChanelMode));
                }
            }
        }

        private int _dpmHighPrecision;
        /// <summary>
        /// Passed as an int flag to bDpmHighPrecision. RefreshImagingProfileVisibilities overwrites
        /// it with the profile's bDpmHighPrecisionExist value, so switching profiles replaces any
        /// earlier choice.
        /// </summary>
        public int DPMHighPrecision
        {
            get => _dpmHighPrecision;
            set
            {
                if (_dpmHighPrecision != value)
                {
                    _dpmHighPrecision = value;
                    OnPropertyChanged(nameof(DPMHighPrecision));
                }
            }
        }

        private Visibility _dpmVisibility;

        /// <summary>
        /// Visible only when the selected profile reports bDpmSpeedExist.
        /// </summary>
        public Visibility DPMVisibility
        {
            get => _dpmVisibility;
            set
            {
                if (_dpmVisibility != value)
                {
                    _dpmVisibility = value;
                    OnPropertyChanged(nameof(DPMVisibility));
                }
            }
        }

        private bool _dpmHighPrecisionEnabled;

        public bool DPMHighPrecisionEnabled
        {
            get => _dpmHighPrecisionEnabled; 
            set
            {
                if(_dpmHighPrecisionEnabled != value)
                {
                    _dpmHighPrecisionEnabled = value;
                    OnPropertyChanged(nameof(DPMHighPrecisionEnabled));
                }
            }
        }

        private Visibility _subchannelsVisibility;

        public Visibility SubchannelsVisibility
        {
            get => _subchannelsVisibility;
            set
            {
                if (_subchannelsVisibility != value)
                {
                    _subchannelsVisibility = value;
                    OnPropertyChanged(nameof(SubchannelsVisibility));
                }
            }
        }

        private Visibility _hardwareErrorCorrectionVisibility;

        public Visibility HardwareErrorCorrectionVisibility
        {
            get => _hardwareErrorCorrectionVisibility;
            set
            {
                if (_hardwareErrorCorrectionVisibility != value)
                {
                    _hardwareErrorCorrectionVisibility = value;
                    OnPropertyChanged(nameof(HardwareErrorCorrectionVisibility));
                }
            }
        }


        private int _compressImage;
        /// <summary>
        /// Int flag rather than bool; it is reset to 0 on each image type change and enabled only
        /// for MDX and MDS.
        /// </summary>
        public int CompressImage
        {
            get => _compressImage;
            set
            {
                if (_compressImage != value)
                {
                    _compressImage = value;
                    OnPropertyChanged(nameof(CompressImage));
                }
            }
        }


        private bool _compressImageEnabled;

        public bool CompressImageEnabled
        {
            get => _compressImageEnabled;
            set
            {
                if (_compressImageEnabled != value)
                {
                    _compressImageEnabled = value;
                    OnPropertyChanged(nameof(CompressImageEnabled));
                }
            }
        }

        private bool _lockMediaEnabled;

        public bool LockMediaEnabled
        {
            get => _lockMediaEnabled;
            set
            {
                if (_lockMediaEnabled != value)
                {
                    _lockMediaEnabled = value;
                    OnPropertyChanged(nameof(LockMediaEnabled));
                }
            }
        }

        private bool _openDeviceExclusiveEnabled;

        public bool OpenDeviceExclusiveEnabled
        {
            get => _openDeviceExclusiveEnabled;
            set
            {
                if (value != _openDeviceExclusiveEnabled)
                {
                    _openDeviceExclusiveEnabled = value;
                    OnPropertyChanged(nameof(OpenDeviceExclusiveEnabled));
                }
            }
        }

        private bool _profilesEnabled;

        /// <summary>
        /// True only for MDX and MDS. Turning it off does not clear the selected profile.
        /// </summary>
        public bool ProfilesEnabled
        {
            get => _profilesEnabled;
            set
            {
                if (_profilesEnabled != value)
                {
                    _profilesEnabled = value;
                    OnPropertyChanged(nameof(ProfilesEnabled));
                }
            }
        }

        private ObservableCollection<ViewModelItem<int>> _availiableSubChannels;

        /// <summary>
        /// Built once on first read; the item values are 0, 1 and 2, the integers that
        /// SetProfileParameters writes to nSubchannel via CurrentSubChanelMode.
        /// </summary>
        public ObservableCollection<ViewModelItem<int>> AvailiableSubChannels
        {
            get
            {
                if (_availiableSubChannels == null)
                {
                    _availiableSubChannels = new ObservableCollection<ViewModelItem<int>>();

                    _availiableSubChannels.Add(new ViewModelItem<int>(4403, 0));
                    _availiableSubChannels.Add(new ViewModelItem<int>(4433, 1));
                    _availiableSubChannels.Add(new ViewModelItem<int>(4434, 2));
                }
                return _availiableSubChannels;
            }
        }

        private ObservableCollection<ViewModelItem<int>> _ignoreModeList;

        /// <summary>
        /// Built once on first read, with the item values 0 and 1.
        /// </summary>
        public ObservableCollection<ViewModelItem<int>> IgnoreModeList
        {
            get
            {
                if (_ignoreModeList == null)
                {
                    _ignoreModeList = new ObservableCollection<ViewModelItem<int>>();

                    _ignoreModeList.Add(new ViewModelItem<int>(5202, 0));
                    _ignoreModeList.Add(new ViewModelItem<int>(5203, 1));
                }
                return _ignoreModeList;
            }
        }

        #endregion

        private string _imagePath;
        /// <summary>
        /// Re-raises NextIsEnabled so the Next state is re-read when the path changes.
        /// RefreshExtension and the load methods write through this setter too.
        /// </summary>
        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (_imagePath != value)
                {
                    _imagePath = value;
                    OnPropertyChanged(nameof(ImagePath));
                    OnPropertyChanged(nameof(NextIsEnabled));
                }
            }
        }

        private RelayCommand _browseFile;
        /// <summary>
        /// Created on first access and then cached; BrowseFileCanExecute always returns true, so
        /// the can-execute check always passes.
        /// </summary>
        public ICommand BrowseCommand => _browseFile ?? (_browseFile = new RelayCommand(BrowseFile, BrowseFileCanExecute));

        private void BrowseFile()
        {
            // Brings the path's extension in line with the selected type first, so the dialog
            // opens with a name that matches its filter.
            RefreshExtension();
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = ImagePath;
            // The filter is looked up by the lowercase extension, e.g. "mds" when MDS is selected.
            dialog.Filter = EngineHelper.GetSingleReadMaskByExtension(CurrentImageTypeStr.ToLower());
            try
            {
                // FileInfo throws for a null, empty or malformed path. The catch then falls back
                // to NewImage.mdx with no initial directory.
                FileInfo fileInfo = new FileInfo(ImagePath);
                if (fileInfo.Directory != null && fileInfo.Directory.Exists)
                {
                    dialog.InitialDirectory = fileInfo.Directory.FullName;
                }
                dialog.FileName = fileInfo.Name;
            }
            catch (Exception)
            {
                dialog.FileName = ImageDefaultFileName + ".mdx";
            }
            // ShowDialog returns a nullable bool; cancelling gives false through
            // GetValueOrDefault, and ImagePath stays unchanged.
            if (dialog.ShowDialog().GetValueOrDefault())
            {
                ImagePath = dialog.FileName;
            }
        }

        private bool BrowseFileCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Passes true to the DeviceInfo base constructor. Option values are assigned later by
        /// SetInitialValues or the load methods, not here.
        /// </summary>
        public MakeDiscImageAdvancedParamsVM(DTWizardBase wizard) : base(wizard, true)
        {
        }

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // Reading ImagingProfiles here builds the collection on first use; the first profile
            // is selected only if one exists.
            ViewModelItem<IGrabberProfile> firstProfile = ImagingProfiles.FirstOrDefault();
            if (firstProfile != null && firstProfile.Value != null)
            {
                CurrentImagingProfile = firstProfile.Value;
            }
            // Called explicitly because the profile setter refreshes only when the profile
            // changes; with no profiles, or the same profile again, the visibilities would
            // otherwise not be set.
            RefreshImagingProfileVisibilities();
            CurrentSubChanelMode = 0;
            DeleteOnFailure = 1;
            CompressImage = 0;
            IsSplitFileChecked = false;
            SplitSize = 700u;
            LockMedia = 0;
            OpenDeviceExclusive = 0;
            NumberOfRetries = 3;
            SkipBadBlocks = false;
            // The chained assignment sets PasswordConfirm to the empty string first, then
            // Password.
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;
            // The folder comes from settings; the default name and the current extension are
            // appended. If no type is selected yet, CurrentImageTypeStr yields "mdx" here.
            ImagePath = Settings.IsCustomFoldersChecked ? Settings.ImagesCustomFolder : Settings.DefaultImagesFolder;
            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath + ImageDefaultFileName + "." + CurrentImageTypeStr, false);
            // Assigned last. The type setter resets compression, lock, exclusive access and the
            // password check to 0 or false, which matches the defaults above, and for MDX it also
            // turns splitting off. The first read of AvailableImageTypes already selects item 0
            // inside CreateAvailableImageTypes, and then this assignment changes nothing.
            CurrentImageType = AvailableImageTypes.FirstOrDefault();
        }

        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            // CurrentImageType is assigned first: its setter resets compression, lock, exclusive
            // access and split whenever the item changes, and the saved values are restored after.
            CurrentImageType = saved_CurrentImageType;
            CurrentImagingProfile = saved_CurrentImagingProfile;
            CurrentSubChanelMode = saved_CurrentSubChanelMode;
            DeleteOnFailure = saved_DeleteOnFailure;
            CompressImage = saved_CompressImage;
            IsSplitFileChecked = saved_IsSplitFileChecked;
            SplitSize = saved_SplitSize;
            LockMedia = saved_LockMedia;
            OpenDeviceExclusive = saved_OpenDeviceExclusive;
            NumberOfRetries = saved_NumberOfRetries;
            SkipBadBlocks = saved_SkipBadBlocks;
            // The password is never in the static snapshot, so restoring leaves it blank and
            // unchecked.
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;
            try
            {
                // Only the saved directory is kept, and a fresh unique NewImage name with the
                // restored type's extension is built there. Any exception from the path handling
                // is swallowed, leaving ImagePath as it was.
                string directory = Path.GetDirectoryName(saved_ImagePath);
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(directory + "\\" + ImageDefaultFileName + "." + CurrentImageTypeStr, true);
            }
            catch (Exception)
            {
            }
        }

        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            // Writes the static fields that LoadFieldStates reads. Until this has run once, those
            // fields hold their defaults: a null profile, a null type and zeros.
            saved_CurrentImagingProfile = CurrentImagingProfile;
            saved_CurrentSubChanelMode = CurrentSubChanelMode;
            saved_DeleteOnFailure = DeleteOnFailure;
            saved_CompressImage = CompressImage;
            saved_IsSplitFileChecked = IsSplitFileChecked;
            saved_SplitSize = SplitSize;
            saved_LockMedia = LockMedia;
            saved_OpenDeviceExclusive = OpenDeviceExclusive;
            saved_NumberOfRetries = NumberOfRetries;
            saved_SkipBadBlocks = SkipBadBlocks;
            saved_ImagePath = ImagePath;
            saved_CurrentImageType = CurrentImageType;
        }

        public override void LoadFromProfile(bool resetData)
        {
            // Looks up this page's stored preferences by type. If none are stored, the page falls
            // back to its defaults and skips the base load entirely.
            MakeDiscImagePreferences prefs = Wizard.Preferences.GetPreferences(typeof(MakeDiscImagePreferences)) as MakeDiscImagePreferences;
            if (prefs == null)
            {
                SetInitialValues();
                return;
            }
            base.LoadFromProfile(resetData);
            // resetData only clears the password; the other options are always overwritten from
            // prefs below.
            if (resetData)
            {
                Password = PasswordConfirm = "";
                IsSetPasswordChecked = false;
            }
            try
            {
                // The path is built with the current type's extension; if the type then changes,
                // the type setter's RefreshExtension swaps it, e.g. NewImage.mdx becomes
                // NewImage.mds for a stored MDS. First throws when the stored type is not offered,
                // such as a saved APE when the device now lists ISO. The catch then keeps the
                // current type.
                string directory = Path.GetDirectoryName(prefs.ImagePath);
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(directory + "\\" + ImageDefaultFileName + "." + CurrentImageTypeStr, true);
                CurrentImageType = AvailableImageTypes.First(item => item.Value == prefs.ImageType);
            }
            catch (Exception)
            {
            }
            // The options come after the type, whose setter resets them when it changes.
            CurrentSubChanelMode = prefs.SubChanelMode;
            DeleteOnFailure = prefs.DeleteOnFailure;
            CompressImage = prefs.CompressImage;
            IsSplitFileChecked = prefs.IsSplitFile;
            SplitSize = prefs.SplitSize;
            LockMedia = prefs.LockMedia;
            OpenDeviceExclusive = prefs.OpenDeviceExclusive;
            NumberOfRetries = prefs.NumberOfRetries;
            SkipBadBlocks = prefs.IgnoreBadBlocks;
            SkipBadBlocksMode = prefs.IgnoreBadBlocksType;
        }

        public override void SaveToProfile()
        {
            base.SaveToProfile();
            // A new preferences object carrying every persisted option; CurrentImageType must be
            // set, since its Value is read here.
            MakeDiscImagePreferences prefs = new MakeDiscImagePreferences
            {
                SubChanelMode = CurrentSubChanelMode,
                DeleteOnFailure = DeleteOnFailure,
                CompressImage = CompressImage,
                IsSplitFile = IsSplitFileChecked,
                SplitSize = SplitSize,
                LockMedia = LockMedia,
                OpenDeviceExclusive = OpenDeviceExclusive,
                NumberOfRetries = NumberOfRetries,
                IgnoreBadBlocks = SkipBadBlocks,
                IgnoreBadBlocksType = SkipBadBlocksMode,
                ImagePath = ImagePath,
                ImageType = CurrentImageType.Value
            };
            Wizard.Preferences.AddPreferences(prefs);
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // When the wizard is neither unlocked nor fully unlocked, the page advances without
            // any validation.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            // Each validator receives this page. A failed password or split check returns false
            // before the base checks run.
            if (!WizardPageValidations.IsPasswordParamsValid(this, true))
                return false;

            if (!WizardPageValidations.IsSplitParamsValid(this))
                return false;

            // An invalid profile still defers to the base check, but with false for
            // resetErrorState and true for notifyLinkedModel instead of the caller's values.
            if (!WizardPageValidations.IsProfileValid(this, typeof(MakeDiscImagePreferences)))
                return base.CanMoveToNextPage(false, true);

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        private void CreateImagingProfilesCollection()
        {
            // The field is assigned before the loop, so the ImagingProfiles getter used inside the
            // loop returns this collection instead of building another.
            IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
            _imagingProfiles = new ObservableCollection<ViewModelItem<IGrabberProfile>>();
            mediaManager.GetGrabberProfiles(out IGrabberProfiles profiles);
            profiles.RefreshInfo();
            int count = profiles.GetCount();
            for (int i = 0; i < count; i++)
            {
                // Each entry shows the engine's profile name and keeps the profile object as its
                // value.
                profiles.GetItem(i).GetName(out string name);
                ImagingProfiles.Add(new ViewModelItem<IGrabberProfile>(name, profiles.GetItem(i)));
            }
        }

        private void RefreshImagingProfileVisibilities()
        {
            // With no profile, every profile-dependent control is hidden and high precision is
            // forced to 0.
            if (CurrentImagingProfile == null)
            {
                DPMVisibility = Visibility.Collapsed;
                DPMHighPrecision = Convert.ToInt32(false);
                DPMHighPrecisionEnabled = false;
                SubchannelsVisibility = Visibility.Collapsed;
                HardwareErrorCorrectionVisibility = Visibility.Collapsed;
                return;
            }
            // Each Exist flag in the profile parameters controls one control's visibility.
            // Convert.ToBoolean treats any nonzero value as present.
            CurrentImagingProfile.GetParams(out TProfileParams profileParams);
            DPMVisibility = Convert.ToBoolean(profileParams.bDpmSpeedExist) ? Visibility.Visible : Visibility.Collapsed;
            DPMHighPrecision = profileParams.bDpmHighPrecisionExist;
            DPMHighPrecisionEnabled = Convert.ToBoolean(profileParams.bDpmHighPrecisionExist);
            SubchannelsVisibility = Convert.ToBoolean(profileParams.bSubchannelExist) ? Visibility.Visible : Visibility.Collapsed;
            HardwareErrorCorrectionVisibility = Convert.ToBoolean(profileParams.bHECExist) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Reads the profile's current parameters and overwrites only the fields whose Exist flag
        /// is set, apart from the retry logic. Nothing takes effect until the final SetParams call
        /// writes them back. Does nothing when no profile is selected.
        /// </summary>
        public void SetProfileParameters()
        {
            if (CurrentImagingProfile == null)
                return;

            CurrentImagingProfile.GetParams(out TProfileParams profileParams);
            if (Convert.ToBoolean(profileParams.bDpmHighPrecisionExist))
            {
                profileParams.bDpmHighPrecision = DPMHighPrecision;
            }
            if (Convert.ToBoolean(profileParams.bDpmSpeedExist))
            {
                // The DPM speed is sent as the position of CurrentSpeed within SpeedsCollection.
                profileParams.nDpmSpeed = SpeedsCollection.IndexOf(CurrentSpeed);
            }
            if (Convert.ToBoolean(profileParams.bHECExist))
            {
                profileParams.bHEC = HardwareErrorCorrection;
            }
            if (Convert.ToBoolean(profileParams.bRetriesExist))
            {
                profileParams.nRetries = NumberOfRetries;
            }
            // Retry logic is written whatever the flags say: 1 without skipping, otherwise 2 plus
            // the mode, e.g. SkipBadBlocks with mode 1 gives 3.
            if (SkipBadBlocks)
            {
                profileParams.nRetryLogic = 2 + SkipBadBlocksMode;
            }
            else
            {
                profileParams.nRetryLogic = 1;
            }
            if (Convert.ToBoolean(profileParams.bSubchannelExist))
            {
                profileParams.nSubchannel = CurrentSubChanelMode;
            }
            CurrentImagingProfile.SetParams(profileParams);
        }

        /// <summary>
        /// MDX and MDS enable compression, media lock, exclusive access, profiles and password; ISO
        /// and APE disable them and splitting too. Every call resets compression, lock and
        /// exclusive access to 0 and the password check to false, so callers must restore those
        /// values afterwards.
        /// </summary>
        private void RefreshIsEnabledForAdvancedControls()
        {
            if (CurrentImageType.Value == ImageType.MDX || CurrentImageType.Value == ImageType.MDS)
            {
                CompressImageEnabled = true;
                CompressImage = 0;
                LockMediaEnabled = true;
                LockMedia = 0;
                OpenDeviceExclusiveEnabled = true;
                OpenDeviceExclusive = 0;
                ProfilesEnabled = true;
                IsSetPasswordEnabled = true;
                IsSetPasswordChecked = false;
            }
            else
            {
                CompressImageEnabled = false;
                CompressImage = 0;
                LockMediaEnabled = false;
                LockMedia = 0;
                OpenDeviceExclusiveEnabled = false;
                OpenDeviceExclusive = 0;
                ProfilesEnabled = false;
                IsSetPasswordEnabled = false;
                IsSetPasswordChecked = false;
                IsSplitFileEnabled = false;
                IsSplitFileChecked = false;
            }
            // MDS enables the split box but keeps its checked state. MDX disables and unchecks it,
            // as the else branch does for ISO and APE, so only MDS allows splitting.
            if (CurrentImageType.Value == ImageType.MDS)
            {
                IsSplitFileEnabled = true;
            }
            if (CurrentImageType.Value == ImageType.MDX)
            {
                IsSplitFileEnabled = false;
                IsSplitFileChecked = false;
            }
        }

        /// <summary>
        /// Replaces or adds the extension of the current type; a null or empty path is left
        /// unchanged.
        /// </summary>
        public void RefreshExtension()
        {
            if (!string.IsNullOrEmpty(ImagePath))
            {
                ImagePath = EngineHelper.AddChangeExtension(ImagePath, CurrentImageTypeStr);
            }
        }

        /// <summary>
        /// With no type selected this returns "mdx", as MDX does through the default branch.
        /// </summary>
        public string CurrentImageTypeStr
        {
            get
            {
                if (CurrentImageType == null)
                    return "mdx";

                switch (CurrentImageType.Value)
                {
                    case ImageType.APE:
                        return "ape";
                    case ImageType.ISO:
                        return "iso";
                    case ImageType.MDS:
                        return "mds";
                    default:
                        return "mdx";
                }
            }
        }

        private ObservableCollection<ViewModelItem<ImageType>> _availableImageTypes;
        /// <summary>
        /// Created on first read, which also selects the first type through
        /// CreateAvailableImageTypes.
        /// </summary>
        public ObservableCollection<ViewModelItem<ImageType>> AvailableImageTypes
        {
            get
            {
                if (_availableImageTypes == null)
                {
                    CreateAvailableImageTypes();
                }
                return _availableImageTypes;
            }
        }

        /// <summary>
        /// Rebuilds the list: MDX and MDS always come first, then APE when GetDeviceInfo(0) of the
        /// current device reports an audio CD, otherwise ISO, including when no device is selected.
        /// It ends by assigning item 0 through the type setter.
        /// </summary>
        private void CreateAvailableImageTypes()
        {
            if (_availableImageTypes == null)
            {
                _availableImageTypes = new ObservableCollection<ViewModelItem<ImageType>>();
            }
            _availableImageTypes.Clear();
            _availableImageTypes.Add(new ViewModelItem<ImageType>("MDX", ImageType.MDX));
            _availableImageTypes.Add(new ViewModelItem<ImageType>("MDS", ImageType.MDS));
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null && EngineHelper.IsAudioCD(CurrentPhysicalDevice.Value.GetDeviceInfo(0)))
            {
                _availableImageTypes.Add(new ViewModelItem<ImageType>("APE", ImageType.APE));
            }
            else
            {
                _availableImageTypes.Add(new ViewModelItem<ImageType>("ISO", ImageType.ISO));
            }
            CurrentImageType = _availableImageTypes.ElementAt(0);
        }

        private ViewModelItem<ImageType> _currentImageType;
        /// <summary>
        /// After the new item is stored and notified, the format rules are applied and then the
        /// path's extension is fixed; both steps read the new CurrentImageType.
        /// </summary>
        public ViewModelItem<ImageType> CurrentImageType
        {
            get => _currentImageType;
            set
            {
                if (_currentImageType != value)
                {
                    _currentImageType = value;
                    OnPropertyChanged(nameof(CurrentImageType));
                    OnPropertyChanged(nameof(CurrentImageTypeStr));
                    RefreshIsEnabledForAdvancedControls();
                    RefreshExtension();
                }
            }
        }
    }
}
