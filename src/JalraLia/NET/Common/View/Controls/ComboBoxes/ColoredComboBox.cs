using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls.ComboBoxes
{
    /// <summary>
    /// The combo box the application's pages use. It looks and behaves like ComboBox.
    /// </summary>
    public class ColoredComboBox : ComboBox
    {
    }
}
