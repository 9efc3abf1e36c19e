/*
 * Builds an audio CD image through a wizard that either creates a new image or edits an existing
 * one, depending on the constructor flag. CreatePages sets up the audio track page, links the
 * advanced-options model to it, and adds a progress page. When the user presses Next onto the
 * progress page, OnShowPage gathers the track list, CD-Text and options into save parameters and
 * hands them to the engine's media manager. A finished notification subscribed in the constructor
 * can then register the written image in the image catalog. The mode flag must not change, because
 * Destroy unsubscribes from the same event the constructor picked.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.IO;

namespace DotNetCommon.ViewModel.Wizards
{
    public class CreateAudioImageWizard : DTWizardBase
    {
        /// <summary>
        /// Track list page model. It is also the page whose LinkedViewModelVM holds the
        /// advanced-options model, which is how SetEditImage reaches those options.
        /// </summary>
        internal AudioProjectVM _audioProjectVM;
        private EditImageAdvancedOptionsVM _editImageAdvancedOptionsVM;      
        private ProgressPageVM _progressPageVM;

        /// <summary>
        /// Kept from the last save request so the finished handler can read back the output file
        /// name. It stays null until a save has started, and the handler checks for that.
        /// </summary>
        private ISaveImageParameters saveImageParameters;

        private bool isEditMode;

        /// <summary>
        /// The project type and the finished event are both chosen from the same flag, and Destroy
        /// must pick the same event to undo the subscription.
        /// </summary>
        public CreateAudioImageWizard(DTWizardHostBase wizardModel, bool _isEditMode = false) : base(wizardModel, _isEditMode ? ProjectType.EditAudioImage : ProjectType.CreateAudioImage)
        {
            isEditMode = _isEditMode;
            if (isEditMode)
                EventAggregator.OnEditAudioImageFinished += OnCreateEditAudioImageFinished;
            else
                EventAggregator.OnCreateAudioImageFinished += OnCreateEditAudioImageFinished;
        }

        public override void Destroy()
        {
            base.Destroy();

            if (isEditMode)
                EventAggregator.OnEditAudioImageFinished -= OnCreateEditAudioImageFinished;
            else
                EventAggregator.OnCreateAudioImageFinished -= OnCreateEditAudioImageFinished;
        }

        /// <summary>
        /// Loads an existing image for editing. It casts the current page's linked model, so
        /// CreatePages must have run and the current page must be the audio project page. A null,
        /// empty or missing path changes nothing.
        /// </summary>
        public void SetEditImage(string imagePath)
        {
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                StringCollection isoList = new StringCollection() { imagePath };

                // Clearing first makes the given image the only entry, added at index 0.
                _audioProjectVM.Clear();
                _audioProjectVM.AddFiles(0, isoList);

                EditImageAdvancedOptionsVM advancedOptionsVM = (EditImageAdvancedOptionsVM)CurrentPage.Model.LinkedViewModelVM;
                // The output path is the input path with its extension set for the currently
                // selected image type.
                advancedOptionsVM.ImagePath = EngineHelper.AddChangeExtension(imagePath, advancedOptionsVM.CurrentImageTypeStr);
            }
        }

        protected override void WizardHelp()
        {
            // Edit mode opens its own help page and logs the click, while create mode falls back
            // to the base help.
            if (WizardType == ProjectType.EditAudioImage)
            {

                DSUtils.GoUrl("https://docs.example/advanced\\editaudioimage");
                SenderGoogleAnalytics.SendMessageEvent("Wizards", ProjectType.EditDataImage.ToString(), "Help", 0);
                return;
            }
            else
                base.WizardHelp();
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            _audioProjectVM = new AudioProjectVM(this, false, WizardType == ProjectType.EditAudioImage);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateAudioProjectPage(), _audioProjectVM));

            _editImageAdvancedOptionsVM = new EditImageAdvancedOptionsVM(this);
            // The advanced-options model is not a page of its own and is only reachable as the
            // audio page's linked model.
            _audioProjectVM.LinkedViewModelVM = _editImageAdvancedOptionsVM;

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // The save starts only when the progress page is entered through Next, so reaching it
            // any other way just shows the page. SaveFieldStates runs first so the stored field
            // values match what is being saved.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                mediaManager.CreateSaveImageParameters(out saveImageParameters);
                // Audio images carry no file tree, so the audio CD file system plus the track list
                // define the content.
                saveImageParameters.SetTree(null, DiskFileSystemType.fsAudioCD);
                saveImageParameters.SetAudioList(_audioProjectVM.m_AudioList);
                // Empty CD-Text fields are left out of the parameters.
                if (_audioProjectVM.CDTextTitle != "")
                {
                    saveImageParameters.SetCDTextTitle(_audioProjectVM.CDTextTitle);
                }

                if (_audioProjectVM.CDTextPerformer != "")
                {
                    saveImageParameters.SetCDTextPerformer(_audioProjectVM.CDTextPerformer);
                }

                if (_editImageAdvancedOptionsVM.CompressImageEnabled)
                {
                    saveImageParameters.SetCompress(_editImageAdvancedOptionsVM.CompressImage);
                }

                if (_editImageAdvancedOptionsVM.IsSplitFileEnabled)
                {
                    // Convert.ToInt32 turns the checkbox into 1 or 0, and the split size is cast
                    // to int, dropping any fraction.
                    saveImageParameters.SetSplitInfo(Convert.ToInt32(_editImageAdvancedOptionsVM.IsSplitFileChecked), (int)_editImageAdvancedOptionsVM.SplitSize);
                }

                // The password applies only when the option is both enabled and checked, so the
                // flag passed here is always 1.
                if (_editImageAdvancedOptionsVM.IsSetPasswordChecked && _editImageAdvancedOptionsVM.IsSetPasswordEnabled)
                {
                    saveImageParameters.SetPassword(Convert.ToInt32(_editImageAdvancedOptionsVM.IsSetPasswordChecked), _editImageAdvancedOptionsVM.Password);
                }

                saveImageParameters.SetOutputFileName(_editImageAdvancedOptionsVM.ImagePath);
                saveImageParameters.SetAsynchronous(1);
                // The progress page receives the log output. The details dictionary is filled
                // before SaveToImage so the page can show it as the operation starts.
                saveImageParameters.SetLogHandler(_progressPageVM);

                SetProgressDetailsDictionary();

                mediaManager.SaveToImage(saveImageParameters);
            }

            newPageViewAndModelPair.Model.OnShowPage();
        }

        /// <summary>
        /// Fills the three summary lines shown on the progress page (image type, planned size and
        /// output path), each keyed by a localized label.
        /// </summary>
        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> detailsDict = new Dictionary<string, string>();

            detailsDict.Add(DTLocalization.GetString(5199) + ":", _editImageAdvancedOptionsVM.CurrentImageType.Value.ToString());
            detailsDict.Add(DTLocalization.GetString(5353), EngineHelper.GetFileSizeString(_audioProjectVM.PlannedSpace));
            detailsDict.Add(DTLocalization.GetString(4635), _editImageAdvancedOptionsVM.ImagePath);

            _progressPageVM.OperationDescriptionDictionary = detailsDict;
        }

        /// <summary>
        /// Handles a finish event shared by every wizard of this kind, so events raised for other
        /// wizard instances are ignored first.
        /// </summary>
        private void OnCreateEditAudioImageFinished(DTWizardBase Wizard, bool bCancelled, int result)
        {
            if (Wizard != this)
                return;

            // Catalog registration happens only after a save this wizard started that was not
            // cancelled and returned 0, and only with the add-to-catalog option enabled.
            if (saveImageParameters != null && bCancelled == false && result == 0 && _editImageAdvancedOptionsVM.IsAddToICEnabled)
            {
                ITreeItems catalogItemJobRoot;
                EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out catalogItemJobRoot);
                string path;
                var imageCatalog = EngineHelper.DaemonEngine.GetImageCatalog();
                saveImageParameters.GetOutputFileName(out path);
                ITreeItem catalogItem = null;
                // Looks for an existing catalog entry with the same file name, so saving the same
                // image again updates that entry instead of adding another.
                catalogItemJobRoot.FindItem(path, FieldType.ftFileName, out catalogItem);
                string treeItemName;
                if (catalogItem == null)
                {
                    // A new entry gets a name derived from the path and made unique among the
                    // root's items, and it is added to the catalog through the by-ref argument
                    // before its image info is filled.
                    treeItemName = EngineHelper.GetDesiredICNameFromPath(path);
                    catalogItemJobRoot.GetUniqueName(treeItemName, out treeItemName);
                    imageCatalog.AddItem(ref catalogItem);
                }
                else
                {
                    treeItemName = catalogItem.Name;
                }

                IImageInfo imageInfo;
                catalogItem.GetImageInfo(out imageInfo);
                // New and existing entries alike get the output path, a validation pass and their
                // final name.
                imageInfo.Path = path;
                imageInfo.Validate();
                catalogItem.Name = treeItemName;
            }

            // The password checkbox is cleared after every finish notification for this wizard,
            // whatever the outcome, so a password does not carry over to the next save.
            _editImageAdvancedOptionsVM.IsSetPasswordChecked = false;
        }

        public override string FeatureGUID
        {
            get { return "new-image"; }
        }

        /// <summary>
        /// Create mode never shows the learn-more button, and edit mode shows it only while the
        /// feature is not activated.
        /// </summary>
        public override bool IsVisibleLearnMoreBtn
        {
            get
            {
                if (WizardType == ProjectType.CreateAudioImage)
                    return false;

                return !BaseApp.IsFeatureActivated(FeatureGUID);
            }
        }
    }
}
