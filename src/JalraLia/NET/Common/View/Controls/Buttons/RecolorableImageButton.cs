using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls.Buttons
{
    /// <summary>
    /// The small tool button of the application's lists. It looks and behaves like Button; the
    /// callers in the sources use only Button's own members.
    /// </summary>
    public class RecolorableImageButton : Button
    {
    }
}
