using System;
using System.Collections.Generic;
using System.IO;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;

namespace DotNetCommon.ViewModel.Wizards
{
    /// <summary>
    /// Two-page wizard that converts the listed images into one output format: the source list
    /// and options page, then the progress page that runs the whole batch.
    /// </summary>
    public class ConvertImageWizard : DTWizardBase
    {
        public ConverterParamsVM ConverterParamsVM;
        private ProgressPageVM _progressPageVM;

        public ConvertImageWizard(DTWizardHostBase wizardModel) : base(wizardModel, ProjectType.ConvertImage)
        {
        }

        protected override void CreatePages()
        {
            base.CreatePages();

            ConverterParamsVM = new ConverterParamsVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateConverterPage(), ConverterParamsVM));

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            // The conversion starts only when the progress page is reached with Next.
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
                IMediaManager mediaManager = EngineHelper.DaemonEngine.GetMediaManager();
                IConvertCollection convertCollection;
                mediaManager.CreateConvertCollection(out convertCollection);

                // One item per source image, each written into the destination folder under its
                // own name with the extension of the chosen format.
                var pickedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (ImageItem sourceItem in ConverterParamsVM.SourceItemsCollection)
                {
                    IConvertParameters convertParameters;
                    mediaManager.CreateConvertParameters(out convertParameters);
                    convertParameters.SetSourceImage(sourceItem.Path);

                    // An existing file, such as the source itself when it already has the chosen
                    // format, gets a numbered name instead of being overwritten. No output exists
                    // yet, so a name already picked for an earlier source of the same base name is
                    // numbered on as well.
                    string baseName = Path.GetFileNameWithoutExtension(sourceItem.Path);
                    string destImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(
                        Path.Combine(ConverterParamsVM.DestinationImagePath, baseName + ConverterParamsVM.DestExtension));
                    for (int i = 2; !pickedPaths.Add(destImagePath); i++)
                        destImagePath = EngineHelper.CorrectPathAndGetUniqueFileName(
                            Path.Combine(ConverterParamsVM.DestinationImagePath, baseName + "(" + i + ")" + ConverterParamsVM.DestExtension));
                    convertParameters.SetDestImagePath(destImagePath);

                    // Options the chosen format does not allow have already been cleared by the
                    // page, so only checked options are passed on.
                    if (ConverterParamsVM.IsSetPasswordChecked && ConverterParamsVM.IsSetPasswordEnabled)
                    {
                        convertParameters.SetDestPassword(ConverterParamsVM.Password);
                    }

                    if (ConverterParamsVM.IsClearSectorsChecked && ConverterParamsVM.IsClearSectorsEnabled)
                    {
                        convertParameters.SetClearRange(ConverterParamsVM.StartSector, ConverterParamsVM.EndSector);
                    }

                    if (ConverterParamsVM.IsSplitFileChecked && ConverterParamsVM.IsSplitFileEnabled)
                    {
                        convertParameters.SetSplitSize(ConverterParamsVM.SplitSize);
                    }

                    if (ConverterParamsVM.CompressImageAllowed)
                    {
                        convertParameters.SetCompress(ConverterParamsVM.IsCompressDataEnabled);
                    }

                    convertParameters.SetICOptions(Convert.ToInt32(ConverterParamsVM.IsAddToICEnabled), EngineHelper.GetDesiredICNameFromPath(destImagePath));

                    convertCollection.AddItem(convertParameters);
                }

                // The batch runs asynchronously and reports through the progress page.
                convertCollection.SetAsynchronous(1);
                convertCollection.SetLogHandler(_progressPageVM);

                SetProgressDetailsDictionary();

                mediaManager.ConvertImages(convertCollection);
            }

            base.OnShowPage(newPageViewAndModelPair);
        }

        /// <summary>
        /// Output format and destination folder rows shown on the progress page.
        /// </summary>
        private void SetProgressDetailsDictionary()
        {
            Dictionary<string, string> details = new Dictionary<string, string>();
            details.Add(DTLocalization.GetString(5199) + ":", ConverterParamsVM.CurrentFormat.ToString());
            details.Add(DTLocalization.GetString(4635), ConverterParamsVM.DestinationImagePath);
            _progressPageVM.OperationDescriptionDictionary = details;
        }
    }
}
