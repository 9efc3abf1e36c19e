using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls.ComboBoxes
{
    /// <summary>
    /// The combo box the application's pages use. It looks and behaves like ComboBox; the callers
    /// in the sources use only ComboBox's own members.
    /// </summary>
    public class ColoredComboBox : ComboBox
    {
    }
}
