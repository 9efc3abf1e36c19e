using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.View.Controls
{
    /// <summary>
    /// Rectangle selection for a list or tree: dragging from empty space draws a rectangle in
    /// the host grid and selects, in the container, the items the rectangle covers. With Ctrl
    /// held at the start the earlier selection is kept.
    /// </summary>
    public class DragSelection
    {
        private readonly ItemsControl _itemsControl;
        private readonly ISelectableContainer _container;
        private readonly Func<Rect, List<object>> _getItemsInRect;
        private readonly Rectangle _rectangle;
        private readonly HashSet<object> _selectedByDrag = new HashSet<object>();
        private HashSet<object> _keptSelection = new HashSet<object>();
        private Point _startPoint;
        private bool _isMouseDown;
        private bool _isDragging;

        /// <summary>
        /// Raised once per drag, when the mouse has moved far enough to start the rectangle.
        /// </summary>
        public event Action OnDragSelectionStarted;

        private DragSelection(Grid host, ItemsControl itemsControl, ISelectableContainer container, Func<Rect, List<object>> getItemsInRect)
        {
            _itemsControl = itemsControl;
            _container = container;
            _getItemsInRect = getItemsInRect;

            _rectangle = new Rectangle
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                IsHitTestVisible = false,
                Visibility = Visibility.Collapsed,
                Stroke = SystemColors.HighlightBrush,
                Fill = new SolidColorBrush(SystemColors.HighlightColor) { Opacity = 0.25 }
            };
            Grid.SetRowSpan(_rectangle, Math.Max(1, host.RowDefinitions.Count));
            Grid.SetColumnSpan(_rectangle, Math.Max(1, host.ColumnDefinitions.Count));
            host.Children.Add(_rectangle);

            itemsControl.PreviewMouseLeftButtonDown += OnMouseDown;
            itemsControl.PreviewMouseMove += OnMouseMove;
            itemsControl.PreviewMouseLeftButtonUp += OnMouseUp;
            itemsControl.LostMouseCapture += (sender, args) =>
            {
                // Only the list's own capture ends the drag, not that of an element inside it.
                if (args.OriginalSource == _itemsControl)
                    EndDrag();
            };
        }

        /// <summary>
        /// Adds rectangle selection to itemsControl. getItemsInRect returns the items whose rows
        /// meet a rectangle given in itemsControl's coordinates. Returns null when a part is
        /// missing, for example before the control's template is applied.
        /// </summary>
        public static DragSelection AttachDragSelection(Grid host, ItemsControl itemsControl, ISelectableContainer container, Func<Rect, List<object>> getItemsInRect)
        {
            if (host == null || itemsControl == null || container == null || getItemsInRect == null)
                return null;
            return new DragSelection(host, itemsControl, container, getItemsInRect);
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press on empty space starts a rectangle; presses on items stay with the list,
            // those on the scroll bar or the column headers with them.
            Point point = e.GetPosition(_itemsControl);
            if (VisualTreeHelperExt.HitTestTreeViewItem(_itemsControl, point) != null
                || VisualTreeHelperExt.GetItemByMousePoint(_itemsControl, point, typeof(ScrollBar)) != null
                || VisualTreeHelperExt.GetItemByMousePoint(_itemsControl, point, typeof(GridViewHeaderRowPresenter)) != null)
                return;
            _startPoint = point;
            _isMouseDown = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_isMouseDown || e.LeftButton != MouseButtonState.Pressed)
                return;

            Point point = e.GetPosition(_itemsControl);
            if (!_isDragging)
            {
                if (Math.Abs(point.X - _startPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(point.Y - _startPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                StartDrag();
            }

            var rect = new Rect(_startPoint, point);
            ShowRectangle(rect);
            UpdateSelection(_getItemsInRect(rect));
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            EndDrag();
        }

        private void StartDrag()
        {
            _isDragging = true;
            _selectedByDrag.Clear();
            if (KeysState.IsCtrlHold)
            {
                _keptSelection = new HashSet<object>(_container.ISelectedItems);
            }
            else
            {
                _keptSelection = new HashSet<object>();
                _container.DeSelectAll();
            }
            _itemsControl.CaptureMouse();
            OnDragSelectionStarted?.Invoke();
        }

        private void EndDrag()
        {
            _isMouseDown = false;
            if (!_isDragging)
                return;
            _isDragging = false;
            _rectangle.Visibility = Visibility.Collapsed;
            if (_itemsControl.IsMouseCaptured)
                _itemsControl.ReleaseMouseCapture();
        }

        /// <summary>
        /// Selects the items that came under the rectangle and releases those it left, leaving
        /// the kept selection alone.
        /// </summary>
        private void UpdateSelection(List<object> items)
        {
            var covered = new HashSet<object>(items);
            foreach (object item in _selectedByDrag.Where(item => !covered.Contains(item)).ToList())
            {
                _container.DeSelectItem(item);
                _selectedByDrag.Remove(item);
            }
            foreach (object item in items)
            {
                if (_keptSelection.Contains(item) || !_selectedByDrag.Add(item))
                    continue;
                _container.SelectItem(item);
            }
        }

        private void ShowRectangle(Rect rect)
        {
            var host = (FrameworkElement)_rectangle.Parent;
            Rect hostRect = _itemsControl.TransformToVisual(host).TransformBounds(rect);
            _rectangle.Margin = new Thickness(hostRect.Left, hostRect.Top, 0, 0);
            _rectangle.Width = hostRect.Width;
            _rectangle.Height = hostRect.Height;
            _rectangle.Visibility = Visibility.Visible;
        }
    }
}
