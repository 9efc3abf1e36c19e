using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    /// <summary>
    /// A text box for a file path: characters that cannot occur in a path are refused, whether
    /// typed or pasted.
    /// </summary>
    public class PathTextBox : TextBox
    {
        public PathTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsAllowed(e.Text))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.SourceDataObject.GetData(DataFormats.UnicodeText) is string text) || !IsAllowed(text))
                e.CancelCommand();
        }

        private static bool IsAllowed(string text)
        {
            return text.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }
    }
}
