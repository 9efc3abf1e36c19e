using System.Windows;
using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>
    /// A row of a TreeListView: its header is shown in the cells of the tree's columns, and its
    /// children are rows of the same kind.
    /// </summary>
    public class TreeListViewItem : TreeViewItem
    {
        static TreeListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListViewItem), new FrameworkPropertyMetadata(typeof(TreeListViewItem)));
        }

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
