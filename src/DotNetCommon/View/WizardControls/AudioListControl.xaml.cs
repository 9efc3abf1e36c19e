/*
 * Code-behind for a WPF user control that shows an audio project's items in a DataGrid taken from
 * the control's template. It forwards drag-and-drop, cell edits, sorting, playback and deletion to
 * the AudioProjectVM held in DataContext. On Loaded it looks up the grid and the play/pause
 * buttons and hands them to the view model, so the handlers depend on Loaded having run. Inline
 * editing follows a click sequence: preview mouse-down records the pressed row and whether it
 * equals the last row selected through the list, and a later plain left-button release on that row
 * opens the cell, while a double-click plays the row instead. Edits are checked per column display
 * index: columns 1 and 2 reject the characters / \ : * ? | " < >, and column 4 holds a pause
 * duration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Annotations;
using DotNetCommon.ViewModel.Wizards.Pages;


namespace DotNetCommon.View.WizardControls
{
  public partial class AudioListControl : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Null until the Loaded handler assigns it from the template.
    /// </summary>
    private DataGrid AudioListView;
    /// <summary>
    /// Chosen once in OnDragEnter and reapplied by DragOver for the rest of the drag.
    /// </summary>
    private DragDropEffects _currentDragDropEffects = DragDropEffects.None;
    /// <summary>
    /// Written on preview mouse-down and read on single click; true when the pressed row equals
    /// prevSelectedByList.
    /// </summary>
    private bool mouseClickEqualsDataGridSelectedItemIndex;
    /// <summary>
    /// Set by a double-click so the button-up that follows does not also start an edit.
    /// </summary>
    private bool _doubleClickPerformed;

    /// <summary>
    /// Null when DataContext is not an AudioProjectVM; the Loaded handler uses it without a check.
    /// </summary>
    private AudioProjectVM _dataContext => DataContext as AudioProjectVM;

    public AudioListControl()
    {
      InitializeComponent();
      // A device change reported by BaseApp closes the commands popup.
      BaseApp.deviceChangedEvent += new BaseApp.DeviceChangedDelegate(HideContextMenu);
      this.Loaded += (s, e) =>
      {
        // Named parts live in the control template, so they can only be found after the template
        // is applied, which is why this runs on Loaded.
        AudioListView = this.Template.FindName("AudioListView", this) as DataGrid;
        Button btnPlay = this.Template.FindName("btnPlay", this) as Button;
        Button btnPause = this.Template.FindName("btnPause", this) as Button;
        _dataContext.ElementToReturnFocusTo.Value = AudioListView;
        _dataContext.AudioDataGrid = AudioListView;
        _dataContext.PlayButton = btnPlay;
        _dataContext.PauseButton = btnPause;
        // An index reported by the view model after a removal becomes the last-selected row, so a
        // click on that row can open editing.
        _dataContext.OnItemRemoved = (i) =>
        {
          prevSelectedByList = i;
        };
        Keyboard.Focus(this.AudioListView);
        // The localized string with id 5480 becomes the grid's automation name.
        string label = DTLocalization.GetString(5480);
        AutomationProperties.SetName(AudioListView, label);
      };
    }

    /// <summary>
    /// Parameters are unused; Dispatcher.Invoke runs the close on the control's dispatcher thread,
    /// and any exception is swallowed.
    /// </summary>
    private void HideContextMenu(string s, bool b, IntPtr context)
    {
      try
      {
        this.Dispatcher.Invoke(() =>
        {          
          var _menu = this.Resources["commandsPopup"] as ContextMenu;
          if (_menu != null)
          {
            _menu.IsOpen = false;
          }
        });
      }
      catch (Exception) { }
    }

    private void AudioListView_Drop(object sender, DragEventArgs e)
    {
      if (e.Data is DataObject && ((DataObject)e.Data).ContainsFileDropList())
      {
        // Walking up from the hit visual, a row yields its index, reaching the grid first yields
        // -2, and no match leaves -1. AddFiles receives index + 1: a drop on row 3 passes 4, on
        // empty grid space -1, otherwise 0.
        var visual = VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;
        int index = -1;
        for (var o = visual; o != null; o = VisualTreeHelper.GetParent(o))
        {
          if (o is DataGridRow)
          {
            index = ((DataGridRow)o).GetIndex();
            break;
          }
          if (o.Equals(AudioListView))
          {
            index = -2;
            break;
          }
        }
        var fileList = ((DataObject)e.Data).GetFileDropList();
        ((AudioProjectVM)AudioListView.DataContext).AddFiles(index + 1, fileList);
      }
    }

    /// <summary>
    /// A drag is accepted only when the main window owns no windows, BaseApp.bFileDialogOpened is
    /// false and no wait dialog exists. Over a row, that row becomes the only selection. Both early
    /// returns skip setting e.Effects and e.Handled here, and DragOver applies the stored Copy
    /// effect on the next move.
    /// </summary>
    private void AudioListView_OnDragEnter(object sender, DragEventArgs e)
    {
      _currentDragDropEffects = DragDropEffects.None;

      if (Application.Current.MainWindow.OwnedWindows.Count == 0 && !BaseApp.bFileDialogOpened && WaitDialog.LastWaitDialog == null)
      {
        var visual = VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;        
        _currentDragDropEffects = DragDropEffects.Copy;
        for (var o = visual; o != null; o = VisualTreeHelper.GetParent(o))
        {
          if (o is DataGridRow)
          {
            AudioListView.UnselectAll();
            ((DataGridRow)o).IsSelected = true;
            return;
          }
          if (o == AudioListView)
          {
            return;
          }
        }
      }
      e.Effects = _currentDragDropEffects;
      e.Handled = true;
    }

    /// <summary>
    /// Repeats the effect chosen on drag enter for every move.
    /// </summary>
    private void AudioListView_DragOver(object sender, DragEventArgs e)
    {
      e.Effects = _currentDragDropEffects;
      e.Handled = true;
    }

    private void AudioListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (AudioListView.DataContext is AudioProjectVM)
      {
        // AudioData.Index is treated as one-based, so Index 5 stores row 4; only the first added
        // item counts.
        if(e.AddedItems.Count>0)
          prevSelectedByList = ((AudioData)e.AddedItems[0]).Index - 1;
        ((AudioProjectVM)AudioListView.DataContext).SelectionChanged();
      }
    }

    private int previewMouseDownSelectedItem = -1;
    private int prevSelectedByList = -1;
    private void AudioListView_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      var downItemIndex = AudioListView_FindItemSelect(e.GetPosition(AudioListView));
      // Presses outside any row leave both fields unchanged.
      if (downItemIndex >= 0)
      {
        previewMouseDownSelectedItem = downItemIndex;
        mouseClickEqualsDataGridSelectedItemIndex = previewMouseDownSelectedItem == prevSelectedByList;
      }
    }

    private void AudioListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // Any pending edit is committed and the grid made read-only before deciding whether a new
      // edit starts.
      this.AudioListView.CommitEdit();
      this.AudioListView.IsReadOnly = true;
      if (e.LeftButton == MouseButtonState.Released)
      {
        // Holding Ctrl, as in multi-selection, and a preceding double-click both prevent editing;
        // the double-click flag is cleared after each release.
        if (!_doubleClickPerformed && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
        {
          AudioListView_MouseSingleClick();
        }

        _doubleClickPerformed = false;
      }
    }

    /// <summary>
    /// Returns the index of the row under the point, or -1 when the point is not over a row.
    /// </summary>
    private int AudioListView_FindItemSelect(Point mousePoint)
    {
      var row = VisualTreeHelperExt.GetItemByMousePoint(AudioListView, mousePoint,
        typeof(DataGridRow));
      var mouseDownItemIndex = -1;
      if (row != null)
      {
        mouseDownItemIndex = ((DataGridRow)row).GetIndex();
      }

      return mouseDownItemIndex;
    }


    private void AudioListView_MouseSingleClick()
    {
      // Only a click on the row already selected through the list opens editing.
      if (mouseClickEqualsDataGridSelectedItemIndex)
      {
        AudioListView.IsReadOnly = false;
        AudioListView.BeginEdit();
      }
    }

    /// <summary>
    /// Accepts "mm:ss" or "hh:mm:ss" with exactly two characters per part, hours below 24 and
    /// minutes and seconds below 60. For example, "01:30" gives M=1, S=30 and passes, "1:30" fails
    /// the two-character rule, and "24:00:00" fails on hours.
    /// </summary>
    private bool IsInDurationFormat(string text)
    {
      if (text.Length > 8)
        return false;
      if (!text.Contains(':'))
        return false;

      var arr = text.Split(':');
      if (arr.Length > 3)
        return false;
      for (int i = 0; i < arr.Length; i++)
      {
        if (arr[i].Length != 2)
          return false;
      }
      int H = 0; int M = 0; int S = 0;
      if (arr.Length == 3)
      {
        if (!int.TryParse(arr[0], out H) || !int.TryParse(arr[1], out M) || !int.TryParse(arr[2], out S))
          return false;
      }
      else
      {
        if (!int.TryParse(arr[0], out M) || !int.TryParse(arr[1], out S))
          return false;
      }
      if (H >= 24 || M >= 60 || S >= 60)
        return false;

      return true;
    }

    private void AudioListView_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      if (e.EditAction == DataGridEditAction.Cancel)
        return;
      var cell = e.EditingElement.Parent as DataGridCell;
      // Checks use the column's display index, so reordering columns changes which checks apply.
      var colIndex = cell.Column.DisplayIndex;
      var ad = (AudioData)e.Row.Item;
      var textBox = cell.Content as TextBox;
      var newText = (textBox).Text;

      // An empty pause is turned into "00:00" before validation.
      if (newText == "" && colIndex == 4)
      {
        newText = "00:00";
        textBox.Text = newText;
      }

      //Pause input format check
      if(colIndex == 4 && !IsInDurationFormat(newText))
      {
        DTMessageBox.Show("Wrong pause format!");
        // A rejected pause restores the item's stored value and cancels the edit.
        textBox.Text = ad.Pause;
        e.Cancel = true;
        return;
      }

      if (cell.Column.DisplayIndex == 1 || cell.Column.DisplayIndex == 2)
      {
        if (newText.Any(c => "/\\:*?|\"<>".Contains(c)))
        {
          // The localized string with id 524 is shown when the new text contains a rejected
          // character.
          DTMessageBox.Show(DTLocalization.GetString(524));
          e.Cancel = true;
          return;

        }
      }
      //Pause input format check
      if (colIndex == 4 && !IsInDurationFormat(newText))
      {
        DTMessageBox.Show("Wrong pause format!");
        textBox.Text = ad.Pause;
        e.Cancel = true;
        return;
      }
      // The row position is looked up in ListViewAudio by item, so it follows the view model's
      // list order.
      int rowIndex = ((AudioProjectVM)this.AudioListView.DataContext).ListViewAudio.IndexOf(ad);
      ((AudioProjectVM)AudioListView.DataContext).RenameItem(colIndex, rowIndex, newText);
      var dc = ((AudioProjectVM)AudioListView.DataContext);
      dc.PlannedSpace = dc.PlannedSpace;//trigger checks
    }

    private void AudioListView_Sorting(object sender, DataGridSortingEventArgs e)
    {
      // Built-in sorting is suppressed. The direction toggles, with an unset or descending
      // direction becoming ascending, and the view model reorders the items.
      e.Handled = true;
      var dataGridColumn = e.Column;
      dataGridColumn.SortDirection = dataGridColumn.SortDirection == ListSortDirection.Ascending
        ? ListSortDirection.Descending
        : ListSortDirection.Ascending;
      ((AudioProjectVM)AudioListView.DataContext).SortItems(dataGridColumn);
    }

    private void AudioListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      e.Handled = true;

      // Makes the button-up that follows skip editing.
      _doubleClickPerformed = true;

      var index = AudioListView_FindItemSelect(e.GetPosition(AudioListView));
      if (index != -1)
      {
        ((AudioProjectVM)AudioListView.DataContext).PlayItem(index);
      }

      AudioListView.IsReadOnly = true;
      // A double-click plays the row and cancels any edit the first click opened.
      AudioListView.CancelEdit();
    }

    private void AudioListView_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      // Characters are filtered before they reach the cell. Any exception is swallowed, for
      // example ElementAt(0) on empty input.
      DataGridCellInfo cellInfo = ((DataGrid)sender).CurrentCell; 
      try
      {
        if (cellInfo.Item != DependencyProperty.UnsetValue)
        {
          if (cellInfo.Column.DisplayIndex == 1 || cellInfo.Column.DisplayIndex == 2)
          {
            if (e.Text.Any(c => "/\\:*?|\"<>".Contains(c)))
            {
              e.Handled = true;
            }
          }
          // The pause column accepts only input whose first character is a digit, or the text ":".
          if (cellInfo.Column.DisplayIndex == 4 && !char.IsDigit(e.Text.ElementAt(0))  && !e.Text.Equals(":"))
          {
             e.Handled = true;
          }
        }
      }
      catch (Exception) { }
    }

    private void AudioListView_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Delete)
      {
        // Delete removes the selected items only when no item is in edit mode, so deleting text
        // inside a cell does not remove rows.
        var editItem = ((AudioProjectVM)this.DataContext).ListViewAudio.FirstOrDefault(item => item.IsEditMode);
        if (editItem == null)
        {
          ((AudioProjectVM)this.DataContext).RemoveFilesCommand.Execute(AudioListView.SelectedItems);
        }
      }
      if (e.Key == Key.A)
      {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
          AudioListView.Focus();
          AudioListView.SelectAll();
        }
      }
      if (e.Key == Key.F2)
      {
        // F2 on column 0 or 3 first moves the current cell to the second entry of SelectedCells,
        // then opens editing.
        if (AudioListView.CurrentCell.Column != null && (AudioListView.CurrentCell.Column.DisplayIndex == 0 || AudioListView.CurrentCell.Column.DisplayIndex == 3))
          AudioListView.CurrentCell = AudioListView.SelectedCells[1];
        AudioListView.IsReadOnly = false;
        AudioListView.BeginEdit();
        e.Handled = true;
      }

      if(e.Key == Key.Return)
      {
        var dc = (AudioProjectVM)DataContext;
        if(dc != null)
        {
          // Return plays when the play button is visible and pauses otherwise, passing the
          // selected items.
          if(dc.PlayVisibility == Visibility.Visible)
          {
            if(dc.PlayCommand.CanExecute(null))
              dc.PlayCommand.Execute(AudioListView?.SelectedItems);
          }
          else
          {
            if(dc.PauseCommand.CanExecute(null))
              dc.PauseCommand.Execute(AudioListView?.SelectedItems);
          }
          e.Handled = true;
        }
      }
    }

    private void AudioListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
      var visual = VisualTreeHelper.HitTest(AudioListView, e.GetPosition(AudioListView)).VisualHit;
      int index = -1;
      for (var o = visual; o != null; o = VisualTreeHelper.GetParent(o))
      {
        if (o is DataGridRow)
        {
          index = ((DataGridRow)o).GetIndex();
          break;
        }
      }
      if (index >= 0 && index < ((AudioProjectVM)AudioListView.DataContext).ListViewAudio.Count)
      {
        // The clicked row becomes the only selection when nothing is selected or a different
        // single row is. A multi-row selection is kept so the context menu acts on all of it.
        if (AudioListView.SelectedItems.Count == 0 || (AudioListView.SelectedItems.Count == 1 && index != ((AudioData)AudioListView.SelectedItem).Index - 1))
        {
          AudioListView.UnselectAll();
          AudioListView.SelectedItem = ((AudioProjectVM)AudioListView.DataContext).ListViewAudio.ElementAt(index);
          AudioListView.CurrentItem = AudioListView.SelectedItem;
        }
      }
      else
        AudioListView.UnselectAll();

    }

    /// <summary>
    /// Runs on every layout pass and allows column resizing only while the grid has items.
    /// </summary>
    private void AudioListView_LayoutUpdated(object sender, EventArgs e)
    {
      if (AudioListView.Items.Count != 0)
      {
        AudioListView.CanUserResizeColumns = true;
        return;
      }
      AudioListView.CanUserResizeColumns = false;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name when no name is passed.
    /// </summary>
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
