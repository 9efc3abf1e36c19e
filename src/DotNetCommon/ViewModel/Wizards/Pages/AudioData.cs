/*
 * Holds one audio track row for a wizard list. Its bindable fields and playback flags raise change
 * notifications only when a value actually differs. Its IEditableObject methods copy Index, Name,
 * Author and Pause into a reused private copy on BeginEdit, restore them on CancelEdit and close
 * edit mode on EndEdit. Duration, FileName and the play flags are outside that copy.
 */
using System;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class AudioData : NotifyPropertyChangedObject, System.ComponentModel.IEditableObject
    {
        private bool _isPaused;
        private bool _isPlaying;
        private bool _isSelected;

        private int _index;
        private string _name;
        private string _author;
        private string _duration;
        private string _pause;
        private string _fileName;

        /// <summary>
        /// FileSize and StartPos are plain public fields, so changing them raises no
        /// PropertyChanged and bound views are not refreshed.
        /// </summary>
        public long FileSize;
        public long StartPos;

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (value == _isPaused) return;
                _isPaused = value;
                OnPropertyChanged("IsPaused");
            }
        }

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (value == _isPlaying) return;
                _isPlaying = value;

                // Only the switch to playing asks the event aggregator to scroll this item into
                // view, and it does so before listeners hear that IsPlaying changed; stopping
                // fires nothing extra.
                if (_isPlaying)
                    Utils.EventAggregator.FireScrollingIntoView(this);

                 OnPropertyChanged("IsPlaying");
                
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
}

        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value) return;
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Author
        {
            get { return _author; }
            set
            {
                if (_author == value) return;
                _author = value;
                OnPropertyChanged("Author");
            }
        }

        public string Duration
        {
            get { return _duration; }
            set
            {
                if (_duration == value) return;
                _duration = value;
                OnPropertyChanged("Duration");
            }
        }

        public string Pause
        {
            get { return _pause; }
            set
            {
                if (_pause == value) return;
                _pause = value;
                OnPropertyChanged("Pause");
            }
        }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName == value) return;
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        public bool IsEditMode { get; set; }

        private AudioData _copy;

        public void BeginEdit()
        {

            // The copy is created on the first edit and reused afterwards, so repeated BeginEdit
            // calls just overwrite it.
            if (_copy == null)
            {
                _copy = new AudioData();
            }
            _copy.Index = Index;
            _copy.Name = Name;
            _copy.Author = Author;
            _copy.Pause = Pause;

            IsEditMode = true;



        }

        public void CancelEdit()
        {
            // Outside edit mode this does nothing; each restored property raises PropertyChanged
            // only if its value differs from the copy.
            if (!IsEditMode || _copy == null) return;
            Index = _copy.Index;
            Name = _copy.Name;
            Author = _copy.Author;
            Pause = _copy.Pause;

            IsEditMode = false;
        }

        public void EndEdit()
        {
            // Current values stay as edited; the copy is overwritten with Index 0, the current
            // Name and empty Author and Pause, and a later BeginEdit refills it.
            if (!IsEditMode || _copy == null) return;
            _copy.Index =0;
            _copy.Name = Name;
            _copy.Author = string.Empty;
            _copy.Pause = string.Empty;

            IsEditMode = false;

        }

    }
}
