using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Hit tests that answer which element or list item lies under a point.
    /// </summary>
    public static class VisualTreeHelperExt
    {
        /// <summary>
        /// The topmost visual under the point, relative to reference; null over nothing.
        /// </summary>
        public static HitTestResult HitTest(Visual reference, Point point)
        {
            return VisualTreeHelper.HitTest(reference, point);
        }

        /// <summary>
        /// The hit under the point when it lies in an item of a tree or list (a TreeViewItem or
        /// a ListBoxItem such as a ListViewItem); null over empty space, headers or scroll bars.
        /// </summary>
        public static HitTestResult HitTestTreeViewItem(Visual reference, Point point)
        {
            HitTestResult result = HitTest(reference, point);
            if (result == null)
                return null;
            for (DependencyObject element = result.VisualHit; element != null && element != reference; element = VisualTreeHelper.GetParent(element))
            {
                if (element is TreeViewItem || element is ListBoxItem)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// The element of the given type (for example DataGridRow) that contains the point, or
        /// null.
        /// </summary>
        public static DependencyObject GetItemByMousePoint(Visual reference, Point point, Type itemType)
        {
            HitTestResult result = HitTest(reference, point);
            if (result == null)
                return null;
            for (DependencyObject element = result.VisualHit; element != null; element = VisualTreeHelper.GetParent(element))
            {
                if (itemType.IsInstanceOfType(element))
                    return element;
                if (element == reference)
                    break;
            }
            return null;
        }

        /// <summary>
        /// The first element of type T below parent in the visual tree, searched level by level;
        /// null when there is none.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            var pending = new Queue<DependencyObject>();
            pending.Enqueue(parent);
            while (pending.Count > 0)
            {
                DependencyObject element = pending.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    if (child is T found)
                        return found;
                    pending.Enqueue(child);
                }
            }
            return null;
        }
    }
}
