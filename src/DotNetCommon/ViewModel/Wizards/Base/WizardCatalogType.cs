/*
 * Lists wizard catalog categories; values are implicit, so MainPage is 0 and OTHER is 7.
 */
namespace DotNetCommon.ViewModel.Wizards.Base
{
    public enum WizardCatalogType
    {
        MainPage,
        Drives,
        Settings,
        ImageEditor,
        
        Burn,
        VHD,
        USB,

        OTHER
    }
}
