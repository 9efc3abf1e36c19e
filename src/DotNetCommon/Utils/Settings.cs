/*
 * Holds the registry value names, namespace paths and folder defaults that settings code reads and
 * writes, plus a few helpers built on them. Most members are string constants passed to
 * RegistryHelper as a name, together with a namespace path. The folder properties read custom
 * folder entries and fall back to an images directory under the shared documents folder, which is
 * created on demand. A separate group opens the per-user product key under HKEY_CURRENT_USER
 * directly through Microsoft.Win32 and writes the run-wizard flag there.
 * ImportCustomFoldersSettingsFromPreviousVersions copies older folder entries into the custom
 * folders namespace.
 */
using System;
using System.Windows;
using System.Text;
using System.IO;
using Microsoft.Win32;
using JalraLia.NET.Common.Utils;
using System.Security.Cryptography;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Static only, so every constant and field is shared across the whole process.
    /// </summary>
    public static class Settings
    {
        public const string FIRST_START_INITIALIZED_VERSION = "FirstStartInitializedVersion";

        /// <summary>
        /// Namespace paths are backslash-separated strings, passed as the first argument to
        /// RegistryHelper. The value names grouped after each namespace are the second argument.
        /// </summary>
        public const string NAMESPACE_CONNECTION = @"Config\ConnectionSettings";

        public const string CONFIG_PROXY_USE = "ProxyUse";
        public const string CONFIG_PROXY_USER = "ProxyUser";
        public const string CONFIG_PROXY_HOST = "ProxyHost";
        public const string CONFIG_PROXY_PORT = "ProxyPort";
        public const string CONFIG_PROXY_USE_AUTH = "PortUseAuth";
        public const string CONFIG_PROXY_PASSWORD = "ProxyEncryptedPassword";
        public const string ACTIVATE_VIA_LS = "LSActivation";
        public const string LS_SERVER_PORT = "LSPort";
        public const string LS_SERVER_ADDR = "LSAddr";

        public const string INI_FILE_NAMESPACE = "Ini";

        public const string NAMESPACE_MAIL = @"Config\MailSettings";
        public const string CONFIG_MAIL_SERVER = "MailSmtpServerAddress";
        public const string CONFIG_MAIL_PORT = "MailPort";
        public const string CONFIG_MAIL_SENDER = "MailSender";
        public const string CONFIG_MAIL_USER = "MailUser";
        public const string CONFIG_MAIL_PASSWORD = "MailEncryptedPassword";
        public const string CONFIG_MAIL_CONNECTION_TYPE = "MailConnectionType";
        public const string CONFIG_MAIL_SMTP_AUTH = "MailSmtpAuth";
        public const string CONFIG_MAIL_RECEPIENTS = "MailRecepients";

        /// <summary>
        /// This namespace holds the enabled flag and four folder entries. GetCustomFolder reads the
        /// entries and the import method below writes them.
        /// </summary>
        public const string NAMESPACE_CUSTOM_FOLDERS = @"Config\CustomFolders";
        public const string CONFIG_CUSTOM_FOLDER_ENABLED = "CustomFoldersEnabled";
        public const string CONFIG_CUSTOM_FOLDER_IMAGES = "Images";
        public const string CONFIG_CUSTOM_FOLDER_VHD = "VHD";
        public const string CONFIG_CUSTOM_FOLDER_TC = "TC";
        public const string CONFIG_CUSTOM_FOLDER_VIRTUAL_BURNER = "VirtualBurner";

        public const string CONFIG_SHELL_EXTENSIONS_MOUNT = "ShellMount";
        public const string CONFIG_SHELL_EXTENSIONS_MOUNTTC = "ShellMountTC";
        public const string CONFIG_SHELL_EXTENSIONS_EDITBURN = "ShellEditBurn";
        public const string CONFIG_SHELL_EXTENSIONS_DEVICES = "ShellDevices";
        public const string CONFIG_SHELL_EXTENSIONS_CATCH = "ShellExtensionsCatch";
        public const string CONFIG_SHELL_EXTENSIONS_CATCH_WAS_SET = "ShellExtensionsCatchWasSet";
        public const string CONFIG_SHOW_CATCH_NAMESPACE = "CatchNamespace";

        /// <summary>
        /// These use the same strings as the matching CONFIG_CUSTOM_FOLDER_* names.
        /// </summary>
        public const string LAST_FOLDER_IMAGES = "Images";
        public const string LAST_FOLDER_VHD = "VHD";
        public const string LAST_FOLDER_TC = "TC";
        public const string LAST_FOLDER_VIRTUAL_BURNER = "VirtualBurner";
        public static bool IsCustomFoldersChecked
        {
            get
            {
                // A missing entry reads as false. False also stays in place when the import method
                // finds nothing to copy.
                return RegistryHelper.GetBool(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_ENABLED, false);
            }
        }

        /// <summary>
        /// DefaultImagesFolder appends this folder name to the shared documents path.
        /// </summary>
        public const string DT_IMAGES = "Daemon Tools Images";

        public const string SAVE_VHD_FOLDER = "SaveVHDFolder";
        public const string VHD_SIZE = "VHDSize";
        public const string VHD_TD = "HDDTD";
        public const string VHD_FS = "HDDFS";
        public const string VHD_LABEL = "VHDLabel";
        public const string VHD_FORMAT_ENABLED = "VHDFormatEnabled";
        public const string VHD_DYNAMIC_STATE = "VHDDynamicState";
        public const string VHD_SIZE_MEASURE = "VHDSizeMeasure";
        public const string VHD_MOUNT_AFTER_CREATION = "VHDMountAfterCreation";
        public const string VHD_MOUNT_AS_REMOVABLE_STORAGE = "MountAsRemovable";

        public const string SAVE_TC_FOLDER = "SaveTCFolder";
        public const string TC_SIZE = "TCSize";
        public const string TC_TD = "HDDTD";
        public const string TC_FS = "TCHDDFS";
        public const string TC_LABEL = "TCLabel";
        public const string TC_FORMAT_ENABLED = "TCFormatEnabled";
        public const string TC_DYNAMIC_STATE = "TCDynamicState";
        public const string TC_SIZE_MEASURE = "TCSizeMeasure";
        public const string TC_MOUNT_AFTER_CREATION = "TCMountAfterCreation";
        public const string TC_MOUNT_AS_REMOVABLE_STORAGE = "TCMountAsRemovable";

        public const string RAM_FS = "RAMFS";
        public const string RAM_LABEL = "RAMLabel";

        public const string DEVICE_CURRENT = "CurrentDevice";
        public const string ADVANCED_EMULATION_UI = "AdvancedEmulationUI";
        public const string ISCSI_CONFIG = "ISCSIConfig";
        public const string ISCSI_SERVER = "ISCSIServer";
        public const string BURN_IMAGE_FINALIZE = "BurnImageFinalize";
        public const string SAVE_WRITABLE_ROM_FOLDER = "SaveWritableROMFolder";
        public const string SAVE_IMAGE_FOLDER = "SaveImageFolder";

        public const string MAKE_DISC_COMPRESS = "MakeCompress";
        public const string MAKE_DISC_IMAGE_TYPE = "MakeImageType";
        public const string MAKE_DISC_DELETE_ON_FAIL = "MakeDeleteOnFail";
        public const string MAKE_DISC_SPLIT = "MakeSplit";
        public const string MAKE_DISC_SPLIT_SIZE = "MakeSplitSize";
        public const string MAKE_DISC_ADD_TO_IC = "MakeAddToIC";
        public const string MAKE_DISC_LOCK_MEDIA = "MakeLockMedia";
        public const string MAKE_DISC_OPEN_EXCLUSIVE = "MakeOpenExclusive";
        public const string MAKE_DISC_NUMBER_OF_RETRIES = "MakeNumberOfRetries";
        public const string MAKE_DISC_IGNORE_BAD = "MakeIgnoreBad";

        public const string EDIT_IMAGE_SAVE_FOLDER = "SaveEditFolder";
        public const string EDIT_IMAGE_COMPRESS = "EditCompress";
        public const string EDIT_IMAGE_SPLIT = "EditSplit";
        public const string EDIT_IMAGE_SPLIT_SIZE = "EditSplitSize";
        public const string EDIT_IMAGE_ADD_TO_IC = "EditAddToIc";
        public const string EDIT_IMAGE_MODE = "EditImageMode";
        public const string EDIT_IMAGE_FS = "EditImageMode";

        public const string CONVERT_IMAGE_SAVE_FOLDER = "ConvertSaveFolder";
        public const string CONVERT_IMAGE_SPLIT = "ConvertSplit";
        public const string CONVERT_IMAGE_SPLIT_SIZE = "ConvertSplitSize";

        public const string SKIP_VERSION = "SkipVersion";
        public const string BOOTABLE_FLASH_WRITE_MBR = "BootableFlashWriteMBR";
        public const string IMAGE_CATALOG_LIST_VIEW_MODE = "ICListViewMode";
        public const string CNT_ATTEMPTS_TOCONNECT_FOR_ISCSIITEM = "CntAttemptsToConnectForISCSIItem";
        public const string GUI_IS_DT10_FTFT_LOADED = "IsFTFTLoaded";
        public const string APP_FIRST_RUN = "ApplicationFirstRun";
        public const string OFFER_DATE = "OfferDate";
        public const string OFFER_PRODUCT_VERSION = "OfferProductVersion";
        public const string CATCH_ANNOUNCEMENT = "CatchAnnouncement";
        public const string COMMAND_LINE_PATHS = "PathsForImage";
        public const string COMMAND_LINE_ADD_ARG = "CommandLineAddArg";

        /// <summary>
        /// Every read checks the file system again and may create the directory, so this property
        /// costs more than a plain field.
        /// </summary>
        public static string DefaultImagesFolder
        {
            get
            {
                string defaultImagesFolder;

                try
                {
                    // For example, if the shared documents folder is C:\Users\Public\Documents,
                    // the result is that path, a backslash, DT_IMAGES and a trailing backslash.
                    defaultImagesFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\" + DT_IMAGES + @"\";
                    // The folder is created before it is returned, so callers can write to the
                    // path straight away.
                    if (!Directory.Exists(defaultImagesFolder))
                    {
                        Directory.CreateDirectory(defaultImagesFolder);
                    }
                }
                catch (Exception)
                {
                    // Any failure, such as the path lookup, permissions or I/O, becomes an empty
                    // string instead of an exception. Callers and GetCustomFolder must therefore
                    // accept an empty folder.
                    defaultImagesFolder = "";
                }

                return defaultImagesFolder;
            }
        }

        public static string ImagesCustomFolder
        {
            get
            {
                return GetCustomFolder(CONFIG_CUSTOM_FOLDER_IMAGES);
            }
        }

        public static string VHDCustomFolder
        {
            get
            {
                return GetCustomFolder(CONFIG_CUSTOM_FOLDER_VHD);
            }
        }

        public static string TCCustomFolder
        {
            get
            {
                return GetCustomFolder(CONFIG_CUSTOM_FOLDER_TC);
            }
        }

        public static string VirtualBurnerCustomFolder
        {
            get
            {
                return GetCustomFolder(CONFIG_CUSTOM_FOLDER_VIRTUAL_BURNER);
            }
        }

        /// <summary>
        /// Reads one entry from the custom folders namespace, using DefaultImagesFolder when the
        /// entry is missing. A non-empty result is then given a trailing backslash.
        /// </summary>
        private static string GetCustomFolder(string customFolderRegistryEntryName)
        {
            string folder = RegistryHelper.GetString(NAMESPACE_CUSTOM_FOLDERS, customFolderRegistryEntryName, DefaultImagesFolder, false);
            // An empty string is returned unchanged. This check also keeps the index below from
            // reaching -1.
            if (!string.IsNullOrEmpty(folder))
            {
                // For example, D:\Images becomes D:\Images\, while D:\Images\ is returned as it
                // is.
                folder = folder[folder.Length - 1] == '\\' ? folder : folder + @"\";
            }

            return folder;
        }

        /// <summary>
        /// Moves older per-kind folder entries from GuiNamespace into the custom folders namespace.
        /// It writes only when at least one old entry differs from the default.
        /// </summary>
        public static void ImportCustomFoldersSettingsFromPreviousVersions()
        {
            // DefaultImagesFolder is the fallback here, so a missing old entry compares equal to
            // the default in the check below.
            string imageFolder = RegistryHelper.GetString("GuiNamespace", SAVE_IMAGE_FOLDER, DefaultImagesFolder, false);
            string vhdFolder = RegistryHelper.GetString("GuiNamespace", SAVE_VHD_FOLDER, DefaultImagesFolder, false);
            string tcFolder = RegistryHelper.GetString("GuiNamespace", SAVE_TC_FOLDER, DefaultImagesFolder, false);
            string writableRomFolder = RegistryHelper.GetString("GuiNamespace", SAVE_WRITABLE_ROM_FOLDER, DefaultImagesFolder, false);

            // A single non-default folder is enough. For example, if only the VHD folder is
            // D:\VHD, custom folders are enabled and all four values are copied, with the other
            // three holding the default path.
            bool wasDataSaved = ((imageFolder != DefaultImagesFolder) ||
                                 (vhdFolder != DefaultImagesFolder) ||
                                 (tcFolder != DefaultImagesFolder) ||
                                 (writableRomFolder != DefaultImagesFolder));

            if (wasDataSaved)
            {
                RegistryHelper.SetValue(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_ENABLED, true);
                RegistryHelper.SetString(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_IMAGES, imageFolder);
                RegistryHelper.SetString(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_VHD, vhdFolder);
                RegistryHelper.SetString(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_TC, tcFolder);
                // The old writable ROM folder becomes the virtual burner custom folder.
                RegistryHelper.SetString(NAMESPACE_CUSTOM_FOLDERS, CONFIG_CUSTOM_FOLDER_VIRTUAL_BURNER, writableRomFolder);
            }
        }

        #region Registry
        /// <summary>
        /// These are mutable static fields, not constants. Assigning any of them changes every key
        /// path that the methods below build afterwards.
        /// </summary>
        public static string RUN_WIZARD_VALUE_NAME = "Run Wizard";
        public static string REGISTRY_KEY_SETTINGS_ROOT = "Software";
        public static string COMPANY_NAME = "JalraLia";

        /// <summary>
        /// With the defaults, the result is "Software", a backslash and COMPANY_NAME, as a path
        /// relative to the hive the caller opens.
        /// </summary>
        public static string RegistryKeySettingsCompany()
        {
            return REGISTRY_KEY_SETTINGS_ROOT + "\\" + COMPANY_NAME;
        }

        /// <summary>
        /// Appends the product subkey to the company path. OpenProductSettingsKey opens the result
        /// under HKEY_CURRENT_USER.
        /// </summary>
        public static string RegistryKeySettingsProduct()
        {
            return RegistryKeySettingsCompany() + "\\DAEMON Tools Lite";
        }

        /// <summary>
        /// Returns the product key, opened writable under HKEY_CURRENT_USER, and creates the
        /// company and product keys when they are missing. It returns null when neither path
        /// succeeds. The caller owns the returned key and must close it, as SetRunWizard does.
        /// </summary>
        public static RegistryKey OpenProductSettingsKey()
        {
            RegistryKey rootHKCU = Registry.CurrentUser;
            RegistryKey keyProductSettings;
            keyProductSettings = rootHKCU.OpenSubKey(RegistryKeySettingsProduct(), true);
            //  if key hasn't been created (or error happened) than try to create new key
            if (keyProductSettings == null)
            {
                // The company key is checked first to decide whether it must be created before the
                // product key.
                keyProductSettings = rootHKCU.OpenSubKey(RegistryKeySettingsCompany(), true);
                //  if key hasn't been created (or error happened) than try to create new key
                if (keyProductSettings == null)
                {
                    keyProductSettings = rootHKCU.OpenSubKey(REGISTRY_KEY_SETTINGS_ROOT, true);
                    // CreateSubKey opens the key when it already exists, so it also works when
                    // only the last part of the path is missing.
                    keyProductSettings = rootHKCU.CreateSubKey(RegistryKeySettingsCompany());
                }
                if (keyProductSettings != null)
                {
                    // This is reached only when a company key reference is available. The product
                    // key then replaces that reference as the return value.
                    keyProductSettings = rootHKCU.CreateSubKey(RegistryKeySettingsProduct());
                }
            }
            return keyProductSettings;
        }

        /// <summary>
        /// Enable or disable first run wizard
        /// (set RegistryKeySettingsProduct() key "Run Wizard" = "1" or "0")
        /// </summary>
        /// <param name="enable"> true - set first run wizard, false - unset </param>
        public static void SetRunWizard(bool enable)
        {
            RegistryKey keyProductSettings = null;
            // A null key means the settings key could not be opened or created. The flag is then
            // not written, and no error is reported.
            if ((keyProductSettings = OpenProductSettingsKey()) != null)
            {
                char tag = (enable ? '1' : '0');
                // A char is not a native registry type, so RegistryKey.SetValue stores its string
                // form, giving a string value of "1" or "0".
                keyProductSettings.SetValue(RUN_WIZARD_VALUE_NAME, tag);
                // The key returned by OpenProductSettingsKey is closed here because this method
                // owns it.
                keyProductSettings.Close();
            }
        }
        #endregion Registry

        /// <summary>
        /// These are two 32-byte arrays. Readonly fixes only the array reference, so any code with
        /// access can still change the elements.
        /// </summary>
        public static readonly byte[] CRYPT_KEY = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        public static readonly byte[] MAIL_CRYPT_KEY = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        #region Backup tasks

        /// <summary>
        /// Each backup task value name is the same string as its constant name.
        /// </summary>
        public const string BACKUP_TASK_NAME = "BACKUP_TASK_NAME";
        public const string BACKUP_TASK_OVERWRITE_CHANGES = "BACKUP_TASK_OVERWRITE_CHANGES";
        public const string BACKUP_TASK_MIRROR_DELETIONS = "BACKUP_TASK_MIRROR_DELETIONS";
        public const string BACKUP_TASK_START_AFTER_SAVE = "BACKUP_TASK_START_AFTER_SAVE";
        public const string BACKUP_TASK_SET_MAIL_PARAMETERS = "BACKUP_TASK_SET_MAIL_PARAMETERS";
        public const string BACKUP_TASK_BACKUP_PERIOD = "BACKUP_TASK_BACKUP_PERIOD";
        public const string BACKUP_TASK_MAIL_ON_START = "BACKUP_TASK_MAIL_ON_START";
        public const string BACKUP_TASK_MAIL_ON_SUCCESS = "BACKUP_TASK_MAIL_ON_SUCCESS";
        public const string BACKUP_TASK_MAIL_ON_FAILED = "BACKUP_TASK_MAIL_ON_FAILED";
        public const string BACKUP_TASK_MAIL_RECEPIENTS = "BACKUP_TASK_MAIL_RECEPIENTS";

        public const string REMOVE_INSTALLER_PATH = "RemoveInstallerPath";

        #endregion //Backup tasks

    }
}
