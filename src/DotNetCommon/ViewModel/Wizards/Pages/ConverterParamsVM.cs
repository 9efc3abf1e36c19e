/*
 * Backs a wizard page where the user picks source disc images, an output folder, an output format
 * and the password, split, clear-sectors and compression options for a conversion. Images enter
 * through the ImagePath setter, which validates each path and asks the engine for its size before
 * adding it to SourceItemsCollection. Each change to that collection re-runs
 * SetUpComboBoxOutputFormat, which drops or restores ISO in OutputFormats depending on audio and
 * multisession content. CurrentFormat decides which option groups are enabled, and those getters
 * clear options the chosen format cannot use. Option values pass between instances through static
 * saved fields and into profiles through ConverterPreferences, while CanMoveToNextPage and
 * MoveNextPageCommandExecute decide whether the user may leave the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using EngineLib;
using MessageBox = System.Windows.MessageBox;
using CommonLib = JalraLia.NET.Common.Utils;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class ConverterParamsVM : DTWizardPageBaseVM, IPasswordSetModel, IClearSectorsControls, ISplitFileControls, IBrowseImageFileModel
    {
        /// <summary>
        /// While true, adding files raises no NextIsEnabled change and does not recompute the
        /// format list, so a batch of additions can defer that work until the flag is cleared.
        /// </summary>
        private bool _suppressCollectionChangedModelEvenstDuringAddFile = false;

        public bool SuppressCollectionChangedModelEvenstDuringAddFile
        {
            get { return _suppressCollectionChangedModelEvenstDuringAddFile; }
            set
            {
                if (_suppressCollectionChangedModelEvenstDuringAddFile != value)
                {
                    _suppressCollectionChangedModelEvenstDuringAddFile = value;
                    // Turning suppression off runs the deferred work once: the format list is
                    // rebuilt from the whole collection and Next is re-evaluated. Setting the same
                    // value, or turning it on, does nothing else.
                    if (!_suppressCollectionChangedModelEvenstDuringAddFile)
                    {
                        SetUpComboBoxOutputFormat();
                        OnPropertyChanged("NextIsEnabled");
                    }
                }
            }
        }

        public bool CompressImageAllowed
        {
            get
            {
                // Reading this property while ISO is selected also resets IsCompressDataEnabled to
                // 0, so compression is switched off whenever the view re-reads it after
                // CurrentFormat changes.
                if (CurrentFormat == OutputFormat.ISO)
                {
                    IsCompressDataEnabled = 0;
                    return false;
                }
                return true;
            }
        }

        #region Properties
        
        /// <summary>
        /// Sort direction flags. Both start false, so the first sort by either key is ascending,
        /// and each sort method flips only its own flag.
        /// </summary>
        private bool _isDescendingSize = false;
        private bool _isDescendingName = false;
        /// <summary>
        /// Created on first access. The constructor reads the property, so the field is already
        /// non-null when the sort methods use it directly.
        /// </summary>
        private SortableObservableCollection<ImageItem> _sourceItemsCollection;
        public SortableObservableCollection<ImageItem> SourceItemsCollection
        {
            get
            {
                return _sourceItemsCollection ?? (_sourceItemsCollection = new SortableObservableCollection<ImageItem>());
            }
        }
        	private string _imagePath;
        public string ImagePath
        {
        	get
        	{
        		return _imagePath;
        	}
            // Setting a path adds a source image rather than replacing one. An empty string, or a
            // path already in the list, is ignored without any notification. The path is stored
            // before validation, so a path that fails ValidateDragNDropImage stays in _imagePath,
            // but no item is added and no change is raised.
            set
            {
                if (value == "")
                {
                    return;
                }
                foreach (var item in SourceItemsCollection)
                {
                    if (item.Path == value)
                    {
                        return;
                    }
                }
                _imagePath = value;
                if (_imagePath != "")
                {
                    if (!Validators.ValidateDragNDropImage(value, ImagesType.AllImgEngineImages))
                    {
                        return;
                    }
                    IImageInfo pConvImage;
                    EngineHelper.DaemonEngine.GetImageInfo(_imagePath, out pConvImage);
                    // Images classed as ivNetImage have their validation refreshed before the size
                    // is read from them.
                    if (pConvImage != null && pConvImage.ImageValidation == ImageValidation.ivNetImage)
                    {
                        pConvImage.RefreshValidation(1);
                    }

                    // The item keeps both a display string and the raw FileSize. lSize feeds the
                    // FAT32 and free-space checks in CanMoveToNextPage and the size sort.
                    SourceItemsCollection.Add(new ImageItem{ Path = _imagePath, Size = Utils.EngineHelper.GetFileSizeString(pConvImage.FileSize), lSize = pConvImage.FileSize});
                }

                OnPropertyChanged("ImagePath");
                // Next is re-evaluated here only outside a suppressed batch, which is the same
                // rule the collection-change handler follows.
                if (!SuppressCollectionChangedModelEvenstDuringAddFile)
                {
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }
        
        private string _destinationImagePath;
        public string DestinationImagePath
        {
	        get
	        {
	        	return _destinationImagePath;
	        }
	        set
	        {
	            if (_destinationImagePath == value)
	            {
	                return;
	            }
	        	_destinationImagePath = value;
                OnPropertyChanged("DestinationImagePath");
                OnPropertyChanged("NextIsEnabled");
	        }
        }
        
        private RelayCommand _browse;
        public System.Windows.Input.ICommand BrowseCommand
        {
        	get
        	{
        		return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute));
        	}
        }
        private void Browse ()
        {
            // The dialog opens at the current destination. If the user cancels, the destination is
            // left untouched.
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog {SelectedPath = DestinationImagePath};

            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // An exception thrown while assigning the chosen folder, including one from a
                // property-changed handler, is turned into a localized error box instead of
                // propagating.
                try
                {
                    DestinationImagePath = folderBrowserDialog.SelectedPath;
                }
                catch (Exception)
                {
                    DTMessageBox.Show(DTLocalization.GetString(6280), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        private bool BrowseCanExecute ()
        {
            return true;
        }
        
        
	    private OutputFormat _currentFormat;
	    public OutputFormat CurrentFormat
	    {
	        get
	        {
	            return _currentFormat;
	        }
	        set
	        {
	            // A real change notifies the four dependent enabled flags. When the view reads
	            // them, their getters clear any option the new format cannot use.
	            if (_currentFormat != value)
	            {
	                _currentFormat = value;
	                OnPropertyChanged("CurrentFormat");
	                OnPropertyChanged("IsClearSectorsEnabled");
                    OnPropertyChanged("IsSetPasswordEnabled");
                    OnPropertyChanged("IsSplitFileEnabled");
                    OnPropertyChanged("CompressImageAllowed");
	            }
	        }
	    }
	    
        private ObservableCollection<OutputFormat> _outputFormats;
        public ObservableCollection<OutputFormat> OutputFormats
        {
            get
            {
                if (_outputFormats == null)
                {
                    // Order matters here: SetInitialValues takes the first entry, MDX, as the
                    // default. SetUpComboBoxOutputFormat can remove ISO, and when it adds ISO back
                    // the format goes to the end of the list.
                    _outputFormats = new ObservableCollection<OutputFormat> { OutputFormat.MDX, OutputFormat.MDS, OutputFormat.ISO };
                }
                return _outputFormats;
            }
        }
        
	    /// <summary>
	    /// ISO gives .iso and MDS gives .mds. Every other value, MDX included, gives .mdx.
	    /// </summary>
	    public string DestExtension
        {
            get
            {
                if (CurrentFormat == OutputFormat.ISO)
                {
                    return ".iso";
                }
                if (CurrentFormat == OutputFormat.MDS)
                {
                    return ".mds";
                }
                else
                {
                    return ".mdx";
                }
            }
        }

        private int _isCompressDataEnabled;
        /// <summary>
        /// Held as an int. This class writes 0 whenever compression is reset or disallowed, and the
        /// value is copied unchanged into the saved state and the profile.
        /// </summary>
        public int IsCompressDataEnabled
        {
            get
            {
                return _isCompressDataEnabled;
            }
            set
            {
                if (_isCompressDataEnabled != value)
                {
                    _isCompressDataEnabled = value;
                    OnPropertyChanged("IsCompressDataEnabled");
                }
            }
        }

        public bool IsSetPasswordEnabled
        {
            get
            {
                // As with the other enabled getters, reading this while ISO is selected also
                // unchecks the option, so a password choice does not survive a switch to ISO.
                if (CurrentFormat == OutputFormat.ISO)
                {
                    IsSetPasswordChecked = false;
                    return false;
                }
                return true;
            }
        }

        private bool _isSetPasswordChecked;
        public bool IsSetPasswordChecked
        {
            get
            {
                return _isSetPasswordChecked;
            }
            set
            {
                if (_isSetPasswordChecked != value)
                {
                    _isSetPasswordChecked = value;
                    OnPropertyChanged("IsSetPasswordChecked");
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        private string _password;
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                // Password and its confirmation both re-evaluate Next because the password
                // validation in CanMoveToNextPage reads them.
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged("Password");
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        private string _passwordConfirm;
        public string PasswordConfirm
        {
            get
            {
                return _passwordConfirm;
            }
            set
            {
                if (_passwordConfirm != value)
                {
                    _passwordConfirm = value;
                    OnPropertyChanged("PasswordConfirm");
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        public string IsSetPasswordCheckBoxTooltip
        {
            get
            {
                // Null leaves the set-password checkbox without a tooltip.
                return null;
            }
        }

        public bool IsSetPasswordOptional
        {
            get
            {
                return true;
            }
        }

        public bool IsClearSectorsEnabled
        {
            get
            {
                // OutputFormats holds only MDX, MDS and ISO, so clear sectors is offered for MDX
                // and MDS. Reading this with ISO selected also unchecks the option.
                if (CurrentFormat == OutputFormat.ISO)
                {
                    IsClearSectorsChecked = false;
                    return false;
                }
                
                return true;
            }
        }

        private bool _isClearSectorsChecked;
        public bool IsClearSectorsChecked
        {
            get
            {
                return _isClearSectorsChecked;
            }
            set
            {
                if (_isClearSectorsChecked != value)
                {
                    _isClearSectorsChecked = value;
                    OnPropertyChanged("IsClearSectorsChecked");
                }
            }
        }

        /// <summary>
        /// StartSector and EndSector notify only their own names. Unlike the split and password
        /// fields, editing them does not by itself re-evaluate Next.
        /// </summary>
        private uint _startSector;
        public uint StartSector
        {
            get
            {
                return _startSector;
            }
            set
            {
                if (StartSector != value)
                {
                    _startSector = value;
                    OnPropertyChanged("StartSector");
                }
            }
        }

        private uint _endSector;

        public uint EndSector
        {
            get
            {
                return _endSector;
            }
            set
            {
                if (_endSector != value)
                {
                    _endSector = value;
                    OnPropertyChanged("EndSector");
                }
            }
        }
        

        public bool IsSplitFileEnabled
        {
            get
            {
                // Splitting exists only for MDS. With MDX or ISO selected, reading this unchecks
                // IsSplitFileChecked.
                if (CurrentFormat != OutputFormat.MDS)
                {
                    IsSplitFileChecked = false;
                    return false;
                }
                return true;
            }
        }

        private bool _isSplitFileChecked;
        public bool IsSplitFileChecked
        {
            get
            {
                return _isSplitFileChecked;
            }
            set
            {
                if (_isSplitFileChecked != value)
                {
                    _isSplitFileChecked = value;
                    OnPropertyChanged("IsSplitFileChecked");
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }

        private uint _splitSize;
        /// <summary>
        /// CanMoveToNextPage treats this as megabytes, multiplying it by 1024 twice.
        /// SetInitialValues gives it a default of 700.
        /// </summary>
        public uint SplitSize
        {
            get
            {
                return _splitSize;
            }
            set
            {
                if (_splitSize != value)
                {
                    _splitSize = value;
                    OnPropertyChanged("SplitSize");
                    OnPropertyChanged("NextIsEnabled");
                }
            }
        }
        
        #region Profiles

        
        /// <summary>
        /// These statics are shared by every instance of the page, so SaveFieldStates on one
        /// instance feeds LoadFieldStates on a later one. The password and the source list are not
        /// among them.
        /// </summary>
        private static bool saved_IsSplitFileChecked;
        private static uint saved_SplitSize;
        private static string saved_DestinationImagePath;
        private static bool saved_IsClearSectorsChecked;
        private static int saved_IsCompressDataEnabled;
        private static OutputFormat saved_CurrentFormat;

        #endregion

        #endregion
        
        public ConverterParamsVM(DTWizardBase wizard) : base(wizard)
        {
            // The subscription lasts for the life of the page, so Next and the format list follow
            // every add, remove and clear.
            SourceItemsCollection.CollectionChanged += SourceItemsCollection_CollectionChanged;
        }
        
        /// <summary>
        /// Resets the page to defaults. CurrentFormat is assigned last, so when the format actually
        /// changes, its notifications refresh the enabled flags after the other options are already
        /// set. With MDX as the default, the split option then reads as disabled and is cleared.
        /// </summary>
        public override void SetInitialValues()
        {
			base.SetInitialValues();
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;
            // The backing field is written directly because the ImagePath setter returns early on
            // an empty string.
            _imagePath = "";
            OnPropertyChanged("ImagePath");
            SourceItemsCollection.Clear();
            IsSplitFileChecked = false;
            SplitSize = 700;
            // The default destination is the custom images folder when custom folders are enabled
            // in Settings, and the default images folder otherwise.
            DestinationImagePath = Settings.IsCustomFoldersChecked ? Settings.ImagesCustomFolder : Settings.DefaultImagesFolder;
            IsClearSectorsChecked = false;
            IsCompressDataEnabled = 0;
            

            CurrentFormat = OutputFormats.FirstOrDefault();
        }
        
        /// <summary>
        /// Restores the option values from the static saved fields and clears the password and
        /// source list just as SetInitialValues does. Before any SaveFieldStates call, the statics
        /// hold their type defaults, for example a SplitSize of 0 and a null destination.
        /// </summary>
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            Password = PasswordConfirm = "";
            IsSetPasswordChecked = false;
            _imagePath = "";
            OnPropertyChanged("ImagePath");
            SourceItemsCollection.Clear();
            IsSplitFileChecked = saved_IsSplitFileChecked;
            SplitSize = saved_SplitSize;
            DestinationImagePath = saved_DestinationImagePath;
            IsClearSectorsChecked = saved_IsClearSectorsChecked;
            IsCompressDataEnabled = saved_IsCompressDataEnabled;
            CurrentFormat = saved_CurrentFormat;
        }
        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_IsSplitFileChecked = IsSplitFileChecked;
            saved_SplitSize = SplitSize;
            saved_DestinationImagePath = DestinationImagePath;
            saved_IsClearSectorsChecked = IsClearSectorsChecked;
            saved_IsCompressDataEnabled = IsCompressDataEnabled;
            saved_CurrentFormat = CurrentFormat;
        }

        /// <summary>
        /// Falls back to SetInitialValues when the wizard holds no ConverterPreferences. Otherwise
        /// resetData decides whether the password and source list are cleared, and the option
        /// values come from the preferences either way.
        /// </summary>
        public override void LoadFromProfile(bool resetData)
        {
        	var prefs = Wizard.Preferences.GetPreferences(typeof(ConverterPreferences)) as ConverterPreferences;
            if (prefs == null)
            {
                SetInitialValues();
            }
            else
            {
                base.LoadFromProfile(resetData);
                if (resetData)
                {
                    Password = PasswordConfirm = "";
                    IsSetPasswordChecked = false;
                    _imagePath = "";
                    OnPropertyChanged("ImagePath");
                    SourceItemsCollection.Clear();
                }
                IsSplitFileChecked = prefs.IsSplitFile;
                SplitSize = prefs.SplitSize;
                DestinationImagePath = prefs.ImagePath;
                IsClearSectorsChecked = prefs.IsClearSectors;
                IsCompressDataEnabled = prefs.IsCompressData;
                CurrentFormat = prefs.CurrentFormat;
            }                   
        }
        /// <summary>
        /// Stores the option values as a ConverterPreferences entry. The password and the source
        /// images are not stored.
        /// </summary>
        public override void SaveToProfile()
        {
            base.SaveToProfile();
            var preferences = new ConverterPreferences
                                  {
                                      IsSplitFile = IsSplitFileChecked,
                                      SplitSize = SplitSize,
                                      ImagePath = DestinationImagePath,
                                      IsClearSectors = IsClearSectorsChecked,
                                      IsCompressData = IsCompressDataEnabled,
                                      CurrentFormat = CurrentFormat
                                  };
            Wizard.Preferences.AddPreferences(preferences);
        }

        private void SourceItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (!SuppressCollectionChangedModelEvenstDuringAddFile)
            {
                OnPropertyChanged("NextIsEnabled");
                SetUpComboBoxOutputFormat();
            }
        }

        public override bool MovePrevPageCommandExecute()
        {
        	// Returns false and does no other work.
        	return false;
        }
        
        
        /// <summary>
        /// These hold the results of the last SetUpComboBoxOutputFormat run. nCntMultisessionImages
        /// counts multisession images, drops to -1 at the first image that is not multisession, and
        /// then stays at -1.
        /// </summary>
        bool bAudioExist;
        int nCntMultisessionImages;
        /// <summary>
        /// Asks the engine about every source image each time it runs. Example: if images A and B
        /// are both multisession, the count reaches 2, which equals Count, so bMulti is true and
        /// ISO is removed. If B were single-session, the count would fall to -1, bMulti would be
        /// false and ISO would be offered when no audio exists.
        /// </summary>
        private void SetUpComboBoxOutputFormat()
        {
            bAudioExist = false;
            nCntMultisessionImages = 0;
            foreach (var sourceItem in SourceItemsCollection)
            {
                IImageInfo pConvImage;
                EngineHelper.DaemonEngine.GetImageInfo(sourceItem.Path, out pConvImage);
                var mInfo = pConvImage.GetMediaInfo();
                if (mInfo != null && mInfo.GetAudioLen() > 0)
                {
                    bAudioExist = true;
                }
                if (nCntMultisessionImages >= 0)
                {
                    if (EngineHelper.IsMultisessionImage(sourceItem.Path, false))
                    {
                        nCntMultisessionImages++;
                    }
                    else
                    {
                        nCntMultisessionImages = -1;
                    }
                }
            }

            // An empty list leaves the count at 0, so bMulti is false and, with no audio, ISO is
            // offered again.
            bool bMulti = nCntMultisessionImages >= 1 && SourceItemsCollection.Count == nCntMultisessionImages;
            // Removing ISO moves the current format to the first remaining entry, so an ISO choice
            // cannot outlive its removal. Re-adding ISO leaves the current choice as it is.
            if ((bAudioExist || bMulti) && OutputFormats.Contains(OutputFormat.ISO))
            {
                OutputFormats.Remove(OutputFormat.ISO);
                CurrentFormat = OutputFormats.FirstOrDefault();
            }
            else if (!bAudioExist && !bMulti && !OutputFormats.Contains(OutputFormat.ISO))
            {
                OutputFormats.Add(OutputFormat.ISO);
            }
        }
        
        /// <summary>
        /// The checks run in a fixed order. The first failure sets ErrorText, sometimes
        /// ErrorDescription, and ErrorMessageImage, then returns false. A locked wizard skips every
        /// check and lets the user move on.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
            {
                return true;
            }

            #region Check if destination path is not valid
            try
            {
                // Building a FileInfo, or indexing the characters below, throws for a null, empty
                // or one-character path. The outer catch reports those cases as an invalid path
                // with message 8503.
                var fileInfo = new FileInfo(DestinationImagePath);

                // A leading double backslash marks a UNC path, which only has to exist as a
                // directory. Any failure on that branch reports message 4650.
                if ((DestinationImagePath[0] == '\\' && DestinationImagePath[1] == '\\'))
                {
                    // UNC
                    try
                    {
                        var info = new DirectoryInfo(DestinationImagePath);

                        if (!info.Exists)
                        {
                            ErrorText.TranslationId = 4650;
                            ErrorMessageImage = MessageBoxImage.Warning;
                            return false;
                        }
                    }
                    catch (Exception)
                    {
                        ErrorText.TranslationId = 4650;
                        ErrorMessageImage = MessageBoxImage.Warning;
                        return false;
                    }
                }
                else
                {
                    // A local path must be rooted, contain ":\" and have an existing root.
                    // Example: Images\Out fails the rooted test, and D:Images counts as rooted but
                    // lacks ":\", so both are rejected.
                    if (!Path.IsPathRooted(DestinationImagePath) || !DestinationImagePath.Contains(":\\") || (fileInfo.Directory != null && !fileInfo.Directory.Root.Exists))
                    {
                        ErrorText.TranslationId = 8503;
                        ErrorMessageImage = MessageBoxImage.Warning;
                        return false; // not Valid path
                    }
                }
            }
            catch (Exception)
            {
                ErrorText.TranslationId = 8503;
                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }
            #endregion

            // Holds the sum of the full image sizes, whether splitting is on or not, and is used
            // later as the free-space requirement.
            long lMinDataSize = 0;

            #region Check image path file size and free space
            foreach (var imageItem in SourceItemsCollection)
            {
                var lFileSize = imageItem.lSize;
                if (IsSplitFileChecked)
                {
                    // With splitting on, the size checked against the FAT32 limit is the largest
                    // part, which is one split part or the whole image if it is smaller. Example:
                    // SplitSize 700 and a 2000 MB image give min(700 MB, 2000 MB) = 700 MB. The
                    // multiplication is done in uint, so a SplitSize of 4096 or more wraps to a
                    // smaller value before the cast to long.
                    lFileSize = Math.Min((long)(SplitSize * 1024u * 1024u), lFileSize);
                }
                // A nonzero result is the translation id of the FAT32 size error for this
                // destination. The first failing image ends the check.
                var errorTextId = Validators.ValidateFat32DestinationImageSize(DestinationImagePath, lFileSize);
                if (errorTextId != 0)
                {
                    ErrorText.TranslationId = errorTextId;
                    ErrorDescription.TranslationId = 8728;
                    ErrorMessageImage = MessageBoxImage.Stop;
                    return false;
                }
                lMinDataSize += imageItem.lSize;
            }
            #endregion

            #region Check password params
            if (!WizardPageValidations.IsPasswordParamsValid<ConverterParamsVM>(this, true))
            {
                return false;
            }
            #endregion

            #region Check split params
            if(!WizardPageValidations.IsSplitParamsValid<ConverterParamsVM>(this))
            {
                return false;
            }
            #endregion

            #region Clear Sectors

            if ( !WizardPageValidations.IsClearSectorsParamsValid<ConverterParamsVM>(this))
            {
                return false;
            }
            #endregion

            #region Check not empty input

            // An empty source list is reported only after the option checks pass, so errors in the
            // options appear first.
            if (SourceItemsCollection == null  || SourceItemsCollection.Count==0)
            {
                ErrorText.TranslationId = 8727;
                ErrorDescription.TranslationId = 5474;
                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }
            #endregion

            #region Check available space on destination partition
            // Any nonzero result from the free-space check is replaced by fixed message ids, so
            // its own value is never shown.
            if (Validators.ValidateDestinationPartitionAvailiableSpace(DestinationImagePath, lMinDataSize) != 0)
            {
                ErrorText.TranslationId = 4438;
                ErrorDescription.TranslationId = 8730;
                ErrorMessageImage = MessageBoxImage.Warning;
                return false;
            }
            #endregion

            #region Check profile params

            if (!WizardPageValidations.IsProfileValid<ConverterParamsVM>(this, typeof (ConverterPreferences)))
            {
                // An invalid profile still defers to the base check, but this call passes false
                // for resetErrorState and leaves notifyLinkedModel at its default instead of
                // forwarding this method's own arguments.
                return base.CanMoveToNextPage(false);
            }

            #endregion

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        public override bool MoveNextPageCommandExecute()
        {
            // Re-checks the license and feature state, then passes the destination folder to
            // DSUtils.TryCreateFolderAndFile. A false result from the feature check or from that
            // helper keeps the user on this page.
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!Wizard.CheckFeatureState())
            {
                return false;
            }
            string destinationFolder = DestinationImagePath;

            // A trailing backslash is appended when it is missing, so D:\Images becomes
            // D:\Images\.
            if (destinationFolder.Substring(destinationFolder.Length - 1, 1) != "\\")
            {
                destinationFolder += @"\";
            }
            
            if (!DSUtils.TryCreateFolderAndFile(destinationFolder, true))
            {
                // Not possible to create destination image file. Path wrong or IO operation blocked the file.
                return false;
            }
            return base.MoveNextPageCommandExecute();
        }
        
        /// <summary>
        /// Holds the items last passed to Select. It is null until the first Select, and
        /// CanRemoveItem treats null and empty the same way.
        /// </summary>
        private List<ImageItem> _selectedItems;
        /// <summary>
        /// Select items from paramaters
        /// </summary>
        /// <param name="selectedItems"></param>
        public void Select(IList selectedItems)
        {
            DeSelectAll();

            _selectedItems = new List<ImageItem>();
            foreach (object item in selectedItems)
            {
                // An entry that is not an ImageItem is stored as null because of the as cast.
                _selectedItems.Add(item as ImageItem);
            }
        }
        /// <summary>
        /// Clean list of selected items
        /// </summary>
        public void DeSelectAll()
        {
            if (_selectedItems != null)
            {
                _selectedItems.Clear();
            }
        }

        public void FilterAndRemoveMetaFilesFromConvertList()
        {
            // The predicate given to Remove matches items whose path differs from the meta file
            // name that EngineHelper derives from that same path.
            SourceItemsCollection.Remove(i => i.Path != EngineHelper.GetImageMetaFileName(i.Path));
        }

        private RelayCommand _removeCommand;
        public System.Windows.Input.ICommand RemoveItemCommand
        {
            get
            {
                return _removeCommand ?? (_removeCommand = new RelayCommand(() => RemoveItem(), () => CanRemoveItem));
            }
        }
        /// <summary>
        /// Asks for confirmation before removing the selected items. Each removal raises
        /// CollectionChanged, so Next and the format list are recomputed per item unless
        /// suppression is on.
        /// </summary>
        public void RemoveItem()
        {
            if (!CanRemoveItem)
            {
                return;
            }
            if (DTMessageBox.Show(Wizard.WizardWindow,
                                DTLocalization.GetString(526),
                                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            List<ImageItem> itemsToRemove = new List<ImageItem>();
            // The loop runs over a copy rather than over _selectedItems itself, so any change to
            // that list triggered by the removals cannot disturb the enumeration.
            itemsToRemove.AddRange(_selectedItems);
            foreach (ImageItem imageItem in itemsToRemove)
            {
                SourceItemsCollection.Remove(imageItem);
            }
        }

        public bool CanRemoveItem
        {
            get
            {
                return _selectedItems != null && _selectedItems.Count > 0;
            }
        }

        private RelayCommand _removeAllCommand;
        public System.Windows.Input.ICommand RemoveAllItemsCommand
        {
            get
            {
                return _removeAllCommand ?? (_removeAllCommand = new RelayCommand(() => RemoveAllItems(), () => CanRemoveItemAll));
            }
        }
        /// <summary>
        /// Asks for confirmation only when the list has items. Clearing the list raises
        /// CollectionChanged, and an empty list makes the handler offer ISO again.
        /// </summary>
        public void RemoveAllItems()
        {
            if (SourceItemsCollection.Count > 0)
            {
                if (DTMessageBox.Show(Wizard.WizardWindow,
                        DTLocalization.GetString(526),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    SourceItemsCollection.Clear();
                }
            }
        }

        public bool CanRemoveItemAll
        {
            get { return SourceItemsCollection.Count > 0; }
        }

        /// <summary>
        /// Sorts by lSize in the direction set by _isDescendingSize, then flips that flag, so
        /// repeated calls alternate between ascending and descending, starting with ascending. The
        /// predicate is true when item and itemNext are out of order for the current direction, for
        /// example sizes 5 then 3 while ascending.
        /// </summary>
        public void SortListBySize()
        {
            _sourceItemsCollection.SortViaBubbels((item, itemNext) =>
                                                      {
                                                          if (_isDescendingSize)
                                                          {
                                                              if (item.lSize < itemNext.lSize)
                                                              {
                                                                  return true;
                                                              }
                                                          }
                                                          else
                                                          {
                                                              if (item.lSize > itemNext.lSize)
                                                              {
                                                                  return true;
                                                              }
                                                          }
                                                          return false;
                                                      });
            _isDescendingSize = !_isDescendingSize;
            OnPropertyChanged("SourceItemsCollection");
        }
        /// <summary>
        /// Uses the same scheme as the size sort, but on Path with the culture-sensitive
        /// String.CompareTo and a direction flag of its own that is independent of the size sort.
        /// </summary>
        public void SortListByName()
        {
            _sourceItemsCollection.SortViaBubbels((item, itemNext) =>
                                                      {
                                                          if (_isDescendingName)
                                                          {
                                                              if (item.Path.CompareTo(itemNext.Path) < 0)
                                                              {
                                                                  return true;
                                                              }
                                                          }
                                                          else
                                                          {
                                                              if (item.Path.CompareTo(itemNext.Path) > 0)
                                                              {
                                                                  return true;
                                                              }
                                                          }
                                                          return false;
                                                      });
            _isDescendingName = !_isDescendingName;
            OnPropertyChanged("SourceItemsCollection");
        }
    }
}
