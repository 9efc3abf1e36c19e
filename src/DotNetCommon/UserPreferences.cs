/*
 * Holds the GUI's confirmation preferences as BooleanSetting properties, backed by integer values
 * in the engine's settings store under the "GuiNamespace" section. Load, run by the constructor
 * and by Reload, reads every key with a default and assigns it through the property setters, which
 * raise PropertyChanged. Save writes each field back under the same key, raises PreferencesSaved,
 * then broadcasts a registered window message to other applications; BaseMainWindow reloads when
 * it receives that message.
 */
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils.PreferencesUtils;
using System;
using System.Windows;

namespace DotNetCommon
{
    public class UserPreferences : NotifyPropertyChangedObject
    {
        public delegate void PreferencesSavedDelegate();

        /// <summary>
        /// BroadcastSystemMessage flags: skip the sending process, post the message instead of
        /// sending it so the call does not wait, and keep broadcasting past hung recipients. The
        /// BSM values pick applications on all desktops as recipients.
        /// </summary>
        private const uint BSF_IGNORECURRENTTASK = 0x00000002;
        private const uint BSF_POSTMESSAGE = 0x00000010;
        private const uint BSF_FORCEIFHUNG = 0x00000020;
        private const uint BSM_APPLICATIONS = 0x00000008;
        private const uint BSM_ALLDESKTOPS = 0x00000010;

        /// <summary>
        /// Settings store passed to the constructor. Load reads it and Save writes it.
        /// </summary>
        private EngineLib.ISettings settings;

        private BooleanSetting _confirmDeleteInvalidImages;
        private BooleanSetting _confirmUnmountAll;
        private BooleanSetting _confirmRemoveAll;
        private BooleanSetting _confirmExitGui;
        private BooleanSetting _confirmExitTray;
        private BooleanSetting _confirmDeleteImage;
        private BooleanSetting _confirmEnableBackupTasks;
        private BooleanSetting _confirmRemoveBackupTasks;
        private BooleanSetting _confirmStartBackupTasks;
        private BooleanSetting _confirmImageIsInUse;
        private BooleanSetting _unmountWithRemoveImage;

        public BooleanSetting UnmountWithRemoveImage
        {
            get => _unmountWithRemoveImage;
            // Every property setter follows this pattern: assigning an equal value does nothing,
            // otherwise the field changes and PropertyChanged fires with the property name. Load
            // assigns a new instance each time, so whether a reload raises events depends on how
            // BooleanSetting compares.
            set
            {
                if (_unmountWithRemoveImage == value)
                {
                    return;
                }

                _unmountWithRemoveImage = value;
                OnPropertyChanged("UnmountWithRemoveImage");
            }
        }
        public BooleanSetting ConfirmDeleteImage
        {
            get => _confirmDeleteImage;
            set
            {
                if (_confirmDeleteImage == value)
                {
                    return;
                }

                _confirmDeleteImage = value;
                OnPropertyChanged("ConfirmDeleteImage");
            }
        }
        public BooleanSetting ConfirmExitGui
        {
            get => _confirmExitGui;
            set
            {
                if (_confirmExitGui == value)
                {
                    return;
                }

                _confirmExitGui = value;
                OnPropertyChanged("ConfirmExitGui");
            }
        }
        public BooleanSetting ConfirmExitTray
        {
            get => _confirmExitTray;
            set
            {
                if (_confirmExitTray == value)
                {
                    return;
                }

                _confirmExitTray = value;
                OnPropertyChanged("ConfirmExitTray");
            }
        }
        public BooleanSetting ConfirmUnmountAll
        {
            get => _confirmUnmountAll;
            set
            {
                if (_confirmUnmountAll == value)
                {
                    return;
                }

                _confirmUnmountAll = value;
                OnPropertyChanged("ConfirmUnmountAll");
            }
        }
        public BooleanSetting ConfirmRemoveAll
        {
            get => _confirmRemoveAll;
            set
            {
                if (_confirmRemoveAll == value)
                {
                    return;
                }

                _confirmRemoveAll = value;
                OnPropertyChanged("ConfirmRemoveAll");
            }
        }
        public BooleanSetting ConfirmDeleteInvalidImages
        {
            get => _confirmDeleteInvalidImages;
            set
            {
                if (_confirmDeleteInvalidImages == value)
                {
                    return;
                }

                _confirmDeleteInvalidImages = value;
                OnPropertyChanged("ConfirmDeleteInvalidImages");
            }
        }
        public BooleanSetting ConfirmEnableBackupTasks
        {
            get => _confirmEnableBackupTasks;
            set
            {
                if (_confirmEnableBackupTasks == value)
                {
                    return;
                }

                _confirmEnableBackupTasks = value;
                OnPropertyChanged("ConfirmEnableBackupTasks");
            }
        }

        public BooleanSetting ConfirmRemoveBackupTasks
        {
            get => _confirmRemoveBackupTasks;
            set
            {
                if (_confirmRemoveBackupTasks == value)
                {
                    return;
                }
                _confirmRemoveBackupTasks = value;
                OnPropertyChanged("ConfirmRemoveBackupTasks");
            }
        }

        public BooleanSetting ConfirmStartBackupTasks
        {
            get => _confirmStartBackupTasks;
            set
            {
                if (_confirmStartBackupTasks == value)
                {
                    return;
                }
                _confirmStartBackupTasks = value;
                OnPropertyChanged("ConfirmStartBackupTasks");
            }
        }

        public BooleanSetting ConfirmImageIsInUse
        {
            get => _confirmImageIsInUse;
            set
            {
                if (_confirmImageIsInUse == value)
                {
                    return;
                }
                _confirmImageIsInUse = value;
                OnPropertyChanged("ConfirmImageIsInUse");
            }
        }

        /// <summary>
        /// Raised synchronously by Save after all keys are written and before the broadcast.
        /// </summary>
        public event PreferencesSavedDelegate PreferencesSaved;

        /// <summary>
        /// Values are loaded right away, so the store must be ready before construction.
        /// </summary>
        public UserPreferences(EngineLib.ISettings sett)
        {
            settings = sett;
            Load();
        }

        private void Load()
        {
            // Convert.ToBoolean maps 0 to false and any other integer to true. An absent key
            // yields the default, which is 1 for every key except ConfirmExit.
            ConfirmDeleteInvalidImages = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmDeleteInvalidImages", "GuiNamespace", 1)));
            ConfirmDeleteImage = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmDeleteImage", "GuiNamespace", 1)));
            ConfirmEnableBackupTasks = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmEnableBackupTasks", "GuiNamespace", 1)));
            ConfirmRemoveBackupTasks = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmRemoveBackupTasks", "GuiNamespace", 1)));
            ConfirmStartBackupTasks = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmStartBackupTasks", "GuiNamespace", 1)));
            // Some stored keys differ from the property names: AskImageInUse, AskRemoveVD and
            // AskRemoveAllVD feed ConfirmImageIsInUse, ConfirmUnmountAll and ConfirmRemoveAll.
            ConfirmImageIsInUse = new BooleanSetting(Convert.ToBoolean(settings.GetInt("AskImageInUse", "GuiNamespace", 1)));
            ConfirmUnmountAll = new BooleanSetting(Convert.ToBoolean(settings.GetInt("AskRemoveVD", "GuiNamespace", 1)));
            ConfirmRemoveAll = new BooleanSetting(Convert.ToBoolean(settings.GetInt("AskRemoveAllVD", "GuiNamespace", 1)));
            // ConfirmExit defaults to 0, so the exit question in BaseMainWindow.WindowClosing
            // stays off until it is enabled.
            ConfirmExitGui = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmExit", "GuiNamespace", 0)));
            ConfirmExitTray = new BooleanSetting(Convert.ToBoolean(settings.GetInt("ConfirmExitTray", "GuiNamespace", 1)));
            UnmountWithRemoveImage = new BooleanSetting(Convert.ToBoolean(settings.GetInt("UnmountWithRemoveImage", "GuiNamespace", 1)));
        }

        /// <summary>
        /// Rereads the store and replaces every property. BaseMainWindow calls it through
        /// UserPreferencesManager when the preferences-changed message arrives.
        /// </summary>
        public void Reload()
        {
            Load();
        }

        public void Save()
        {
            // The keys mirror Load one for one. Changing a key here without changing it in Load
            // breaks the round trip.
            settings.SetInt("ConfirmDeleteInvalidImages", "GuiNamespace", Convert.ToInt32(_confirmDeleteInvalidImages));
            settings.SetInt("ConfirmDeleteImage", "GuiNamespace", Convert.ToInt32(_confirmDeleteImage));
            settings.SetInt("ConfirmEnableBackupTasks", "GuiNamespace", Convert.ToInt32(_confirmEnableBackupTasks));
            settings.SetInt("ConfirmRemoveBackupTasks", "GuiNamespace", Convert.ToInt32(_confirmRemoveBackupTasks));
            settings.SetInt("ConfirmStartBackupTasks", "GuiNamespace", Convert.ToInt32(_confirmStartBackupTasks));
            settings.SetInt("AskImageInUse", "GuiNamespace", Convert.ToInt32(_confirmImageIsInUse));
            settings.SetInt("AskRemoveVD", "GuiNamespace", Convert.ToInt32(_confirmUnmountAll));
            settings.SetInt("AskRemoveAllVD", "GuiNamespace", Convert.ToInt32(_confirmRemoveAll));
            settings.SetInt("ConfirmExit", "GuiNamespace", Convert.ToInt32(_confirmExitGui));
            settings.SetInt("ConfirmExitTray", "GuiNamespace", Convert.ToInt32(_confirmExitTray));
            settings.SetInt("UnmountWithRemoveImage", "GuiNamespace", Convert.ToInt32(_unmountWithRemoveImage));

            PreferencesSaved?.Invoke();

            // Registering the same string as BaseMainWindow's PreferencesChangedMessage gives the
            // same message id in every process, which is how receivers recognise it.
            var userPrefsChangedMsg = BaseApp.RegisterWindowMessage("{1abc3c99-6548-400e-94bb-96c72e4e4f3d}");
            // Passed by reference because BroadcastSystemMessage can update it with the recipients
            // actually reached.
            uint recipients = BSM_APPLICATIONS | BSM_ALLDESKTOPS;
            // BSF_IGNORECURRENTTASK keeps this process from receiving its own broadcast, so it
            // does not reload what it just wrote. wParam and lParam are both zero.
            BaseApp.BroadcastSystemMessage(
                BSF_IGNORECURRENTTASK | BSF_POSTMESSAGE | BSF_FORCEIFHUNG,
                ref recipients,
                userPrefsChangedMsg,
                0,
                0);
        }
    }
}
