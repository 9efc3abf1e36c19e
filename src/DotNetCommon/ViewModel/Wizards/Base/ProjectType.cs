/*
 * Numbers each wizard flow the program can start, from burning and grabbing images through drives,
 * backups and preference pages to the image catalog and editor. Every member has an explicit
 * value, so reordering members does not change any number that is stored or compared.
 */
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using EngineLib;


namespace DotNetCommon.ViewModel.Wizards.Base
{
    public enum ProjectType
    {
        BurnImage = 0,
        GrabImage = 1,
        CopyDisc = 2,
        EraseDisc = 3,
        CreateVHD = 4,
        ConvertImage = 5,
        BurnData = 6,
        WriteProtectedData = 7,
        BurnAudio = 8,
        AdvancedMountVhd = 9,
        AdvancedMountEmuType = 10,
        CreateRAMDisc = 11,
        WriteImageUSB = 12,
        CreateTrueCryptImage = 13,
        CreateVeraCryptImage = 14,
        WritableROM = 15,
        CreateDataImage = 16,
        CreateAudioImage = 17,
        EditDataImage = 18,
        EditAudioImage = 19,
        ScanThisPC = 20,
        AddDrive = 21,
        Backup = 22,
        EditBackup = 23,
        CatchSettings = 24,
        GrabFormatUSB = 25,
        BackupTasksList = 26,

        #region preferences page types
        /// <summary>
        /// The preference page kinds form one unbroken run from 27 to 33, between BackupTasksList
        /// at 26 and ImageCatalog at 34.
        /// </summary>
        PreferencesGeneral = 27,
        PreferencesIntegration = 28,
        PreferencesConfirmation = 29,
        PreferencesCustomFolders = 30,
        PreferencesConnection = 31,
        PreferencesMail = 32,
        PreferencesCatch = 33,
        #endregion
        ImageCatalog = 34,
        /// <summary>
        /// The image editor's start: create a new image or edit an existing one.
        /// </summary>
        EditImage = 35
    }
}
