/*
 * Creates a writable virtual optical device from an image path chosen on its writable-ROM page.
 * CreatePages adds that page and a progress page; when the progress page is entered through Next,
 * OnShowPage saves field states, maps the chosen target disc type to an ElriNex blank disc type,
 * fills the progress page's description table and asks the device manager to create the device,
 * with the progress page passed in for progress reporting.
 */
using System.Collections.Generic;
using System.Text;
using JalraLia.NET.Common.Localization;
using DotNetCommon.App;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.ViewModel.Wizards
{
    public class WritebleROMWizard : DTWizardBase
    {
        public WritableROMVM WritableRomVM;
        private ProgressPageVM _progressPageVM;
        public WritebleROMWizard(DTWizardHostBase wizardModel) : base(wizardModel,ProjectType.WritableROM)
        {
        }


        protected override void CreatePages()
        {
            base.CreatePages();

            WritableRomVM = new WritableROMVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateWritableROMPage(), WritableRomVM));

            _progressPageVM = new ProgressPageVM(this);
            pages.Add(new WizardPageViewAndModel(WizardViewFactory.CreateProgressPage(), _progressPageVM));
        }

        public override void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            if (_progressPageVM == newPageViewAndModelPair.Model && BaseApp.NextPressed)
            {
                SaveFieldStates();
               

                // CD and any unlisted value give enCDR; only DVD changes it to enDVDR.
                ElriNex.EWritebleDiscType blankDiscType = ElriNex.EWritebleDiscType.enCDR;
                switch (WritableRomVM.ImageTargetDiscType)
                {
                    case DotNetCommon.Enums.WritableDiscType.CD:
                        blankDiscType = ElriNex.EWritebleDiscType.enCDR;
                        break;
                    case DotNetCommon.Enums.WritableDiscType.DVD:
                        blankDiscType = ElriNex.EWritebleDiscType.enDVDR;
                        break;
                }

                // Filled before the device is requested, so the progress page can show the target
                // type and image path.
                SetProgressDetailsDictionary();
                
                App.BaseDSServiceApp.dsBusService.DeviceManager.CreateWritebleODDDevice(WritableRomVM.ImagePath, "", 0,
                    _progressPageVM, blankDiscType,"");
            }
            base.OnShowPage(newPageViewAndModelPair);
        }

        private void SetProgressDetailsDictionary()
        {
            // Dictionary.Add throws on a duplicate key, so the two localized labels must be
            // different texts.
            var detailsDictionary = new Dictionary<string, string>();
            detailsDictionary.Add(DTLocalization.GetString(5140), WritableRomVM.ImageTargetDiscType.ToString());
            detailsDictionary.Add(DTLocalization.GetString(4635), WritableRomVM.ImagePath);
            _progressPageVM.OperationDescriptionDictionary = detailsDictionary;
        }

        public override string FeatureGUID => "writable-virtual-device";

        /// <summary>
        /// The learn-more button shows only while the feature, checked with the same key as
        /// FeatureGUID, is not activated.
        /// </summary>
        public override bool IsVisibleLearnMoreBtn => !BaseApp.IsFeatureActivated("writable-virtual-device");
    }
}
