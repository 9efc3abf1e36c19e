/*
 * Shows the view model's file tree in a TreeListView and turns mouse and keyboard input into
 * selection, rename, delete, create-folder, sort and drag-and-drop calls on the WriteDataProjectVM
 * held in DataContext. Selection state lives in the view model (CurrentNode, PreviousNode,
 * SelectedItems), and the control reads and writes it through private proxy properties. Plain left
 * clicks are counted against a timer set to the system double-click interval; when that timer
 * elapses after the same item was released twice in a row, that item enters rename mode. Dragging
 * starts in the mouse-move handler and runs DoDragDrop synchronously, while the drop handlers
 * record a target that the mouse-move code then passes to MoveItem. The template parts treeView
 * and MainGrid are looked up only on Loaded, so the handlers that use them depend on the control
 * being loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.Controls;
using DotNetCommon.Annotations;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.FileSystem;
using DotNetCommon.ViewModel.Wizards.Pages;

namespace DotNetCommon.View.WizardControls
{
    public partial class DataListControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Native

        /// <summary>
        /// Win32 call that returns the user's double-click interval in milliseconds; it sets the
        /// click-counting timer's interval.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern uint GetDoubleClickTime();

        #endregion

        #region Private Members

        /// <summary>
        /// Template part found on Loaded; it stays null until then.
        /// </summary>
        private TreeListView treeView;
        private Grid MainGrid;
        /// <summary>
        /// Elapsed is raised on a thread-pool thread because no SynchronizingObject is set, so
        /// EvaluateClicks marshals UI work to the dispatcher.
        /// </summary>
        private System.Timers.Timer MouseDoubleClickTimer;
        /// <summary>
        /// Counts plain left presses within one timer interval; it is reset on the second press,
        /// when the timer elapses and when the tree scrolls.
        /// </summary>
        private int _clickCounter = 0;
        /// <summary>
        /// Set when a release lands on the same item as the previous release; EvaluateClicks
        /// consumes it, and a second press, a drag or a band selection clears it.
        /// </summary>
        private bool _bEditModePending = false;
        private Point _prevMouseDownPoint;
        /// <summary>
        /// Set by a plain press that reaches selection and cleared when band selection starts; the
        /// mouse-move handler starts a drag only while it is true.
        /// </summary>
        private bool _allowTreeViewItemsDrag;
        /// <summary>
        /// Item under the pointer at the last left release; releasing on that item again arms
        /// rename.
        /// </summary>
        private FSItem _previousMouseUpSelectedItem = null;
        /// <summary>
        /// Last effect computed in DragOver, reported again from DragLeave.
        /// </summary>
        private DragDropEffects _currentDragDropEffect = DragDropEffects.None;

        /// <summary>
        /// CurrentSelectedItem captured when a drag is first prepared; restored when the drag ends
        /// with no effect and highlighted again on DragLeave.
        /// </summary>
        private FSItem prevDragSelected;
        /// <summary>
        /// Snapshot of SelectedItems taken when a drag starts; a non-null value tells the drop
        /// handlers that the drag came from this tree.
        /// </summary>
        private List<FSItem> draggedItems = null;

        /// <summary>
        /// Set by the drop handlers while DoDragDrop is running and read by the mouse-move handler
        /// after it returns.
        /// </summary>
        private FSItem targetItem = null;
        /// <summary>
        /// Pointer position, relative to treeView, when the left button was first seen pressed
        /// during a move; dragPrepare stays true until a move with the button up.
        /// </summary>
        private Point prevPosition;
        private bool dragPrepare = false;

        #endregion

        #region Properties

        /// <summary>
        /// Casts on every access: a null DataContext yields null, and any other type throws
        /// InvalidCastException.
        /// </summary>
        private WriteDataProjectVM _treeDataContext
        {
            get { return (WriteDataProjectVM) DataContext; }
        }

        /// <summary>
        /// Writes go straight to the view model's CurrentNode, so commands run on the view model
        /// see the same item.
        /// </summary>
        private FSItem CurrentSelectedItem
        {
            get { return _treeDataContext.CurrentNode; }
            set { _treeDataContext.CurrentNode = value; }
        }

        private FSItem PreviousSelectedItem
        {
            get { return _treeDataContext.PreviousNode; }
            set { _treeDataContext.PreviousNode = value; }
        }

        #endregion

        #region Constructor

        public DataListControl()
        {
            InitializeComponent();

            // Two presses within this interval count as a double click.
            MouseDoubleClickTimer = new System.Timers.Timer(GetDoubleClickTime());
            MouseDoubleClickTimer.Elapsed += EvaluateClicks;

            // Each time DataContext becomes a WriteDataProjectVM, the tree is registered as the
            // element to refocus and the selection callback is attached.
            DataContextChanged += (s, o) =>
            {
                if (DataContext is WriteDataProjectVM)
                {
                    ((WriteDataProjectVM) DataContext).ElementToReturnFocusTo.Value = treeView;
                    ((WriteDataProjectVM) DataContext).OnSelectionChanged +=
                        OnViewModelSelectionChanged;
                }
            };

            // HideContextMenu closes the commands popup through the application dispatcher, so it
            // works from whatever thread raises the event.
            BaseApp.deviceChangedEvent += HideContextMenu;

            Loaded += (s, e) =>
            {
                // The parts come from the control's own template, which is applied by the time
                // Loaded fires.
                treeView = Template.FindName("treeView", this) as TreeListView;
                MainGrid = Template.FindName("MainGrid", this) as Grid;

                // Band selection over MainGrid uses GetICItemByMouseRect to map the dragged
                // rectangle to items.
                var dragSelection = DragSelection.AttachDragSelection(MainGrid, treeView, _treeDataContext,
                    GetICItemByMouseRect);
                if (dragSelection != null)
                {
                    // When a band selection begins, item dragging and any pending rename are
                    // cancelled, so one gesture cannot trigger either of them as well.
                    dragSelection.OnDragSelectionStarted += delegate
                    {
                        _allowTreeViewItemsDrag = false;
                        _bEditModePending = false;
                    };
                }

                // Gives the tree keyboard focus so arrow, F2 and Delete handling work at once.
                Keyboard.Focus(treeView);
            };
        }

        /// <summary>
        /// Mirrors the view model's selection in the tree: the last entry of SelectedItems is
        /// resolved from the current root item with FindPathForItem and passed to
        /// treeView.SelectItem.
        /// </summary>
        private void OnViewModelSelectionChanged()
        {
            treeView.SelectItem(((FSItem) treeView.Items.CurrentItem).FindPathForItem(_treeDataContext.SelectedItems.LastOrDefault()));
        }

        /// <summary>
        /// The parameters are unused; the signature only has to match deviceChangedEvent.
        /// </summary>
        private void HideContextMenu(string s, bool b, IntPtr context)
        {
            var commandsPopup = Resources["commandsPopup"] as ContextMenu;

            if (commandsPopup != null)
            {
                // Invoke is synchronous, so the popup is closed before the handler returns.
                Application.Current.Dispatcher.Invoke(new Action(() => { commandsPopup.IsOpen = false; }));
            }
        }

        #endregion

        #region Events

        #region [TreeView] events

        /// <summary>
        /// Column 0 is resized here. Each column keeps at least 20 units and the two together stay
        /// within ActualWidth. With ActualWidth 300 and column 1 at 100, dragging column 0 to 290
        /// exceeds 280, so it becomes 280 and column 1 becomes 20. Dragging it to 250 leaves it at
        /// 250, and since 250 + 100 &gt; 300, column 1 shrinks to 50.
        /// </summary>
        private void GridViewColumnHeaderName_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged && treeView.Columns != null)
            {
                if (e.NewSize.Width < 20)
                {
                    treeView.Columns[0].Width = 20;
                    return;
                }

                if (e.NewSize.Width > treeView.ActualWidth - 20)
                {
                    treeView.Columns[0].Width = treeView.ActualWidth - 20;
                    treeView.Columns[1].Width = 20;
                    return;
                }

                if (e.NewSize.Width + treeView.Columns[1].Width > treeView.ActualWidth)
                {
                    treeView.Columns[0].Width = e.NewSize.Width;
                    treeView.Columns[1].Width = treeView.ActualWidth - treeView.Columns[0].Width;
                }
            }
        }

        /// <summary>
        /// Column 1 keeps at least 20 units and is cut back to the width left by column 0. With
        /// ActualWidth 300 and column 0 at 200, a new width of 150 exceeds 100, so it becomes 100;
        /// with column 0 at 290 it would become max(20, 10) = 20.
        /// </summary>
        private void GridViewColumnHeaderSize_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged && treeView.Columns != null)
            {
                if (e.NewSize.Width < 20)
                {
                    treeView.Columns[1].Width = 20;
                    return;
                }

                if (e.NewSize.Width > treeView.ActualWidth - treeView.Columns[0].Width)
                {
                    treeView.Columns[1].Width = Math.Max(20, treeView.ActualWidth - treeView.Columns[0].Width);
                }
            }
        }

        private bool IsTreeInEditMode
        {
            get { return _treeDataContext.IsTreeInEditMode; }
        }

        private void SetCurrentItemInEditMode()
        {
            _treeDataContext.RenameItemCommand.Execute(null);
        }

        /// <summary>
        /// The item is selected through the view model before RenameItemCommand runs with no
        /// parameter, so the command runs after the selection has moved to fsItem.
        /// </summary>
        private void SetItemInEditMode(FSItem fsItem)
        {
            _treeDataContext.SelectItem(fsItem, true);
            _treeDataContext.RenameItemCommand.Execute(null);
        }

        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
        }

        /// <summary>
        /// The rename box takes the keyboard as soon as an item enters edit mode, with the whole
        /// name selected.
        /// </summary>
        private void RenameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (TextBox) sender;
            if (textBox.IsVisible)
            {
                textBox.Focus();
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Return, Escape or a click elsewhere moves the focus away: the typed name is written to
        /// the item, then its edit mode ends.
        /// </summary>
        private void RenameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = (TextBox) sender;
            // The null-conditional skips the write when Text has no binding; the text is pushed
            // before IsEditing is cleared.
            textBox.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
            ((FSItem) textBox.DataContext).IsEditing = false;
        }

        #endregion

        /// <summary>
        /// Callback for band selection: it returns every visible FSItem whose row intersects the
        /// rectangle, given in treeView coordinates.
        /// </summary>
        private List<object> GetICItemByMouseRect(Rect rectToSearch)
        {
            var list = new List<object>();
            GetRecursiveItems(rectToSearch, treeView, treeView.Items, list);

            return list;
        }

        /// <summary>
        /// Depth-first walk over generated containers. Children are tested before their parent, so
        /// they are added ahead of it. An item with no generated container ends the walk of that
        /// level, including its later siblings.
        /// </summary>
        private void GetRecursiveItems(Rect rectToSearch, ItemsControl ic, ItemCollection items, List<object> list)
        {
            foreach (var item in items)
            {
                var tvItem = ic.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                if (tvItem == null)
                {
                    return;
                }

                if (tvItem.Items.Count > 0)
                {
                    GetRecursiveItems(rectToSearch, tvItem, tvItem.Items, list);
                }

                // The row height comes from the template part outerBorder rather than from the
                // item itself, because an expanded TreeViewItem's own height also covers its
                // children.
                var outerBorder = tvItem.Template.FindName("outerBorder", tvItem) as Border;

                var rectFramework = new Rect(0, 0, tvItem.ActualWidth, outerBorder.ActualHeight);

                // Converts the row into treeView coordinates so it can be compared with
                // rectToSearch.
                var rectItem = tvItem.TransformToAncestor(treeView)
                    .TransformBounds(rectFramework);

                if (rectToSearch.IntersectsWith(rectItem))
                {
                    var fsitem = tvItem.Header as FSItem;
                    if (fsitem != null)
                    {
                        // Visibility filter shared with GetFSItemByMousePoint: an item counts only
                        // if it is a root, has no parent, or has a parent that is expanded or is
                        // the root. An item inside a collapsed non-root folder is skipped even
                        // when its container still exists.
                        if (fsitem.IsRoot ||
                            fsitem.Parent == null ||
                            fsitem.Parent.IsExpanded ||
                            fsitem.Parent.IsRoot)
                        {
                            list.Add(fsitem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests the point, climbs to the enclosing TreeViewItem and returns its FSItem. It
        /// returns null for empty space or for an item that fails the same visibility filter used
        /// in band selection.
        /// </summary>
        private FSItem GetFSItemByMousePoint(Point pointToSearch)
        {
            HitTestResult hitTestresult = VisualTreeHelperExt.HitTestTreeViewItem(treeView, pointToSearch);

            DependencyObject source = null;

            if (hitTestresult != null)
            {
                source = VisualTreeHelperExt.HitTestTreeViewItem(treeView, pointToSearch).VisualHit;
            }

            var item = GetFSItemFromTreeViewElement(source);

            if (item != null)
            {
                if (!(item.IsRoot || item.Parent == null || item.Parent.IsExpanded || item.Parent.IsRoot))
                {
                    return null;
                }

                return item;
            }

            return null;
        }

        /// <summary>
        /// Climbs visual parents to the nearest TreeViewItem, so a click on a nested row yields
        /// that row's item and not an outer folder's. It returns null when there is no such
        /// ancestor or its Header is not an FSItem.
        /// </summary>
        private FSItem GetFSItemFromTreeViewElement(DependencyObject dependencyObject)
        {
            FSItem fsitem = null;

            while (dependencyObject != null)
            {
                if (dependencyObject is TreeViewItem)
                {
                    fsitem = ((TreeViewItem) dependencyObject).Header as FSItem;
                    break;
                }

                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return fsitem;
        }

        private void OnTreeViewSelectionChanged()
        {
            // Tag holds the container stored by TreeViewItem_Selected; when the root is selected,
            // the enclosing ScrollViewer first scrolls to the top.
            var tvi = VisualUpwardSearch<TreeViewItem>(treeView.Tag as DependencyObject) as TreeViewItem;
            if (tvi != null)
            {
                if (((FSItem) tvi.Header).IsRoot)
                {
                    var scrollViewer = VisualUpwardSearch<ScrollViewer>(tvi) as ScrollViewer;

                    scrollViewer?.ScrollToHome();
                }

                tvi.BringIntoView();
            }
        }

        /// <summary>
        /// Stores the selected container in treeView.Tag, replays Page Up/Down, Home and End
        /// selections through the view model with the current modifiers, routes arrow keys to the
        /// explicit move helpers and ends editing of the previous item. Any exception inside the
        /// handler is discarded.
        /// </summary>
        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
            try
            {
                var tvi = (TreeViewItem) e.OriginalSource;
                treeView.Tag = tvi;

                var fsitem = (FSItem) tvi.Header;

                // Key.Next and Key.Prior are Page Down and Page Up.
                if (Keyboard.IsKeyDown(Key.Next) ||
                    Keyboard.IsKeyDown(Key.End) ||
                    Keyboard.IsKeyDown(Key.Prior) ||
                    Keyboard.IsKeyDown(Key.Home))
                {
                    // Shift with Ctrl calls SelectItemShiftMode(item, true), Shift alone passes
                    // false, Ctrl alone calls SelectItem(item, false), and no modifier calls
                    // SelectItem(item).
                    if (KeysState.IsShiftHold)
                    {
                        if (KeysState.IsCtrlHold)
                        {
                            _treeDataContext.SelectItemShiftMode(fsitem, true);
                        }
                        else
                        {
                            _treeDataContext.SelectItemShiftMode(fsitem, false);
                        }
                    }
                    else if (KeysState.IsCtrlHold)
                    {
                        _treeDataContext.SelectItem(fsitem, false);
                    }
                    else
                    {
                        _treeDataContext.SelectItem(fsitem);
                    }
                }

                if (Keyboard.IsKeyDown(Key.Up))
                {
                    treeView_SelectionMoveUpKeyboard();
                }

                if (Keyboard.IsKeyDown(Key.Down))
                {
                    treeView_SelectionMoveDownKeyboard();
                }

                if (PreviousSelectedItem != null)
                {
                    PreviousSelectedItem.IsEditing = false;
                }

                // Selected is a bubbling event, so marking it handled keeps parent TreeViewItems
                // from reacting to it again.
                e.Handled = true;

                _treeDataContext.OnCanExecuteButtonsChanged();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Clears the remembered release item so the next release cannot arm rename, then drops the
        /// whole selection.
        /// </summary>
        private void TreeViewItem_Collapsed(object sender, RoutedEventArgs e)
        {
            _previousMouseUpSelectedItem = null; // dirty hack
            ((WriteDataProjectVM) treeView.DataContext).DeSelectAll();
        }

        /// <summary>
        /// Right release over an unselected item makes it the plain selection. Over an item that is
        /// already selected, the multi-selection is kept and only CurrentNode moves. Over no
        /// visible item, the current node is cleared unless the raw hit still resolves to it.
        /// </summary>
        private void treeView_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var fsItem = GetFSItemByMousePoint(e.GetPosition(treeView));
            
            if (fsItem != null)
            {
                if (!_treeDataContext.SelectedItems.Contains(fsItem))
                {
                    _treeDataContext.SelectItem(fsItem);
                }
                else
                {
                    PreviousSelectedItem = CurrentSelectedItem;
                    CurrentSelectedItem = fsItem;
                }
            }
            else
            {
                var inputElement = treeView.InputHitTest(e.GetPosition(treeView));

                if (GetFSItemFromTreeViewElement(inputElement as DependencyObject) != CurrentSelectedItem)
                {
                    PreviousSelectedItem = CurrentSelectedItem;
                    CurrentSelectedItem = null;
                }
            }

            // Selection may have changed, so the view model re-evaluates its command availability.
            _treeDataContext.OnCanExecuteButtonsChanged();
        }

        private void TreeViewItem_PreviewMouseRightButtonUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Handles plain, Shift and Ctrl presses. Shift-based presses go to SelectItemShiftMode and
        /// Ctrl toggles an item; these return without counting clicks. A plain press counts toward
        /// a double click, selects the item, records it as PreviousSelectedItem and arms dragging.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Tracer.TraceWrite("TreeView_PreviewMouseLeftButtonDown start");

            var hitTestResult = VisualTreeHelperExt.HitTest(treeView, e.GetPosition(treeView));

            // A hit on a TextBox's text rendering, such as inside the rename box, is left to that
            // box.
            if (hitTestResult == null ||
                hitTestResult.VisualHit.GetType().ToString() == "System.Windows.Controls.TextBoxLineDrawingVisual")
            {
                Tracer.TraceWrite("TreeView_PreviewMouseLeftButtonDown end");
                return;
            }

            var objDependencyObject = hitTestResult.VisualHit;

            // Presses on an expander, scroll bar or column header leave selection unchanged.
            while (objDependencyObject != null)
            {
                if (objDependencyObject is TreeListViewExpander ||
                    objDependencyObject is ScrollBar ||
                    objDependencyObject is GridViewHeaderRowPresenter)
                {
                    return;
                }

                objDependencyObject = VisualTreeHelper.GetParent(objDependencyObject);
            }

            var item = GetFSItemByMousePoint(e.GetPosition(treeView));
            
            if (item == null)
            {
                return;
            }

            // Ctrl+Shift is tested first because the Shift-only branch below would otherwise take
            // it.
            if (KeysState.IsCtrlHold && KeysState.IsShiftHold)
            {
                _treeDataContext.SelectItemShiftMode(item, true);
                return;
            }

            if (KeysState.IsShiftHold)
            {
                _treeDataContext.SelectItemShiftMode(item, false);
                return;
            }

            if (KeysState.IsCtrlHold)
            {
                _treeDataContext.SelectOrDeselectItem(item);
                return;
            }

            // The first press starts the timer with the counter at 1. A second press before it
            // elapses reaches 2, and the branch below resets everything without touching
            // selection, so a double click never leads to rename.
            _clickCounter++;
            MouseDoubleClickTimer.Start();

            if (_clickCounter == 2)
            {
                MouseDoubleClickTimer.Stop();
                _bEditModePending = false;
                _clickCounter = 0;

                return;
            }

            // The two SelectItem calls differ only in their second argument; which one runs
            // depends on whether item is already in SelectedItems and whether PreviousSelectedItem
            // is set.
            if (PreviousSelectedItem == null || !_treeDataContext.SelectedItems.Contains(item))
            {
                _treeDataContext.SelectItem(item);
            }
            else
            {
                _treeDataContext.SelectItem(item, false);
            }

            // EvaluateClicks renames this item if rename is armed before the timer elapses.
            PreviousSelectedItem = item;

            _prevMouseDownPoint = e.GetPosition(MainGrid);
            _allowTreeViewItemsDrag = true;
        }

        /// <summary>
        /// Releasing over empty space drops the selection. Releasing twice on the same item arms
        /// rename. For example, click A (the remembered release item becomes A), wait longer than
        /// the double-click interval so the timer resets the counter, then click A again: this
        /// release matches A, sets the pending flag, and the next timer elapse renames A.
        /// </summary>
        private void TreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var fsItem = GetFSItemByMousePoint(e.GetPosition(treeView));

            if (fsItem == null)
            {
                _previousMouseUpSelectedItem = null; // dirty hack
                ((WriteDataProjectVM) treeView.DataContext).DeSelectAll();
                return;
            }

            if (fsItem == _previousMouseUpSelectedItem)
            {
                _bEditModePending = true;
            }
            else if (fsItem == CurrentSelectedItem && !KeysState.IsShiftHold && !KeysState.IsCtrlHold)
            {
                _treeDataContext.SelectItem(fsItem);
            }

            _previousMouseUpSelectedItem = fsItem;
        }

        private void treeView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var svOriginalSource = e.OriginalSource as ScrollViewer;
            // The cast truncates the offset to whole units, for example 42.6 becomes 42.
            svOriginalSource.ScrollToVerticalOffset((int) e.VerticalOffset);

            // A scroll between two presses keeps them from counting as a double click.
            _clickCounter = 0;
            MouseDoubleClickTimer.Stop();
        }

        private void TreeViewItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Moving focus to the tree makes the rename box lose focus, which commits the typed
            // name.
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                treeView.Focus();
            }

            if (e.Key == Key.F2)
            {
                if (treeView.IsKeyboardFocused || treeView.IsKeyboardFocusWithin)
                {
                    e.Handled = true;
                }
            }

            // Marked handled so the key does not reach the tree's default handling.
            if (e.Key == Key.Multiply)
            {
                e.Handled = true;
            }

            // While an item is being renamed, the remaining shortcuts are skipped so keys such as
            // Delete, Insert or A reach the text box.
            if (IsTreeInEditMode)
            {
                return;
            }

            var vm = (WriteDataProjectVM) treeView.DataContext;

            if (e.Key == Key.F2)
            {
                SetCurrentItemInEditMode();
                e.Handled = true;
            }

            // After removal, the tree selection is moved to the last remaining entry of
            // SelectedItems and focus returns to the tree.
            if (e.Key == Key.Delete)
            {
                if (vm.RemoveItemCommand.CanExecute(null))
                {
                    vm.RemoveItemCommand.Execute(null);
                    treeView.SelectItem(((FSItem) treeView.Items.CurrentItem).FindPathForItem(_treeDataContext.SelectedItems.LastOrDefault()));
                    treeView.Focus();
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Insert)
            {
                if (vm.CreateFolderCommand.CanExecute(null))
                {
                    vm.CreateFolderCommand.Execute(null);
                    e.Handled = true;
                }
            }

            if (e.Key == Key.A)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    vm.SelectAll();
                    e.Handled = true;
                }
            }

            // Left and Right only collapse or expand the current item; marking them handled stops
            // the tree's own navigation from also moving the selection.
            if (e.Key == Key.Left)
            {
                if (CurrentSelectedItem != null)
                {
                    CurrentSelectedItem.IsExpanded = false;
                }

                e.Handled = true;
            }

            if (e.Key == Key.Right)
            {
                if (CurrentSelectedItem != null)
                {
                    CurrentSelectedItem.IsExpanded = true;
                }

                e.Handled = true;
            }

            // Page Up on the root is swallowed.
            if (e.Key == Key.Prior)
            {
                if ((treeView.SelectedItem is FSItem) &&
                    ((treeView.SelectedItem as FSItem).IsRoot))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Steps the selection one place back in the flattened order of fsTree.GetAllItems. With
        /// [Root, A, B] and B current, index 2 becomes A. Shift clears the previous highlight and
        /// extends with SelectItemShiftMode; otherwise everything is deselected and the new item is
        /// selected. Nothing happens at index 0 or when the current item is missing (IndexOf gives
        /// -1). With no current item, the first item is selected.
        /// </summary>
        private void treeView_SelectionMoveUpKeyboard()
        {
            var list = _treeDataContext.fsTree.GetAllItems().ToList();

            if (CurrentSelectedItem != null && list.Count > 1)
            {
                int index = list.IndexOf(CurrentSelectedItem);

                if (index > 0)
                {
                    if (KeysState.IsShiftHold)
                    {
                        PreviousSelectedItem.bSelected = false;
                        CurrentSelectedItem = list[index - 1];
                        CurrentSelectedItem.bSelected = true;
                        _treeDataContext.SelectItemShiftMode(CurrentSelectedItem);
                    }
                    else
                    {
                        _treeDataContext.DeSelectAll(false);
                        CurrentSelectedItem = list[index - 1];
                        _treeDataContext.SelectItem(CurrentSelectedItem, false);
                    }
                }
            }
            else
            {
                if (CurrentSelectedItem == null)
                {
                    _treeDataContext.SelectItem(list.First());
                }
            }
        }

        /// <summary>
        /// Mirror of the upward move. With [Root, A, B] and B current, 2 + 1 &lt; 3 fails, so the
        /// selection stays on the last item.
        /// </summary>
        private void treeView_SelectionMoveDownKeyboard()
        {
            var list = _treeDataContext.fsTree.GetAllItems().ToList();

            if (CurrentSelectedItem != null && list.Count > 1)
            {
                int index = list.IndexOf(CurrentSelectedItem);

                if (index + 1 < list.Count)
                {
                    if (KeysState.IsShiftHold)
                    {
                        PreviousSelectedItem.bSelected = false;
                        CurrentSelectedItem = list[index + 1];
                        CurrentSelectedItem.bSelected = true;
                        _treeDataContext.SelectItemShiftMode(CurrentSelectedItem);
                    }
                    else
                    {
                        _treeDataContext.DeSelectAll(false);
                        CurrentSelectedItem = list[index + 1];
                        _treeDataContext.SelectItem(CurrentSelectedItem, false);
                    }
                }
            }
            else
            {
                if (CurrentSelectedItem == null)
                {
                    _treeDataContext.SelectItem(list.First());
                }
            }
        }

        /// <summary>
        /// Returns false if target is any dragged item or a descendant of one, found by recursing
        /// through Children. Dragging folder F, which holds G, onto G: the top level does not
        /// contain G, but F's children [G] do, so the result is false. An empty source yields true.
        /// </summary>
        private bool IsDropEnabled(List<FSItem> source, FSItem target)
        {
            if (source.Contains(target))
            {
                return false;
            }

            for (int index = 0; index < source.Count; index++)
            {
                List<FSItem> children = source[index].Children.ToList();

                if (!IsDropEnabled(children, target))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the element itself or its nearest TreeViewItem ancestor; it returns null when
        /// there is none or the walk reaches a parent that is not a UIElement.
        /// </summary>
        private TreeViewItem GetNearestContainer(UIElement element)
        {
            TreeViewItem container = element as TreeViewItem;

            while (container == null && element != null)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;

                container = element as TreeViewItem;
            }

            return container;
        }

        /// <summary>
        /// Auto-scrolls by 21 units while the pointer is within 45 units of the top or 15 of the
        /// bottom. It then finds the row under the pointer, makes it the view model's current node
        /// and highlights it as a valid target when it is the root, a folder, or the drag carries
        /// external files; any other row gets effect None. Over the bare tree, the current node is
        /// cleared.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            var point = e.GetPosition(treeView);

            var scrollViewer = VisualUpwardSearch<ScrollViewer>(e.OriginalSource as DependencyObject) as ScrollViewer;

            if (scrollViewer != null)
            {
                if (point.Y < 45)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 21);
                }

                if (point.Y > treeView.ActualHeight - 15)
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 21);
                }
                
                var hitTestResult = VisualTreeHelperExt.HitTest(treeView, e.GetPosition(treeView));

                var objDependencyObject = hitTestResult.VisualHit;

                _currentDragDropEffect = DragDropEffects.Copy;
                e.Effects = _currentDragDropEffect;
                e.Handled = true;

                while (objDependencyObject != null)
                {
                    if (objDependencyObject is TreeViewItem)
                    {
                        var item = (FSItem)((TreeViewItem) objDependencyObject).Header;

                        if (PreviousSelectedItem != null)
                        {
                            PreviousSelectedItem.bSelected = false;
                        }

                        PreviousSelectedItem = CurrentSelectedItem;
                        CurrentSelectedItem = item;

                        if (item.IsRoot || item.IsFolder || ((DataObject)e.Data).ContainsFileDropList())
                        {
                            item.bSelected = true;
                            _currentDragDropEffect = DragDropEffects.Copy;
                        }
                        else
                        {
                            item.bSelected = false;
                            _currentDragDropEffect = DragDropEffects.None;
                        }

                        e.Effects = _currentDragDropEffect;
                        e.Handled = true;

                        return;
                    }

                    if (objDependencyObject == treeView)
                    {
                        if (CurrentSelectedItem != null)
                        {
                            CurrentSelectedItem.bSelected = false;
                            CurrentSelectedItem = null;
                        }

                        e.Handled = true;
                        return;
                    }

                    objDependencyObject = VisualTreeHelper.GetParent(objDependencyObject);
                }

                // Reached only when the hit walk finds neither a row nor the tree itself.
                draggedItems = null;
                targetItem = null;
            }
        }

        /// <summary>
        /// Starts an internal drag. The pointer must be more than 10 units from the tree origin on
        /// some axis and more than 10 units from where the press was first seen: from (100, 50) to
        /// (100, 62), dy is 12, so the drag starts. DoDragDrop blocks while the drag and drop
        /// handlers set targetItem; the move runs after it returns. Exceptions are discarded.
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (_treeDataContext.SelectedItems.FirstOrDefault() == null)
            {
                return;
            }

            if (!_allowTreeViewItemsDrag)
            {
                return;
            }

            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    _bEditModePending = false;

                    Point position = e.GetPosition(treeView);

                    if (!dragPrepare)
                    {
                        dragPrepare = true;
                        prevPosition = position;
                        prevDragSelected = CurrentSelectedItem;
                    }

                    if ((Math.Abs(position.X) > 10.0 || Math.Abs(position.Y) > 10.0) &&
                        (Math.Abs(position.X - prevPosition.X) > 10.0 || Math.Abs(position.Y - prevPosition.Y) > 10.0))
                    {
                        draggedItems = _treeDataContext.SelectedItems.ToList();

                        if (draggedItems != null)
                        {
                            DragDropEffects dragDropEffects = DragDrop.DoDragDrop(treeView, draggedItems, DragDropEffects.Copy);

                            // A cancelled drag restores the current node captured when the drag
                            // was prepared.
                            if (dragDropEffects == DragDropEffects.None)
                            {
                                targetItem = null;
                                draggedItems = null;
                                PreviousSelectedItem.bSelected = false;
                                CurrentSelectedItem = prevDragSelected;
                            }

                            if (dragDropEffects == DragDropEffects.Copy && targetItem != null)
                            {
                                // If a dragged item already sits directly in the target, nothing
                                // is moved.
                                foreach (var item in draggedItems)
                                {
                                    if (item.Parent == targetItem)
                                    {
                                        targetItem = null;
                                        draggedItems = null;
                                        return;
                                    }
                                }

                                // The move is done only when the target is not a dragged item or
                                // inside one; the target is then expanded, highlighted and
                                // remembered as the previous item.
                                if (IsDropEnabled(draggedItems, targetItem))
                                {
                                    _treeDataContext.MoveItem(draggedItems, targetItem);
                                    targetItem.IsExpanded = true;
                                    targetItem.bSelected = true;
                                    PreviousSelectedItem = targetItem;
                                    targetItem = null;
                                    draggedItems = null;
                                    treeView.Focus();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A move with the button up ends the gesture, so the next press records a
                    // fresh start point.
                    dragPrepare = false;
                    targetItem = null;

                    if (draggedItems != null)
                    {
                        draggedItems.Clear();
                        draggedItems = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void treeView_DragLeave(object sender, DragEventArgs e)
        {
            e.Effects = _currentDragDropEffect;

            // With no keys or buttons held, the item that was current before the drag is
            // highlighted again.
            if (e.KeyStates == DragDropKeyStates.None)
            {
                if (prevDragSelected != null)
                {
                    prevDragSelected.bSelected = true;
                }
            }
        }

        /// <summary>
        /// External files are added through BeginInvoke, so AddFiles runs after the drop event has
        /// returned; AllowDrop is off while it runs. An internal drag dropped on empty tree space
        /// targets the first top-level item.
        /// </summary>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            if (e.Data is DataObject && ((DataObject) e.Data).ContainsFileDropList())
            {
                var Paths = ((DataObject) e.Data).GetFileDropList();

                Dispatcher.BeginInvoke(
                    new ThreadStart(delegate
                    {
                        _treeDataContext.AllowDrop = false;

                        _treeDataContext.AddFiles(Paths);

                        _treeDataContext.AllowDrop = true;
                    }));
            }

            if (draggedItems != null && targetItem == null)
            {
                targetItem = treeView.Items[0] as FSItem;
            }

            treeView.Focus();
        }

        /// <summary>
        /// An internal drag dropped on a row records that row as the target and reports Copy back
        /// to DoDragDrop. Any other drop falls back to treeView_Drop and discards the drag list.
        /// Handled is set so the drop does not bubble further.
        /// </summary>
        private void treeViewItem_Drop(object sender, DragEventArgs e)
        {
            try
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;

                var treeViewItem = GetNearestContainer(e.OriginalSource as UIElement);

                if (treeViewItem != null && draggedItems != null)
                {
                    targetItem = (FSItem) treeViewItem.Header;
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    treeView_Drop(sender, e);

                    if (draggedItems != null)
                    {
                        draggedItems.Clear();
                    }

                    draggedItems = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sorts through the view model, then returns focus to the tree so keyboard handling
        /// continues.
        /// </summary>
        private void Name_Click(object sender, RoutedEventArgs e)
        {
            ((WriteDataProjectVM) DataContext).SortTreeByName();
            treeView.Focus();
        }

        private void Size_Click(object sender, RoutedEventArgs e)
        {
            ((WriteDataProjectVM) DataContext).SortTreeBySize();
            treeView.Focus();
        }

        #endregion

        #region Static members

        /// <summary>
        /// Matches the exact type only, so a subclass of T is passed over; it returns null when no
        /// ancestor matches.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }

        #endregion

        /// <summary>
        /// Runs on the timer's thread once the double-click interval passes. It resets the counter
        /// and, if rename is armed, switches to the UI thread to rename the item last picked by a
        /// plain press.
        /// </summary>
        private void EvaluateClicks(Object source, ElapsedEventArgs e)
        {
            MouseDoubleClickTimer.Stop();
            _clickCounter = 0;

            if (_bEditModePending)
            {
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    SetItemInEditMode(PreviousSelectedItem);
                    _bEditModePending = false;
                });
            }
        }

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// The attribute targets the event's backing delegate field.
        /// </summary>
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        //Обработчик события INotifyPropertyChanged
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// PreviewKeyDown tunnels, so this Delete handling runs before the items' KeyDown and marks
        /// the key handled whenever removal is allowed; selection then follows the last remaining
        /// entry of SelectedItems.
        /// </summary>
        private void TreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var vm = (WriteDataProjectVM) treeView.DataContext;

            if (e.Key == Key.Delete)
            {
                if (vm.RemoveItemCommand.CanExecute(null))
                {
                    vm.RemoveItemCommand.Execute(null);
                    treeView.SelectItem(((FSItem) treeView.Items.CurrentItem).FindPathForItem(_treeDataContext.SelectedItems.LastOrDefault()));
                    treeView.Focus();
                    e.Handled = true;
                }
            }
        }
    }
}
