using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls.Buttons
{
    /// <summary>
    /// The small tool button of the application's lists. It looks and behaves like Button.
    /// </summary>
    public class RecolorableImageButton : Button
    {
    }
}
