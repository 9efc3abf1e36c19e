/*
 * Backs an offer page whose content comes from one of two sources: an engine offer struct passed
 * by reference, or the shared license info. Every property checks _offer first and, when it has a
 * value, decodes the matching ushort-array field; otherwise it reads the license info, with
 * fallbacks in some cases. The buy command opens the chosen link, then either closes the wizard
 * for an engine offer or moves to serial entry.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace DotNetCommon.License
{
    class OfferPageVM : LicensePage
    {
        /// <summary>
        /// Nullable so the license-info constructor can leave it empty; having a value makes the
        /// engine offer the source for every property.
        /// </summary>
        protected EngineLib.THTMLOffer? _offer;
        public OfferPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }
        /// <summary>
        /// The offer struct is copied into _offer. The base gets no license info, so every read
        /// here goes through the _offer branch.
        /// </summary>
        public OfferPageVM(ref EngineLib.THTMLOffer offer) : base(null)
        {
            _offer = offer;
        }

        public string HtmlToDisplay
        {
            get
            {
                if (_offer != null)
                {
                    return DSUtils.GetStringFromUshortArray(_offer.Value.OfferText);
                }
                else if (!string.IsNullOrEmpty(_licenseInfo.OfferHtml))
                {
                    return _licenseInfo.OfferHtml;
                }
                return "";
            }
        }

        public string BuyNowText
        {
            get
            {
                if (_offer != null)
                {
                    return DSUtils.GetStringFromUshortArray(_offer.Value.OfferButtonText);
                }
                else if (!string.IsNullOrEmpty(_licenseInfo.BuyButtonText))
                {
                    return _licenseInfo.BuyButtonText;
                }
                // A localized default is used when neither source has button text.
                return DTLocalization.GetString(8322);
            }
        }

        public bool IsAdditionalLinkExist
        {
            get
            {
                if (_offer != null)
                {
                    // An engine offer counts as having a link only when its decoded link text is
                    // non-empty.
                    return !string.IsNullOrEmpty(DSUtils.GetStringFromUshortArray(_offer.Value.AdditionalURLText));
                }
                return !string.IsNullOrEmpty(_licenseInfo.AdditionalLinkText);
            }
        }

        public string AdditionalLinkUrl
        {
            get
            {
                if (_offer != null)
                {
                    return DSUtils.GetStringFromUshortArray(_offer.Value.AdditionalURL);
                }
                return _licenseInfo.AdditionalLinkUrl;
            }
        }

        public string AdditionalLinkText
        {
            get
            {
                if (_offer != null)
                {
                    return DSUtils.GetStringFromUshortArray(_offer.Value.AdditionalURLText);
                }
                return _licenseInfo.AdditionalLinkText;
            }
        }

        JalraLia.NET.Common.Utils.Clases.RelayCommand _customBuyCommand;
        public ICommand CustomBuyCommand
        {
            get
            {
                if (_customBuyCommand == null)
                    _customBuyCommand = new JalraLia.NET.Common.Utils.Clases.RelayCommand(OnCustomBuyCommand);
                return _customBuyCommand;
            }
        }
        public void OnCustomBuyCommand()
        {
            string buyUrl = null;
            if (_offer != null)
            {
                buyUrl = DSUtils.GetStringFromUshortArray(_offer.Value.OfferLink);
            }
            else
            {
                buyUrl = _licenseInfo.BuyButtonUrl;
            }

            // A missing or empty link falls back to a fixed shop link, so the button always opens
            // some page.
            if (string.IsNullOrEmpty(buyUrl))
            {
                buyUrl = "https://www.shop.example/cart/buy_check?abbr=dtLite&for_personal_use=true";
                DSUtils.GoUrl(buyUrl);
            }
            else
            {
                DSUtils.GoUrl(buyUrl);
            }

            // For an engine offer, a non-empty feature name is sent to the license window and then
            // the wizard closes. Offers from the license info lead to serial entry instead.
            if (_offer != null)
            {
                string feature = DSUtils.GetStringFromUshortArray(_offer.Value.OfferFeature);
                if (!string.IsNullOrEmpty(feature))
                {
                    BaseApp.ShowFeatureIntoLicenseWindow(feature);
                }
                OnShowWizardPageAction(LicenseWizardActions.Close);
                return;
            }
            else
                OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
        }
    }
}
