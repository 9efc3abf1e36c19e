using System.Windows.Controls;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for VHDLabel.xaml
    /// </summary>
    public partial class VHDLabel : UserControl
    {
        /// <summary>
        /// Only loads the XAML with its tbLabel text block.
        /// </summary>
        public VHDLabel()
        {
            InitializeComponent();
        }
    }
}
