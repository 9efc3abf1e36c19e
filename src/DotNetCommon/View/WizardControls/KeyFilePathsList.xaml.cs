/*
 * Maintains the key file list of CreateTrueCryptVM through KeyFilesItemsCollection. Files come in
 * by drag and drop, from a multi-select open dialog, or by creating a new key file through the
 * media manager. Dropped and browsed files are added on a background thread that sends each Add to
 * the UI dispatcher. A wait dialog stays open until that thread finishes. Deletion and selection
 * changes are passed to the view model, and clicks clear the selection first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Utils;
using DotNetCommon.View.Controls;
using DotNetCommon.ViewModel;
using DotNetCommon.ViewModel.Wizards.Pages;
using Microsoft.Win32;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for KeyFilePathsList.xaml
    /// </summary>
    public partial class KeyFilePathsList
    {
        /// <summary>
        /// Null whenever DataContext is not a CreateTrueCryptVM.
        /// </summary>
        private CreateTrueCryptVM _dataContext => DataContext as CreateTrueCryptVM;

        public KeyFilePathsList()
        {
            InitializeComponent();
        }

        private void lvKeyFile_PreviewDragOver(object sender, DragEventArgs e)
        {

            // Drops are refused while the main window owns any open window, or while
            // BaseApp.bFileDialogOpened is set by the browse handler.
            if ( ( System.Windows.Application.Current.MainWindow.OwnedWindows.Count != 0 ) || BaseApp.bFileDialogOpened )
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

        private void lvKeyFile_PreviewDrop(object sender, DragEventArgs e)
        {
          
            // The wait dialog opens on the UI thread before the worker starts; the worker closes
            // it once every file has been queued.
            WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));
            
            // The drop list is taken from the event data before the thread starts, so the worker
            // reads only this collection.
            var droppedFiles = ((DataObject)e.Data).GetFileDropList();
            var thrAddFilesToList = new System.Threading.Thread(() =>
            {
                foreach (var strData in droppedFiles)
                {
                    // Only paths of existing files are added, so a dropped folder or a missing
                    // path is skipped silently.
                    if (File.Exists(strData))
                    {
                        // Each Add is sent to the main dispatcher because the collection is owned
                        // by the UI thread.
                        ThreadHelper.ExecuteInMainDispatcher(() => _dataContext.KeyFilesItemsCollection.Add(strData), true);
                    }
                }
                WaitDialog.TryCloseWaitDialog();
            });
            thrAddFilesToList.Start();
        }

        /// <summary>
        /// Recursively collects every file path under a folder: the contents of each subfolder come
        /// first, then the folder's own files. A folder that does not exist yields an empty
        /// collection.
        /// </summary>
        private StringCollection AddImagesFromFolder(string strData)
        {
            var imagesList = new StringCollection();

            var di = new DirectoryInfo(strData);

            if (di.Exists)
            {
                var files = new List<FileInfo>();
                files = di.GetFiles().ToList();
                foreach (var dir in di.GetDirectories().ToList())
                {
                    foreach (var t in AddImagesFromFolder(dir.FullName))
                    {
                        imagesList.Add(t);
                    }
                }
                foreach (var fileInfo in files)
                {
                    imagesList.Add(fileInfo.FullName);
                }
            }
            return imagesList;
        }

        private void KeyFileBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog();
            // The flag is raised while the modal dialog is open so that lvKeyFile_PreviewDragOver
            // rejects drops. It is cleared after the dialog closes, whatever the result.
            BaseApp.bFileDialogOpened = true;
            openDialog.Filter = @"*.* |*.*";
            openDialog.CheckFileExists = true;
            openDialog.Multiselect = true;
            if (openDialog.ShowDialog().GetValueOrDefault())
            {
                WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));
                var thrAddFilesToList = new System.Threading.Thread(() =>
                {
                    foreach (var fileName in openDialog.FileNames)
                    {
                        // Dispatcher.Invoke blocks the worker until each Add has run, so files are
                        // added in the order the dialog returned them.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => _dataContext.KeyFilesItemsCollection.Add(fileName));
                    }
                    WaitDialog.TryCloseWaitDialog();
                });
                thrAddFilesToList.Start();          
            }
            BaseApp.bFileDialogOpened = false;
        }

        private void KeyFileGenerateButton_Click(object sender, RoutedEventArgs e)
        {
            var saveDialog = new SaveFileDialog();
            saveDialog.FileName = "";
            saveDialog.Filter = @"*.* |*.*";

            // If building the default location fails, the dialog falls back to an empty file name.
            try
            {
                var curFileSetFileInfo = new FileInfo("");
                if (curFileSetFileInfo.Directory != null && curFileSetFileInfo.Directory.Exists)
                    saveDialog.InitialDirectory = curFileSetFileInfo.Directory.FullName;
                saveDialog.FileName = curFileSetFileInfo.Name;
            }
            catch (Exception)
            {
                saveDialog.FileName = "";
            }
            if (saveDialog.ShowDialog() == true)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    // A result of 0 is taken as success, and only then is the new key file added
                    // to the list.
                    var resKeyFileGenerate = DotNetCommon.Utils.EngineHelper.DaemonEngine.GetMediaManager().CreateTrueCryptKeyFile(saveDialog.FileName);
                    if (resKeyFileGenerate == 0)
                        _dataContext.KeyFilesItemsCollection.Add(saveDialog.FileName);
                });
            }
        }

        private void lvKeyFiles_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the view model's selected items and gives focus back to the list so
            // that further keys still reach it.
            if (e.Key == Key.Delete && DataContext != null)
            {
                _dataContext.RemoveItem();
                lvKeyFiles.Focus();
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                _dataContext.RemoveItem();
                lvKeyFiles.Focus();
            }
        }

        private void lvKeyFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dataContext != null)
            {
                // The list's current selection is passed to the view model, which is what
                // RemoveItem acts on.
                _dataContext.Select(lvKeyFiles.SelectedItems);
            }
        }

        private void lvKeyFiles_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left press clears the selection in the list and in the view model before the list
            // handles the click, so the click ends with only the item under the pointer selected.
            lvKeyFiles.SelectedItems.Clear();
            _dataContext.DeSelectAll();
        }

        private void lvKeyFiles_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {          
            // A right press on empty space clears the selection; a press on an item keeps the
            // selection for the context menu.
            var hitResult = VisualTreeHelperExt.HitTestTreeViewItem(lvKeyFiles, e.GetPosition(lvKeyFiles));
            if (hitResult == null)
            {
                lvKeyFiles.SelectedItems.Clear();
                _dataContext.DeSelectAll();
            }
        }

        private void lvKeyFiles_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }
    }
}
