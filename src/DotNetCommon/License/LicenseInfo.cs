using DotNetCommon.Utils;
using EngineLib;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.License
{
    /// <summary>
    /// Licence state shared by the licence wizard pages. It holds the last engine checking result
    /// in readable form, together with the serial and hardware ID of this instance. Every check or
    /// activation a page runs is loaded into it through GetLicenseInfo.
    /// </summary>
    internal class LicenseInfo
    {
        public TLicenseCheckingResult CheckLicenseResult { get; private set; }

        /// <summary>
        /// The engine's own verdict on the last result: true when the licence passed.
        /// </summary>
        public bool IsSuccessResult { get; private set; }

        public TLicenseType LicenseType { get; private set; }

        /// <summary>
        /// Server message of the last result, empty when there is none.
        /// </summary>
        public string Message { get; private set; }

        public string OfferHtml { get; private set; }

        public string BuyButtonText { get; private set; }

        public string BuyButtonUrl { get; private set; }

        public string AdditionalLinkText { get; private set; }

        public string AdditionalLinkUrl { get; private set; }

        public int PaidMajorVersion { get; private set; }

        /// <summary>
        /// Where the engine says the new version is had, when it reports one.
        /// </summary>
        public string UpdateUrl { get; private set; }

        public int TrialDaysLeft { get; private set; }

        /// <summary>
        /// Paid serial the engine has on record, which may belong to an earlier major version.
        /// </summary>
        public string ExistingPaidSerial { get; private set; }

        public string Serial { get; private set; }

        public string HardwareId { get; private set; }

        /// <summary>
        /// A trial run while a paid serial of an earlier version is on record, that is, a trial of
        /// the update.
        /// </summary>
        public bool IsTryUpdateVersion
        {
            get
            {
                return LicenseType == TLicenseType.ltTrial && !string.IsNullOrEmpty(ExistingPaidSerial);
            }
        }

        /// <summary>
        /// Loads a checking result of the engine, and rereads serial and hardware ID from the
        /// engine, since an activation may have changed them.
        /// </summary>
        public void GetLicenseInfo(TCheckingResultInfo resultInfo)
        {
            CheckLicenseResult = resultInfo.Result;
            IsSuccessResult = resultInfo.IsSuccessResult != 0;
            LicenseType = resultInfo.LicenseType;
            Message = DSUtils.GetStringFromUshortArray(resultInfo.Message);
            OfferHtml = DSUtils.GetStringFromUshortArray(resultInfo.OfferText);
            BuyButtonText = DSUtils.GetStringFromUshortArray(resultInfo.OfferButtonText);
            BuyButtonUrl = DSUtils.GetStringFromUshortArray(resultInfo.OfferLink);
            AdditionalLinkText = DSUtils.GetStringFromUshortArray(resultInfo.AdditionalURLText);
            AdditionalLinkUrl = DSUtils.GetStringFromUshortArray(resultInfo.AdditionalURL);
            PaidMajorVersion = resultInfo.PaidMajorVersion;
            UpdateUrl = DSUtils.GetStringFromUshortArray(resultInfo.UpdateURL);
            TrialDaysLeft = resultInfo.TrialDaysLeft;
            ExistingPaidSerial = DSUtils.GetStringFromUshortArray(resultInfo.PaidSerial);

            TInstanceInfo instanceInfo = EngineHelper.DaemonEngine.GetInstanceInfo();
            Serial = DSUtils.GetStringFromUshortArray(instanceInfo.Serial);
            HardwareId = DSUtils.GetStringFromUshortArray(instanceInfo.HardwareId);
        }

        /// <summary>
        /// True only for a plain success: the engine passed the licence and reported nothing to
        /// act on.
        /// </summary>
        public bool IsCheckActivationClean()
        {
            return IsSuccessResult && CheckLicenseResult == TLicenseCheckingResult.lcrSuccess;
        }

        /// <summary>
        /// The serial an upgrade is bought for: the paid serial on record, or else the serial of
        /// this instance.
        /// </summary>
        public string GetExistingSerial()
        {
            return string.IsNullOrEmpty(ExistingPaidSerial) ? Serial : ExistingPaidSerial;
        }
    }
}
