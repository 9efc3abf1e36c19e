namespace JalraLia.NET.Common.Localization
{
    // The numeric ids of these strings in the language files are not in the sources: the members
    // below carry the compiler's default numbering, not the real ids, and must be given their
    // values before DTLocalization.GetString(DTStringID) can return the intended texts.

    /// <summary>
    /// Named ids of the texts the licence pages show.
    /// </summary>
    public enum DTStringID
    {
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
