/*
 * Drives a licensing screen. It keeps a static list of feature entries plus a bundle entry,
 * updates their state from the daemon engine's activation checks, and loads prices from a web
 * service once per instance. From those prices it decides whether the bundle is offered. Commands
 * from the view and from each nested Feature lead back to the view model's try, activate, buy and
 * learn methods, which call the engine, show messages or open store pages, then re-run
 * RefreshLicenseInfo and RefreshFeatures so that bound properties update. RefreshFeatures must put
 * the bundle into the collection before prices are requested, because the price reader finds the
 * bundle by searching that collection. The selected tab index is persisted in application
 * settings.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.License;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace DotNetCommon.Licensing
{
    /// <summary>
    /// Public state is announced through OnPropertyChanged with string names, so renaming a
    /// property means updating every string that raises it, including those raised from other
    /// properties' setters and from RefreshLicenseInfo.
    /// </summary>
    public class LicenseViewModel : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Settings key under which ItemSelectedIndex persists the selected tab; it is read back
        /// whenever no selection has been made in this instance.
        /// </summary>
        public static string STRING_REGYSTRY_KEY_NAME = "TabItemSelectedIndex";

        /// <summary>
        /// -1 means no selection has been set yet in this instance, and the ItemSelectedIndex
        /// getter then falls back to the persisted value.
        /// </summary>
        protected int _itemSelectedIndex = -1;

        /// <summary>
        /// The collection is static, so every instance and the static Features property share it;
        /// each constructor call appends its own set of entries to it.
        /// </summary>
        private static ObservableCollection<Feature> _features = new ObservableCollection<Feature>();

        /// <summary>
        /// The bundle entry stays in the collection only while it is offered, and its Index records
        /// where it was inserted so it can later be removed by position.
        /// </summary>
        public FullPackFeature FullPackFeatureObject;

        private string _serial;
        /// <summary>
        /// Holds a placeholder text; when its TranslationId is nonzero, Serial returns this text
        /// instead of the raw serial.
        /// </summary>
        private Localizable _serialLocalizable;

        private Localizable _serialText;
        private string _serialNumberInputText;
        /// <summary>
        /// Hardware id text read from the engine; a prompt text replaces it in HardWareID while
        /// ChangeLicenseIsDown is true.
        /// </summary>
        private string _hardwareid;

        private Localizable _licenseText;
        private TLicenseType _curLicenseType;
        /// <summary>
        /// True while the user is entering a new serial; it changes what Serial, HardWareID,
        /// HardWareIDText and BuyBtnLicenseVisibility return.
        /// </summary>
        private bool _changeLicenseIsDown;

        /// <summary>
        /// Sum of the prices of every unpaid feature, with the bundle left out; RefreshFeatures
        /// compares it with the bundle price to decide whether the bundle is offered.
        /// </summary>
        private float _totalPriceOfAllFeatures;
        private bool _isUpdateAvailable;
        /// <summary>
        /// Set only after a successful price download, so a failed or empty reply leads to a new
        /// request on the next refresh with prices.
        /// </summary>
        private bool isPriceLoaded;

        /// <summary>
        /// Built once from the currency sign of the first priced feature, then reused both for
        /// parsing prices and for formatting TotalPriceOfAllFeatures.
        /// </summary>
        private NumberFormatInfo _numberFormatInfo;

        public LicenseViewModel()
        {
            _changeLicenseIsDown = false;
            _licenseText = new Localizable();
            // Forwards changes of the localized license text to the bound names, and refreshes
            // both hardware id texts along with it.
            _licenseText.PropertyChanged += delegate
            {
                OnPropertyChanged("LicenseText");
                OnPropertyChanged("HardWareID");
                OnPropertyChanged("HardWareIDText");
            };
            _serialText = new Localizable();
            _serialText.PropertyChanged += delegate
            {
                OnPropertyChanged("SerialText");
            };
            _serialLocalizable = new Localizable();
            _serialLocalizable.PropertyChanged += delegate
            {
                OnPropertyChanged("Serial");
            };
            // After the id come translation ids for name, big name and description, then resource
            // keys for the icon, unselected icon, selected icon and picture, then the name used in
            // store links.
            _features.Add(new Feature(this, "new-image", 8926, 8934, 8942, "IcoLicenseImageEditor", "IcoLicenseImageEditor", "IcoLicenseImageEditor", "IcoLicenseImageEditorBig", "new-image"));
            _features.Add(new Feature(this, "virtual-hdd", 8927, 8935, 8943, "IcoLicenseVirtualHDD", "IcoLicenseVirtualHDD", "IcoLicenseVirtualHDD", "IcoLicenseVirtualHDDBig", "virtual-hdd"));
            _features.Add(new Feature(this, "disc-burn", 8928, 8936, 8944, "IcoLicenseDiscBurn", "IcoLicenseDiscBurn", "IcoLicenseDiscBurn", "IcoLicenseDiscBurnBig", "disc-burn"));
            _features.Add(new Feature(this, "usb", 8929, 8937, 8945, "IcoLicenseBootableUSB", "IcoLicenseBootableUSB", "IcoLicenseBootableUSB", "IcoLicenseBootableUSBBig", "usb"));
            _features.Add(new Feature(this, "iscsi", 8930, 8938, 8946, "IcoLicenseiSCSIInitiator", "IcoLicenseiSCSIInitiator", "IcoLicenseiSCSIInitiator", "IcoLicenseiSCSIInitiatorBig", "iscsi"));
            _features.Add(new Feature(this, "catch", 6212, 6212, 6589, "IcoLicenseCatch", "IcoLicenseCatch", "IcoLicenseCatch", "IcoLicenseCatchBig", "catch"));
            _features.Add(new Feature(this, "unlimited-virtual-drives", 8932, 8940, 8948, "IcoLicenseUnlimitedDevices", "IcoLicenseUnlimitedDevices", "IcoLicenseUnlimitedDevices", "IcoLicenseUnlimitedDevicesBig", "unlimited-virtual-drives"));
            _features.Add(new Feature(this, "writable-virtual-device", 8933, 8941, 8949, "IcoLicenseVirtualBurner", "IcoLicenseVirtualBurner", "IcoLicenseVirtualBurner", "IcoLicenseVirtualBurnerBig", "writable-virtual-device"));
            _features.Add(new Feature(this, "win-integration", 6200, 6201, 6202, "IcoLicenseWindowsIntegration", "IcoLicenseWindowsIntegration", "IcoLicenseWindowsIntegration", "IcoLicenseWindowsIntegrationBig", "win-integration"));
            // The bundle's name id of 0 makes Feature.Name return its fixed fallback text instead
            // of a translation.
            FullPackFeatureObject = new FullPackFeature(this, "bundle", 0, 6183, 6184, "IcoLicenseFullPack", "IcoLicenseFullPack", "IcoLicenseFullPack", "IcoLicenseFullPack", "");
        }

        /// <summary>
        /// Recomputes the total from prices already stored on each feature, skipping the bundle by
        /// reference and every paid feature; for example, three unpaid features at 10 and one paid
        /// feature at 10 give 30.
        /// </summary>
        private void RecalcTotalFeaturesPrice()
        {
            _totalPriceOfAllFeatures = 0;
            foreach (Feature item in _features)
            {
                if (item != FullPackFeatureObject && item.CurFeatureState.licenseStatus != FeatureLicenseStatus.flsPaid)
                    _totalPriceOfAllFeatures += item.PriceFloat;
            }
        }
        /// <summary>
        /// Downloads prices at most once per successful reply; later calls only recompute the
        /// total, because paid status can change between refreshes while prices stay cached.
        /// </summary>
        private void RequestFeaturesPrices()
        {
            if (isPriceLoaded)
            {
                RecalcTotalFeaturesPrice();
                return;
            }
            try
            {
                string priceMessage;
                DSWebClient webClient = new DSWebClient();
                // The current culture name selects the locale of the prices and currency in the
                // reply.
                string localeStr = Thread.CurrentThread.CurrentCulture.Name; 
                priceMessage = webClient.DownloadString("https://secure.licensing-store.example/license/features/software_abbr/dtLite/locale/" + localeStr);

                // An empty reply returns early and leaves isPriceLoaded false, so the next refresh
                // asks again.
                if (string.IsNullOrEmpty(priceMessage))
                    return;
                // The JSON reply is read through the JSON-to-XML reader, so object members become
                // child elements named after their keys, and their values are read as element
                // text.
                XElement featuresList = XElement.Load(JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(priceMessage), new XmlDictionaryReaderQuotas()));
                // Only a reply whose success member is "true" is used; any other value keeps the
                // earlier prices and total, and a missing element throws into the empty catch
                // below.
                if (featuresList.Element("success").Value == "true")
                {
                    // The total is reset here, so it reflects only the features present in this
                    // reply.
                    _totalPriceOfAllFeatures = 0;
                    XElement dataElements = featuresList.Element("data");
                    // Each child of data is named by a feature id that is matched against
                    // FeatureId, and it carries price, value and sign members.
                    IEnumerable<XElement> features = dataElements.Elements();
                    foreach (XElement feature in features)
                    {
                        string priceStr = feature.Element("price").Value;
                        // Ids not present in the collection are ignored; the bundle is found here
                        // only because RefreshFeatures adds it before requesting prices.
                        Feature lvmFeature = GetFeatureByGUID(feature.Name.LocalName);
                        if (lvmFeature != null)
                        {
                            // Price keeps the display string; the numeric value parsed below feeds
                            // the total and the bundle comparison.
                            lvmFeature.Price = priceStr;

                            string numValue = feature.Element("value").Value; 
                            string currency = feature.Element("sign").Value;
                            // The currency sign of the first matched feature is applied to all
                            // later ones.
                            if (_numberFormatInfo == null)
                                _numberFormatInfo = new NumberFormatInfo { CurrencySymbol = currency, CurrencyDecimalSeparator = "." };

                            // Uses currency style with "." as the decimal separator, so a value of
                            // "12.50" parses to 12.5; a value that fails to parse throws, the
                            // catch swallows it, and isPriceLoaded stays false.
                            float price = float.Parse(numValue, NumberStyles.Currency, _numberFormatInfo);
                            lvmFeature.PriceFloat = price;

                            // The bundle's price is kept apart so it can be compared with the
                            // total instead of being added to it.
                            if (feature.Name.LocalName != "bundle")
                            {
                                if (lvmFeature.CurFeatureState.licenseStatus != FeatureLicenseStatus.flsPaid)
                                    _totalPriceOfAllFeatures += price;
                            }
                            else
                                FullPackFeatureObject.PriceNumber = price;
                        }
                    }
                    // The flag is set only after the whole loop completes, so an exception part
                    // way through leaves it false and prices are requested again.
                    OnPropertyChanged("TotalPriceOfAllFeatures");
                    isPriceLoaded = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the instance info from the engine and chooses the texts for license type and
        /// serial; ChangeLicenseIsDown must already hold its new value, because it decides the
        /// branch.
        /// </summary>
        public void RefreshLicenseInfo()
        {
            TInstanceInfo instInfo = EngineHelper.DaemonEngine.GetInstanceInfo();
            // The engine returns ids and serials as ushort arrays, which DSUtils turns into
            // strings.
            _hardwareid = DSUtils.GetStringFromUshortArray(instInfo.HardwareId);
            CurLicenseType = instInfo.License;
            // ltFree picks one text id; every other license type picks the other.
            _licenseText.TranslationId = instInfo.License == TLicenseType.ltFree ? 4460 : 4458;
            // While the license is being changed, or for any non-free license, the raw serial is
            // shown; otherwise, for a free license, the serial is blanked and a placeholder text
            // takes its place.
            if (ChangeLicenseIsDown || instInfo.License != TLicenseType.ltFree)
            {
                _serialText.TranslationId = 4470;
                _serial = DSUtils.GetStringFromUshortArray(instInfo.Serial);
                // TranslationId 0 makes Serial return the raw serial.
                _serialLocalizable.TranslationId = 0;
            }
            else
            {
                _serialText.TranslationId = 8957;
                _serial = "";
                // A nonzero id makes Serial return this placeholder text instead of the empty
                // _serial.
                _serialLocalizable.TranslationId = 8958;
            }
            // These are raised explicitly because the backing fields above are written directly
            // and do not notify by themselves.
            OnPropertyChanged("Serial");
            OnPropertyChanged("SerialText");
            OnPropertyChanged("HardWareID");
            OnPropertyChanged("HardWareIDText");
            OnPropertyChanged("LicenseText");
            OnPropertyChanged("CurLicenseType"); 
        }

        /// <summary>
        /// Updates each feature from an offline activation check and reloads prices when asked. It
        /// then decides whether the bundle is offered and announces update and license state
        /// through EventAggregator.
        /// </summary>
        public void RefreshFeatures(bool refreshPrices)
        {
            TCheckingResultInfo checkActivationResult;
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Offline, out checkActivationResult);
            foreach (Feature item in _features)
            {
                // Every entry in the collection, the bundle included when present, looks up its
                // own state in the result.
                item.RefreshState(checkActivationResult);
            }
            // The bundle must be in the collection before prices load, because the price reader
            // finds it by searching the collection.
            if(!Features.Contains(FullPackFeatureObject))
                AddFullPackFeature();
            if (refreshPrices)
            {
                RequestFeaturesPrices();
            }
            // The bundle is offered only when the unpaid features cost more than it does. For
            // example, unpaid features totaling 30 against a bundle at 25 keep it, while 20
            // against 25 remove it. Without a loaded bundle price, PriceNumber stays 0 and any
            // positive total keeps it.
            FullPackFeatureObject.IsAvailable = _totalPriceOfAllFeatures > FullPackFeatureObject.PriceNumber;
            if (!FullPackFeatureObject.IsAvailable)
                RemoveFullPackFromFeatures();
            else if (!Features.Contains(FullPackFeatureObject))
                AddFullPackFeature();
            // Stored so that IsUpdateAvailable can answer before the update event below fires.
            _isUpdateAvailable = Convert.ToBoolean(checkActivationResult.NewVersionAvailable);
            EventAggregator.FireUpdateIsAvailable();
            EventAggregator.FireLicenseStateSavedAndReady();
        }

        /// <summary>
        /// Formatted as currency with the format info built from the price reply; before any reply
        /// that info is null, and the current culture is used instead.
        /// </summary>
        public string TotalPriceOfAllFeatures
        {
            get
            {
                return _totalPriceOfAllFeatures.ToString("C", _numberFormatInfo);
            }
        }

        /// <summary>
        /// True when the current or persisted selected index equals the position where the bundle
        /// was last inserted.
        /// </summary>
        public bool IsFullPackSelected
        {
            get
            {
                return ItemSelectedIndex == FullPackFeatureObject.Index;
            }
        }

        public bool IsFullPackAvailable
        {
            get
            {
                return FullPackFeatureObject.IsAvailable;
            }
        }
        private ICommand _buyFullPackCommand;
        public ICommand BuyFullPackCommand
        {
            get
            {
                // Created on first access and cached, so bindings receive the same command object
                // each time; the other command properties follow the same pattern.
                return _buyFullPackCommand ?? (_buyFullPackCommand = new RelayCommand(BuyFullPack));
            }
        }
        /// <summary>
        /// Opens a store page only while the bundle is offered. A free license gets a new-purchase
        /// page, and a paid license gets an upgrade page that carries Serial; any other license
        /// type opens nothing.
        /// </summary>
        private void BuyFullPack()
        {
            if (FullPackFeatureObject.IsAvailable)
            {
                if (CurLicenseType == TLicenseType.ltFree)
                    DSUtils.GoUrl(String.Format("https://www.product-store.example/cart/buy_check?abbr=dtLite&for_personal_use=false&features_bundle=true&coupon_code=free-personal-license&utm_campaign=lite10&utm_source=app&utm_medium=fullpack"));
                else if (CurLicenseType == TLicenseType.ltPaid)
                    DSUtils.GoUrl(String.Format("https://www.product-store.example/cart/set_upgrade?config[type]=features_bundle&config[serial]={0}&utm_campaign=lite10&utm_source=app&utm_medium=fullpack", Serial));
            }
        }
        private ICommand _activateFullPackCommand;
        public ICommand ActivateFullPackCommand
        {
            get
            {
                return _activateFullPackCommand ?? (_activateFullPackCommand = new RelayCommand(ActivateFullPack));
            }
        }
        
        /// <summary>
        /// For a free license, license info is re-read first; if the engine now reports a non-free
        /// license with an empty serial, a message is shown and the method stops. Otherwise an
        /// online check runs, and on success everything is refreshed.
        /// </summary>
        private void ActivateFullPack()
        {
            if (CurLicenseType == TLicenseType.ltFree)
            {
                RefreshLicenseInfo();
                // Serial is the raw serial here, since RefreshLicenseInfo clears the placeholder
                // id for every non-free license.
                if (CurLicenseType != TLicenseType.ltFree && Serial.Count() == 0)
                {
                    DTMessageBox.Show(DTLocalization.GetString(8972).Replace("{0}", FullPackFeatureObject.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            TCheckingResultInfo res;
            // The outcome decides between refreshing and handing the result to CheckLicenseError.
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Online, out res);
            if (res.IsSuccessResult != 0)
            {
                RefreshLicenseInfo();
                RefreshFeatures(true);
                // Notified explicitly because IsAvailable is a plain field that RefreshFeatures
                // sets without raising a change.
                OnPropertyChanged("TotalPriceOfAllFeatures");
                FullPackFeatureObject.RaisePropertyChanged("IsAvailable");
                // A bundle that is still offered after the refresh means the unpaid features still
                // cost more than it. The message differs by license type, and for a non-free
                // license it embeds an upgrade link built from the serial read fresh from the
                // engine.
                if (FullPackFeatureObject != null && FullPackFeatureObject.IsAvailable)
                {
                    if (CurLicenseType == TLicenseType.ltFree)
                    {
                        DTMessageBox.Show(DTLocalization.GetString(9044).Replace("{0}", FullPackFeatureObject.GetBigName()), DTLocalization.GetString(8973).Replace("{0}", FullPackFeatureObject.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        var insInfo = EngineHelper.DaemonEngine.GetInstanceInfo();
                        var linkToBuy = String.Format("https://www.product-store.example/cart/set_upgrade?config[type]=features_bundle&config[serial]={0}&utm_campaign=lite10&utm_source=app&utm_medium=fullpack", DSUtils.GetStringFromUshortArray(insInfo.Serial));

                        DTMessageBox.Show(String.Format(DTLocalization.GetString(9073), FullPackFeatureObject.GetBigName(), DTMessageBox.GetLinkText(linkToBuy, DTLocalization.GetString(9074))), 
                                        DTLocalization.GetString(8973).Replace("{0}", FullPackFeatureObject.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            else
                CheckLicenseError(res);
        }

        /// <summary>
        /// Removes the bundle by its recorded Index, then moves the selection to the first tab if
        /// the bundle's position was selected; that index check runs even when the bundle was not
        /// in the collection.
        /// </summary>
        private void RemoveFullPackFromFeatures()
        {
            if (Features.Contains(FullPackFeatureObject))
            {
                Features.RemoveAt(FullPackFeatureObject.Index);
                OnPropertyChanged("Features");
                OnPropertyChanged("IsFullPackAvailable");
            }
            if(ItemSelectedIndex == FullPackFeatureObject.Index)
                ItemSelectedIndex = 0;
        }
        /// <summary>
        /// Appends the bundle at the end and records its position for later removal; IsAvailable is
        /// set true here, and the availability check in RefreshFeatures can set it false again.
        /// </summary>
        private void AddFullPackFeature()
        {
            _features.Add(FullPackFeatureObject);
            FullPackFeatureObject.IsAvailable = true;
            FullPackFeatureObject.Index = _features.IndexOf(FullPackFeatureObject);
            OnPropertyChanged("Features");
            OnPropertyChanged("IsFullPackAvailable");
        }

        /// <summary>
        /// Returns the position of the first entry with the given id, or -1 when none matches.
        /// </summary>
        public int getFeatureIndex(string featureGuid)
        {
            var group = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
            if (group != null)
                return _features.IndexOf(group);
            return -1;
        }

        /// <summary>
        /// The id "free" always counts as activated, and an id not found in the collection counts
        /// as not activated.
        /// </summary>
        public bool IsFeatureActivated(string featureGuid)
        {
            if ("free" == featureGuid)
                return true;
            var group = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
            if (group == null)
                return false;
            return group.IsFeatureActivated();
        }

        public bool IsUpdateAvailable()
        {
            return _isUpdateAvailable;
        }

        /// <summary>
        /// An unknown id returns false; otherwise the answer comes from the feature's own state
        /// check.
        /// </summary>
        public bool FeatureCanBeTrial(string featureGuid)
        {
            var group = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
            if (group == null)
                return false;
            return group.FeatureCanBeTrial();
        }

        /// <summary>
        /// While the field is -1, the getter returns the persisted setting with a default of 0. The
        /// setter persists each new value and also notifies IsFullPackSelected, which depends on
        /// it.
        /// </summary>
        public int ItemSelectedIndex
        {
            get
            {
                if (_itemSelectedIndex == -1)
                    return BaseApp.settings.GetInt(STRING_REGYSTRY_KEY_NAME, "", 0);
                return _itemSelectedIndex;
            }
            set
            {
                if (_itemSelectedIndex == value)
                    return;
                _itemSelectedIndex = value;
                BaseApp.settings.SetInt(STRING_REGYSTRY_KEY_NAME, "", _itemSelectedIndex);
                OnPropertyChanged("ItemSelectedIndex");
                OnPropertyChanged("IsFullPackSelected");
            }
        }

        /// <summary>
        /// A change also notifies BuyBtnLicenseVisibility, which reads this value.
        /// </summary>
        public TLicenseType CurLicenseType
        {
            get
            {
                return _curLicenseType;
            }
            set
            {
                if (_curLicenseType == value)
                    return;
                _curLicenseType = value;
                OnPropertyChanged("CurLicenseType");
                OnPropertyChanged("BuyBtnLicenseVisibility");
            }
        }
        
        /// <summary>
        /// Returns the placeholder text when one is set and the raw serial otherwise;
        /// RefreshLicenseInfo decides which of the two applies.
        /// </summary>
        public string Serial
        {
            get {
                if (_serialLocalizable.TranslationId != 0)
                    return _serialLocalizable.ToString();
                return _serial; 
            }
        }
        public Localizable SerialText
        {
            get
            {
                return _serialText;
            }
            set
            {
                if (_serialText == value)
                    return;
                _serialText = value;
                OnPropertyChanged("SerialText");
            }
        }
        /// <summary>
        /// While the license is being changed, a prompt text replaces the hardware id.
        /// </summary>
        public string HardWareID
        {
            get
            {
                if (ChangeLicenseIsDown)
                {
                    return DTLocalization.GetString(8959);
                }
                return _hardwareid;
            }
        }
        public string HardWareIDText
        {
            get
            {
                if (ChangeLicenseIsDown)
                    return DTLocalization.GetString(8960);
                return DTLocalization.GetString(5173);
            }
        }

        public Localizable LicenseText
        {
            get
            {
                return _licenseText;
            }
            set
            {
                if (_licenseText == value)
                    return;
                _licenseText = value;
                OnPropertyChanged("LicenseText");
            }
        }

        /// <summary>
        /// Static access to the shared collection; views bound to it see the bundle being added and
        /// removed.
        /// </summary>
        public static ObservableCollection<Feature> Features
        {
            get
            {
                return LicenseViewModel._features;
            }
        }

        /// <summary>
        /// The setter re-runs RefreshLicenseInfo, so entering change mode swaps the placeholder for
        /// the raw serial, and leaving it can swap them back.
        /// </summary>
        public bool ChangeLicenseIsDown
        {
            get
            {
                return _changeLicenseIsDown;
            }
            set
            {
                if (_changeLicenseIsDown == value)
                    return;
                _changeLicenseIsDown = value;
                OnPropertyChanged("ChangeLicenseIsDown");
                OnPropertyChanged("BuyBtnLicenseVisibility");
                RefreshLicenseInfo();
            }
        }

        /// <summary>
        /// The buy-license button shows only outside change mode and only when the license type is
        /// not ltPaid.
        /// </summary>
        public bool BuyBtnLicenseVisibility
        {
            get
            {
                return (!ChangeLicenseIsDown && (CurLicenseType != TLicenseType.ltPaid));
            }
        }

        /// <summary>
        /// Text typed into the serial box; ActivateLicenseCanExecute checks it before the activate
        /// command can run.
        /// </summary>
        public string SerialNumberInputText
        {
            get
            {
                return _serialNumberInputText;
            }
            set
            {
                if (_serialNumberInputText == value)
                    return;
                _serialNumberInputText = value;
                OnPropertyChanged("SerialNumberInputText");
                OnPropertyChanged("CheckSerialNumber");
            }
        }

        private ICommand _changeLicenseCommand;
        public ICommand ChangeLicenseCommand
        {
            get
            {
                return _changeLicenseCommand ?? (_changeLicenseCommand = new RelayCommand(ChangeLicense));
            }
        }

        /// <summary>
        /// The order matters: setting ChangeLicenseIsDown first refreshes license info with the raw
        /// serial, so the next line copies that serial into the input box instead of the
        /// placeholder.
        /// </summary>
        private void ChangeLicense()
        {
            ChangeLicenseIsDown = true;
            SerialNumberInputText = Serial;
        }
        private ICommand _buyLicenseCommand;
        public ICommand BuyLicenseCommand
        {
            get
            {
                return _buyLicenseCommand ?? (_buyLicenseCommand = new RelayCommand(BuyLicense));
            }
        }

        /// <summary>
        /// Enters change mode before opening the purchase page, so the serial input is already
        /// shown when the user returns.
        /// </summary>
        private void BuyLicense()
        {
            ChangeLicense();
            DSUtils.GoUrl(string.Format("https://www.product-store.example/cart/buy_check?abbr=dtLite&for_personal_use=true"));
        }

        private ICommand _activateLicenseCommand;
        public ICommand ActivateLicenseCommand
        {
            get
            {
                // The can-execute check is wired in, so the command is enabled only while the
                // typed serial is well formed.
                return _activateLicenseCommand ?? (_activateLicenseCommand = new RelayCommand(ActivateLicense, ActivateLicenseCanExecute));
            }
        }

        /// <summary>
        /// Picks one reaction to a check result, trying the cases in this order: connection errors,
        /// an email request, an offer, then the plain message. A result that matches none of them
        /// and has no message shows nothing.
        /// </summary>
        private void CheckLicenseError(TCheckingResultInfo result)
        {
            if ((result.Result == TLicenseCheckingResult.lcrConnectionError)
                 || (result.Result == TLicenseCheckingResult.lcrDTNetConnectionError))
            {
                // OK opens the connection settings dialog, and Cancel just returns.
                if (DTMessageBox.Show(DTLocalization.GetString(4234), MessageBoxButton.OKCancel, MessageBoxImage.Hand, DTLocalization.GetString(4328), false, MessageBoxResult.None) == MessageBoxResult.OK)
                {
                    ConnectionSettingsDialog dlg = new ConnectionSettingsDialog();
                    dlg.ShowDialog();
                }
                return;
            }
            else if (result.Result == TLicenseCheckingResult.lcrRequestEmail)
            {
                LicenseWizard licenseWizard = new LicenseWizard(ref result, Application.Current.MainWindow);
                licenseWizard.DoModalLicenseError();
                return;
            }
            String licenseMessage = DSUtils.GetStringFromUshortArray(result.Message);
            // An offer is shown for any result except an invalid license, provided offer text is
            // present; the offer content itself is fetched separately from the engine.
            if ((result.Result != TLicenseCheckingResult.lcrInvalidLicense) && !string.IsNullOrEmpty(DSUtils.GetStringFromUshortArray(result.OfferText)))
            {
                THTMLOffer Offer = new THTMLOffer();
                EngineHelper.DaemonEngine.GetHTMLOffer(out Offer);
                LicenseWizard licenseWizard = new LicenseWizard(ref Offer, Application.Current.MainWindow);
                licenseWizard.DoModalOfferOnly();
                return;
            }
            else if (!String.IsNullOrEmpty(licenseMessage))
            {
                DTMessageBox.Show(licenseMessage, MessageBoxButton.OK, MessageBoxImage.Hand, null, false, MessageBoxResult.None);
            }
        }
        /// <summary>
        /// Activates a paid license with the typed serial. On success it leaves change mode and
        /// shows any offer, and on failure it reports the error; both paths then refresh features
        /// with prices and reload license info.
        /// </summary>
        private void ActivateLicense()
        {
            TCheckingResultInfo result;
            EngineHelper.DaemonEngine.ActivateLicense(TLicenseType.ltPaid, SerialNumberInputText, "", out result);
            if (result.IsSuccessResult != 0)
            {
                // Leaving change mode also refreshes license info through the setter.
                ChangeLicenseIsDown = false;
                if (!string.IsNullOrEmpty(DSUtils.GetStringFromUshortArray(result.OfferText)))
                    CheckLicenseError(result);
            }
            else
                CheckLicenseError(result);

            RefreshFeatures(true);
            RefreshLicenseInfo();
        }

        /// <summary>
        /// Accepts hexadecimal digits in either case.
        /// </summary>
        public bool IsAllowedCharForSerialNumber(char c)
        {
            return ((c >= '0') && (c <= '9'))
                || ((c >= 'A') && (c <= 'F'))
                || ((c >= 'a') && (c <= 'f'));
        }

        /// <summary>
        /// For example, a 32-character input such as "0123456789abcdef0123456789ABCDEF" passes,
        /// while 31 characters, or any letter such as 'g', fail.
        /// </summary>
        private bool ActivateLicenseCanExecute()
        {
            return ((SerialNumberInputText != null)
                && (SerialNumberInputText.Count() == 32)
                && SerialNumberInputText.All(IsAllowedCharForSerialNumber));
        }

        /// <summary>
        /// Starts a trial through the engine. On success it refreshes features with prices and logs
        /// a "Try" analytics event; otherwise it reports the error.
        /// </summary>
        public void TryFeature(string featureGuid)
        {
            TCheckingResultInfo result;
            EngineHelper.DaemonEngine.ActivateTrialFeature(featureGuid, out result);
            if (result.IsSuccessResult != 0)
            {
                RefreshFeatures(true);
                var group = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
                if (group != null)
                    SenderGoogleAnalytics.SendMessageEvent("GroupsActivations", group.FeatureId, "Try");
            }
            else
                CheckLicenseError(result);
        }
        /// <summary>
        /// Runs the same free-license precheck as ActivateFullPack, then an online check. A feature
        /// still unpaid after the refresh gets a message, with an upgrade link for non-free
        /// licenses, while a paid one logs an "Activate" event.
        /// </summary>
        public void ActivateFeature(string featureGuid)
        {
            TCheckingResultInfo result;
            if (CurLicenseType == TLicenseType.ltFree)
            {
                RefreshLicenseInfo();
                if (CurLicenseType != TLicenseType.ltFree && Serial.Count() == 0)
                {
                    // An id with no matching feature skips the message but still stops the
                    // activation.
                    Feature feature = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
                    if (feature != null)
                        DTMessageBox.Show(DTLocalization.GetString(8972).Replace("{0}", feature.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Online, out result);
            if (result.IsSuccessResult != 0)
            {
                RefreshLicenseInfo();
                RefreshFeatures(true);
                var feature = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
                if (feature != null)
                {
                    if(feature.CurFeatureState.licenseStatus != FeatureLicenseStatus.flsPaid)
                    {
                        if (CurLicenseType == TLicenseType.ltFree)
                        {
                            DTMessageBox.Show(DTLocalization.GetString(9044).Replace("{0}", feature.GetBigName()), DTLocalization.GetString(8973).Replace("{0}", feature.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                        else
                        {
                            var insInfo = EngineHelper.DaemonEngine.GetInstanceInfo();
                            // The upgrade link carries the serial read fresh from the engine and
                            // the feature's link name.
                            var linkToBuy = String.Format("https://www.product-store.example/cart/set_upgrade?config[type]=features&config[serial]={0}&config[features][]={1}&utm_campaign=lite10&utm_source=app&utm_medium=buy", DSUtils.GetStringFromUshortArray(insInfo.Serial), feature.FeatureLinkName);

                            DTMessageBox.Show(String.Format(DTLocalization.GetString(9073), feature.GetBigName(), DTMessageBox.GetLinkText(linkToBuy, DTLocalization.GetString(9074))), 
                                            DTLocalization.GetString(8973).Replace("{0}", feature.GetBigName()), MessageBoxButton.OK, MessageBoxImage.Hand);
                        }
                    } else
                    {
                        SenderGoogleAnalytics.SendMessageEvent("GroupsActivations", feature.FeatureId, "Activate");
                    }
                }
            }
            else
                CheckLicenseError(result);
        }

        /// <summary>
        /// Opens the new-purchase page for a free license and the upgrade page with the engine's
        /// serial for any other type; an unknown id does nothing, and no analytics event is sent
        /// for it.
        /// </summary>
        public void BuyFeature(string featureGuid)
        {
            var feature = _features.FirstOrDefault(item => item.FeatureId == featureGuid);
            if (feature != null)
            {
                if (CurLicenseType == TLicenseType.ltFree)
                    DSUtils.GoUrl(String.Format("https://www.product-store.example/cart/buy_check?abbr=dtLite&for_personal_use=false&features[]={0}&coupon_code=free-personal-license&utm_campaign=lite10&utm_source=app&utm_medium=buy", feature.FeatureLinkName));
                else
                {
                    var insInfo = EngineHelper.DaemonEngine.GetInstanceInfo();
                    DSUtils.GoUrl(String.Format("https://www.product-store.example/cart/set_upgrade?config[type]=features&config[serial]={0}&config[features][]={1}&utm_campaign=lite10&utm_source=app&utm_medium=buy", DSUtils.GetStringFromUshortArray(insInfo.Serial), feature.FeatureLinkName));
                }
                SenderGoogleAnalytics.SendMessageEvent("GroupsActivations", feature.FeatureId, "Buy");
            }
        }

        /// <summary>
        /// An unknown id yields -1, which the getter treats as unset and answers from the persisted
        /// setting.
        /// </summary>
        public void ShowFeature(string featureGuid)
        {
            ItemSelectedIndex = getFeatureIndex(featureGuid);
        }
        
        public Feature GetFeatureByGUID(string featureGuid)
        {
            return _features.FirstOrDefault(item => item.FeatureId == featureGuid);
        }

        /// <summary>
        /// Uses the raw _serial field rather than Serial, so placeholder text never enters the
        /// link. The serial parameter is added only when it is nonempty, and the feature id goes
        /// after '#'.
        /// </summary>
        public void LearnMore(string featureGUID)
        {
            string learnUrl;
            if(!string.IsNullOrEmpty(_serial))
                learnUrl = String.Format("https://www.product-store.example/products/dtLite" + "?utm_campaign=lite10&utm_source=app&utm_medium=learn{0}#{1}", "&serial=" + _serial, featureGUID);
            else
                learnUrl = String.Format("https://www.product-store.example/products/dtLite" + "?utm_campaign=lite10&utm_source=app&utm_medium=learn{0}#{1}", "", featureGUID);
            
            DSUtils.GoUrl(learnUrl);
        }

        /// <summary>
        /// Index, PriceNumber and IsAvailable are plain fields set by the view model, so changing
        /// them raises no notification unless the caller raises one.
        /// </summary>
        public class FullPackFeature : Feature
        {
            public int Index;
            public float PriceNumber;
            public bool IsAvailable;

            public FullPackFeature(LicenseViewModel featureOwner, string featureid, int name, int bigName, int description, string icon,
                                   string iconNone, string iconSelected, string picture, string linkname) : 
                base(featureOwner, featureid,  name,  bigName,  description,  icon, iconNone,  iconSelected,  picture, linkname)
            {
                // The bundle opts out of the color shift that every other entry keeps.
                _isColorShift = false;
            }
        }

        /// <summary>
        /// One licensable entry as the view shows it; its state comes from RefreshState, and its
        /// commands call back into the owning view model with its feature id.
        /// </summary>
        public class Feature : NotifyPropertyChangedObject
        {
            private Localizable _bigName;

            private ImageSource _icon;
            private ImageSource _iconNone;
            private ImageSource _iconSelected;
            private ImageSource _picture;
            private Localizable _description;
            private string _featureid;
            private FeatureState _featureState;
            private LicenseViewModel _featureOwner;
            private string _linkName;
            private string _price;
            private Localizable _nameLocalizable;
            public float PriceFloat;
            /// <summary>
            /// Exposed through IsColorShift; it stays true for every entry except the bundle.
            /// </summary>
            protected bool _isColorShift = true;

            public Feature(LicenseViewModel featureOwner, string featureid, int name, int bigName, int description, string icon,
                            string iconNone, string iconSelected, string picture, string linkname)
            {
                _featureOwner = featureOwner;
                _nameLocalizable = new Localizable(name);
                _nameLocalizable.PropertyChanged += delegate
                {
                    OnPropertyChanged("Name");
                    OnPropertyChanged("NameLocalizable");
                };
                _featureid = featureid;
                _bigName = new Localizable(bigName);
                _bigName.PropertyChanged += delegate
                {
                    OnPropertyChanged("BigName");
                    OnPropertyChanged("BigNameWithTrial");
                };
                _description = new Localizable(description);
                _description.PropertyChanged += delegate
                {
                    OnPropertyChanged("Description");
                };
                _linkName = linkname;
                // A missing resource key yields a null image, and any exception, such as one
                // thrown when no main window exists, leaves the remaining images null instead of
                // failing construction.
                try
                {
                    _icon = Application.Current.MainWindow.TryFindResource(icon) as ImageSource;
                    _iconNone = Application.Current.MainWindow.TryFindResource(iconNone) as ImageSource;
                    _iconSelected = Application.Current.MainWindow.TryFindResource(iconSelected) as ImageSource;
                    _picture = Application.Current.MainWindow.TryFindResource(picture) as ImageSource;
                }
                catch (Exception)
                {
                }
                // The entry counts as not activated until the first RefreshState.
                _featureState.licenseStatus = FeatureLicenseStatus.flsNotActivated;
            }

            /// <summary>
            /// Takes this feature's entry from the check result by comparing ids, then raises every
            /// property that depends on the state. When no entry matches, the state becomes not
            /// activated with TrialDaysLeft -1, which hides Try and shows Activate.
            /// </summary>
            public void RefreshState(TCheckingResultInfo licenseResultInfo)
            {
                try
                {
                    // First throws when no entry matches, and that exception is what leads to the
                    // fallback state below.
                    _featureState = licenseResultInfo.FeaturesStates.First(item => DSUtils.GetStringFromUshortArray(item.pszFeatureId) == _featureid);
                }
                catch (Exception)
                {
                    _featureState.licenseStatus = FeatureLicenseStatus.flsNotActivated;
                    _featureState.TrialDaysLeft = -1;
                }
                OnPropertyChanged("Icon");
                OnPropertyChanged("FeatureId");
                OnPropertyChanged("CurFeatureState");
                OnPropertyChanged("IsFeatureActivatedAndNotSelected");
                OnPropertyChanged("IsItemSelected");
                OnPropertyChanged("Description");
                OnPropertyChanged("TryBtnFeatureVisibility");
                OnPropertyChanged("BuyBtnFeatureVisibility");
                OnPropertyChanged("ActivateBtnFeatureVisibility");
                OnPropertyChanged("BigName");
                OnPropertyChanged("BigNameWithTrial");
                OnPropertyChanged("IsColorShift");
            }

            /// <summary>
            /// Activated means paid, or on trial with days left; a trial at 0 days counts as not
            /// activated.
            /// </summary>
            public bool IsFeatureActivated()
            {
                return IsFeatureActivated(_featureState);
            }

            public static bool IsFeatureActivated(FeatureState state)
            {
                return state.licenseStatus == FeatureLicenseStatus.flsPaid || (state.licenseStatus == FeatureLicenseStatus.flsTrail && state.TrialDaysLeft > 0);
            }

            public bool FeatureCanBeTrial()
            {
                return FeatureCanBeTrial(_featureState);
            }

            /// <summary>
            /// A trial is possible only when the feature is not activated and the engine reports
            /// trial days remaining.
            /// </summary>
            public static bool FeatureCanBeTrial(FeatureState state)
            {
                return state.licenseStatus == FeatureLicenseStatus.flsNotActivated && state.TrialDaysLeft > 0;
            }

            public string FeatureId 
            { 
                get 
                { 
                    return _featureid; 
                }
            }

            public FeatureState CurFeatureState { get { return _featureState; } }

            public string FeatureLinkName { get { return _linkName; } }

            protected bool IsTrial()
            {
                return (_featureState.licenseStatus == FeatureLicenseStatus.flsTrail && _featureState.TrialDaysLeft > 0);
            }

            /// <summary>
            /// A name id of 0, as the bundle uses, returns the fixed text instead of a translation.
            /// </summary>
            public string Name
            {
                get
                {
                    if (_nameLocalizable.TranslationId == 0)
                        return "Full Pack";
                    return _nameLocalizable.Value;
                }
            }
            public Localizable NameLocalizable
            {
                get
                {
                    return _nameLocalizable;
                }
                set
                {
                    if (_nameLocalizable == value)
                        return;
                    _nameLocalizable = value;
                    OnPropertyChanged("Name");
                    OnPropertyChanged("NameLocalizable");
                }
            }
            public Localizable BigName
            {
                get
                {
                    return _bigName;
                }
                set
                {
                    if (_bigName == value)
                        return;
                    _bigName = value;
                    OnPropertyChanged("BigName");
                }
            }
            /// <summary>
            /// On trial, the days left are appended using a translated text whose "%d" placeholder
            /// is turned into "{0}" for string.Format; with 5 days left, the result is the big
            /// name, ": ", then that text filled with 5.
            /// </summary>
            public string BigNameWithTrial
            {
                get
                {
                    if (_featureState.licenseStatus != FeatureLicenseStatus.flsTrail)
                        return GetBigName();
                    return GetBigName() + ": " + string.Format(DTLocalization.GetString(4319).Replace("%d", "{0}"), _featureState.TrialDaysLeft);
                }
            }
            public string Price
            {
                get
                {
                    return _price;
                }
                set
                {
                    if (_price == value)
                        return;
                    _price = value;
                    OnPropertyChanged("Price");
                }
            }
            public string GetBigName()
            {
               return _bigName.ToString();
            }

            /// <summary>
            /// Selection takes precedence over activation: a selected entry shows the selected icon
            /// even when it is activated.
            /// </summary>
            public ImageSource Icon
            {
                get
                {
                    if (IsItemSelected)
                        return _iconSelected;
                    if(this.IsFeatureActivated())
                        return _icon;
                    return _iconNone;
                }
            }

            public bool IsFeatureActivatedAndNotSelected
            {
                get
                {
                    return (!IsItemSelected && this.IsFeatureActivated());
                }
            }
            public ImageSource Picture
            {
                get
                {
                    return _picture;
                }
            }
            public Localizable Description 
            { 
                get 
                { return _description; } 
            }

            /// <summary>
            /// True only at exactly 0 days; the fallback value of -1 does not count as expired.
            /// </summary>
            public bool TrialIsExpired
            {
                get
                {
                    return (_featureState.TrialDaysLeft == 0);
                }
            }

            public bool IsTrialFeatureVisibility
            {
                get
                {
                    return _featureState.licenseStatus == FeatureLicenseStatus.flsTrail;
                }
            }
            /// <summary>
            /// Its setter also notifies Icon and IsFeatureActivatedAndNotSelected, which both read
            /// the selection.
            /// </summary>
            protected bool _isItemSeleted;
            public bool IsItemSelected
            {
                get
                {
                    return _isItemSeleted;
                }
                set
                {
                    if (_isItemSeleted == value)
                        return;

                    _isItemSeleted = value;
                    OnPropertyChanged("IsItemSelected");
                    OnPropertyChanged("IsFeatureActivatedAndNotSelected");
                    OnPropertyChanged("Icon");
                }
            }

            public bool IsColorShift
            {
                get
                {
                    return _isColorShift;
                }
            }

            private ICommand _tryFeatureLicenseCommand;
            public ICommand TryFeatureLicenseCommand
            {
                get
                {
                    // Each command is created on first access and cached, and it forwards to the
                    // owner with this entry's id.
                    return _tryFeatureLicenseCommand ?? (_tryFeatureLicenseCommand = new RelayCommand(TryFeatureLicense));
                }
            }

            private void TryFeatureLicense()
            {
                this._featureOwner.TryFeature(_featureid);
            }
            private ICommand _activateFeatureLicenseCommand;
            public ICommand ActivateFeatureLicenseCommand
            {
                get
                {
                    return _activateFeatureLicenseCommand ?? (_activateFeatureLicenseCommand = new RelayCommand(ActivateFeatureLicense));
                }
            }

            private void ActivateFeatureLicense()
            {
                this._featureOwner.ActivateFeature(_featureid);
            }
            private ICommand _buyFeatureLicenseCommand;
            public ICommand BuyFeatureLicenseCommand
            {
                get
                {
                    return _buyFeatureLicenseCommand ?? (_buyFeatureLicenseCommand = new RelayCommand(BuyFeatureLicense));
                }
            }
            private void BuyFeatureLicense()
            {
                this._featureOwner.BuyFeature(_featureid);
            }
            private ICommand _learnMoreFeatureLicenseCommand;
            public ICommand LearnMoreFeatureLicenseCommand
            {
                get
                {
                    return _learnMoreFeatureLicenseCommand ?? (_learnMoreFeatureLicenseCommand = new RelayCommand(LearnMoreFeatureLicense));
                }
            }

            /// <summary>
            /// The "Learn" event is logged after the page is opened.
            /// </summary>
            private void LearnMoreFeatureLicense()
            {
                this._featureOwner.LearnMore(_featureid);
                SenderGoogleAnalytics.SendMessageEvent("GroupsActivations", _featureid, "Learn");
            }

            public bool TryBtnFeatureVisibility
            {
                get
                {
                    return this.FeatureCanBeTrial();
                }
            }
            /// <summary>
            /// Shown when the feature is not activated and either no trial is possible or the trial
            /// has run out at 0 days. For example, not activated with TrialDaysLeft -1 shows it,
            /// while a trial with 3 days left hides it.
            /// </summary>
            public bool ActivateBtnFeatureVisibility
            {
                get
                {
                    return !this.IsFeatureActivated() && ((_featureState.licenseStatus == FeatureLicenseStatus.flsNotActivated && !this.FeatureCanBeTrial()) || (_featureState.licenseStatus == FeatureLicenseStatus.flsTrail && _featureState.TrialDaysLeft == 0));
                }
            }
            /// <summary>
            /// Any status other than paid, trial included, shows the buy button.
            /// </summary>
            public bool BuyBtnFeatureVisibility
            {
                get
                {
                    return (_featureState.licenseStatus != FeatureLicenseStatus.flsPaid);
                }
            }
        }
    }
}
