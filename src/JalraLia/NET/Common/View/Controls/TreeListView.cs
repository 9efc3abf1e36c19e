using System.Windows;
using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>
    /// A tree whose rows are split into the cells of Columns, under a row of column headers, like
    /// a ListView in GridView mode. The look is defined in Themes/Generic.xaml.
    /// </summary>
    public class TreeListView : TreeView
    {
        static TreeListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListView), new FrameworkPropertyMetadata(typeof(TreeListView)));
        }

        /// <summary>
        /// The columns shared by the header row and every item row.
        /// </summary>
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }
    }
}
