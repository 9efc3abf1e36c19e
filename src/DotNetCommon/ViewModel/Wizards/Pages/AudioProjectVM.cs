/*
 * Builds and edits the track list of an audio CD wizard page, and previews tracks through a wave
 * player. It keeps two lists in step: the engine-side m_AudioList and the grid-bound
 * ListViewAudio, where row i mirrors engine item i and carries Index i+1. Files, folders, cue
 * sheets and audio images are added on a separate thread, which sends every engine call and
 * collection change to the UI dispatcher. Remove, move, rename and sort change both lists at the
 * same positions. Planned space is kept in bytes through ChangeProgress and divided by 176400 to
 * get seconds for the capacity properties. Pause, disc-at-once and CD-Text settings go to static
 * fields or wizard preferences and are restored from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using DotNetCommon.ViewModel.WavPlayer;
using EngineLib;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    public class AudioProjectVM : DataAudioDeviceSelectionVM, IBrowseImageFileModel
    {
        #region Members
        /// <summary>
        /// Rows bound to the grid. Position i must describe engine item i, and each row's Index is
        /// i+1. GetCurrentTrack and OrderSelectedItems depend on that, and UpdateItemsIndexes
        /// restores it after reordering.
        /// </summary>
        private ObservableCollection<AudioData> _listViewAudio = new ObservableCollection<AudioData>();

        private readonly IMediaManager m_MediaManager;
        /// <summary>
        /// Engine track list, created by the media manager in the constructor. Per track it holds
        /// title, author, file, pause, byte size and byte start position. Every add, insert, delete
        /// or swap here has to be repeated in ListViewAudio at the same index.
        /// </summary>
        public IAudioList m_AudioList;


        //Player members
        private AudioData _currentSelectedItem;

        /// <summary>
        /// Turned off while a file dialog is open and back on after it closes.
        /// </summary>
        private bool _allowDrop;

        private readonly ITree _projectTree;
        /// <summary>
        /// 44100 Hz, 16-bit stereo is 44100 × 2 bytes × 2 channels = 176400 bytes per second. That
        /// is the divisor used throughout to turn byte sizes into seconds for durations and disc
        /// capacity.
        /// </summary>
        private readonly WaveFormat m_Format = new WaveFormat(44100, 16, 2);

        #region UI elements
        public DataGrid AudioDataGrid;
        public Button PlayButton;
        public Button PauseButton;
        #endregion

        /// <summary>
        /// Called after RemoveFiles with the 1-based Index of the row that ends up selected, and
        /// only when a row is still selected.
        /// </summary>
        public Action<int> OnItemRemoved;

        private bool _isAddPause;
        /// <summary>
        /// RecalcPauses casts the chosen value to int and gives it to SetPause for every track.
        /// None is 0, Pause_1 is 1, and so on up to 5. The capacity properties add these pause
        /// values to seconds of audio.
        /// </summary>
        public enum PauseLength
        {
            None,
            Pause_1,
            Pause_2,
            Pause_3,
            Pause_4,
            Pause_5
        }

        private ObservableCollection<ViewModelItem<PauseLength>> _availablePauses;
        public ObservableCollection<ViewModelItem<PauseLength>> AvailablePauses
        {
            get
            {
                // The list is built on first read, so bindings and callers never see null.
                if (_availablePauses == null)
                {
                    CreateAvailablePauses();
                }
                return _availablePauses;
            }
        }
        /// <summary>
        /// Refills the six choices, each pairing a numeric id with an enum value, then selects the
        /// third one (Pause_2). Selecting goes through the CurrentPause setter and so through
        /// RecalcPauses, so m_AudioList must already exist when this runs.
        /// </summary>
        private void CreateAvailablePauses()
        {
            if (_availablePauses == null)
            {
                _availablePauses = new ObservableCollection<ViewModelItem<PauseLength>>();
            }
            _availablePauses.Clear();

            _availablePauses.Add(new ViewModelItem<PauseLength>(9032, PauseLength.None));
            _availablePauses.Add(new ViewModelItem<PauseLength>(9033, PauseLength.Pause_1));
            _availablePauses.Add(new ViewModelItem<PauseLength>(9034, PauseLength.Pause_2));
            _availablePauses.Add(new ViewModelItem<PauseLength>(9035, PauseLength.Pause_3));
            _availablePauses.Add(new ViewModelItem<PauseLength>(9036, PauseLength.Pause_4));
            _availablePauses.Add(new ViewModelItem<PauseLength>(9037, PauseLength.Pause_5));

            // AvailablePauses is non-null by now, so this read does not call CreateAvailablePauses
            // again.
            CurrentPause = AvailablePauses.ElementAt(2);
        }

        private ViewModelItem<PauseLength> _currentPause;
        private string _cdTextTitle;
        private string _cdTextPerformer;
        private string _imageCDTitle;
        private string _imageCDPerformer;
        /// <summary>
        /// Outside disc-at-once mode the getter always reports the third choice (Pause_2), whatever
        /// was stored. The stored _currentPause is kept and shows again once IsDAO turns true. The
        /// setter compares item references, so assigning the current item again does nothing.
        /// </summary>
        public ViewModelItem<PauseLength> CurrentPause
        {
            get
            {
                if(AvailablePauses.Count > 2 && IsDAO == false)
                    return AvailablePauses[2];
                return _currentPause;
            }
            set
            {
                if (_currentPause == value)
                    return;
                _currentPause = value;

                RecalcPauses(true);
                OnPropertyChanged("CurrentPause");
            }
        }

        /// <summary>
        /// Reads the track count on the main dispatcher, so it can also run from the loading
        /// thread. It then gives every engine track the same pause and rebuilds the rows. The flag
        /// is the stored _isAddPause, not the IsAddPause getter. Example: CurrentPause Pause_2,
        /// flag true, three tracks gives SetPause(0..2, 2). With the flag false every track gets 0.
        /// </summary>
        private void RecalcPauses(bool needKeepSelectedAndPlaying)
        {
            int audioListCount = 0;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                m_AudioList.Count(out audioListCount);
            });

            int currPFlag = (int)CurrentPause.Value;
            if (_isAddPause == false)
            {
                currPFlag = 0;
            }

            for (int i = 0; i < audioListCount; i++)
            {
                m_AudioList.SetPause(i, currPFlag);
            }

            // Rows are rebuilt from the engine so their Pause text matches the new values.
            RedrawAudioList(needKeepSelectedAndPlaying);
        }

        /// <summary>
        /// Static, so one value is shared by every instance of the page. SaveFieldStates writes it
        /// and LoadFieldStates reads it. Before any save it holds the enum default, None.
        /// </summary>
        private static PauseLength saved_CurrentPause;

        /// <summary>
        /// Outside disc-at-once mode the getter always reports true. Setting a new value reapplies
        /// pauses to all tracks.
        /// </summary>
        public bool IsAddPause
        {
            get
            {
                if (IsDAO == false)
                    return true;
                return _isAddPause;
            }
            set
            {
                if(_isAddPause == value)
                    return;
                _isAddPause = value;

                RecalcPauses(true);
                OnPropertyChanged("IsAddPause");
            }
        }

        private static bool saved_IsAddPause;

        #region IBrowseImageFileModel
        /// <summary>
        /// Taken directly from the engine list, not from ListViewAudio, and cast from int to uint.
        /// </summary>
        public uint TracksCount
        {
            get
            {
                int retValue = 0;
                m_AudioList.Count(out retValue);
                return (uint)retValue;
            }
        }

        public ObservableCollection<AudioData> ListViewAudio
        {
            get { return _listViewAudio; }
        }

        public bool AllowDrop
        {
            get { return _allowDrop; }
            set
            {
                _allowDrop = value;
                OnPropertyChanged("AllowDrop");
            }
        }

        public AudioData CurrentSelectedItem
        {
            get { return _currentSelectedItem; }
            set
            {
                if (_currentSelectedItem == value)
                    return;
                _currentSelectedItem = value;
                OnPropertyChanged("CurrentSelectedItem");
            }
        }

        /// <summary>
        /// Sums the per-track pause values stored in the engine, reading each item on the main
        /// dispatcher. Example: three tracks with pause 2 give 6. The capacity properties add this
        /// to the audio seconds.
        /// </summary>
        public int TotalPauseLength
        {
            get
            {
                int totalPauseLength = 0;
                int audioListCount = 0;
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    m_AudioList.Count(out audioListCount);
                });

                string title = "";
                string author = "";
                string filename = "";
                long sizeInBytes = 0;
                int pause = 0;
                long startPos = 0;

                for (int i = 0; i < audioListCount; i++)
                {
                    ThreadHelper.ExecuteInMainDispatcher(() =>
                    {
                        m_AudioList.GetItem(i, out title, out author, out filename, out pause, out sizeInBytes, out startPos);
                    });
                    totalPauseLength += pause;
                }
                return totalPauseLength;
            }
        }

        private bool _isDAO;
        /// <summary>
        /// The getter returns false whenever the current device is DT-writable, whatever was
        /// stored. The setter raises change notices for every property whose getter reads IsDAO.
        /// </summary>
        public bool IsDAO
        {
            get { if (this.IsCurrentDeviceDTWritable)
                    return false;
                return _isDAO; }
            set
            {
                if(_isDAO == value)
                    return;
                _isDAO = value;
                OnPropertyChanged("IsDAO");
                OnPropertyChanged("CurrentPause");
                OnPropertyChanged("IsAddPause");
                OnPropertyChanged("IsEnableCDText");
                OnPropertyChanged("CDTextTitle");
                OnPropertyChanged("CDTextPerformer");
            }
        }

        /// <summary>
        /// Reads as empty outside disc-at-once mode, but the stored text is kept.
        /// </summary>
        public string CDTextTitle
        {
            get { return IsDAO ? this._cdTextTitle : ""; }
            set
            {
                if (this._cdTextTitle == value)
                    return;
                this._cdTextTitle = value;
                OnPropertyChanged("CDTextTitle");
            }
        }

        public string CDTextPerformer
        {
            get { return IsDAO ? this._cdTextPerformer : ""; }
            set
            {
                if (this._cdTextPerformer == value)
                    return;
                this._cdTextPerformer = value;
                OnPropertyChanged("CDTextPerformer");
            }
        }

        private string _sourcePath;
        /// <summary>
        /// In an EditAudioImage wizard of type CreateAudioImageWizard, each new path is also passed
        /// to SetEditImage. Browse, SetInitialValues, LoadFieldStates and LoadFromProfile set it.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _sourcePath;
            }
            set
            {
                if (_sourcePath == value)
                    return;

                _sourcePath = value;

                if(Wizard is CreateAudioImageWizard && Wizard.WizardType == ProjectType.EditAudioImage)
                    ((CreateAudioImageWizard)Wizard).SetEditImage(ImagePath);

                _sourcePath = value;
                OnPropertyChanged("ImagePath");
            }
        }

        #endregion //IBrowseImageFileModel methods

        #endregion //Fields


        #region Commands

        #region BrowseCommand
        /// <summary>
        /// Each command object is created on first read and then reused, here and in the command
        /// properties below.
        /// </summary>
        private RelayCommand _browse;
        public ICommand BrowseCommand
        {
            get
            {
                return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute));
            }
        }

        /// <summary>
        /// Opens a picker limited to audio-only image types. It starts in the folder of the current
        /// ImagePath when that folder exists. FileInfo throws on an empty or invalid path; the
        /// catch ignores that and the dialog opens in its default folder.
        /// </summary>
        private void Browse()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.Filter = EngineHelper.GetReadImageMask(ImagesType.AudioOnly);
            try
            {
                var info = new FileInfo(ImagePath);
                if (info.Directory != null && info.Directory.Exists)
                    dlg.InitialDirectory = info.Directory.FullName;
            }
            catch (Exception)
            {
            }

            if(dlg.ShowDialog() == true)
                ImagePath = dlg.FileName;
        }

        /// <summary>
        /// BrowseCommand can always execute
        /// </summary>
        /// <returns></returns>
        private bool BrowseCanExecute()
        {
            return true;
        }
        #endregion

        #region AddFilesCommand
        private RelayCommand _addFilesCommand;
        public ICommand AddFilesCommand
        {
            get
            {
                return _addFilesCommand ?? (_addFilesCommand = new RelayCommand(
                    AddFiles));
            }
        }
        #endregion

        private RelayCommand _importFromImageCommand;
        public ICommand ImportFromImageCommand
        {
            get
            {
                return _importFromImageCommand ?? (_importFromImageCommand = new RelayCommand(
                    ImportFromImage));
            }
        }

        #region private void AddFiles() support
        /// <summary>
        /// Lets the user pick several audio files and appends them, since index -1 means "at the
        /// end". AllowDrop is off while the dialog is open.
        /// </summary>
        private void AddFiles()
        {
            var opfd = new Microsoft.Win32.OpenFileDialog();
            opfd.Filter = EngineHelper.GetSupportedAudioMask();
            opfd.CheckFileExists = true;
            opfd.Multiselect = true;

            AllowDrop = false;
            if (opfd.ShowDialog() == true)
            {
                var fileNames = new StringCollection();
                fileNames.AddRange(opfd.FileNames);

                AddFiles(-1, fileNames);
            }
            AllowDrop = true;
        }
        /// <summary>
        /// Uses the same loading path as AddFiles with an image-type filter. AddFilesInList decides
        /// per file whether it is a cue sheet, an audio image or a plain audio file.
        /// </summary>
        private void ImportFromImage()
        {
            var opfd = new Microsoft.Win32.OpenFileDialog();
            opfd.Filter = EngineHelper.GetReadImageMask(ImagesType.AudioOnly);
            opfd.CheckFileExists = true;
            opfd.Multiselect = true;

            AllowDrop = false;
            if (opfd.ShowDialog() == true)
            {
                var fileNames = new StringCollection();
                fileNames.AddRange(opfd.FileNames);

                AddFiles(-1, fileNames);
            }
            AllowDrop = true;
        }

        /// <summary>
        /// Insertion position handed from AddFiles to the loading thread. -1 means append.
        /// </summary>
        private int m_nIndex = 0;
        /// <summary>
        /// Shows the wait dialog, then starts a new thread running AddFilesInList and returns at
        /// once. The thread closes the dialog when it finishes or is cancelled.
        /// </summary>
        public void AddFiles(int nIndex, StringCollection names)
        {
            m_nIndex = nIndex;
            string str = DTLocalization.GetString(523);
            string caption = DTLocalization.GetString(5005);
            WaitDialog.ShowDialogStatic(str, caption, null, true, true);

            var myThread = new Thread(AddFilesInList);
            myThread.Start(names);
        }
        /// <summary>
        /// Runs on the loading thread. It parses the cue sheet, copies its title and performer into
        /// CD-Text, and turns each track's cue indexes into a byte offset and length in the
        /// referenced audio file. Each track is added or inserted into both lists and gets its
        /// performer. Finally pauses are reapplied, which rebuilds all rows from the engine and
        /// fixes the provisional Index values set here.
        /// </summary>
        private void AddCueInList(int nIndex, string filename)
        {
            //get current files count form audio list
            int nCount = 0;
            CurrDispatcher.Invoke(DispatcherPriority.Normal,
                        new ThreadStart(() =>
                        {
                            m_AudioList.Count(out nCount);
                        }));

            //parse cue sheet
            var cue = new CueFile();
            if (!cue.ParseCueFile(filename))
            {
                return;
            }

            CDTextTitle = cue.GetTitle();
            CDTextPerformer = cue.GetPerformer();

            for (int i = 0; i < cue.GetTracksCount(); i++)
            {
                if (WaitDialog.CancelationPending)
                    return;

                //get start and end poses of current audio file in virtual audio/image file,
                //if "end" pos is undefined, it will be detected when adding to the list
                long nStartLBA = cue.GetTrackInfo(i).nIndex1; //start = INDEX 1
                // The value is later multiplied by 2352, so it is treated as a sector count. The
                // 150 sectors are two seconds at the standard 75 sectors per second. Example:
                // INDEX 1 at 0 becomes sector 150, a byte offset of 150 × 2352 = 352800.
                nStartLBA += 150; //lead-in		

                //get end pos. INDEX 0 is end ( 0 - EOF)
                long nEndLBA = -1;
                // For every track except the last, the end is the next track's INDEX 0, or its
                // INDEX 1 when INDEX 0 is 0. A result of 0 or -150 becomes -1, meaning "to the end
                // of the file". The last track always keeps -1.
                if (i < cue.GetTracksCount() - 1)
                {
                    nEndLBA = cue.GetTrackInfo(i + 1).nIndex0;
                    if (nEndLBA == 0)
                        nEndLBA = cue.GetTrackInfo(i + 1).nIndex1;

                    if (nEndLBA == 0 || nEndLBA == -150)
                        nEndLBA = -1;
                }

                //add file
                var sAudioFileName = cue.GetAudioFileName(i);

                // The parameter is overwritten with this track's audio file, and the insert branch
                // below uses it.
                filename = sAudioFileName;
                bool supported = false;
                CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                {
                    m_AudioList.IsFileSupported(sAudioFileName, ref supported);
                }));

                // A track with no audio file name, or with a file the engine does not support, is
                // skipped, and the loop goes on to the next track.
                if (sAudioFileName.Length == 0 | !supported)
                    continue;

                else
                {
                    // 2352 bytes per CD audio sector; 75 sectors × 2352 = 176400 bytes, one second
                    // at m_Format.
                    uint audio_lb_size_in_uchars = 2352;

                    //get end pos
                    if (nEndLBA == -1)
                    {
                        long nFileSize = 0;
                        CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                        {
                            m_AudioList.GetFileSize(sAudioFileName, out nFileSize);
                        }));
                        // Integer division drops any partial sector. Example: a 52,920,000-byte
                        // file gives 22500 sectors, which is 300 seconds.
                        nEndLBA = nFileSize / audio_lb_size_in_uchars;
                    }
                    else
                    {
                        // Known ends get the same 150-sector shift as the start, so their
                        // difference stays the same. Example: start 0→150, end 22500→22650, size
                        // (22650−150) × 2352 = 52,920,000 bytes.
                        nEndLBA += 150;
                    }

                    //calc size
                    if (nStartLBA < 0)
                        nStartLBA = 0;
                    long nSizeInBytes = (nEndLBA - nStartLBA) * audio_lb_size_in_uchars;

                    // Tracks of zero length are not added, and do not advance the insertion
                    // position.
                    if (nSizeInBytes != 0)
                    {
                        //add to list
                        if (nIndex == -1 || nIndex == nCount - 1)
                        {
                            //add to the end
                            CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(() =>
                                                {
                                                    m_AudioList.AddFile(cue.GetTrackInfo(i).sTitle,
                                                                        sAudioFileName,
                                                                        nStartLBA * audio_lb_size_in_uchars, nSizeInBytes);
                                                    
                                                    ListViewAudio.Add(new AudioData
                                                                    {
                                                                        IsPlaying = false,
                                                                        Index = nIndex + 1,
                                                                        Author = cue.GetTrackInfo(i).sPerformer,
                                                                        Name = cue.GetTrackInfo(i).sTitle,
                                                                        FileName = sAudioFileName,
                                                                        FileSize = nSizeInBytes,
                                                                        StartPos = nStartLBA * audio_lb_size_in_uchars,
                                                                        Duration = EngineHelper.FormatTime((nSizeInBytes / 176400)),
                                                                        Pause = EngineHelper.FormatTime(0)
                                                                    });
                                                    // Adds the track's bytes to PlannedSpace, cast to
                                                    // int.
                                                    ChangeProgress(true, (int)nSizeInBytes);
                                                }
                            ));
                            // nIndex now points at the item just appended, so SetAuthor below
                            // targets it, and the increment after that puts following tracks right
                            // behind it.
                            nIndex = nCount;
                        }
                        else
                        {
                            //add to the selected position
                            CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(() =>
                                {
                                    m_AudioList.InsertFile(nIndex, cue.GetTrackInfo(i).sTitle, filename, nStartLBA * audio_lb_size_in_uchars, nSizeInBytes);
                                    ListViewAudio.Insert(nIndex, new AudioData
                                                                    {
                                                                        IsPlaying = false,
                                                                        Index = nIndex + 1,
                                                                        Author = cue.GetTrackInfo(i).sPerformer,
                                                                        Name = cue.GetTrackInfo(i).sTitle,
                                                                        FileName = filename,
                                                                        FileSize = nSizeInBytes,
                                                                        StartPos = nStartLBA * audio_lb_size_in_uchars,
                                                                        Duration = EngineHelper.FormatTime((nSizeInBytes / 176400)),
                                                                        Pause = EngineHelper.FormatTime(0)
                                                                    });
                                    // Rows from the insertion point onward are renumbered so Index
                                    // stays position + 1.
                                    for (int j = nIndex; j < ListViewAudio.Count; j++)
                                    {
                                        ListViewAudio.ElementAt(j).Index = j + 1;
                                    }
                                    ChangeProgress(true, (int)nSizeInBytes);
                                }
                            ));
                        }
                        //set performer
                        CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                new ThreadStart(() =>
                                                    {
                                                        m_AudioList.SetAuthor(nIndex, cue.GetTrackInfo(i).sPerformer);
                                                    }
                            ));
                        // The next cue track goes directly after this one.
                        nIndex++;
                    }

                }
            }

            // Applies the current pause to every track and rebuilds the rows from the engine,
            // without keeping selection or playing state.
            CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                                 new ThreadStart(() => RecalcPauses(false)));
        }

        /// <summary>
        /// Returns how many engine items the cue sheet added by counting before and after. Example:
        /// 5 before and 3 supported tracks gives 8 after, so it returns 3. A cue that fails to
        /// parse returns 0. The caller uses the result to move its insertion position past the new
        /// tracks.
        /// </summary>
        private int AddCueInListCounted(int nIndex, string filename)
        {
            int countBefore = 0, countAfter = 0;
            ThreadHelper.ExecuteInMainDispatcher(() => { m_AudioList.Count(out countBefore); });
            AddCueInList(nIndex, filename);
            ThreadHelper.ExecuteInMainDispatcher(() => { m_AudioList.Count(out countAfter); });
            return countAfter - countBefore;
        }

        /// <summary>
        /// The media manager fills m_AudioList directly from the image and writes the disc title
        /// and performer into the two fields. The following RecalcPauses rebuilds the rows, which
        /// also recomputes PlannedSpace from the engine sizes. Only non-empty image values replace
        /// the CD-Text.
        /// </summary>
        private void ImportAudioImage(string imageFileName)
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                EngineHelper.DaemonEngine.GetMediaManager().ImportAudioList(imageFileName, m_AudioList, out _imageCDTitle, out _imageCDPerformer);
                RecalcPauses(false);
            });

            if (this._imageCDTitle != "")
                CDTextTitle = this._imageCDTitle;
            if (this._imageCDPerformer != "")
                CDTextPerformer = this._imageCDPerformer;
            
        }

        /// <summary>
        /// void AddFilesInList(object data)
        /// <example>Adds the files and folders passed in data to the audio list</example>
        /// </summary>
        public void AddFilesInList(object data)
        {
            // Runs on the thread started by AddFiles. It expands folders into their files, routes
            // cue sheets, sibling cues, audio images and plain audio files to the right loader,
            // and adds plain files one by one at a running position. At the end it stops playback,
            // rebuilds the rows and closes the wait dialog.
            int nCount = 0;
            bool unsupportedFile = false;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                m_AudioList.Count(out nCount);
            });

            // The running position starts at the end of the list, or at m_nIndex when that is a
            // valid index. Example: with 10 tracks and m_nIndex 3, new files go to positions 3, 4,
            // and so on.
            if (m_nIndex != -1 && m_nIndex < nCount) nCount = m_nIndex;

            var opfdObjects = (StringCollection)data;

            AudioData currAudioData = null;
            for (int i = 0; i < opfdObjects.Count; i++)
            {
                // A cancel seen between top-level entries resets the flag, closes the dialog,
                // rebuilds the rows from the engine and returns. It skips Stop and the
                // unsupported-file message.
                if (WaitDialog.CancelationPending)
                {
                    WaitDialog.CancelationPending = false;
                    WaitDialog.TryCloseWaitDialog();
                    RedrawAudioList(false);
                    return;
                }


                //gather informage
                string title = "";
                string author = "";
                string filename = "";
                long sizeInBytes = 0;
                
                filename = opfdObjects[i];

                try
                {
                    List<FileInfo> listFiles = new List<FileInfo>();
                    FileInfo finfo = new FileInfo(filename);

                    // Проверка на директорию
                    if ((finfo.Attributes & FileAttributes.Directory) != 0)
                    {
                        // Создаем экземпляр класса DirectoryInfo, который представляет наш текущий каталог
                        DirectoryInfo dir = new DirectoryInfo(filename);

                        // Просматриваем текущую директорию и создаем список файлов для обработки ниже
                        listFiles = dir.GetFiles().ToList();
                    }
                    else
                    {
                        listFiles.Add(finfo);
                    }

                    for (int countFiles = 0; countFiles < listFiles.Count; countFiles++)
                    {
                        // A cancel inside a folder only leaves the inner loop. The outer check, or
                        // the normal ending, then closes the dialog.
                        if (WaitDialog.CancelationPending)
                            break;
                        
                        filename = listFiles.ElementAt(countFiles).FullName;
                        FileInfo currFile = new FileInfo(filename);
                        if ((currFile.Attributes & FileAttributes.Directory) == 0)
                        {
                            // The extension is compared exactly, so an upper-case ".CUE" is not
                            // treated as a cue sheet here.
                            if (currFile.Extension == ".cue")
                            {
                                nCount += AddCueInListCounted(nCount, filename);
                            }
                            else if (File.Exists(currFile.FullName.Replace(currFile.Extension, ".cue")))
                            {
                                string cueName = currFile.FullName.Replace(currFile.Extension, ".cue");
                                if (!listFiles.Any(f => string.Equals(f.FullName, cueName, StringComparison.OrdinalIgnoreCase)))
                                    nCount += AddCueInListCounted(nCount, cueName);
                            }
                            else if (currFile.Extension != ".flac"
                                && currFile.Extension != ".ape"
                                && currFile.Extension != ".wav"
                                && currFile.Extension != ".wave"
                                && EngineHelper.IsAudioImage(filename))
                            {
                                ImportAudioImage(filename);
                            }
                            else
                            {
                                // A support check that throws counts as unsupported. Unsupported
                                // files are skipped and only set the flag for the message shown at
                                // the end.
                                bool supported = false;
                                ThreadHelper.ExecuteInMainDispatcher(() =>
                                {
                                    try
                                    {
                                        m_AudioList.IsFileSupported(filename, ref supported);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                });
                                if (!supported)
                                {
                                    unsupportedFile = true;
                                    continue;
                                }

                                CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                    new ThreadStart(() =>
                                    {
                                        // sizeInBytes holds the file size in bytes; durations are
                                        // derived by dividing by 176400.
                                        m_AudioList.GetFileSize(filename, out sizeInBytes);
                                        m_AudioList.GetFileInfo(filename, out title, out author);
                                    }));

                                // A missing tag title falls back to the file name without its last
                                // extension, so "01 Intro.flac" gives "01 Intro". A name with no
                                // dot makes Remove throw; the outer catch absorbs that, and the
                                // entry's remaining files are not added.
                                if (title == null || title == "")
                                {
                                    title = Path.GetFileName(filename);
                                    title = title.Remove(title.LastIndexOf('.'));
                                    title = title.Split(new[] { '\\' }).Last();
                                }

                                //add to list
                                CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                    new ThreadStart(() =>
                                    {
                                        // The engine count is read again on the dispatcher. The
                                        // file is appended when the running position equals the
                                        // count and inserted there otherwise. The author is set at
                                        // the same position, and the size is added to
                                        // PlannedSpace.
                                        int itemsCount = 0;
                                        m_AudioList.Count(out itemsCount);
                                        if (nCount == itemsCount)
                                        {
                                            m_AudioList.AddFile(title, filename, 0, sizeInBytes);
                                        }
                                        else
                                        {
                                            m_AudioList.InsertFile(nCount, title, filename, 0, sizeInBytes);
                                        }

                                        m_AudioList.SetAuthor(nCount, author);

                                        ChangeProgress(true, (int)sizeInBytes);
                                    }));
                             
                                // Duration is bytes / 176400 seconds, so 52,920,000 bytes shows as
                                // 300 seconds formatted. Pause shows 0 until the final rebuild
                                // reads the engine pauses.
                                currAudioData = new AudioData
                                {
                                    IsPlaying = false,
                                    Index = nCount + 1,
                                    Author = author,
                                    Name = title,
                                    FileName = filename,
                                    FileSize = sizeInBytes,
                                    StartPos = 0,
                                    Duration = EngineHelper.FormatTime((sizeInBytes / 176400)),
                                    Pause = EngineHelper.FormatTime(0)
                                };

                                CurrDispatcher.Invoke(DispatcherPriority.Normal,
                                    new ThreadStart(() =>
                                    {
                                        // The row goes to the same position as the engine item,
                                        // and later rows are renumbered.
                                        if (nCount == ListViewAudio.Count)
                                        {
                                            ListViewAudio.Add(currAudioData);
                                        }
                                        else
                                        {
                                            ListViewAudio.Insert(nCount, currAudioData);
                                            for (int j = nCount; j < ListViewAudio.Count; j++)
                                            {
                                                ListViewAudio.ElementAt(j).Index = j + 1;
                                            }

                                        }
                                    }));
                                
                                nCount++;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            // RedrawAudioList rebuilds every row from the engine and recomputes PlannedSpace from
            // scratch. The totals therefore come out right however the files were added above.
            Stop();
            
            RedrawAudioList(false);

            WaitDialog.CancelationPending = false;
            WaitDialog.TryCloseWaitDialog();

          
            // One message is shown after the whole batch if any file was unsupported.
            if (unsupportedFile)
            {
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(8290) + ". " + DTLocalization.GetString(8339),
                                                       MessageBoxButton.OK, MessageBoxImage.Information);
                });
            }
        }
        #endregion

        #region RemoveFilesCommand
        private RelayCommand _removeFilesCommand;
        /// <summary>
        /// RemoveFilesCommand
        /// </summary>
        public ICommand RemoveFilesCommand
        {
            get
            {
                return _removeFilesCommand ?? (_removeFilesCommand =
                           new RelayCommand(RemoveFiles, CanRemove));
            }
        }

        /// <summary>
        /// bool CanRemove()
        /// <example>RemoveFilesCommand can execute</example>
        /// </summary>
        /// <returns></returns>
        private bool CanRemove()
        {
            // Stays false until the view assigns AudioDataGrid.
            if (AudioDataGrid == null)
                return false;
            return AudioDataGrid.SelectedItems.Count > 0;
        }
        /// <summary>
        /// After a confirmation, walks the selection from last to first. For each item it reads the
        /// engine size at the row's position, subtracts it from PlannedSpace, stops playback if
        /// that row is playing, and deletes at the same index in both lists. It then selects a
        /// nearby row, renumbers, and reports the new selection through OnItemRemoved.
        /// </summary>
        private void RemoveFiles()
        {
            if (AudioDataGrid.SelectedItems.Count > 0
                && DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(526), MessageBoxButton.YesNo,
                    MessageBoxImage.Question) ==
                MessageBoxResult.Yes)
            {
                // Position of the first entry in SelectedItems, taken before anything is removed.
                int nStartRemovingIndex = ListViewAudio.IndexOf((AudioData)AudioDataGrid.SelectedItems[0]);
                for (int i = AudioDataGrid.SelectedItems.Count - 1; i != -1; i--)
                {
                    var selectedItem = (AudioData)AudioDataGrid.SelectedItems[i];
                    long sizeInBytes = 0, startPos = 0;
                    int pause = 0;
                    string title, author, filename;
                    m_AudioList.GetItem(ListViewAudio.IndexOf(selectedItem), out title, out author, out filename,
                        out pause, out sizeInBytes, out startPos);
                    ChangeProgress(false, (int)sizeInBytes);
                    if (selectedItem.IsPlaying == true)
                        Stop();
                    m_AudioList.DeleteItem(ListViewAudio.IndexOf(selectedItem));
                    ListViewAudio.Remove(selectedItem);
                }

                // Selects the row just before that position, or row 0. Example: removing positions
                // 1 and 2 of five selects position 0. Selection is cleared when nothing remains at
                // that index.
                if (nStartRemovingIndex > 0)
                {
                    nStartRemovingIndex--;
                }
                if (ListViewAudio.Count > 0 && nStartRemovingIndex < ListViewAudio.Count)
                {
                    CurrentSelectedItem = ListViewAudio[nStartRemovingIndex];
                }
                else
                {
                    CurrentSelectedItem = null;
                }

                UpdateItemsIndexes();

                if (OnItemRemoved != null && CurrentSelectedItem != null)
                {
                    OnItemRemoved(CurrentSelectedItem.Index);
                }

                AudioDataGrid.Focus();
                AudioDataGrid.CurrentItem = AudioDataGrid.SelectedItem;
            }
        }

        #endregion

        #region RenameItemCommand
        private RelayCommand _renameCommand;
        public ICommand RenameItemCommand
        {
            get
            {
                return _renameCommand ??
                       (_renameCommand = new RelayCommand(RenameItem, () => CanRename));
            }
        }
        /// <summary>
        /// void RenameItem()
        /// </summary>
        /// <example>Starts editing the title cell of the current row</example>

        private void RenameItem()
        {
            AudioDataGrid.IsReadOnly = false;

            int currentIndex;
            if (AudioDataGrid.CurrentItem != null)
            {
                currentIndex = AudioDataGrid.Items.IndexOf(AudioDataGrid.CurrentItem);
            }
            else
            {
                currentIndex = AudioDataGrid.Items.IndexOf(AudioDataGrid.SelectedItem);
            }

            if (currentIndex == -1)
                return;
            int column = 1;

            //AudioDataGrid.BeginEdit not work; else comands on backend.
            //to be able edit need change current cell infor
            AudioDataGrid.CurrentCell = new DataGridCellInfo(AudioDataGrid.Items[currentIndex], AudioDataGrid.Columns[column]);
            AudioDataGrid.BeginEdit();
        }

        private bool CanRename
        {
            get
            {
                if (AudioDataGrid == null)
                    return false;
                return AudioDataGrid.SelectedItems.Count == 1;
            }
        }

        #endregion

        #region MoveUpCommand
        private RelayCommand _moveUpCommand;
        public ICommand MoveUpCommand
        {
            get
            {
                return _moveUpCommand ?? (_moveUpCommand = new RelayCommand(MoveUp, CanMoveUp));
            }
        }

        /// <summary>
        /// False when the first row is selected, so a block that includes the top row cannot move
        /// up.
        /// </summary>
        public bool CanMoveUp()
        {
            if (AudioDataGrid == null)
                return false;
            var tracksCount = ListViewAudio.Count;
            var selectedTracksCount = AudioDataGrid.SelectedItems.Count;
            return tracksCount != 0 && selectedTracksCount != 0
                && AudioDataGrid.SelectedItems.IndexOf(ListViewAudio.ElementAt(0)) < 0;
        }
        /// <summary>
        /// Selected rows, sorted by Index, move up one at a time in a working copy, with the
        /// matching engine swap at the same positions. Going top-down keeps neighbouring selected
        /// rows together. Example: rows at 2 and 3 first swap 2 with 1, then 3 with 2. The bound
        /// collection is then refilled from the copy and renumbered.
        /// </summary>
        private void MoveUp()
        {
            //prepair list sorted by index
            var listToSortAndMove = OrderSelectedItems(AudioDataGrid.SelectedItems);
            var allItemsList = new List<AudioData>(ListViewAudio);

            foreach (var item in listToSortAndMove)
            {
                //swap
                int nCurrItem = allItemsList.IndexOf(item);
                int nSwappedItem = nCurrItem - 1;
                if (nSwappedItem < 0)
                    return;
                allItemsList.RemoveAt(nCurrItem);
                allItemsList.Insert(nSwappedItem, item);

                m_AudioList.SwapElements(nCurrItem, nSwappedItem);
            }

            ListViewAudio.Clear();
            foreach (var item in allItemsList)
                ListViewAudio.Add(item);
            UpdateItemsIndexes();
            AudioDataGrid.Focus();
        }
        #endregion

        #region MoveDownCommand
        private RelayCommand _moveDownCommand;
        public ICommand MoveDownCommand
        {
            get
            {
                return _moveDownCommand ?? (_moveDownCommand = new RelayCommand(MoveDown, CanMoveDown));
            }
        }
        /// <summary>
        /// False when the last row is selected, so a block that includes the bottom row cannot move
        /// down.
        /// </summary>
        public bool CanMoveDown()
        {
            if(AudioDataGrid == null)
                return false;
            var tracksCount = ListViewAudio.Count;
            var selectedTracksCount = AudioDataGrid.SelectedItems.Count;
            return tracksCount != 0  &&  selectedTracksCount != 0
                && (AudioDataGrid.SelectedItems.IndexOf(ListViewAudio.ElementAt(tracksCount - 1)) < 0);
        }

        /// <summary>
        /// Works bottom-up. Each position is read from the unchanged ListViewAudio, and that stays
        /// valid because moving lower rows first never shifts a row above them. Example: rows at 2
        /// and 3 first swap 3 with 4, then 2 with 3.
        /// </summary>
        private void MoveDown()
        {
            //prepair list sorted by index
            var listToSortAndMove = OrderSelectedItems(AudioDataGrid.SelectedItems);
            var allItemsList = new List<AudioData>(ListViewAudio);

            for (int nSortedMoveItems = listToSortAndMove.Count() - 1; nSortedMoveItems != -1; nSortedMoveItems--)
            {
                var currItemDataToMove = listToSortAndMove.ElementAt(nSortedMoveItems);
                int nCurrItem = ListViewAudio.IndexOf(currItemDataToMove);
                int nSwappedItem = nCurrItem + 1;
                if (nSwappedItem >= ListViewAudio.Count)
                    return;
                m_AudioList.SwapElements(nCurrItem, nSwappedItem);
                allItemsList.RemoveAt(nCurrItem);
                allItemsList.Insert(nSwappedItem, currItemDataToMove);
            }


            //swap UI
            ListViewAudio.Clear();
            foreach (var item in allItemsList)
                ListViewAudio.Add(item);

            UpdateItemsIndexes();
            AudioDataGrid.Focus();
        }
        #endregion

        #region ClearAllCommand
        private RelayCommand _clearAllCommand;
        public ICommand ClearAllCommand
        {
            get
            {
                return _clearAllCommand ?? (_clearAllCommand = new RelayCommand(() => ClearAll(false), () => CanClearAll));
            }
        }

        public bool CanClearAll
        {
            get
            {
                return ListViewAudio.Count != 0;
            }
        }
        /// <summary>
        /// Asks for confirmation unless bSilent is true, then stops playback and clears everything
        /// through Clear.
        /// </summary>
        private void ClearAll(bool bSilent/* true - will be not question and confirmation*/)
        {
            if (!bSilent && DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(9077), MessageBoxButton.YesNo,
                    MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            Stop();
            this.Clear();
            ChangeProgress(true, 0, false);
        }
        #endregion

        #endregion //Commands
        #region Constructor

        /// <summary>
        /// AudioProjectVM
        /// </summary>
        /// <param name="wizard"></param>
        public AudioProjectVM(DTWizardBase wizard, bool isBurnMode = true, bool isEditMode = false)
            : base(wizard, isBurnMode, isEditMode)
        {
            // The engine list has to exist before anything that triggers RecalcPauses, such as the
            // pause setters.
            m_MediaManager = EngineHelper.DaemonEngine.GetMediaManager();
            m_MediaManager.CreateAudioList(out m_AudioList);
            // The player fills its buffers through Filler, which is handed to every new WavPlayer.
            m_FillProc = Filler;

            _projectTree = EngineHelper.DaemonEngine.CreateFilesTree();
            AllowDrop = true;

            // Playback is stopped when the application closes.
            EventAggregator.OnApplicationClosing += new EventAggregator.ApplicationClosingHanler(Stop);

            IsDAO = true;
            _imageCDTitle = "";
            _imageCDPerformer = "";

            ListViewAudio.CollectionChanged += ListViewAudioCollectionChanged;

            // Picks the page title id by wizard type. The EditAudioImage check runs last and
            // overrides the one set here.
            if (Wizard.WizardType == ProjectType.BurnAudio)
                PageName.TranslationId = 8900;
            else
                PageName.TranslationId = 8891;
            if (Wizard.WizardType == ProjectType.EditAudioImage)
                PageName.TranslationId = 9323;

            // IsDAO depends on the current device, so a device change refreshes every property
            // that reads IsDAO.
            OnCurrentPhysicalDeviceSelectionChanged += () =>
            {
                OnPropertyChanged("IsDAO");
                OnPropertyChanged("CurrentPause");
                OnPropertyChanged("IsAddPause");
                OnPropertyChanged("IsEnableCDText");
                OnPropertyChanged("CDTextTitle");
                OnPropertyChanged("CDTextPerformer");
            };
            TranslationManager.Instance.LanguageChanged += (sender, args) => { OnPropertyChanged("DT10YouAreUsingSpaceStr"); };
        }

        /// <summary>
        /// With tracks present, it asks before leaving unless silent. Only a No answer keeps the
        /// page. Any other answer stops playback and empties the engine list, the rows and
        /// PlannedSpace.
        /// </summary>
        public override bool CanClose(bool silent)
        {
            if (ListViewAudio.Count != 0)
            {
                string caption = "";
                caption = DTLocalization.GetString(4056);
                if (!silent && DTMessageBox.Show(this.Wizard.WizardWindow, caption, MessageBoxButton.YesNo,
                                                     MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return false;
                }
                Stop();
                this.m_AudioList.DeleteAll();
                this.PlannedSpace = 0;
                ListViewAudio.Clear();
            }
            return true;
        }
        #endregion //Constructors

        public override Style NextButtonStyle
        {
            // The orange button style is used only in the BurnAudio wizard.
            get { return Wizard.WizardType == ProjectType.BurnAudio ? Application.Current.TryFindResource("ButtonOrange") as Style : Application.Current.TryFindResource("Button") as Style; }
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // More than 99 tracks blocks the next page; 99 is the track limit of an audio CD.
            if (ListViewAudio.Count > 99)
            {
                ErrorMessageImage = MessageBoxImage.Error;
                ErrorText.TranslationId = 6614;
                return false;
            }
            // The preference type is chosen the same way in LoadFromProfile and SaveToProfile:
            // burn mode first, then edit mode, then create.
            var needPrefs = IsBurnMode ? typeof(BurnAudioPreferences) : (IsEditMode ? typeof(EditAudioImagePreferences) : typeof(CreateAudioPreferences));
            if (WizardPageValidations.IsProfileValid<AudioProjectVM>(this, needPrefs) == false)
            {
                return base.CanMoveToNextPage(false);
            }
            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        /// <summary>
        /// Checks the license and feature state, then rejects an empty list with a message chosen
        /// by mode. If the planned time exceeds the disc, burn mode refuses. The other modes ask,
        /// and a Yes returns true directly, without Stop or the base step.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(EngineLib.TCheckType.Regular);
            if (!this.Wizard.CheckFeatureState())
                return false;

            if (ListViewAudio.Count == 0)
            {
                if(IsBurnMode)
                    DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(8236),
                                   MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(8364),
                                   MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            //if autodetection doesn't work or if space wasn't detected correctly
            if (this.ExceededSpace > 0)
            {
                if(IsBurnMode)
                    DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(4438),
                                MessageBoxButton.OK, MessageBoxImage.Error);
                else
                {
                    if (DTMessageBox.Show(this.Wizard.WizardWindow, DTLocalization.GetString(8703),
                                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        return true;
                    else
                        return false;
                }

                return false;
            }
            Stop();
            return base.MoveNextPageCommandExecute();
        }

        public override bool MovePrevPageCommandExecute()
        {
            Stop();
            return base.MovePrevPageCommandExecute();
        }

        /// <summary>
        /// Resyncs the slider and play/pause buttons with the list, then refreshes the disc panel
        /// and device graphics.
        /// </summary>
        public override void OnShowPage()
        {
            if (ListViewAudio.Count == 0)
            {
                IsSliderEnabled = false;
                PlayingPos = 0;
            }
            else
            {
                SelectionChanged();
            }
            OnPropertyChanged("PlayVisibility");
            OnPropertyChanged("PauseVisibility");
            OnPropertyChanged("SliderEnabled");

            SetDiscInfoPanelStatus();

            this.RefreshDeviceGraphicalInfo();
            base.OnShowPage();
        }

        public override void OnHidePage()
        {
            Stop();
            base.OnHidePage();
        }

        /// <summary>
        /// Stops playback, then resets the path and clears the track list through SetInitialValues.
        /// </summary>
        public void Clear()
        {
            Stop();
            SetInitialValues();
        }

        /// <summary>
        /// Set tree and available audio profiles to default values
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            this.ImagePath = "";
            ClearTree();
        }

        /// <summary>
        /// Clears the audio list and the CD-Text fields.
        /// </summary>
        private void ClearTree()
        {
            if (this.m_AudioList != null)
            {
                this.m_AudioList.DeleteAll();
                PlannedSpace = 0;
            }

            if (this.ListViewAudio != null)
            {
                this.ListViewAudio.Clear();
            }
            if (this._projectTree != null)
            {
                this._projectTree.DeleteAllImported();
            }

            this.CDTextTitle = "";
            this.CDTextPerformer = "";
            _imageCDTitle = "";
            _imageCDPerformer = "";
            if (Wizard.WizardType == ProjectType.EditAudioImage)
            {
                CurrentPause = AvailablePauses.ElementAt(2);
                IsAddPause = false;
                if (LinkedViewModelVM != null)
                    ((EditImageAdvancedOptionsVM)LinkedViewModelVM).Clear();
            }
        }

        /// <summary>
        /// Loads the field states.
        /// </summary>
        protected override void LoadFieldStates()
        {
            // Restores the pause settings that SaveFieldStates put in the static fields, then
            // clears the list. First throws when no choice matches; the catch keeps the current
            // pause. Before any save the statics hold None and false.
            base.LoadFieldStates();
            Stop();
            try
            {
                CurrentPause = AvailablePauses.First(item => item.Value == saved_CurrentPause);
            }
            catch (Exception)
            {
            }
            
            IsAddPause = saved_IsAddPause;

            this.ImagePath = "";
            ClearTree();

            ChangeProgress(true, 0);
        }

        /// <summary>
        /// Saves the field states.
        /// </summary>
        public override void SaveFieldStates()
        {
            // The values go to static fields, so a later instance of the page reads them in
            // LoadFieldStates. Outside disc-at-once mode CurrentPause reports Pause_2 and
            // IsAddPause reports true, and those are the values saved.
            base.SaveFieldStates();
            saved_IsAddPause = IsAddPause;
            saved_CurrentPause = CurrentPause.Value;
        }

        /// <summary>
        /// Sets the values to profile from profile.
        /// </summary>
        public override void LoadFromProfile(bool resetData)
        {
            // With resetData the playback, path, list and planned space are cleared first.
            if(resetData)
            {
                Stop();
                this.ImagePath = "";
                ClearTree();
                ChangeProgress(true, 0);
            }

            var prefType = IsBurnMode ? typeof(BurnAudioPreferences) : (IsEditMode ? typeof(EditAudioImagePreferences) : typeof(CreateAudioPreferences));
            var prefs = Wizard.Preferences.GetPreferences(prefType) as AudioPreferences;
            // When no preferences of the mode's type exist, initial values are applied and the
            // base load is skipped.
            if(prefs == null)
            {
                SetInitialValues();
                return;
            }

            base.LoadFromProfile(resetData);

            this.IsDAO = prefs.IsDAOMode;
            this.IsAddPause = prefs.IsAddPause;

            try
            {
                // The catch keeps the current pause when no choice matches the stored one.
                this.CurrentPause = AvailablePauses.First(item => item.Value == prefs.Pause);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves the values to profile from profile.
        /// </summary>
        public override void SaveToProfile()
        {
            // A new preference object of the mode's type is filled from the current values and
            // handed to the wizard.
            base.SaveToProfile();

            AudioPreferences tmpAudioPreferences;

            if(IsBurnMode)
            {
                tmpAudioPreferences = new BurnAudioPreferences();
            }
            else if (IsEditMode)
            {
                tmpAudioPreferences = new EditAudioImagePreferences();
            }
            else
            {
                tmpAudioPreferences = new CreateAudioPreferences();
            }

            tmpAudioPreferences.IsDAOMode = IsDAO;
            tmpAudioPreferences.IsAddPause = IsAddPause;
            tmpAudioPreferences.Pause = CurrentPause.Value;

            Wizard.Preferences.AddPreferences(tmpAudioPreferences);

        }

        #region Player
        /// <summary>
        /// Clears ListViewAudio and rebuilds it from the engine list. Along the way it resets
        /// PlannedSpace to 0 and adds each item's size, so planned space always matches the engine
        /// after a rebuild. With needKeepSelectedAndPlaying the first playing row and all selected
        /// rows are remembered by position and marked again. Paused state is not carried over.
        /// </summary>
        private void RedrawAudioList(bool needKeepSelectedAndPlaying)
        {
            int playingIndex = -1;
            var selectedIndexes = new List<int>();
            if (needKeepSelectedAndPlaying)
            {
                for (int i = 0; i < ListViewAudio.Count; i++)
                {
                    if (ListViewAudio.ElementAt(i).IsPlaying)
                    {
                        playingIndex = i;
                        break;
                    }
                }

                for (int i = 0; i < ListViewAudio.Count; i++)
                {
                    if (ListViewAudio.ElementAt(i).IsSelected)
                    {
                        selectedIndexes.Add(i);
                    }
                }
            }

            int audioListCount = 0;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                m_AudioList.Count(out audioListCount);
                ListViewAudio.Clear();
                
                // Overwrite mode sets PlannedSpace to 0 before the sizes are added back.
                ChangeProgress(false, 0, true);
            });

            //gather informage
            string title = "";
            string author = "";
            string filename = "";
            long sizeInBytes = 0;
            int pause = 0;
            long startPos = 0;

            for (int i = 0; i < audioListCount; i++)
            {
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    m_AudioList.GetItem(i, out title, out author, out filename, out pause, out sizeInBytes,
                        out startPos);
                });
                var audioData = new AudioData
                {
                    Index = i + 1,
                    IsPlaying = needKeepSelectedAndPlaying && playingIndex == i,
                    Author = author,
                    Name = title,
                    FileName = filename,
                    FileSize = sizeInBytes,
                    StartPos = startPos,
                    Duration = EngineHelper.FormatTime((sizeInBytes / 176400)),
                    Pause = EngineHelper.FormatTime(pause)
                };
                ThreadHelper.ExecuteInMainDispatcher(() =>
                {
                    ListViewAudio.Insert(i, audioData);
                    
                    ChangeProgress(true, (int)sizeInBytes);
                });
            }
            if (needKeepSelectedAndPlaying && selectedIndexes.Count > 0)
            {
                for (int i = 0; i < ListViewAudio.Count; i++)
                {
                    if (selectedIndexes.Contains(i))
                    {
                        ListViewAudio.ElementAt(i).IsSelected = true; 
                    }
                }
            }
        }

        /// <summary>
        /// SliderEnabled wraps this field. Code that assigns the field directly raises the
        /// SliderEnabled notice itself.
        /// </summary>
        private bool IsSliderEnabled;

        public bool SliderEnabled
        {
            get
            {
                return IsSliderEnabled;
            }
            set
            {
                if(IsSliderEnabled == value)
                    return;
                IsSliderEnabled = value;
                OnPropertyChanged("SliderEnabled");
            }
        }

        /// <summary>
        /// Byte length and byte offset of the previewed track inside its file. PlayItem sets them;
        /// the seek and Filler read them.
        /// </summary>
        private long FullSize;
        private long StartPos;

        /// <summary>
        /// Slider tolerance in slider units. The slider runs from 0 to 420, and a position p maps
        /// to byte p × FullSize / 420 + StartPos.
        /// </summary>
        private const int CloseTo = 4;
        public const int PlayBackSliderMaxValue = 420;

        private double playingPos;
        public double PlayingPos
        {
            get
            {
                return playingPos;
            }
            // A value within 4 units of either end snaps to that end, and a change of less than 4
            // units from the current position is ignored. Example: 418 becomes 420, and 3 becomes
            // 0. With FullSize 52,920,000 and StartPos 0, setting 210 seeks to byte 26,460,000.
            set
            {
                //NOTE: Little bit reduce seeking range for XAML bug with Track and Thumb
                if (value + (CloseTo) >= PlayBackSliderMaxValue)
                    value = PlayBackSliderMaxValue;
                if (value - (CloseTo) <= 0)
                    value = 0;

                if (Math.Abs(playingPos - value) < CloseTo)
                    return;

                playingPos = value;

                if (m_AudioFile != null)
                    m_AudioFile.Seek((int)(playingPos * FullSize / PlayBackSliderMaxValue) + StartPos);
                OnPropertyChanged("PlayingPos");
            }
        }



        /// <summary>
        /// Does nothing while SortItems rebuilds the list. The slider is enabled when a track is
        /// playing or selected; otherwise it is disabled and its position is reset.
        /// </summary>
        public void SelectionChanged()
        {
            if (_mIsSorting)
                return;

            if (GetCurrentTrack() < 0)
            {
                IsSliderEnabled = false;
                PlayingPos = 0;
            }
            else
            {
                IsSliderEnabled = true;
            }
            OnPropertyChanged("SliderEnabled");
        }
        /// <summary>
        /// Does nothing while sorting. An empty list disables the slider; otherwise the same rule
        /// as SelectionChanged applies.
        /// </summary>
        private void ListViewAudioCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_mIsSorting)
                return;

            if (ListViewAudio.Count == 0)
            {
                IsSliderEnabled = false;
                PlayingPos = 0;
            }
            else
            {
                SelectionChanged();
            }
            OnPropertyChanged("SliderEnabled");
        }

        /// <summary>
        /// Converts "m:ss" or "h:mm:ss" to seconds: "1:30" is 90 and "1:02:03" is 3723. Any other
        /// number of parts gives -1. A part that is not a number makes int.Parse throw, and that is
        /// not caught here.
        /// </summary>
        private int StrTimeToLongInSec(string time)
        {
            int retValue;
            string[] arr = time.Split(':');
            switch (arr.Length)
            {
                case (2):
                    retValue = int.Parse(arr[1]) + int.Parse(arr[0]) * 60;
                    break;
                case (3):
                    retValue = int.Parse(arr[2]) + (int.Parse(arr[1]) * 60) + (int.Parse(arr[0]) * 60 * 60);
                    break;
                default:
                    retValue = -1;
                    break;
            }

            return retValue;
        }
        /// <summary>
        /// Column 1 sets the title and column 2 the author, in both lists. Column 4 shows the typed
        /// text as is but stores the parsed seconds in the engine, with unparsable part counts
        /// giving 0. Example: "0:05" stores 5. Column 3 and any other column change nothing.
        /// </summary>
        public void RenameItem(int column, int row, string text)
        {
            int itemPause = 0;

            switch (column)
            {
                case 1: //name
                    m_AudioList.SetTitle(row, text);
                    ListViewAudio.ElementAt(row).Name = text;
                    break;
                case 2: //author
                    m_AudioList.SetAuthor(row, text);
                    ListViewAudio.ElementAt(row).Author = text;
                    break;
                case 3:
                    
                    break;
                case 4: //pause
                    ListViewAudio.ElementAt(row).Pause = text;
                    itemPause = StrTimeToLongInSec(text);
                    if (itemPause < 0)
                        itemPause = 0;
                    m_AudioList.SetPause(row, itemPause);
                    break;
            }
        }

        private IOrderedEnumerable<AudioData> OrderSelectedItems(IList listToSort)
        {
            // Ascending by Index, which equals list order as long as indexes are up to date.
            return listToSort.Cast<AudioData>().OrderBy(f => f.Index);
        }

        private void UpdateItemsIndexes()
        {
            for (int i = 0; i < ListViewAudio.Count; i++)
            {
                ListViewAudio.ElementAt(i).Index = i + 1;
            }
        }
        private bool _mIsSorting;

        /// <summary>
        /// Sorts by name for display column 1 and by duration for column 3. Column 0 is ignored,
        /// and any other column falls back to name. Duration is the formatted text, so the order is
        /// by that string. Both lists are then rebuilt in the new order.
        /// </summary>
        public void SortItems(DataGridColumn column)
        {
            ListSortDirection dir = column.SortDirection.Value;

            List<AudioData> sortedCollection;
            Func<AudioData, string> sortExpression = (x => x.Name);
            switch (column.DisplayIndex)
            {
                case (0):
                    return;
                case (1):
                    sortExpression = (x => x.Name);
                    break;
                case (3):
                    sortExpression = (x => x.Duration);
                    break;
            }

            if (dir != ListSortDirection.Ascending)
            {
                sortedCollection =
                    ListViewAudio.OrderByDescending(sortExpression).ToList();
            }
            else
            {
                sortedCollection =
                    ListViewAudio.OrderBy(sortExpression).ToList();
            }

            if (sortedCollection.Count == 0)
                return;

            // Stops the collection-change handler from refreshing the slider while the list is
            // emptied and refilled.
            _mIsSorting = true;

            var oldOrder = ListViewAudio.ToList();
            var oldPauses = new List<int>();
            // Pauses are read by old position before the engine list is deleted, then looked up by
            // each item's old position. Example: [B pause 2, A pause 0] sorted by name gives A
            // with pause 0 and B with pause 2.
            for (int t = 0; t < oldOrder.Count; t++)
            {
                m_AudioList.GetItem(t, out _, out _, out _, out int pause, out _, out _);
                oldPauses.Add(pause);
            }

            ListViewAudio.Clear();
            // The engine list is rebuilt in the sorted order, and each track's pause is re-applied
            // from the values read before the rebuild.
            m_AudioList.DeleteAll();
            for (int t = 0; t < sortedCollection.Count; t++)
            {
                ListViewAudio.Add(sortedCollection[t]);
                m_AudioList.AddFile(sortedCollection[t].Name, sortedCollection[t].FileName, sortedCollection[t].StartPos, sortedCollection[t].FileSize);
                m_AudioList.SetAuthor(t, sortedCollection[t].Author);
                m_AudioList.SetPause(t, oldPauses[oldOrder.IndexOf(sortedCollection[t])]);
            }

            _mIsSorting = false;

            UpdateItemsIndexes();
        }

        public bool IsEnableCDText
        {
            // CD-Text is editable only in disc-at-once mode.
            get { return IsDAO ? true : false; }
        }

        public override Visibility VisibilityFreeSpaceLegend
        {
            get
            {
                // These legends are collapsed while the panel shows finalized or used-space
                // states, and visible otherwise.
                return InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow
                          || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceFinalize
                          ? Visibility.Collapsed
                          : Visibility.Visible;
            }
        }

        public override Visibility VisibilityPlannedSpaceLegend
        {
            get
            {
                return InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow
                     || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceFinalize
                         ? Visibility.Collapsed
                         : Visibility.Visible;
            }
        }

        public override Visibility VisibilityExceededSpaceLegend
        {
            get
            {
                return InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow
                    || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceFinalize
         ? Visibility.Collapsed
                     : Visibility.Visible;
            }
        }

        public override Visibility VisibilityUsedSpaceFill
        {
            get
            {
                // This page never shows the used-space fill.
                return Visibility.Hidden;
            }
        }

        public override Visibility VisibilityNeedErase
        {
            get
            {
                // Shown only for rewritable disc types that either have used space or need
                // erasing.
                if ((UsedSpace == 0 && !NeedErase) || !EngineHelper.IsRWDisc(CurrentDiskType))
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        private RelayCommand _prevCommand;
        public ICommand PrevCommand
        {
            get
            {
                return _prevCommand ?? (_prevCommand = new RelayCommand(Prev, IsItemSelected));
            }
        }

        /// <summary>
        /// A playing row wins. Otherwise the selected row's Index − 1 is used, or -1 when nothing
        /// is selected. This relies on Index being position + 1.
        /// </summary>
        private int GetCurrentTrack()
        {
            for (int i = 0; i < ListViewAudio.Count; i++)
            {
                if (ListViewAudio.ElementAt(i).IsPlaying == true)
                    return i;
            }

            if (CurrentSelectedItem == null)
                return -1;

            return CurrentSelectedItem.Index - 1;
        }
        private bool IsItemSelected()
        {
            bool bIsSelceted = true;

            if (GetCurrentTrack() == -1)
                bIsSelceted = false;

            return bIsSelceted;
        }
        /// <summary>
        /// Serialized with Next by a static lock. The position is reset through the field, so no
        /// seek happens. Going back from the first track plays the last one.
        /// </summary>
        private void Prev()
        {
            lock (audioPlayerTrackSwitchingLock)
            {
                if (ListViewAudio.Count == 0) return;
                playingPos = 0;
                OnPropertyChanged("PlayingPos");

                if (GetCurrentTrack() < 0) return;

                if (GetCurrentTrack() < 1)
                {
                    PlayItem(ListViewAudio.Count - 1);
                }
                else
                {
                    if (GetCurrentTrack() - 1 >= ListViewAudio.Count)
                    {
                        PlayItem(0);
                    }
                    else
                    {
                        PlayItem(GetCurrentTrack() - 1);
                    }
                }
            }
        }

        private RelayCommand<IList> _playCommand;
        public ICommand PlayCommand
        {
            get
            {
                return _playCommand ??
                       (_playCommand =
                            new RelayCommand<IList>(Play, l => IsItemSelected()));
            }
        }

        /// <summary>
        /// Player callback that fills size bytes at data. It reads from the open audio file into a
        /// pinned managed buffer on the dispatcher, or zeroes the buffer when no file is open, then
        /// copies it to the native buffer. Past the slider end it finishes the track and clears the
        /// row's flags. The position advances by size × 420 / FullSize through the field, which
        /// avoids a seek: 37632 bytes of a 52,920,000-byte track add about 0.2987 units.
        /// </summary>
        private void Filler(IntPtr data, int size)
        {
            var bytes = new byte[size];
            GCHandle pb = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            {
                uint bytesRead = 0;
                while (bytesRead < (uint)size)
                {
                    uint toget = (uint)size - bytesRead;
                    uint got = 0;
                    CurrDispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() =>
                    {
                        if (m_AudioFile != null)
                        {
                            m_AudioFile.Read(pb.AddrOfPinnedObject(), toget, out got);
                            if ((got == 0 || PlayingPos > PlayBackSliderMaxValue) && PlayingPos > PlayBackSliderMaxValue)
                            {
                                _mPlayer.TrackFinished();
                                playingPos = 0;
                                OnPropertyChanged("PlayingPos");
                                int currentIndex = GetCurrentTrack();
                                if (currentIndex >= 0  && currentIndex < ListViewAudio.Count)
                                {
                                    ListViewAudio.ElementAt(currentIndex).IsPlaying = false;
                                    ListViewAudio.ElementAt(currentIndex).IsPaused = false;
                                    OnPropertyChanged("PlayVisibility");
                                    OnPropertyChanged("PauseVisibility");
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < size; i++)
                                bytes[i] = 0;
                        }
                    }));
                    bytesRead += got;
                    break;
                }
                pb.Free();
                Marshal.Copy(bytes, 0, data, size);
                playingPos += (double)(size * PlayBackSliderMaxValue) / (double)FullSize;
                OnPropertyChanged("PlayingPos");
            }
        }

        /// <summary>
        /// Static, so every instance shares them. One lock serializes Prev and Next, the other
        /// serializes Play.
        /// </summary>
        private static readonly object audioPlayerTrackSwitchingLock = new object();
        private static readonly object audioPlayerPlayActionLock = new object();
        /// <summary>
        /// Stops any player first. For a paused target the slider position is kept across Stop,
        /// which would otherwise reset it, so playback resumes there. It reads the engine item
        /// (StartPos is written straight into the field), reopens the audio file, seeks, and starts
        /// a new player. Any exception, such as a bad index, is swallowed, but the button
        /// visibility is still refreshed.
        /// </summary>
        public void PlayItem(int item)
        {
            try
            {
                IsSliderEnabled = true;
                OnPropertyChanged("SliderEnabled");
                if (_mPlayer != null || ListViewAudio.ElementAt<AudioData>(item).IsPaused == false || ListViewAudio.ElementAt<AudioData>(item).IsPlaying == true)
                {
                    if (_mPlayer != null)
                    {
                        if (ListViewAudio.ElementAt<AudioData>(item).IsPaused)
                        {
                            var oldPlayingPos = PlayingPos;
                            Stop();
                            PlayingPos = oldPlayingPos;
                        }
                        else
                        {
                            Stop();
                        }
                    }

                    int pause = 0;
                    string title, author, filename;
                    long sizeInBytes;

                    m_AudioList.GetItem(item, out title, out author, out filename, out pause, out sizeInBytes, out StartPos);
                    if (filename == null)
                        return;

                    if (m_AudioFile != null)
                    {
                        m_AudioFile.Close();
                    }

                    m_AudioList.CreateAudioFile(filename, out m_AudioFile);
                    m_AudioFile.Open(filename);
                //длительность песни
                    m_AudioFile.Seek((long)((PlayingPos * FullSize) / PlayBackSliderMaxValue) + StartPos);
                    FullSize = sizeInBytes;
                    ListViewAudio.ElementAt(item).IsPlaying = true;
                }

                // Built with m_Format, three buffers of 16 × 2352 = 37632 bytes each, the shared
                // wave callback, and Filler as the fill callback.
                _mPlayer = new WavPlayer.WavPlayer(new IntPtr(-1), m_Format, 16 * 2352, 3, m_BufferProc, m_FillProc);

                if (item >= 0 && item < ListViewAudio.Count)
                {
                    ListViewAudio.ElementAt(item).IsPaused = false;
                    ListViewAudio.ElementAt(item).IsPlaying = true;
                    CurrentSelectedItem = ListViewAudio.ElementAt(item);
                }
            }
            catch (Exception)
            {
            }

            OnPropertyChanged("PlayVisibility");
            OnPropertyChanged("PauseVisibility");
        }
        /// <summary>
        /// Plays the current track, except that when a row is selected and that track is not
        /// paused, it plays the last entry of selectedItems. Switching tracks resets the position.
        /// Focus then moves from the play button to the pause button.
        /// </summary>
        public void Play(IList selectedItems)
        {
            lock (audioPlayerPlayActionLock)
            {
                if (ListViewAudio.Count == 0) return;

                if ((CurrentSelectedItem == null && GetCurrentTrack() < 0) || ListViewAudio.Count < GetCurrentTrack()
                    || ( CurrentSelectedItem == null && ListViewAudio.ElementAt<AudioData>(GetCurrentTrack()).IsPaused == false))
                {
                    return;
                }

                var lastPlayedTrackIndex = GetCurrentTrack();
                var trackToPlayIndex = lastPlayedTrackIndex;
                if (CurrentSelectedItem != null && ListViewAudio.ElementAt<AudioData>(lastPlayedTrackIndex).IsPaused == false)
                {
                    trackToPlayIndex = ((AudioData)selectedItems[selectedItems.Count - 1]).Index - 1;
                }

                if (lastPlayedTrackIndex != trackToPlayIndex)
                {
                    playingPos = 0;
                    OnPropertyChanged("PlayingPos");
                }

                PlayItem(trackToPlayIndex);

                if (PlayButton.IsFocused)
                    PauseButton.Focus();
            }
        }

        private RelayCommand _stopCommand;
        public ICommand StopCommand
        {
            get
            {
                return _stopCommand ??
                       (_stopCommand =
                            new RelayCommand(Stop, IsItemSelected));
            }
        }

        /// <summary>
        /// Only acts when a player exists. It resets the position without seeking, clears the
        /// current row's playing and paused flags, disposes the player and resyncs the slider. The
        /// finally drops the player reference even if Dispose throws.
        /// </summary>
        private void Stop()
        {
            {
                if (_mPlayer != null)
                {
                    try
                    {
                        playingPos = 0;
                        OnPropertyChanged("PlayingPos");
                        int lastPlayedTrackIndex = GetCurrentTrack();
                        if (lastPlayedTrackIndex >= 0 && lastPlayedTrackIndex < ListViewAudio.Count)
                        {
                            ListViewAudio.ElementAt(lastPlayedTrackIndex).IsPlaying = false;
                            ListViewAudio.ElementAt(lastPlayedTrackIndex).IsPaused = false;
                        }

                        _mPlayer.Dispose();
                        SelectionChanged();
                    }
                    finally
                    {
                        _mPlayer = null;    
                    }
                }

                OnPropertyChanged("PlayVisibility");
                OnPropertyChanged("PauseVisibility");
            }
        }
        private RelayCommand _pauseCommand;

        public ICommand PauseCommand
        {
            get
            {
                return _pauseCommand ??
                       (_pauseCommand =
                            new RelayCommand(Pause, IsItemSelected));
            }
        }
        /// <summary>
        /// Disposes the player and marks the current row paused. The audio file stays open, and
        /// PlayItem later keeps the slider position to resume from.
        /// </summary>
        private void Pause()
        {
            if (_mPlayer != null)
            {
                _mPlayer.Dispose();
                ListViewAudio.ElementAt(GetCurrentTrack()).IsPaused = true;
                ListViewAudio.ElementAt(GetCurrentTrack()).IsPlaying = false;
                OnPropertyChanged("PlayVisibility");
                OnPropertyChanged("PauseVisibility");

                if (PauseButton.IsFocused)
                    PlayButton.Focus();
            }
        }

        private RelayCommand _nextCommand;
        public ICommand NextCommand
        {
            get
            {
                return _nextCommand ??
                       (_nextCommand =
                            new RelayCommand(Next, IsItemSelected));
            }
        }
        /// <summary>
        /// Serialized with Prev. Going forward from the last track wraps to the first.
        /// </summary>
        private void Next()
        {
            lock (audioPlayerTrackSwitchingLock)
            {
                if (ListViewAudio.Count == 0) return;
                playingPos = 0;
                OnPropertyChanged("PlayingPos");

                if (GetCurrentTrack() < 0) return;

                if (GetCurrentTrack() + 1 >= ListViewAudio.Count)
                {
                    PlayItem(0);
                }
                else
                {
                    PlayItem(GetCurrentTrack() + 1);
                }
            }
        }

        public Visibility PauseVisibility
        {
            get
            {
                if (PlayVisibility == Visibility.Hidden)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Play is visible unless the current track is playing and not paused. PauseVisibility is
        /// always the opposite.
        /// </summary>
        public Visibility PlayVisibility
        {
            get
            {
                int nSelItem = GetCurrentTrack();
                if (nSelItem < 0 || ListViewAudio.Count <= nSelItem || ListViewAudio.ElementAt<AudioData>(nSelItem).IsPaused == true ||
                    ListViewAudio.ElementAt<AudioData>(nSelItem).IsPlaying == false)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Holds a name and file name pair. IsMatched requires both to be exactly equal.
        /// </summary>
        private class AudioUnique
        {
            private string SelectedName;
            private string SelectedFilename;

            public AudioUnique(string strName, string strFileName)
            {
                SelectedName = strName;
                SelectedFilename = strFileName;
            }

            public bool IsMatched(string strName, string strFileName)
            {
                return (SelectedName == strName && SelectedFilename == strFileName);
            }
        };

        private BufferFillEventHandler m_FillProc;
        private static WaveNative.WaveCallback m_BufferProc = WaveOutBuffer.WaveOutProc;

        private WavPlayer.WavPlayer _mPlayer;
        private IAudioFile m_AudioFile;
        #endregion
        public override string MediaTypeStr
        {
            get { return IsBurnMode ? base.MediaTypeStr : "CD"; }
        }
        public override string MediaSizeStr
        {
            get
            {
                //non CD types don't have limitations
                return InfoPanelStatus == DiscInfoPanelStatus.FinalizedShow
                       || InfoPanelStatus == DiscInfoPanelStatus.UsedSpaceShow
                           ? null
                           : " (" + EngineHelper.FormatTime(MaxSpace) + ")";
            }
        }

        public override string FileSystemStr
        {
            get
            {
                return NeedErase
                           ? DTLocalization.GetString(8283)
                           : base.FileSystemStr;
            }
            set
            {
                base.FileSystemStr = value;
            }
        }
        /// <summary>
        /// The getter returns 0 in burn mode when no capacity was detected. Otherwise it returns a
        /// fixed 4800 − 22 = 4778, compared in seconds by the properties below.
        /// </summary>
        public override long MaxSpace
        {
            get
            {
                if (_maxSpace <= 0 && IsBurnMode)
                    return 0;
                return (4800 - 22);
            }
        }
        public override long ExceededSpace
        {
            get
            {
                // Seconds over capacity: planned bytes / 176400 plus pauses, minus MaxSpace, never
                // below 0. Example: 4800 s of audio plus 20 s of pauses against 4778 gives 42.
                return (PlannedSpace / 176400 + TotalPauseLength) - MaxSpace <= 0 ? 0 : (PlannedSpace / 176400) - MaxSpace + TotalPauseLength;
            }
        }

        public override string AvailableSpaceStr
        {
            get
            {
                // Remaining seconds, clamped at 0 when the plan is over capacity.
                var availableSpaceInSec = MaxSpace - PlannedSpace / 176400 - TotalPauseLength;
                if (availableSpaceInSec < 0) availableSpaceInSec = 0;

                return EngineHelper.FormatTime(availableSpaceInSec);
            }
        }
        public override double PlannedSpacePercentage
        {
            get
            {
                // The guard avoids dividing by zero when no capacity is known. Example: 2389 s
                // against 4778 gives 50. The result is capped at 100.
                if (MaxSpace == 0)
                    return 0;
                var res = 100 * (PlannedSpace / 176400 + TotalPauseLength) / MaxSpace;
                if ((int)res >= 100)
                    res = 100;
                return res;
            }
        }
        public override string PlannedSpaceStr
        {
            // Shows "00:00" whenever no audio bytes are planned, even if pauses exist.
            get { return PlannedSpace == 0 ? "00:00" : EngineHelper.FormatTime(PlannedSpace / 176400 + TotalPauseLength); }
        }
        public override string ExceededSpaceStr
        {
            get { return EngineHelper.FormatTime(ExceededSpace); }
        }

        /// <summary>
        /// PlannedSpace is in bytes. Overwrite sets it to size; otherwise size is added or
        /// subtracted. Callers pass int-cast file sizes.
        /// </summary>
        private void ChangeProgress(bool add, long size, bool overwrite = false)
        {
            if (overwrite)
            {
                PlannedSpace = size;
                return;
            }
            if (add == true)
            {
                PlannedSpace += size;
            }
            else
            {
                PlannedSpace -= size;
            }
        }

        public override string DT10YouAreUsingSpaceStr
        {
            get
            {
                // Keeps this fallback text if the lookup or string.Format throws. The constructor
                // refreshes this property when the language changes.
                string retValue = "LOCALIZATION ERROR STRING BAD FORMAT";
                try
                {
                    retValue = DTLocalization.GetString(8978);
                    retValue = string.Format(retValue, PlannedSpaceStr, EngineHelper.FormatTime(MaxSpace));
                }
                catch (Exception)
                {

                }

                return retValue;
            }
        }
    }
}
