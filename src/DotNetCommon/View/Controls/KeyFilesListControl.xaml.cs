/*
 * Shows a list of key file paths that are held in a view model the control creates for itself.
 * Files come in by drag and drop or from an open-file dialog. A background thread adds the paths,
 * and each add is sent back to the main dispatcher while a wait dialog is shown. Selection and
 * removal are handed to the view model. The static flag BaseApp.bFileDialogOpened is shared with
 * the rest of the app: browsing raises it, and drag-over checks it so that drops are refused while
 * the dialog is open.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.ViewModel.SecondaryWindows;
using Microsoft.Win32;

namespace DotNetCommon.View.Controls
{
    /// <summary>
    /// Interaction logic for KeyFilesListControl.xaml
    /// </summary>
    public partial class KeyFilesListControl : UserControl
    {
        /// <summary>
        /// Yields null if DataContext has been replaced by something other than a
        /// KeyFilesListControlVM.
        /// </summary>
        private KeyFilesListControlVM _dataContext
        {
            get
            {
                return DataContext as KeyFilesListControlVM;
            }
        }

        public KeyFilesListControl()
        {
            InitializeComponent();
            // The view model is created here, so owners reach the chosen paths through
            // GetKeyFilesListCollection rather than through their own binding.
            DataContext = new KeyFilesListControlVM();
        }

        public ObservableCollection<string> GetKeyFilesListCollection()
        {
            return _dataContext.KeyFilesItemsControlCollection;
        }

        private void lvKeyFileControl_PreviewDragOver(object sender, DragEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // Drops are refused while the window owns another window or while a file dialog from
            // this app is open.
            if (window.OwnedWindows.Count != 0 || BaseApp.bFileDialogOpened)
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
                return;
            }

            // A single folder anywhere in the dragged set rejects the whole drop, so only plain
            // files reach the drop handler.
            if (((DataObject)e.Data).GetFileDropList().OfType<string>().Any(Directory.Exists))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        void lvKeyFileControl_PreviewDrop(object sender, DragEventArgs e)
        {
            // The wait dialog opens before the worker starts, and the worker closes it once every
            // path has been handled.
            JalraLia.NET.Common.View.SecondaryWindows.WaitDialog.WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));
            var strings = ((DataObject)e.Data).GetFileDropList();

            Thread thread = new Thread(() =>
            {
                foreach (string strData in strings)
                {
                    // Entries that are not existing files at drop time are skipped quietly.
                    if (File.Exists(strData))
                    {
                        // The bound collection is changed only on the main dispatcher, because its
                        // change notifications update the list view.
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            _dataContext.KeyFilesItemsControlCollection.Add(strData);
                        });
                    }
                }

                JalraLia.NET.Common.View.SecondaryWindows.WaitDialog.WaitDialog.TryCloseWaitDialog();
            });

            thread.Start();
        }

        /// <summary>
        /// Walks the folder recursively and returns full file paths, putting subfolder contents
        /// before the folder's own files. For example, a root holding a.txt and sub\b.txt gives
        /// sub\b.txt first and then a.txt. A missing folder gives an empty collection.
        /// </summary>
        private StringCollection AddImagesFromFolder(string strData)
        {
            StringCollection import = new StringCollection();

            DirectoryInfo info = new DirectoryInfo(strData);
            if (info.Exists)
            {
                List<FileInfo> files = new List<FileInfo>();
                files = info.GetFiles().ToList();
                foreach (DirectoryInfo directory in info.GetDirectories().ToList())
                {
                    var col = AddImagesFromFolder(directory.FullName);
                    foreach (var str in col)
                    {
                        import.Add(str);
                    }
                }

                foreach (FileInfo file in files)
                {
                    import.Add(file.FullName);
                }
            }

            return import;
        }

        private void KeyFileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            // Raised before the dialog opens so that the drag-over handler rejects drops
            // meanwhile. It is lowered again after ShowDialog returns, whatever the result.
            BaseApp.bFileDialogOpened = true;
            openDialog.Filter = "*.* |*.*";
            openDialog.CheckFileExists = true;
            openDialog.Multiselect = true;
            if (openDialog.ShowDialog() == true)
            {
                JalraLia.NET.Common.View.SecondaryWindows.WaitDialog.WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));

                Thread thread = new Thread(() =>
                {
                    // There is no existence check here, because CheckFileExists already limits the
                    // dialog to existing files.
                    foreach (var strData in openDialog.FileNames)
                    {
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                            _dataContext.KeyFilesItemsControlCollection.Add(strData);
                        });

                    }
                    JalraLia.NET.Common.View.SecondaryWindows.WaitDialog.WaitDialog.TryCloseWaitDialog();
                });
                

                thread.Start();
            }
            BaseApp.bFileDialogOpened = false;
        }

        private void lvKeyFilesControl_KeyDown(object sender, KeyEventArgs e)
        {
            // After removal the list takes focus back, so that further Delete presses keep
            // reaching this handler.
            if (e.Key == Key.Delete && DataContext != null)
            {
                _dataContext.RemoveItem();
                lvKeyFilesControl.Focus();
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                _dataContext.RemoveItem();
                lvKeyFilesControl.Focus();
            }
        }

        private void lvKeyFilesControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the view model's selection in step with the list, which is what RemoveItem
            // then acts on.
            if (_dataContext != null)
                _dataContext.Select(lvKeyFilesControl.SelectedItems);
        }

        private void lvKeyFilesControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event runs before the list handles the click, so the old selection is
            // cleared in the list and in the view model before the clicked item becomes selected.
            lvKeyFilesControl.SelectedItems.Clear();
            _dataContext.DeSelectAll();
        }

        private void lvKeyFilesControl_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click on empty space clears the selection. A right click on an item keeps
            // it, so the context menu acts on the current selection.
            if (VisualTreeHelperExt.HitTestTreeViewItem(lvKeyFilesControl, e.GetPosition(lvKeyFilesControl)) == null)
            {
                lvKeyFilesControl.SelectedItems.Clear();
                _dataContext.DeSelectAll();
            }
        }

        private void lvKeyFilesControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
        }
    }
}
