/*
 * Holds image-making choices and lists them as label/value rows. These cover format, compression,
 * path, splitting, media locking, exclusive device access, retries and bad-block handling. The
 * split-size row appears only when splitting is on.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Collections.Generic;
using System.Text;


namespace DotNetCommon.ViewModel.Wizards.Pages.Preferences
{
	[Serializable]
	class MakeDiscImagePreferences : IWizardPreferences
    {
        public int SubChanelMode = 0;
        public int DeleteOnFailure = 0;
        /// <summary>
        /// The int fields shown as flags display No for zero and Yes for any other value.
        /// </summary>
        public int CompressImage = 0;
        public int LockMedia = 0;
        public int OpenDeviceExclusive = 0;
        public int NumberOfRetries;
        public uint SplitSize = 0;
        public bool IsSplitFile = false;
        public bool IgnoreBadBlocks = false;
        public int IgnoreBadBlocksType = 0;
        public string ImagePath;
        public MakeDiscImageAdvancedParamsVM.ImageType ImageType;


        public List<UIPreference> GetUIPreferences()
        {
            var preferences = new List<UIPreference>();

            preferences.Add(new UIPreference(DTLocalization.GetString(4159), ImageType.ToString()));
            preferences.Add(new UIPreference(DTLocalization.GetString(9108), CompressImage == 0 ? false : true));
            preferences.Add(new UIPreference(DTLocalization.GetString(9106), ImagePath));
            preferences.Add(new UIPreference(DTLocalization.GetString(9107), IsSplitFile));
            if (IsSplitFile)
            {
                preferences.Add(new UIPreference(DTLocalization.GetString(5201), (int)SplitSize));
            }
            preferences.Add(new UIPreference(DTLocalization.GetString(5187), LockMedia == 0 ? false : true));
            preferences.Add(new UIPreference(DTLocalization.GetString(5188), OpenDeviceExclusive == 0? false : true));            
            // Retries are shown as the plain number through the int overload.
            preferences.Add(new UIPreference(DTLocalization.GetString(9112), NumberOfRetries));            
            // The bad-block row merges flag and type. When off it shows No. When on it shows one
            // localized string for IgnoreBadBlocksType 0 and another for any other value.
            preferences.Add(new UIPreference(DTLocalization.GetString(9110), IgnoreBadBlocks, IgnoreBadBlocksType));


            return preferences;
        }


    }
}
