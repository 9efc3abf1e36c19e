/*
 * Gives names to numeric text ids: DTLocalization.GetString casts a member to int and passes that
 * number to the application's StringProvider.
 */
namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Named ids of the texts the licence pages show.
    /// </summary>
    public enum DTStringID
    {
        /// <summary>
        /// Members have no explicit values, so they count up from 0 in order, and inserting or
        /// reordering one shifts every later id.
        /// </summary>
        DSNetStr_Dialog_License_Subscription_EmailNotConfirmed,
        DSNetStr_Dialog_License_Subscription_EmailNotConfirmed_Title,
        DSNetStr_Dialog_Welcome_Header_NotRegistered,
        DSNetStr_Dialog_Welcome_Header_Registered,
        DSNetStr_Dialog_Welcome_Header_Registered_OfferNotSubmitted,
        DSNetStr_Dialog_Welcome_TrialExpired,
        DSNetStr_MsgATitle_SetupConnection,
        DSNetStr_MsgC_Attention,
        DSNetStr_MsgC_UnavailableServer,
        DSNetStr_Offer_ExpireDate
    }
}
