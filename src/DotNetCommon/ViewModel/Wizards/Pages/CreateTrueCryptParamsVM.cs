/*
 * Backs a wizard page that gathers the settings for a new TrueCrypt or VeraCrypt container: image
 * path, size and unit, file system, drive label, password pair, cipher and hash, and an optional
 * keyfile list. The constructor fills the cipher and hash choices from the daemon engine's crypt
 * info. SetInitialValues supplies defaults. SaveFieldStates copies size, unit, file system, label
 * and path into static fields shared by every instance, and LoadFieldStates restores them on a
 * later visit while always clearing the password and keyfiles. A one-second timer runs while the
 * page is shown and re-raises NextIsEnabled, so the wizard re-queries CanMoveToNextPage, which
 * rejects non-ASCII passwords and invalid or overlong labels.
 */
#region  Imports

using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using ElriNex;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;
using System.Linq;
using System.Text;
using System.IO;
using System.ServiceModel;
using System.Windows.Threading;


#endregion

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class CreateTrueCryptParamsVM : DTWizardPageBaseVM, IPasswordSetModel, IBrowseImageFileModel, IDriveFormatting, ISizeSelectionControls
    {
        /// <summary>
        /// Cipher choices as name/id pairs, filled once in the constructor in the order the engine
        /// reports them.
        /// </summary>
        private ObservableCollection<ViewModelItem<Int32>> _cryptAlgorithms = new ObservableCollection<ViewModelItem<Int32>>();
        private ObservableCollection<ViewModelItem<Int32>> _hashAlgorithms = new ObservableCollection<ViewModelItem<Int32>>();
        private ObservableCollection<string> _keyFilesItemsCollection = new ObservableCollection<string>();
        /// <summary>
        /// Keyfile entries currently selected in the view, replaced as a whole by Select; each
        /// change re-raises CanRemoveItem so the remove command re-queries its state.
        /// </summary>
        private ObservableCollection<string> _selectedItems = new ObservableCollection<string>();
        

        /// <summary>
        /// Set once by the constructor. Only ecfVeraCrypt switches the default file name and label
        /// to the .hc/NewHC forms; every other format gets the TrueCrypt ones.
        /// </summary>
        private ECryptFormat _cryptFormat;
        private SizeMeasurement _sizeMeasurement;
        private HDDFS _FileSystem;
        private string _imagePath;
        private string _driveLabel;

        private string TCDefaultFileName
        {
            get { return (_cryptFormat != ECryptFormat.ecfVeraCrypt) ? "NewTrueCrypt.tc" : "NewVeraCrypt.hc"; }
        }

        private string TCDefaultLabel
        {
            get { return (_cryptFormat != ECryptFormat.ecfVeraCrypt) ? "NewTC" : "NewHC"; }
        }
        
        /// <summary>
        /// Like the other editable inputs, a real change also raises NextIsEnabled so the Next
        /// button re-evaluates; assigning the same value does nothing.
        /// </summary>
        public string DriveLabel
        {
            get { return _driveLabel; }
            set
            {
                if (_driveLabel == value)
                    return;

                _driveLabel = value;
                OnPropertyChanged("DriveLabel");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool IsFormatting
        {
            get { return true; }
        }

        private uint _size;
        public uint Size
        {
            get { return _size; }
            set
            {
                if (_size == value)
                    return;

                _size = value;
                OnPropertyChanged("Size");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool IsSizeSelectionEnabled
        {
            get { return true; }
        }

        public SizeMeasurement SizeMeasurement
        {
            get { return _sizeMeasurement; }
            set
            {
                if (value == _sizeMeasurement)
                    return;

                _sizeMeasurement = value;
                OnPropertyChanged("SizeMeasurement");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public HDDFS FileSystem
        {
            get { return _FileSystem; }
            set
            {
                if (_FileSystem == value)
                    return;

                _FileSystem = value;
                OnPropertyChanged("FileSystem");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        private bool _keyFilesEnable;
        private bool _keyFilesSupports;

        /// <summary>
        /// Turning support off cascades: KeyFilesEnable becomes false, which in turn empties the
        /// keyfile list. The constructor sets the backing field directly to true, so no
        /// notification is raised then.
        /// </summary>
        public bool KeyFilesSupports
        {
            get { return _keyFilesSupports; }
            set
            {
                if (_keyFilesSupports == value)
                    return;

                _keyFilesSupports = value;
                if (!_keyFilesSupports)
                    KeyFilesEnable = false;
                OnPropertyChanged("KeyFilesSupports");
            }
        }
        /// <summary>
        /// Disabling keyfiles discards any entries already added, so the list is empty whenever
        /// keyfiles are off. IsKeyFilesChecked mirrors this value and is notified alongside it.
        /// </summary>
        public bool KeyFilesEnable
        {
            get { return _keyFilesEnable; }
            set
            {
                if (_keyFilesEnable == value)
                    return;

                _keyFilesEnable = value;
                if (!_keyFilesEnable)
                    RemoveAllKeyfileItems(); 
                OnPropertyChanged("KeyFilesEnable");
                OnPropertyChanged("IsKeyFilesChecked");
            }
        }
        public bool IsKeyFilesChecked
        {
            get { return _keyFilesEnable; }
        }

        public bool IsSetPasswordOptional
        {
            get { return false; }
        }

        /// <summary>
        /// The setter ignores input, so the password stays mandatory on this page, matching
        /// IsSetPasswordOptional being false.
        /// </summary>
        public bool IsSetPasswordChecked
        {
            get { return true; }
            set { }
        }

        public bool IsSetPasswordEnabled
        {
            get { return true; }
            set { }
        }

        private string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                if (value == _password)
                    return;

                _password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        private string _passwordConfirm;
        public string PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                if (value == _passwordConfirm)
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

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                if (value == _imagePath)
                    return;

                _imagePath = value;
                OnPropertyChanged("ImagePath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public ObservableCollection<ViewModelItem<Int32>> CryptAlgorithms
        {
            get { return _cryptAlgorithms; }
            set
            {
                if (_cryptAlgorithms == value)
                    return;

                _cryptAlgorithms = value;
                OnPropertyChanged("CryptAlgorithms");
            }
        }

        public ObservableCollection<ViewModelItem<Int32>> HashAlgorithms
        {
            get { return _hashAlgorithms; }
            set
            {
                if (_hashAlgorithms == value)
                    return;

                _hashAlgorithms = value;
                OnPropertyChanged("HashAlgorithms");
            }
        }

        private ViewModelItem<Int32> _cryptAlgorithm;
        public ViewModelItem<Int32> CryptAlgorithm
        {
            get { return _cryptAlgorithm; }
            set
            {
                if (_cryptAlgorithm == value)
                    return;

                _cryptAlgorithm = value;
                OnPropertyChanged("CryptAlgorithm");
            }
        }

        private ViewModelItem<Int32> _hashAlgorithm;
        public ViewModelItem<Int32> HashAlgorithm
        {
            get { return _hashAlgorithm; }
            set
            {
                if (_hashAlgorithm == value)
                    return;

                _hashAlgorithm = value;
                OnPropertyChanged("HashAlgorithm");
            }
        }

        public ObservableCollection<string> KeyFilesItemsCollection
        {
            get { return _keyFilesItemsCollection; }
            set
            {
                if (_keyFilesItemsCollection == value)
                    return;

                _keyFilesItemsCollection = value;
                OnPropertyChanged("KeyFilesItemsCollection");
            }
        }

        #region BrowseCommand

        /// <summary>
        /// Static like the other saved_ fields, so the last saved path outlives this page instance
        /// and is shared by every instance in the process.
        /// </summary>
        private static string saved_ImagePath;
        private RelayCommand _browse;

        public ICommand BrowseCommand
        {
            get { return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute)); }
        }

        /// <summary>
        /// Opens a save dialog limited to *.tc, starting in the folder of the current ImagePath
        /// with its file name prefilled. FileInfo throws for a null, empty or malformed path; the
        /// catch then prefills NewTrueCrypt.tc with no initial folder. ImagePath changes only if
        /// the user confirms the dialog.
        /// </summary>
        private void Browse()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            string ext = ".tc";
            string filter = DTLocalization.GetString(64591) /*All supported types (*.tc)*/;
            filter += " (*" + ext + ")|*" + ext;
            sfd.Filter = filter;
            try
            {
                FileInfo fi = new FileInfo(ImagePath);
                if ((fi.Directory != null) && (fi.Directory.Exists))
                    sfd.InitialDirectory = fi.Directory.FullName;
                sfd.FileName = fi.Name;
            }
            catch (Exception)
            {
                sfd.FileName = "NewTrueCrypt.tc";
            }
     
            
            if (sfd.ShowDialog() == true)
                ImagePath = sfd.FileName;
        }

        private bool BrowseCanExecute()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Reads the engine's crypt info and lists hashes and ciphers by index, from 0 up to the
        /// reported count minus one, then preselects the first of each. The engine must report at
        /// least one of each, since index 0 is read unconditionally. The timer is only configured
        /// here; OnShowPage starts it.
        /// </summary>
        public CreateTrueCryptParamsVM(DTWizardBase wizard, ECryptFormat cryptFormat) : base(wizard)
        {
            this._cryptFormat = cryptFormat;
            _refreshTimer = new DispatcherTimer();
            _refreshTimer.Tick += (sender, args) => { OnPropertyChanged("NextIsEnabled"); };
            _refreshTimer.Interval = new TimeSpan(0, 0, 1);

            _keyFilesSupports = true;

            ICryptInfo cryptInfo;
            EngineHelper.DaemonEngine.GetCryptInfo(out cryptInfo);
            for (int i = 0; i < cryptInfo.HashesCount; i++)
            {
                int id;
                string name;
                cryptInfo.GetHashInfo(i, out id, out name);
                _hashAlgorithms.Add(new ViewModelItem<Int32>(name, id));
            }
            
            for (int i = 0; i < cryptInfo.EncriptionAlgorithmsCount; i++)
            {
                int id;
                string name;
                cryptInfo.GetEncriptionAlgorithmInfo(i, out id, out name);
                _cryptAlgorithms.Add(new ViewModelItem<Int32>(name, id));
            }

            // Backing fields are assigned directly, so no change notification fires during
            // construction.
            _cryptAlgorithm = _cryptAlgorithms[0];
            _hashAlgorithm = _hashAlgorithms[0];

            _selectedItems.CollectionChanged += (sender, args) => { OnPropertyChanged("CanRemoveItem"); };
        }

        /// <summary>
        /// Resets to defaults for a fresh start: an empty password pair, keyfiles off and empty,
        /// 1000 MB, NTFS and the format-specific label. The path is built in two steps: the chosen
        /// folder (custom or default) is joined to TCDefaultFileName, and the result is passed
        /// through CorrectPathAndGetUniqueFileName.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();

            Password = PasswordConfirm = "";
            KeyFilesEnable = false;
            RemoveAllKeyfileItems();

            ImagePath = Settings.IsCustomFoldersChecked ? Settings.TCCustomFolder : Settings.DefaultImagesFolder;
            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(ImagePath + TCDefaultFileName, false);
            Size = 1000;
            SizeMeasurement = SizeMeasurement.MB;
            FileSystem = HDDFS.NTFS;
            DriveLabel = TCDefaultLabel;

            ErrorText.TranslationId = 0;
        }

        /// <summary>
        /// Restores size, unit, file system and label from the static copies made by
        /// SaveFieldStates. The password and keyfiles are never restored and are always cleared.
        /// The path is not restored verbatim: only its folder is kept, combined with the default
        /// file name and made unique. If anything in that path step throws, ImagePath keeps
        /// whatever value it had.
        /// </summary>
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();

            Password = PasswordConfirm = "";
            KeyFilesEnable = false;
            RemoveAllKeyfileItems();

            Size = saved_Size;
            SizeMeasurement = saved_SizeMeasurement;
            FileSystem = saved_FileSystem;
            DriveLabel = saved_DriveLabel;

            try
            {
                var origPath = Path.GetDirectoryName(saved_ImagePath);
                ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(origPath + "\\" + TCDefaultFileName, true);
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Copies the current inputs into static fields, so the values carry into any later
        /// instance of this page. Password, cipher, hash and keyfile choices are not saved.
        /// </summary>
        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_Size = Size;
            saved_SizeMeasurement = SizeMeasurement;
            saved_FileSystem = FileSystem;
            saved_DriveLabel = DriveLabel;
            saved_ImagePath = ImagePath;
        }

        private static uint saved_Size;
        private static SizeMeasurement saved_SizeMeasurement;
        private static HDDFS saved_FileSystem;
        private static string saved_DriveLabel;
        /// <summary>
        /// Raises NextIsEnabled every second while the page is visible, so the Next button state is
        /// recomputed periodically and not only when a bound property changes.
        /// </summary>
        private DispatcherTimer _refreshTimer;

        /// <summary>
        /// Start and stop are paired with page visibility, so the timer does not tick for a hidden
        /// page.
        /// </summary>
        public override void OnShowPage()
        {
            _refreshTimer.Start();
            base.OnShowPage();
        }

        public override void OnHidePage()
        {
            _refreshTimer.Stop();
            base.OnHidePage();
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // When the wizard is neither unlocked nor fully unlocked, all checks below are skipped
            // and the move is allowed.
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            // Detects non-ASCII password characters. The UTF-8 bytes are re-encoded to ASCII with
            // an empty replacement, so each non-ASCII character is dropped. For "pässword" (8
            // chars) the ASCII result is "pssword" (7), which is shorter, so the page reports an
            // error. The password must not be null here; SetInitialValues and LoadFieldStates both
            // set it to an empty string.
            string containerPassword = Password;
            var passwordBytesRaw = Encoding.UTF8.GetBytes(containerPassword);
            var passwordBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("us-ascii", new EncoderReplacementFallback(String.Empty), new DecoderExceptionFallback()), passwordBytesRaw);
            var passwordLength = Encoding.ASCII.GetString(passwordBytes).Length;
            if (passwordLength < containerPassword.Length)
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = 6185; /*The password contains unicode characters*/
                return false;
            }

            // ValidateVHDLabel returns 0 for an acceptable label; any other value is a translation
            // id, which is shown directly as the error.
            var res = Validators.ValidateVHDLabel(DriveLabel);
            if (res != 0)
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = res;
                return false;
            }

            // Length limits depend on the file system and apply only when this is not the first
            // TrueCrypt page: more than 32 characters fails for NTFS and more than 11 for FAT32,
            // while other file systems get no limit here. A 12-character label passes on NTFS but
            // fails on FAT32.
            if (!IsTrueCryptFirstPage && (FileSystem == HDDFS.NTFS) && (DriveLabel.Count() > 32))
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = 8715; /*Label should be up to 32 characters*/
                return false;
            }

            if (!IsTrueCryptFirstPage && (FileSystem == HDDFS.FAT32) && (DriveLabel.Count() > 11))
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = 8716;
                return false;
            }

            // Only after all local checks pass does the base class run its own validation with the
            // caller's flags.
            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        /// <summary>
        /// Runs the license check and then the wizard's feature-state check; if the feature-state
        /// check returns false, the page does not advance.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!Wizard.CheckFeatureState())
                return false;

            return base.MoveNextPageCommandExecute();
        }

        /// <summary>
        /// Replaces the selection with the view's selected items. Each item is cast with as, so a
        /// non-string entry is stored as null. Every Clear and Add raises CanRemoveItem through the
        /// CollectionChanged handler.
        /// </summary>
        public void Select(IList selectedItems)
        {
            DeSelectAll();
            _selectedItems.Clear();
            foreach (var selectedItem in selectedItems)
                _selectedItems.Add(selectedItem as string);
        }

        public void DeSelectAll()
        {
            if (_selectedItems != null)
                _selectedItems.Clear();
        }

        private RelayCommand _removeCommand;
        public ICommand RemoveItemCommand
        {
            get
            {
                if (_removeCommand == null)
                    _removeCommand = new RelayCommand(() => RemoveItem(), () => CanRemoveItem);
                return _removeCommand;
            }
        }

        /// <summary>
        /// Iterates a copy of the selection, so changes to _selectedItems while keyfiles are
        /// removed cannot disturb the loop. Remove drops only the first matching entry for each
        /// selected item, so a duplicated keyfile loses one copy per selected occurrence.
        /// </summary>
        public void RemoveItem()
        {
            if (!CanRemoveItem)
                return;

            List<string> removedItems = new List<string>();
            removedItems.AddRange(_selectedItems);

            foreach (var removedItem in removedItems)
                KeyFilesItemsCollection.Remove(removedItem);
        }

        public bool CanRemoveItem
        {
            get { return _selectedItems != null && _selectedItems.Count != 0; }
        }

        private RelayCommand _removeAllCommand;

        public ICommand RemoveAllItemsCommand
        {
            get
            {
                if (_removeAllCommand == null)
                    _removeAllCommand = new RelayCommand(() => RemoveAllKeyfileItems(), () => CanRemoveItemAll);
                return _removeAllCommand;
            }
        }

        /// <summary>
        /// Clears only when there is something to clear, so an already empty list raises no reset
        /// notification.
        /// </summary>
        public void RemoveAllKeyfileItems()
        {
            if (KeyFilesItemsCollection.Count > 0)
                KeyFilesItemsCollection.Clear();
        }

        public bool CanRemoveItemAll
        {
            get { return KeyFilesItemsCollection.Count > 0; }
        }

        /// <summary>
        /// When true, CanMoveToNextPage skips the file-system label-length limits, and the derived
        /// page uses it to choose the Next button text.
        /// </summary>
        private bool _isTrueCryptFirstPage;
        public bool IsTrueCryptFirstPage
        {
            get { return _isTrueCryptFirstPage; }
            set
            {
                if (_isTrueCryptFirstPage == value)
                    return;

                _isTrueCryptFirstPage = value;
                OnPropertyChanged("IsTrueCryptFirstPage");
            }
        }
    }
}
