/*
 * View model for a list of key file paths held as strings, with commands to remove the selected
 * entries or all entries. The view pushes its current selection through Select into a private
 * collection. Every change to that collection raises a PropertyChanged for CanRemoveItem, which
 * the remove command uses as its enable condition.
 */
using JalraLia.NET.Common.Utils.Clases;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Input;

namespace DotNetCommon.ViewModel.SecondaryWindows
{
    class KeyFilesListControlVM : NotifyPropertyChangedObject
    {
        #region Properties
        private ObservableCollection<string> _keyFilesItemsControlCollection = new ObservableCollection<string>();
        public ObservableCollection<string> KeyFilesItemsControlCollection
        {
            get { return _keyFilesItemsControlCollection; }
            set
            {
                if (_keyFilesItemsControlCollection == value)
                    return;
                _keyFilesItemsControlCollection = value;
                OnPropertyChanged("KeyFilesItemsControlCollection");
            }
        }
        #endregion

        #region Constructors
        public KeyFilesListControlVM() : base()
        {
            // Each Clear or Add on the selection re-raises CanRemoveItem, so bindings follow the
            // selection.
            _selectedItems.CollectionChanged += new NotifyCollectionChangedEventHandler((sender, args) =>  OnPropertyChanged("CanRemoveItem"));
        }
        #endregion
        #region SelectMethods
        ObservableCollection<string> _selectedItems = new ObservableCollection<string>();
        //Method that is needed for calling from xaml behind
        public void Select(IList selectedItems)
        {
            // The selection is fully replaced on each call. Entries that are not strings are
            // stored as null.
            DeSelectAll();
            _selectedItems.Clear();
            foreach (var item in selectedItems)
            {
                _selectedItems.Add(item as string);
            }
        }
        //Method that is needed to make View 'clean'
        public void DeSelectAll()
        {
            if (_selectedItems != null)
            {
                _selectedItems.Clear();
            }
        }
        #endregion

        #region RemoveItemCommand
        private RelayCommand _removeCommand;
        public ICommand RemoveItemCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new RelayCommand(() => RemoveItem(), () => CanRemoveItem);
                }
                return _removeCommand;
            }
        }
        public void RemoveItem()
        {
            if (!CanRemoveItem)
                return;
            List<string> selectedItemsCopy = new List<string>();
            // Iterates a copy, so changes to _selectedItems during removal do not affect the loop.
            selectedItemsCopy.AddRange(_selectedItems);
            foreach (string item in selectedItemsCopy)
            {
                // Removes the first matching string only. A path listed twice loses one copy per
                // selected entry.
                KeyFilesItemsControlCollection.Remove(item);
            }
        }
        public bool CanRemoveItem
        {
            get
            {
                return _selectedItems != null && _selectedItems.Count != 0;
            }
        }
        #endregion

        #region RemoveAllItemsCommand
        private RelayCommand _removeAllCommand;
        public ICommand RemoveAllItemsCommand
        {
            get
            {
                if (_removeAllCommand == null)
                {
                    _removeAllCommand = new RelayCommand(() => RemoveAllItems(), () => CanRemoveItemAll);
                }
                return _removeAllCommand;
            }
        }
        public void RemoveAllItems()
        {
            // Clear is skipped when the list is already empty.
            if (KeyFilesItemsControlCollection.Count > 0)
            {
                KeyFilesItemsControlCollection.Clear();
            }
        }
        public bool CanRemoveItemAll
        {
            get
            {
                return (KeyFilesItemsControlCollection.Count > 0);
            }
        }
        #endregion
    }
}
