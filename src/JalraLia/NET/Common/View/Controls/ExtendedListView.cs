using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>
    /// The list view the application's lists are built on. It looks and behaves like ListView.
    /// </summary>
    public class ExtendedListView : ListView
    {
    }
}
