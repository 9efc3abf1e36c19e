/*
 * Builds a data disc image from a file tree, either creating a new image or editing an existing
 * one, as chosen by the constructor flag. CreatePages adds the data project page, attaches the
 * advanced-options model to it as its linked model and device-info context, and adds a progress
 * page. Pressing Next onto the progress page collects the tree, file system, disk type, options
 * and any boot settings into save parameters and starts the engine's save. A finished notification
 * subscribed in the constructor can add the written image to the image catalog, and Destroy
 * removes the subscription chosen by the same flag.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace DotNetCommon.ViewModel.Wizards
{
    public class CreateDataImageWizard : DTWizardBase
    {
        public WriteDataProjectVM WriteDataProjectVM;
        private ProgressPageVM _progressPageVM;
        private EditImageAdvancedOptionsVM _editImageAdvancedOptionsVM;

        /// <summary>
        /// Holds the last save request. The finished handler reads the output name from it and
        /// skips catalog work while it is null.
        /// </summary>
        private ISaveImageParameters saveImageParameters;

        private bool isEditMode;

        public CreateDataImageWizard(DTWizardHostBase wizardModel, bool _isEditMode = false) : base(wizardModel, _isEditMode ? ProjectType.EditDataImage : ProjectType.CreateDataImage)
        {
            isEditMode = _isEditMode;
            if (isEditMode)
                EventAggregator.OnEditDataImageFinished += OnCreateEditDataImageFinished;
            else
                EventAggregator.OnCreateDataImageFinished += OnCreateEditDataImageFinished;
        }

        public override void Destroy()
        {
            base.Destroy();

            if (isEditMode)
                EventAggregator.OnEditDataImageFinished -= OnCreateEditDataImageFinished;
            else
                EventAggregator.OnCreateDataImageFinished -= OnCreateEditDataImageFinished;
        }

        /// <summary>
        /// The project is always cleared, even with no path, and only an existing file is then
        /// imported. Calling this with null therefore resets the wizard to an empty data project.
        /// </summary>
        public void SetEditImage(string imagePath = null)
        {
            WriteDataProjectVM.Clear();
            if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
            {
                WriteDataProjectVM.OnImageImport(imagePath, true);

                // The options are reached through the current page's linked model, so the current
                // page must be the data project page set up in CreatePages.
                EditImageAdvancedOptionsVM advancedOptionsVM = (EditImageAdvancedOptionsVM)CurrentPage.Model.LinkedViewModelVM;
                // The output image path gets the selected type's extension, while the project's
                // own ImagePath keeps the source path that was imported.
                advancedOptionsVM.ImagePath = EngineHelper.AddChangeExtension(imagePath, advancedOptionsVM.CurrentImageTypeStr);
                WriteDataProjectVM.ImagePath = imagePath;
            }
        }

        protected override void WizardHelp()
        {
            if (WizardType == ProjectType.EditDataImage)
            {

                DSUtils.GoUrl("https://docs.example/advanced\\EditImage");
                SenderGoogleAnalytics.SendMessageEvent("Wizards", ProjectType.EditDataImage.ToString(), "Help", 0);
                return;
            }
            else
                base.WizardHelp();
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            WriteDataProjectVM = new WriteDataProjectVM(this, false, WizardType == ProjectType.EditDataImage);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateDataProjectPage(), WriteDataProjectVM));

            _editImageAdvancedOptionsVM = new EditImageAdvancedOptionsVM(this);
            WriteDataProjectVM.LinkedViewModelVM = _editImageAdvancedOptionsVM;
            // The options model also reads device information from the data project page.
            _editImageAdvancedOptionsVM.DeviceInfoDataContext = WriteDataProjectVM;

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // Nothing is saved unless the progress page is entered through Next, and
            // SaveFieldStates runs before any parameters are read.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                mediaManager.CreateSaveImageParameters(out saveImageParameters);
                // The tree and its selected file system define the image content, and the disk
                // type is passed separately.
                saveImageParameters.SetTree(WriteDataProjectVM.ProjectTree, WriteDataProjectVM.CurrentFileSystem.Value);

                saveImageParameters.SetDiskType(WriteDataProjectVM.CurrentDiskType);

                if (_editImageAdvancedOptionsVM.CompressImageEnabled)
                {
                    saveImageParameters.SetCompress(_editImageAdvancedOptionsVM.CompressImage);
                }

                if (_editImageAdvancedOptionsVM.IsSplitFileEnabled)
                {
                    saveImageParameters.SetSplitInfo(Convert.ToInt32(_editImageAdvancedOptionsVM.IsSplitFileChecked), (int)_editImageAdvancedOptionsVM.SplitSize);
                }

                // The password is set only when the option is both checked and enabled, so the
                // flag passed is always 1.
                if (_editImageAdvancedOptionsVM.IsSetPasswordChecked && _editImageAdvancedOptionsVM.IsSetPasswordEnabled)
                {
                    saveImageParameters.SetPassword(Convert.ToInt32(_editImageAdvancedOptionsVM.IsSetPasswordChecked), _editImageAdvancedOptionsVM.Password);
                }

                // Boot settings are written to the project tree itself, the same object already
                // passed to SetTree, before SaveToImage runs.
                if (WriteDataProjectVM.IsBootable)
                {
                    // LoadSegment is text parsed as hexadecimal, so "07C0" gives 1984. Text that
                    // is not hex, or is above FFFF, makes ushort.Parse throw.
                    ushort loadSegment = ushort.Parse(WriteDataProjectVM.LoadSegment, NumberStyles.HexNumber);
                    ushort sectorsCount = (ushort)WriteDataProjectVM.SectorsCount;
                    WriteDataProjectVM.ProjectTree.SetBootParameters(WriteDataProjectVM.CurrentEmulationType.Value, loadSegment, sectorsCount);
                }

                saveImageParameters.SetOutputFileName(_editImageAdvancedOptionsVM.ImagePath);
                // The save is requested as asynchronous with the progress page as its log handler,
                // and the summary is set just before the save starts.
                saveImageParameters.SetAsynchronous(1);
                saveImageParameters.SetLogHandler(_progressPageVM);

                SetProgressDetailsDictionary();

                mediaManager.SaveToImage(saveImageParameters);
            }

            newPageViewAndModelPair.Model.OnShowPage();
        }

        /// <summary>
        /// Fills three progress-page summary lines. Here the planned size comes preformatted from
        /// the project page.
        /// </summary>
        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> detailsDict = new Dictionary<string, string>();

            detailsDict.Add(DTLocalization.GetString(5199) + ":", _editImageAdvancedOptionsVM.CurrentImageType.Value.ToString());
            detailsDict.Add(DTLocalization.GetString(5353), WriteDataProjectVM.PlannedSpaceStr);
            detailsDict.Add(DTLocalization.GetString(4635), _editImageAdvancedOptionsVM.ImagePath);

            _progressPageVM.OperationDescriptionDictionary = detailsDict;
        }
        /// <summary>
        /// Ignores finish events from other wizard instances. The catalog is updated only for an
        /// uncancelled save by this wizard that returned 0, with add-to-catalog enabled.
        /// </summary>
        private void OnCreateEditDataImageFinished(DTWizardBase Wizard, bool bCancelled, int result)
        {
            if (Wizard != this)
                return;

            if (saveImageParameters != null && bCancelled == false && result == 0 && _editImageAdvancedOptionsVM.IsAddToICEnabled)
            {
                ITreeItems catalogItemJobRoot;
                EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out catalogItemJobRoot);
                string path;
                var imageCatalog = EngineHelper.DaemonEngine.GetImageCatalog();
                saveImageParameters.GetOutputFileName(out path);
                ITreeItem catalogItem = null;
                // Matching by file name reuses an existing entry and keeps its name, so repeated
                // saves to the same path update one item.
                catalogItemJobRoot.FindItem(path, FieldType.ftFileName, out catalogItem);
                string treeItemName;
                if (catalogItem == null)
                {
                    // A new entry is named after the file name without its extension, so
                    // "D:\img\backup.iso" gives "backup". The name is made unique among the root
                    // items before the entry is added through the by-ref argument.
                    catalogItemJobRoot.GetUniqueName(Path.GetFileNameWithoutExtension(path), out treeItemName);
                    imageCatalog.AddItem(ref catalogItem);
                }
                else
                {
                    treeItemName = catalogItem.Name;
                }

                IImageInfo imageInfo;
                // Both branches then store the output path, validate the image info and set the
                // name.
                catalogItem.GetImageInfo(out imageInfo);
                imageInfo.Path = path;
                imageInfo.Validate();
                catalogItem.Name = treeItemName;
            }
        }

        public override string FeatureGUID
        {
            get { return "new-image"; }
        }

        /// <summary>
        /// The learn-more button is hidden in create mode, and in edit mode it is shown only while
        /// the feature is not activated.
        /// </summary>
        public override bool IsVisibleLearnMoreBtn
        {
            get
            {
                if (WizardType == ProjectType.CreateDataImage)
                    return false;

                return !BaseApp.IsFeatureActivated(FeatureGUID);
            }
        }
    }
}
