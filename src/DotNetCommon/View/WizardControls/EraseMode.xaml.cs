/*
 * Code-behind for the EraseMode user control; it only loads the XAML-defined layout.
 */
using DotNetCommon.ViewModel.Wizards.Pages;
using System.Windows;
using System.Windows.Controls;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for EraseMode.xaml
    /// </summary>
    public partial class EraseMode : UserControl
    {
        public EraseMode()
        {
            InitializeComponent();
        }
    }
}
