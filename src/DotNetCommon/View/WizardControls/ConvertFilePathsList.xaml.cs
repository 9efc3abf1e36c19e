/*
 * Feeds image file paths into the ConverterParamsVM held in DataContext and passes the list view's
 * selection, Delete key, click and column-header sort events on to it. Dropped items and files
 * picked in the browse dialog are added on a new background thread while a wait dialog is shown.
 * That thread hands each path to the view model's ImagePath setter on the UI dispatcher and closes
 * the wait dialog at the end. Dropped folders are walked recursively to collect candidate files.
 * BaseApp.bFileDialogOpened and the main window's owned windows decide whether a drop is accepted.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages;
using Microsoft.Win32;
using String = System.String;
using UserControl = System.Windows.Controls.UserControl;

namespace DotNetCommon.View.WizardControls
{
    /// <summary>
    /// Interaction logic for ConvertFilePathsList.xaml
    /// </summary>
    public partial class ConvertFilePathsList : UserControl
    {
        /// <summary>
        /// A plain cast, so a DataContext of another type throws InvalidCastException, and a null
        /// DataContext gives null, which the handlers at 154 and 169 check for.
        /// </summary>
        private ConverterParamsVM _dataContext { get { return (ConverterParamsVM)this.DataContext; } }
        public ConvertFilePathsList()
        {
            InitializeComponent();
        }

        private void lvSourceImageFile_PreviewDragOver(object sender, DragEventArgs e)
        {
           // Refuses the drop while the main window owns any window or the browse dialog flag is
           // set, so nothing is added behind another open dialog.
           if (Application.Current.MainWindow.OwnedWindows.Count != 0 || BaseApp.bFileDialogOpened)
           {
               e.Effects = DragDropEffects.None;
               e.Handled = true;
               return;
           }
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }

        private void lvSourceImageFile_PreviewDrop(object sender, DragEventArgs e)
        {
           WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));
            // Read on the UI thread before the worker starts; the worker only iterates this
            // captured collection of dropped paths.
            StringCollection strCollection = ((DataObject)e.Data).GetFileDropList();
           Thread thr = new Thread(() =>
           {
               // The suppression flag covers every ImagePath assignment of this drop and is
               // cleared only at 80, after FilterAndRemoveMetaFilesFromConvertList has run over
               // the whole batch.
               ThreadHelper.ExecuteInMainDispatcher(()=> { ((ConverterParamsVM)this.DataContext).SuppressCollectionChangedModelEvenstDuringAddFile =
                   true; }, true);
                foreach (string strData in strCollection)
                {
                    // A dropped path that validates as an image is passed through
                    // GetImageMetaFileName before assignment; any other path is treated as a
                    // possible folder.
                    if (Validators.ValidateDragNDropImage(strData, ImagesType.AllDiscImages))
                    {
                        ThreadHelper.ExecuteInMainDispatcher(() =>
                        {
                                ((ConverterParamsVM)this.DataContext).ImagePath = EngineHelper.GetImageMetaFileName(strData);
                        }, true);
                    }
                    else
                    {
                        // Returns an empty collection when strData is not an existing directory,
                        // so a dropped file that fails validation adds nothing.
                        StringCollection tempStrCollection = AddImagesFromFolder(strData);
                        foreach (string file in tempStrCollection)
                        {
                            if (Validators.ValidateDragNDropImage(file, ImagesType.AllDiscImages))
                            {
                                // Files found inside folders are assigned as they are, without the
                                // GetImageMetaFileName mapping used for directly dropped images.
                                ThreadHelper.ExecuteInMainDispatcher(() =>
                                {
                                        ((ConverterParamsVM)this.DataContext).ImagePath = file;
                                }, true);
                            }
                        }
                    }
                }
               ThreadHelper.ExecuteInMainDispatcher(() =>
               {
                   ((ConverterParamsVM)this.DataContext).FilterAndRemoveMetaFilesFromConvertList();
                   ((ConverterParamsVM)this.DataContext).SuppressCollectionChangedModelEvenstDuringAddFile = false;
               }, true);
               // important - need to call after all model changes.
                WaitDialog.TryCloseWaitDialog();
            });
           thr.Start();
        }

        /// <summary>
        /// Depth first: each subfolder's files come before the folder's own files. For example,
        /// folder A holding a.iso and subfolder B holding b.iso gives [A\B\b.iso, A\a.iso].
        /// </summary>
        private StringCollection AddImagesFromFolder(string strData)
        {
            StringCollection returnCollection = new StringCollection();
            DirectoryInfo source = new DirectoryInfo(strData);
            if (source.Exists)
            {
                // Any exception while listing is swallowed, so the caller gets whatever was
                // gathered before the failure, possibly nothing.
                try
                {
                    List<FileInfo> files = new List<FileInfo>();
                    files = source.GetFiles().ToList();
                    List<DirectoryInfo> folders = new List<DirectoryInfo>();
                    folders = source.GetDirectories().ToList();
                    foreach (DirectoryInfo diSourceSubDir in folders)
                    {
                        StringCollection strCollect = AddImagesFromFolder(diSourceSubDir.FullName);
                        foreach (string path in strCollect)
                        {
                            returnCollection.Add(path);
                        }
                    }
                    foreach (FileInfo file in files)
                    {
                        returnCollection.Add(file.FullName);
                    }
                }
                catch (Exception)
                {
                }
            }
            return returnCollection;
        }

        private void SourceImageBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            // Set before the modal dialog opens so that drag-over at 38 refuses drops meanwhile;
            // reset at 149 as soon as ShowDialog returns, even while the worker thread is still
            // adding files.
            BaseApp.bFileDialogOpened = true;
            openDialog.Filter = EngineHelper.GetReadImageMask(ImagesType.AllDiscImages, null);
            openDialog.CheckFileExists = true;
            openDialog.Multiselect = true;
            if (openDialog.ShowDialog() == true)
            {
              WaitDialog.ShowDialogStatic(DTLocalization.GetString(523));
               Thread thr = new Thread(() =>
               {
                     // FileNames is read from the worker thread after the dialog has closed.
                     foreach (string name in openDialog.FileNames)
                     {
                          // Dispatcher.Invoke runs each assignment synchronously on the UI thread;
                          // unlike the drop path, no suppression flag is set and no meta-file
                          // filtering follows.
                          Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                          {
                                ((ConverterParamsVM)this.DataContext).ImagePath = name;
                          }));
                     }

                   WaitDialog.TryCloseWaitDialog();
               });
                thr.Start();

                  
            }
            BaseApp.bFileDialogOpened = false;
        }

        private void lvSourceImageFiles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && this.DataContext != null)
            {
                // RemoveItem takes no arguments, so it acts on the selection the view model
                // received through Select at 171.
                _dataContext.RemoveItem();
                lvSourceImageFiles.Focus();
            }
        }

   
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // Only moves focus back to the list; this handler removes nothing itself.
            lvSourceImageFiles.Focus();
        }

        private void lvSourceImageFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_dataContext != null)
            {
                // Sends the list's whole SelectedItems collection each time the selection changes,
                // keeping the view model in step with the list.
                _dataContext.Select(lvSourceImageFiles.SelectedItems);
            }
        }

        private void lvSourceImageFiles_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears the selection on a plain left click (no Ctrl or Shift) before the list applies
            // the click, so the view model never keeps items the list no longer shows as selected.
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.None)
            {
                lvSourceImageFiles.SelectedItems.Clear();
                _dataContext.DeSelectAll();
            }
        }

        private void lvSourceImageFiles_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click that hits no item clears the selection in both the list and the view
            // model; a right-click on an item leaves the selection as it is.
            HitTestResult hit = VisualTreeHelperExt.HitTestTreeViewItem(lvSourceImageFiles, e.GetPosition(lvSourceImageFiles));
            if (hit == null)
            {
                lvSourceImageFiles.SelectedItems.Clear();
                _dataContext.DeSelectAll();
            }
        }

        private void lvSourceImageFiles_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            
        }
        #region list view GridViewColumnHeader
        private void Name_Click(object sender, RoutedEventArgs e)
        {
            // Focus returns to the list after sorting so that the Delete key handled at 152 still
            // reaches it.
            _dataContext.SortListByName();
            lvSourceImageFiles.Focus();
        }

        private void Size_Click(object sender, RoutedEventArgs e)
        {
            _dataContext.SortListBySize();
            lvSourceImageFiles.Focus();
        }
        #endregion
    }
}
