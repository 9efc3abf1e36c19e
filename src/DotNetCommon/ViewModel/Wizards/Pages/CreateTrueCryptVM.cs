/*
 * Specializes the parameters page into the page that creates the container file, adding
 * format-dependent texts, Next-button text, and path, size and password validation.
 * CanMoveToNextPage runs the shared WizardPageValidations checks before the base page's own
 * checks. MoveNextPageCommandExecute fixes the file extension and creates the file before letting
 * the wizard advance. A one-second timer of its own re-raises NextIsEnabled while the page is
 * shown.
 */
#region  Imports

using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using ElriNex;
using DotNetCommon.ViewModel.Wizards.Base;
using System;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;
using System.Windows.Threading;

#endregion

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class CreateTrueCryptVM : CreateTrueCryptParamsVM
    {
        private ECryptFormat _cryptFormat;

        /// <summary>
        /// Only ecfTrueCrypt gives "tc"; every other format gives "hc".
        /// </summary>
        private string Extension
        {
            get
            {
                return  _cryptFormat == ECryptFormat.ecfTrueCrypt ? "tc" : "hc";
            }
        }

        /// <summary>
        /// Looked up on each get, so the LanguageChanged handler in the constructor only has to
        /// raise change notifications for the text to follow the current language.
        /// </summary>
        public string WizardDescription
        {
            get
            {
                return DTLocalization.GetString(_cryptFormat == ECryptFormat.ecfTrueCrypt ? 8963 : 6691);
            }
        }

        public string WizardRestriction
        {
            get
            {
                return DTLocalization.GetString(_cryptFormat == ECryptFormat.ecfTrueCrypt ? 8964 : 6692);
            }
        }

        public CreateTrueCryptVM(DTWizardBase wizard, ECryptFormat cryptFormat) : base(wizard, cryptFormat)
        {
            _cryptFormat = cryptFormat;
            _refreshTimer = new DispatcherTimer();
            _refreshTimer.Tick += (sender, args) => { OnPropertyChanged("NextIsEnabled"); };
            _refreshTimer.Interval = new TimeSpan(0, 0, 1);

            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                OnPropertyChanged("WizardDescription");
                OnPropertyChanged("WizardRestriction");
            };
        }

        private DispatcherTimer _refreshTimer;

        public override void OnShowPage()
        {
            SetNextButtonText();
            _refreshTimer.Start();
            base.OnShowPage();
        }

        public override void OnHidePage()
        {
            _refreshTimer.Stop();
            base.OnHidePage();
        }

        /// <summary>
        /// Picks the Next label in priority order: a locked wizard always gets 9120, then any
        /// forced id other than -1, then the first-page or later-page id depending on
        /// IsTrueCryptFirstPage.
        /// </summary>
        public override void SetNextButtonText()
        {
            if (!Wizard.IsWizardUnlocked)
            {
                _nextButtonText.TranslationId = 9120; /*Show encrypted container*/
                return;
            }
            if (ForcedNextButtonTranslationId != -1)
            {
                _nextButtonText.TranslationId = ForcedNextButtonTranslationId;
                return;
            }
            _nextButtonText.TranslationId = IsTrueCryptFirstPage ? 8459 : 8479;
        }

        /// <summary>
        /// Validation order is path, then size, then password, stopping at the first failure; the
        /// base page's ASCII-password and label checks run only if all three pass.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            if (!WizardPageValidations.IsPathParamsValid(this))
                return false;

            if (!WizardPageValidations.IsVHDSizeValid(this, true))
                return false;

            if (!WizardPageValidations.IsPasswordParamsTCValid(this))
                return false;

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(EngineLib.TCheckType.Regular);
            if (!Wizard.CheckFeatureState())
                return false;

            // The extension is forced before the file is created, and if creating the folder and
            // file fails, the wizard does not advance. Afterwards CorrectPathAndGetUniqueFileName
            // is applied to the path again, with the extension re-applied.
            ImagePath = EngineHelper.AddChangeExtension(ImagePath, Extension);

            if (!DSUtils.TryCreateFolderAndFile(ImagePath, true))
                return false;
            ImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(
                EngineHelper.AddChangeExtension(ImagePath, Extension), false);

            return base.MoveNextPageCommandExecute();
        }
    }
}
