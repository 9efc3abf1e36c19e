using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// A wizard page: the view made by the wizard view factory and the view model bound to it.
    /// </summary>
    public class WizardPageViewAndModel
    {
        public WizardPageViewAndModel(UserControl view, DTWizardPageBaseVM model)
        {
            View = view;
            Model = model;
            View.DataContext = model;
            // A page starts from its defaults the first time it is shown.
            Model.ShouldResetToDefaults = true;
        }

        public UserControl View { get; }

        public DTWizardPageBaseVM Model { get; }
    }

    public static class WizardPageViewAndModelExtensions
    {
        /// <summary>
        /// Returns the page whose view model is the given one, or null when the wizard has no such
        /// page.
        /// </summary>
        public static WizardPageViewAndModel FindFirstByModel(this IEnumerable<WizardPageViewAndModel> pages, DTWizardPageBaseVM model)
        {
            return pages.FirstOrDefault(page => page.Model == model);
        }
    }
}
