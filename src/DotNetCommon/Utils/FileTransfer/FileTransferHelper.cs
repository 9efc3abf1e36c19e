/*
 * Relays file transfer service callbacks to any number of listeners in this process. It also
 * offers static helpers that sort files by extension and turn error and warning codes into
 * localized text. On first use, the single instance registers itself with
 * BaseDSServiceApp.networkDeviceManager for every event kind, and it registers again whenever the
 * service-stopped event fires. Listeners join or leave a per-kind list through the Add and Remove
 * methods. Each incoming callback locks that kind's list and forwards the call to every non-null
 * listener in it. The task, file and precise progress lists pair each listener with a task id, so
 * a callback reaches only the listeners registered for that task or, for task and file progress,
 * for the device-wide value.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.App;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using ElriNex;
using FileTransfer;

namespace DotNetCommon.Utils.FileTransfer
{
    /// <summary>
    /// Implements twelve handler interfaces plus IDisposable, so one object can be handed to
    /// networkDeviceManager for every event kind and then fan each callback out to its own list of
    /// listeners. The listener interfaces (IFileTransfer...Events, IFT...Events) are separate from
    /// the handler interfaces (…Handler) that this class implements; listeners never register with
    /// the service directly in the code shown.
    /// </summary>
    public class FileTransferHelper : IDisposable,
        IFileTransferDeviceEventsHandler,
        IFileTransferDevicePermissionsHandler,
        IFileTransferThumbnailHandler,
        IFileTransferCategoriesEventsHandler,
        IFileTransferBackupCreationEventsHandler,
        IFileTransferBackupTaskManagingEventsHandler,
        IFileTransferBackupExecutionEventsHandler,
        IFileTransferGeneralEventsHandler,
        IFileTransferBrowseEventsHandler,
        IFTTaskProgressEventsHandler,
        IFTFileProgressEventsHandler,
        IFTFilePreciseProgressEventsHandler
    {
        /// <summary>
        /// Holds the one shared helper. It is assigned only inside the Instance getter and is never
        /// cleared in this class, so every later read returns the same object, even after Dispose
        /// has run.
        /// </summary>
        private static FileTransferHelper _instance; //singleton

        /// <summary>
        /// Reading this property for the first time runs the private constructor, which subscribes
        /// to the service-stopped event and registers this object with networkDeviceManager.
        /// Touching Instance therefore has side effects beyond creating an object.
        /// </summary>
        public static FileTransferHelper Instance
        {
            get
            {
                // The lazy check runs without a lock. Two threads that both see null on first
                // access could each build an instance, and each instance would register itself
                // with the service.
                if (_instance == null)
                {
                    _instance = new FileTransferHelper();
                }
                return _instance;
            }
        }

        #region event handler lists

        /// <summary>
        /// One list per event kind for listeners that take every event of that kind. Each list is
        /// read and changed only while its matching lock object below is held, and the dispatch
        /// methods iterate it under that same lock.
        /// </summary>
        private List<IFileTransferDeviceEvents> _deviceEventHandlers = new List<IFileTransferDeviceEvents>();
        private List<IFileTransferDevicePermissionsEvents> _devicePermissionsEventHandlers = new List<IFileTransferDevicePermissionsEvents>();
        private List<IFileTransferThumbnailEvents> _thumbnailEventHandlers = new List<IFileTransferThumbnailEvents>();
        private List<IFileTransferCategoriesEvents> _categoriesEventHandlers = new List<IFileTransferCategoriesEvents>();

        private List<IFileTransferBackupCreationEvents> _backupTaskCreationEventHandlers = new List<IFileTransferBackupCreationEvents>();
        private List<IFileTransferBackupTaskManagingEvents> _backupTaskManagingEventHandlers = new List<IFileTransferBackupTaskManagingEvents>();
        private List<IFileTransferBackupTaskExecutionEvents> _backupTaskExecutionEventHandlers = new List<IFileTransferBackupTaskExecutionEvents>();
        private List<IFileTransferGeneralEvents> _generalEventHandlers = new List<IFileTransferGeneralEvents>();
        private List<IFileTransferBrowseEvents> _browseEventHandlers = new List<IFileTransferBrowseEvents>();

        /// <summary>
        /// Progress listeners are stored as (listener, task id) pairs. The same listener can appear
        /// once per distinct id. The int is either a real task id compared with TTaskIdent.taskId,
        /// or a ProgressType value converted to int that the dispatch and remove methods treat
        /// specially. These fields are reassigned by the Remove methods, which is why they are not
        /// readonly.
        /// </summary>
        private List<KeyValuePair<IFTTaskProgressEvents, int>> _taskProgressEventHandlers = new List<KeyValuePair<IFTTaskProgressEvents, int>>();
        private List<KeyValuePair<IFTFileProgressEvents, int>> _fileProgressEventHandlers = new List<KeyValuePair<IFTFileProgressEvents, int>>();
        private List<KeyValuePair<IFTFilePreciseProgressEvents, int>> _filePreciseProgressEventHandlers = new List<KeyValuePair<IFTFilePreciseProgressEvents, int>>();

        #endregion event handler lists

        #region event handler locks

        /// <summary>
        /// Each list has its own lock, so a slow listener of one kind holds up only callbacks and
        /// Add or Remove calls for that same kind. Code that touches a list must take the lock
        /// paired with it here; the names line up with the lists above.
        /// </summary>
        private readonly object _deviceEventHandlerLock = new object();
        private readonly object _devicePermissionEventHandlerLock = new object();
        private readonly object _thumbnailEventHandlerLock = new object();
        private readonly object _categoriesEventHandlerLock = new object();

        private readonly object _backupTaskCreationEventHandlerLock = new object();
        private readonly object _backupTaskExecutionEventHandlerLock = new object();
        private readonly object _backupTaskManagingEventHandlerLock = new object();
        private readonly object _generalEventHandlerLock = new object();
        private readonly object _browseEventHandlerLock = new object();

        /// <summary>
        /// These three locks also guard the reassignment of the progress list fields. A dispatch
        /// loop that is already running keeps enumerating the list it started with, even if a
        /// Remove swaps in a new one afterwards.
        /// </summary>
        private readonly object _taskProgressEventHandlerLock = new object();
        private readonly object _fileProgressEventHandlerLock = new object();
        private readonly object _filePreciseProgressEventHandlerLock = new object();

        #endregion event handler locks

        /// <summary>
        /// The constructor is private by default, so objects are created only through Instance. The
        /// stopped-event subscription is attached before the first registration. Even if that
        /// registration fails, a later service-stopped event still gets a chance to register this
        /// object again.
        /// </summary>
        FileTransferHelper()
        {
            // Whenever the service reports it has stopped, this object re-registers itself under
            // every handler kind through ReSubscribeToInterfaces. The lambda is never detached,
            // including in Dispose, so a disposed instance would still re-register on the next
            // stop event.
            BaseDSServiceApp.onServiceStoppedEvent += new BaseDSServiceApp.OnServiceStoppedDelegate(() =>
            {
                ReSubscribeToInterfaces();
            });
            // ReSubscribeToInterfaces already catches COMException itself, so this outer catch
            // only matters if that changes. Either way, a failed registration does not stop the
            // constructor from returning an instance.
            try
            {
                ReSubscribeToInterfaces();
            }
            catch (COMException) { }
        }

        #region IDisposable

        /// <summary>
        /// Set once by Dispose(bool) and never reset, so the unregistration block runs at most once
        /// per object, however many times Dispose is called.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Public entry point of the standard dispose pattern. It unregisters from the service,
        /// then tells the GC to skip the finalizer, because the managed cleanup it would trigger
        /// has already been done.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true (called from Dispose), it removes this object from every
        /// networkDeviceManager registration. With disposing false (called from the finalizer), it
        /// only marks the object as disposed. The listener lists in this class are left as they are
        /// in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // The unregistration calls are made only on an explicit Dispose. In the finalizer
            // path, networkDeviceManager and the objects behind it may already have been
            // finalized, so touching them there is avoided.
            if (disposing)
            {
                // If any Remove call throws COMException, the remaining Remove calls in this block
                // are skipped. The exception is swallowed, and disposed is still set to true
                // below, so a second Dispose does not retry.
                try
                {
                    //Free other managed objects that implement IDisposable only
                    BaseDSServiceApp.networkDeviceManager.RemoveDeviceEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveDevicePermissionHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveThumbnailHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveCategoriesEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveBackupCreationEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveBackupManagingEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveBackupExecutionEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveGeneralEventsHandler(this);
                    BaseDSServiceApp.networkDeviceManager.RemoveBrowseEventsHandler(this);

                    // These Remove calls mirror the Add calls in ReSubscribeToInterfaces and pass
                    // the same ESubscriberType.estGUI value. The precise progress handler is
                    // removed without a subscriber type, matching how it was set.
                    BaseDSServiceApp.networkDeviceManager.RemoveTaskProgressEventHandler(this, ESubscriberType.estGUI);
                    BaseDSServiceApp.networkDeviceManager.RemoveFileProgressEventHandler(this, ESubscriberType.estGUI);
                    BaseDSServiceApp.networkDeviceManager.RemoveFilePreciseProgressEventHandler(this);
                }
                catch (COMException)
                {
                }
            }
            // Set outside the disposing branch, so both the explicit and the finalizer paths mark
            // the object as done.
            disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization. Through
        /// Dispose(false), it does no unregistration.
        /// </summary>
        ~FileTransferHelper()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        #endregion IDisposable

        /// <summary>
        /// Registers this same object as the handler for every event kind the service offers. It is
        /// called from the constructor and again after each service-stopped event. Most kinds use a
        /// Set call. The backup execution, task progress and file progress kinds use Add calls, and
        /// the last two pass ESubscriberType.estGUI. A COMException from any call ends the sequence
        /// at that point: registrations made before it stay in place and the later ones are not
        /// attempted.
        /// </summary>
        private void ReSubscribeToInterfaces()
        {
            try
            {
                // From here on, the service calls the IFileTransferDeviceEventsHandler methods of
                // this object, which forward to _deviceEventHandlers.
                BaseDSServiceApp.networkDeviceManager.SetDeviceEventsHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetDevicePermissionHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetThumbnailHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetCategoriesEventsHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetBackupCreationEventsHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetBackupManagingEventsHandler(this);
                // Backup execution uses Add rather than Set, and Dispose undoes it with
                // RemoveBackupExecutionEventsHandler. Calling this method again after a service
                // stop therefore issues another Add for the same object.
                BaseDSServiceApp.networkDeviceManager.AddBackupExecutionEventsHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetGeneralEventsHandler(this);
                BaseDSServiceApp.networkDeviceManager.SetBrowseEventsHandler(this);

                // Both progress subscriptions are tagged with ESubscriberType.estGUI. Dispose
                // removes them with the same tag, so the tag must stay the same in both places.
                BaseDSServiceApp.networkDeviceManager.AddTaskProgressEventHandler(this, ESubscriberType.estGUI);
                BaseDSServiceApp.networkDeviceManager.AddFileProgressEventHandler(this, ESubscriberType.estGUI);
                BaseDSServiceApp.networkDeviceManager.SetFilePreciseProgressEventHandler(this);
            }
            catch (COMException) { }
        }

        #region add handler methods

        /// <summary>
        /// Adds a listener for device events. The Contains check makes a repeat call with the same
        /// listener a no-op, so each listener is called once per event. Null is not rejected; a
        /// null entry is later skipped by the dispatch loops.
        /// </summary>
        public void AddDeviceHandler(IFileTransferDeviceEvents handler)
        {
            lock (_deviceEventHandlerLock)
            {
                if (!_deviceEventHandlers.Contains(handler))
                {
                    _deviceEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Same add-once rule as AddDeviceHandler, for permission events, under the permissions
        /// lock.
        /// </summary>
        public void AddDevicePermissionsHandler(IFileTransferDevicePermissionsEvents handler)
        {
            lock (_devicePermissionEventHandlerLock)
            {
                if (!_devicePermissionsEventHandlers.Contains(handler))
                {
                    _devicePermissionsEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Registers a listener for task progress for a single task id, or for a ProgressType value
        /// converted to int. A pair is added only if that exact (listener, id) pair is absent. For
        /// example, registering listener L with 5 and then with 8 stores two pairs, and registering
        /// L with 5 again adds nothing.
        /// </summary>
        public void AddTaskProgressHandler(IFTTaskProgressEvents handler, int taskId)
        {
            lock (_taskProgressEventHandlerLock)
            {
                // Scans the whole list for a matching pair. Both parts must match: the same
                // listener under a different id counts as a new pair.
                if (_taskProgressEventHandlers.Where((kvp) => kvp.Key == handler && kvp.Value == taskId).Count() == 0)
                {
                    var pair = new KeyValuePair<IFTTaskProgressEvents, int>(handler, taskId);
                    _taskProgressEventHandlers.Add(pair);
                }
            }
        }

        /// <summary>
        /// File progress version of AddTaskProgressHandler, with the same pair rule and its own
        /// lock. A listener registered here receives file-level events only, not task-level ones.
        /// </summary>
        public void AddFileProgressHandler(IFTFileProgressEvents handler, int taskId)
        {
            lock (_fileProgressEventHandlerLock)
            {
                if (_fileProgressEventHandlers.Where((kvp) => kvp.Key == handler && kvp.Value == taskId).Count() == 0)
                {
                    var pair = new KeyValuePair<IFTFileProgressEvents, int>(handler, taskId);
                    _fileProgressEventHandlers.Add(pair);
                }
            }
        }

        /// <summary>
        /// Precise progress version of AddTaskProgressHandler. Note that precise progress dispatch
        /// matches only real task ids and does not honor the ProgressType.Device value, so
        /// registering with that value here means the listener never receives precise progress
        /// callbacks.
        /// </summary>
        public void AddFilePreciseProgressHandler(IFTFilePreciseProgressEvents handler, int taskId)
        {
            lock (_filePreciseProgressEventHandlerLock)
            {
                if (_filePreciseProgressEventHandlers.Where((kvp) => kvp.Key == handler && kvp.Value == taskId).Count() == 0)
                {
                    var pair = new KeyValuePair<IFTFilePreciseProgressEvents, int>(handler, taskId);
                    _filePreciseProgressEventHandlers.Add(pair);
                }
            }
        }

        /// <summary>
        /// Adds a categories listener once, under the categories lock.
        /// </summary>
        public void AddCategoriesHandler(IFileTransferCategoriesEvents handler)
        {
            lock (_categoriesEventHandlerLock)
            {
                if (!_categoriesEventHandlers.Contains(handler))
                {
                    _categoriesEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a browse listener once. The browse list also receives download task start and
        /// finish, file import and category-move callbacks, not just directory listing events.
        /// </summary>
        public void AddBrowseEventsHandler(IFileTransferBrowseEvents handler)
        {
            lock (_browseEventHandlerLock)
            {
                if (!_browseEventHandlers.Contains(handler))
                {
                    _browseEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a thumbnail listener once, under the thumbnail lock.
        /// </summary>
        public void AddThumbnailHandler(IFileTransferThumbnailEvents handler)
        {
            lock (_thumbnailEventHandlerLock)
            {
                if (!_thumbnailEventHandlers.Contains(handler))
                {
                    _thumbnailEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a backup creation listener once. This list also receives the folder request start
        /// and finish callbacks.
        /// </summary>
        public void AddBackupCreationEventHandler(IFileTransferBackupCreationEvents handler)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                if (!_backupTaskCreationEventHandlers.Contains(handler))
                {
                    _backupTaskCreationEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a backup execution listener once, under the backup execution lock.
        /// </summary>
        public void AddBackupExecutionEventHandler(IFileTransferBackupTaskExecutionEvents handler)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                if (!_backupTaskExecutionEventHandlers.Contains(handler))
                {
                    _backupTaskExecutionEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a backup managing listener once, under the backup managing lock. Its matching
        /// remover is named RemoveBackupManageEventHandler.
        /// </summary>
        public void AddBackupManagingEventHandler(IFileTransferBackupTaskManagingEvents handler)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                if (!_backupTaskManagingEventHandlers.Contains(handler))
                {
                    _backupTaskManagingEventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Adds a general events listener once. This list receives the open-file callbacks.
        /// </summary>
        public void AddGeneralEventsHandler(IFileTransferGeneralEvents handler)
        {
            lock (_generalEventHandlerLock)
            {
                if (!_generalEventHandlers.Contains(handler))
                {
                    _generalEventHandlers.Add(handler);
                }
            }
        }

        #endregion add handler methods

        #region remove handler methods

        /// <summary>
        /// Removes a device listener if present. Because each listener is added at most once, a
        /// single Remove takes it out completely, and removing an absent listener does nothing.
        /// </summary>
        public void RemoveDeviceHandler(IFileTransferDeviceEvents handler)
        {
            lock (_deviceEventHandlerLock)
            {
                if (_deviceEventHandlers.Contains(handler))
                {
                    _deviceEventHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Removes a permissions listener if present, under the permissions lock.
        /// </summary>
        public void RemoveDevicePermissionsHandler(IFileTransferDevicePermissionsEvents handler)
        {
            lock (_devicePermissionEventHandlerLock)
            {
                if (_devicePermissionsEventHandlers.Contains(handler))
                {
                    _devicePermissionsEventHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Removes progress pairs for one listener by building a filtered copy and swapping it into
        /// the field under the lock. A pair is dropped when its listener matches and either its id
        /// equals taskId or taskId equals ProgressType.AllTasks as int, in which case every pair of
        /// that listener goes. For example, with pairs (L,5), (L,8) and (M,5), removing (L,5)
        /// leaves (L,8) and (M,5), while removing L with the all-tasks value leaves only (M,5).
        /// </summary>
        public void RemoveTaskProgressHandler(IFTTaskProgressEvents handler, int taskId)
        {
            lock (_taskProgressEventHandlerLock)
            {
                // The list is replaced rather than edited in place. A foreach dispatch loop that
                // obtained the old list keeps enumerating it without hitting a collection-modified
                // error, and the new list is used from the next callback on.
                _taskProgressEventHandlers = _taskProgressEventHandlers.Where((kvp) => !(kvp.Key == handler && (kvp.Value == taskId || taskId == Convert.ToInt32(ProgressType.AllTasks)))).ToList();
            }
        }

        /// <summary>
        /// Same filtered-copy removal as RemoveTaskProgressHandler, applied to the file progress
        /// pairs. The ProgressType.AllTasks value again removes every pair of the listener.
        /// </summary>
        public void RemoveFileProgressHandler(IFTFileProgressEvents handler, int taskId)
        {
            lock (_fileProgressEventHandlerLock)
            {
                _fileProgressEventHandlers = _fileProgressEventHandlers.Where((kvp) => !(kvp.Key == handler && (kvp.Value == taskId || taskId == Convert.ToInt32(ProgressType.AllTasks)))).ToList();
            }
        }

        /// <summary>
        /// Same filtered-copy removal for precise progress pairs, under the precise progress lock,
        /// with the same all-tasks rule.
        /// </summary>
        public void RemoveFilePreciseProgressHandler(IFTFilePreciseProgressEvents handler, int taskId)
        {
            lock (_filePreciseProgressEventHandlerLock)
            {
                _filePreciseProgressEventHandlers = _filePreciseProgressEventHandlers.Where((kvp) => !(kvp.Key == handler && (kvp.Value == taskId || taskId == Convert.ToInt32(ProgressType.AllTasks)))).ToList();
            }
        }

        /// <summary>
        /// Unlike the device, permissions, backup execution, backup managing and general removers,
        /// this one hands its work to ThreadHelper.ExecuteInMainDispatcher with false as the second
        /// argument. When the removal actually runs is therefore decided by that helper. The lock
        /// is still taken inside the action, so the removal never overlaps a categories dispatch
        /// loop.
        /// </summary>
        public void RemoveCategoriesHandler(IFileTransferCategoriesEvents handler)
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                lock (_categoriesEventHandlerLock)
                {
                    if (_categoriesEventHandlers.Contains(handler))
                    {
                        _categoriesEventHandlers.Remove(handler);
                    }
                }
            }, false);
        }

        /// <summary>
        /// Routes the browse listener removal through ThreadHelper.ExecuteInMainDispatcher, like
        /// RemoveCategoriesHandler, and takes the browse lock inside the action.
        /// </summary>
        public void RemoveBrowseEventsHandler(IFileTransferBrowseEvents handler)
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                lock (_browseEventHandlerLock)
                {
                    if (_browseEventHandlers.Contains(handler))
                    {
                        _browseEventHandlers.Remove(handler);
                    }
                }
            }, false);
        }

        /// <summary>
        /// Routes the thumbnail listener removal through ThreadHelper.ExecuteInMainDispatcher, like
        /// RemoveCategoriesHandler, and takes the thumbnail lock inside the action.
        /// </summary>
        public void RemoveThumbnailHandler(IFileTransferThumbnailEvents handler)
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                lock (_thumbnailEventHandlerLock)
                {
                    if (_thumbnailEventHandlers.Contains(handler))
                    {
                        _thumbnailEventHandlers.Remove(handler);
                    }
                }
            }, false);
        }

        /// <summary>
        /// Routes the backup creation listener removal through
        /// ThreadHelper.ExecuteInMainDispatcher, like RemoveCategoriesHandler, and takes the backup
        /// creation lock inside the action.
        /// </summary>
        public void RemoveBackupCreationEventHandler(IFileTransferBackupCreationEvents handler)
        {
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                lock (_backupTaskCreationEventHandlerLock)
                {
                    if (_backupTaskCreationEventHandlers.Contains(handler))
                    {
                        _backupTaskCreationEventHandlers.Remove(handler);
                    }
                }
            }, false);
        }

        /// <summary>
        /// Removes a backup execution listener directly on the calling thread, under the backup
        /// execution lock.
        /// </summary>
        public void RemoveBackupExecutionEventHandler(IFileTransferBackupTaskExecutionEvents handler)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                if (_backupTaskExecutionEventHandlers.Contains(handler))
                {
                    _backupTaskExecutionEventHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Removes a backup managing listener directly on the calling thread. It pairs with
        /// AddBackupManagingEventHandler despite the shorter name.
        /// </summary>
        public void RemoveBackupManageEventHandler(IFileTransferBackupTaskManagingEvents handler)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                if (_backupTaskManagingEventHandlers.Contains(handler))
                {
                    _backupTaskManagingEventHandlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// Removes a general events listener directly on the calling thread, under the general
        /// lock.
        /// </summary>
        public void RemoveGeneralEventsHandler(IFileTransferGeneralEvents handler)
        {
            lock (_generalEventHandlerLock)
            {
                if (_generalEventHandlers.Contains(handler))
                {
                    _generalEventHandlers.Remove(handler);
                }
            }
        }

        #endregion remove handler methods

        #region IFileTransferBackupCreationEventsHandler implementation

        /// <summary>
        /// Every plain dispatch method follows this shape: hold the kind's lock for the whole loop,
        /// skip null entries, and call the same method on each listener in the order it was added.
        /// The lock is held while listeners run, so a listener that adds to this same list from
        /// inside the callback, on the same thread, re-enters the lock and changes the list during
        /// enumeration. List then throws, and the remaining listeners miss the event. An exception
        /// thrown by any listener likewise ends the loop.
        /// </summary>
        public void OnBackupCreationInitStarted(string devId)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupCreationInitStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards the category list fetched during backup setup, together with its error code, to
        /// each backup creation listener. The catList object is passed on as received, not copied.
        /// </summary>
        public void OnBackupCategoriesGot(string devId, TFTCategoriesList catList, int err)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupCategoriesGot(devId, catList, err);
                }
            }
        }

        /// <summary>
        /// Forwards the end of backup setup for the device. err carries the result code, which
        /// GetErrorText can turn into text.
        /// </summary>
        public void OnBackupCreationInitFinished(string devId, string devName, int err)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupCreationInitFinished(devId, devName, err);
                }
            }
        }

        /// <summary>
        /// Forwards the start of backup task creation, with the device id and name, to backup
        /// creation listeners.
        /// </summary>
        public void OnBackupTaskCreationStarted(string devId, string devName)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskCreationStarted(devId, devName);
                }
            }
        }

        /// <summary>
        /// Forwards the end of backup task creation, with its result code, to backup creation
        /// listeners.
        /// </summary>
        public void OnBackupTaskCreationFinished(string devId, int err)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskCreationFinished(devId, err);
                }
            }
        }

        /// <summary>
        /// Folder requests share the backup creation list and lock, so only backup creation
        /// listeners see them.
        /// </summary>
        public void OnRequestFoldersStarted(string devId)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRequestFoldersStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards the folder list and result code for a folder request to backup creation
        /// listeners. The same list object goes to every listener.
        /// </summary>
        public void OnRequestFoldersFinished(string devId, TFSList list, int err)
        {
            lock (_backupTaskCreationEventHandlerLock)
            {
                foreach (var handler in _backupTaskCreationEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRequestFoldersFinished(devId, list, err);
                }
            }
        }

        #endregion IFileTransferBackupCreationEventsHandler implementation

        #region IFileTransferDeviceEventsHandler implementation

        /// <summary>
        /// Device events are forwarded under the device lock. A slow device listener delays the
        /// other device listeners and any AddDeviceHandler or RemoveDeviceHandler call waiting on
        /// that lock.
        /// </summary>
        public void OnDeviceRemoved(string id)
        {
            lock (_deviceEventHandlerLock)
            {
                foreach (var handler in _deviceEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDeviceRemoved(id);
                }
            }
        }

        /// <summary>
        /// Forwards a newly added network device to each device listener.
        /// </summary>
        public void OnDeviceAdded(TNetworkDevice device)
        {
            lock (_deviceEventHandlerLock)
            {
                foreach (var handler in _deviceEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDeviceAdded(device);
                }
            }
        }

        /// <summary>
        /// Forwards a device that was found to each device listener.
        /// </summary>
        public void OnDeviceFound(TNetworkDevice device)
        {
            lock (_deviceEventHandlerLock)
            {
                foreach (var handler in _deviceEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDeviceFound(device);
                }
            }
        }

        /// <summary>
        /// Forwards a failed device lookup to device listeners. Only an error code is passed, with
        /// no device id.
        /// </summary>
        public void OnDeviceNotFound(int err)
        {
            lock (_deviceEventHandlerLock)
            {
                foreach (var handler in _deviceEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDeviceNotFound(err);
                }
            }
        }

        /// <summary>
        /// Forwards updated name, favorite and online state for a device to device listeners.
        /// </summary>
        public void OnDeviceUpdated(string devId, string devName, bool isFavorite, bool isOnline)
        {
            lock (_deviceEventHandlerLock)
            {
                foreach (var handler in _deviceEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDeviceUpdated(devId, devName, isFavorite, isOnline);
                }
            }
        }

        #endregion IFileTransferDeviceEventsHandler implementation

        #region IFileTransferDevicePermissionsEventsHandler implementation

        /// <summary>
        /// Forwards a newly authorized device and its browse and transfer access levels to
        /// permission listeners. The levels are passed through unchanged as ints.
        /// </summary>
        public void OnAuthDeviceAdded(string devId, string devName, int browseAccessLevel, int transferAccessLevel)
        {
            lock (_devicePermissionEventHandlerLock)
            {
                foreach (var handler in _devicePermissionsEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnAuthDeviceAdded(devId, devName, browseAccessLevel, transferAccessLevel);
                }
            }
        }

        /// <summary>
        /// Forwards changed access levels for an authorized device to permission listeners.
        /// </summary>
        public void OnAuthDeviceUpdated(string devId, string devName, int browseAccLevel, int transferAccLevel)
        {
            lock (_devicePermissionEventHandlerLock)
            {
                foreach (var handler in _devicePermissionsEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnAuthDeviceUpdated(devId, devName, browseAccLevel, transferAccLevel);
                }
            }
        }

        #endregion IFileTransferDevicePermissionsEventsHandler implementation

        #region IFileTransferThumbnailEventsHandler implementation

        /// <summary>
        /// Forwards a finished thumbnail request to thumbnail listeners. It gives the file it was
        /// made for, the local thumbnail path and an error code; consumers should check err before
        /// trusting thumbnailPath.
        /// </summary>
        public void OnThumbnailGot(string devId, string forFileUri, string thumbnailPath, int err)
        {
            lock (_thumbnailEventHandlerLock)
            {
                foreach (var handler in _thumbnailEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnThumbnailGot(devId, forFileUri, thumbnailPath, err);
                }
            }
        }

        #endregion IFileTransferThumbnailEventsHandler implementation

        #region IFileTransferCategoriesEventsHandler implementation

        /// <summary>
        /// Forwards the start of a category request for a device to categories listeners.
        /// </summary>
        public void OnCategoriesRequestStarted(string devId)
        {
            lock (_categoriesEventHandlerLock)
            {
                foreach (var handler in _categoriesEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnCategoriesRequestStarted(devId);
                }
            }
        }

        /// <summary>
        /// Called once per category found, so listeners can build up the list one item at a time
        /// before OnCategoriesRequestFinished arrives.
        /// </summary>
        public void OnCategoryFound(string devId, TFSCategory cat)
        {
            lock (_categoriesEventHandlerLock)
            {
                foreach (var handler in _categoriesEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnCategoryFound(devId, cat);
                }
            }
        }

        /// <summary>
        /// Forwards the end of a category request with its result code to categories listeners.
        /// </summary>
        public void OnCategoriesRequestFinished(string devId, string devName, int err)
        {
            lock (_categoriesEventHandlerLock)
            {
                foreach (var handler in _categoriesEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnCategoriesRequestFinished(devId, devName, err);
                }
            }
        }

        #endregion IFileTransferCategoriesEventsHandler implementation

        #region IFileTransferBackupTaskManagingEventsHandler implementation

        /// <summary>
        /// Backup managing callbacks carry task info objects rather than plain ids. Removal uses
        /// TBackupTaskBaseInfo, and addition uses the richer TBackupTaskInfo.
        /// </summary>
        public void OnBackupTaskRemoved(TBackupTaskBaseInfo info)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskRemoved(info);
                }
            }
        }

        /// <summary>
        /// Forwards a newly added backup task to backup managing listeners.
        /// </summary>
        public void OnBackupTaskAdded(TBackupTaskInfo info)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskAdded(info);
                }
            }
        }

        /// <summary>
        /// Forwards the current status of a backup task, as an EBackupTaskStatus, to backup
        /// managing listeners.
        /// </summary>
        public void OnBackupTaskCurrentStatusUpdated(TBackupTaskBaseInfo info, EBackupTaskStatus status)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskCurrentStatusUpdated(info, status);
                }
            }
        }

        /// <summary>
        /// Forwards the last status change of a backup task, with its EBackupTaskChangingEvent and
        /// error code, to backup managing listeners.
        /// </summary>
        public void OnBackupTaskLastStatusUpdated(TBackupTaskBaseInfo info, EBackupTaskChangingEvent status, int err)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskLastStatusUpdated(info, status, err);
                }
            }
        }

        /// <summary>
        /// Forwards the updated last backup time of a task to backup managing listeners. The uint
        /// time value is passed on without any conversion.
        /// </summary>
        public void OnBackupTaskLastBackupTimeUpdated(TBackupTaskBaseInfo info, uint time)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskLastBackupTimeUpdated(info, time);
                }
            }
        }

        /// <summary>
        /// Forwards the end of a batch removal of backup tasks, with its result code, to backup
        /// managing listeners.
        /// </summary>
        public void OnBackupTasksRemoveFinished(int err)
        {
            lock (_backupTaskManagingEventHandlerLock)
            {
                foreach (var handler in _backupTaskManagingEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTasksRemoveFinished(err);
                }
            }
        }

        #endregion IFileTransferBackupTaskManagingEventsHandler implementation

        #region IFileTransferGeneralEventsHandler

        /// <summary>
        /// Forwards a request to open a file that was only partly downloaded. It carries both the
        /// file to open and its original path, under the general lock.
        /// </summary>
        public void OnOpenPartiallyDownloadedFile(TTaskIdent tId, string fileToOpen, string originalFilePath)
        {
            lock (_generalEventHandlerLock)
            {
                foreach (var handler in _generalEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnOpenPartiallyDownloadedFile(tId, fileToOpen, originalFilePath);
                }
            }
        }

        /// <summary>
        /// Forwards a request to open a transferred file, identified by task and URI, to general
        /// listeners.
        /// </summary>
        public void OnOpenFile(TTaskIdent tId, string fileUri, string originalFilePath)
        {
            lock (_generalEventHandlerLock)
            {
                foreach (var handler in _generalEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnOpenFile(tId, fileUri, originalFilePath);
                }
            }
        }

        #endregion IFileTransferGeneralEventsHandler

        #region IFileTransferBrowseEventsHandler

        /// <summary>
        /// Browse callbacks come in start, continue and finish steps for content requests.
        /// OnRequestContentContinues can arrive any number of times, each time with a further
        /// TFSList, before OnRequestContentFinished.
        /// </summary>
        public void OnRequestContentStarted(string devId)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRequestContentStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards placeholder entries for content still in progress, with an error code, to
        /// browse listeners.
        /// </summary>
        public void OnAddProgressPlaceholders(string devId, TPlaceholdersList list, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnAddProgressPlaceholders(devId, list, err);
                }
            }
        }

        /// <summary>
        /// Forwards a partial batch of listed content to browse listeners.
        /// </summary>
        public void OnRequestContentContinues(string devId, TFSList list, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRequestContentContinues(devId, list, err);
                }
            }
        }

        /// <summary>
        /// Forwards the final batch of listed content and the overall result code to browse
        /// listeners.
        /// </summary>
        public void OnRequestContentFinished(string devId, TFSList list, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRequestContentFinished(devId, list, err);
                }
            }
        }

        /// <summary>
        /// Forwards the start of browsing a device over SMB to browse listeners.
        /// </summary>
        public void OnStartedBrowsingSmb(string devId, string devName)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnStartedBrowsingSmb(devId, devName);
                }
            }
        }

        /// <summary>
        /// Forwards the end of SMB browsing with its result code to browse listeners.
        /// </summary>
        public void OnFinishedBrowsingSmb(string devId, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnFinishedBrowsingSmb(devId, err);
                }
            }
        }

        /// <summary>
        /// File removal is reported as a start, one OnFileRemoved per file with its own error code,
        /// and a finish with an overall code, all on the browse list.
        /// </summary>
        public void OnRemoveFilesStarted(string devId)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRemoveFilesStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards the result for a single removed file to browse listeners. The parameter named
        /// Path hides System.IO.Path inside this method.
        /// </summary>
        public void OnFileRemoved(string devId, int err, string Path)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnFileRemoved(devId, err, Path);
                }
            }
        }

        /// <summary>
        /// Forwards the end of a file removal batch with its overall result code to browse
        /// listeners.
        /// </summary>
        public void OnRemoveFilesFinished(string devId, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRemoveFilesFinished(devId, err);
                }
            }
        }

        /// <summary>
        /// Forwards the start of directory creation to browse listeners.
        /// </summary>
        public void OnMkDirStarted(string devId)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnMkDirStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards the new directory item and its parent path, with the result code, to browse
        /// listeners.
        /// </summary>
        public void OnMkDirFinished(string devId, string parentPath, TFSItem newItem, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnMkDirFinished(devId, parentPath, newItem, err);
                }
            }
        }

        /// <summary>
        /// Forwards the start of a rename to browse listeners.
        /// </summary>
        public void OnRenameFileStarted(string devId)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRenameFileStarted(devId);
                }
            }
        }

        /// <summary>
        /// Forwards the renamed item and its old path, with the result code, to browse listeners.
        /// </summary>
        public void OnRenameFileFinished(string devId, string oldPath, TFSItem newItem, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnRenameFileFinished(devId, oldPath, newItem, err);
                }
            }
        }

        /// <summary>
        /// Download task start and finish go to browse listeners, not to the task progress pairs,
        /// so they are not filtered by task id.
        /// </summary>
        public void OnDownloadTaskStarted(TTaskIdent tId, string devName)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDownloadTaskStarted(tId, devName);
                }
            }
        }

        /// <summary>
        /// Forwards the end of a download task and its result code to every browse listener,
        /// whatever the task.
        /// </summary>
        public void OnDownloadTaskFinished(TTaskIdent tId, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnDownloadTaskFinished(tId, err);
                }
            }
        }

        /// <summary>
        /// Forwards an imported file, its old path and the resulting item to browse listeners.
        /// </summary>
        public void OnFileImported(string devId, string oldPath, TFSItem newItem, int err)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnFileImported(devId, oldPath, newItem, err);
                }
            }
        }

        /// <summary>
        /// Forwards a notice that content for the device will be sent to another category to browse
        /// listeners.
        /// </summary>
        public void OnWillBeSentToAnotherCategory(string devId)
        {
            lock (_browseEventHandlerLock)
            {
                foreach (var handler in _browseEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnWillBeSentToAnotherCategory(devId);
                }
            }
        }

        #endregion IFileTransferBrowseEventsHandler

        #region IFileTransferBackupExecutionEventsHandler

        /// <summary>
        /// Backup execution callbacks carry TBackupTaskBaseInfo rather than TTaskIdent. They reach
        /// every backup execution listener, with no task id filtering.
        /// </summary>
        public void OnBackupTaskStarted(TBackupTaskBaseInfo info)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                foreach (var handler in _backupTaskExecutionEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskStarted(info);
                }
            }
        }

        /// <summary>
        /// Forwards the end of a backup run and its result code to backup execution listeners.
        /// </summary>
        public void OnBackupTaskFinished(TBackupTaskBaseInfo info, int err)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                foreach (var handler in _backupTaskExecutionEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnBackupTaskFinished(info, err);
                }
            }
        }

        /// <summary>
        /// Forwards sending-side progress for a backup run to backup execution listeners.
        /// </summary>
        public void OnSendingBackupProgress(TBackupTaskBaseInfo info, TTaskProgressInfo progress)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                foreach (var handler in _backupTaskExecutionEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnSendingBackupProgress(info, progress);
                }
            }
        }

        /// <summary>
        /// Forwards receiving-side progress for a backup run to backup execution listeners.
        /// </summary>
        public void OnReceivingBackupProgress(TBackupTaskBaseInfo info, TTaskProgressInfo progress)
        {
            lock (_backupTaskExecutionEventHandlerLock)
            {
                foreach (var handler in _backupTaskExecutionEventHandlers)
                {
                    if (handler == null)
                        continue;

                    handler.OnReceivingBackupProgress(info, progress);
                }
            }
        }

        #endregion

        #region IFTTaskProgressEventsHandler

        /// <summary>
        /// Task progress dispatch filters the pairs: a listener is called when its stored id equals
        /// taskId.taskId, or when it equals ProgressType.Device converted to int, which makes it a
        /// device-wide listener for every task. For example, with pairs (A,7) and (B, the device
        /// value), an event for task 7 reaches A and B, while one for task 9 reaches only B. A
        /// listener stored once with 7 and once with the device value is called twice for task 7.
        /// </summary>
        public void OnPreparingSendingTask(TTaskIdent taskId, string devName)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    // The ?. skips a null listener, playing the same role as the null check in the
                    // plain dispatch loops.
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnPreparingSendingTask(taskId, devName);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a count of non-gallery files being sent in the task. It is filtered by task id
        /// or the device value, like every task progress callback.
        /// </summary>
        public void OnNonGalleryFilesSend(TTaskIdent taskId, string devName, int fileCnt)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnNonGalleryFilesSend(taskId, devName, fileCnt);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the start of a sending task and its file count to matching task progress
        /// listeners.
        /// </summary>
        public void OnSendingTaskStarted(TTaskIdent taskId, string devName, int fileCnt)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnSendingTaskStarted(taskId, devName, fileCnt);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards sending progress for the task to matching listeners. It can be called often,
        /// and it holds the task progress lock each time.
        /// </summary>
        public void OnSendingTaskProgress(TTaskIdent taskId, TTaskProgressInfo progress)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnSendingTaskProgress(taskId, progress);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the end of a sending task to matching listeners. Along with the result code it
        /// passes whether the task will repeat and whether this side started it.
        /// </summary>
        public void OnSendingTaskFinished(TTaskIdent taskId, int err, bool repeat, bool isInitiator)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnSendingTaskFinished(taskId, err, repeat, isInitiator);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the start of a receiving task and its file count to matching task progress
        /// listeners.
        /// </summary>
        public void OnReceivingTaskStarted(TTaskIdent taskId, string devName, int fileCnt)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnReceivingTaskStarted(taskId, devName, fileCnt);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards receiving progress for the task to matching task progress listeners.
        /// </summary>
        public void OnReceivingTaskProgress(TTaskIdent taskId, TTaskProgressInfo progress)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnReceivingTaskProgress(taskId, progress);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the end of a receiving task and its result code to matching task progress
        /// listeners.
        /// </summary>
        public void OnReceivingTaskFinished(TTaskIdent taskId, int err)
        {
            lock (_taskProgressEventHandlerLock)
            {
                foreach (var pair in _taskProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnReceivingTaskFinished(taskId, err);
                    }
                }
            }
        }

        #endregion IFTTaskProgressEventsHandler

        #region IFTFileProgressEventsHandler

        /// <summary>
        /// File progress uses the same matching as task progress: an exact task id or the
        /// ProgressType.Device value. It runs under its own lock, so file and task events do not
        /// block each other.
        /// </summary>
        public void OnFileSendingStarted(TTaskIdent taskId, string path)
        {
            lock (_fileProgressEventHandlerLock)
            {
                foreach (var pair in _fileProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnFileSendingStarted(taskId, path);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the end of one file's send, with error and warning codes, to matching file
        /// progress listeners. GetFileTransferErrWarnText can turn those codes into a message. Both
        /// the old and new file items are passed.
        /// </summary>
        public void OnFileSendingFinished(TTaskIdent taskId, int err, int warn, TFSItem oldItem, TFSItem newItem)
        {
            lock (_fileProgressEventHandlerLock)
            {
                foreach (var pair in _fileProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnFileSendingFinished(taskId, err, warn, oldItem, newItem);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the start of one file's receipt, with its final path and temporary path, to
        /// matching file progress listeners.
        /// </summary>
        public void OnFileReceivingStarted(TTaskIdent taskId, string path, string tmpPath)
        {
            lock (_fileProgressEventHandlerLock)
            {
                foreach (var pair in _fileProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnFileReceivingStarted(taskId, path, tmpPath);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the end of one file's receipt, with error and warning codes, the saved path and
        /// the formatted path, to matching file progress listeners.
        /// </summary>
        public void OnFileReceivingFinished(TTaskIdent taskId, int err, int warn, string savedToPath, string formattedPath)
        {
            lock (_fileProgressEventHandlerLock)
            {
                foreach (var pair in _fileProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId || pair.Value == Convert.ToInt32(ProgressType.Device))
                    {
                        pair.Key?.OnFileReceivingFinished(taskId, err, warn, savedToPath, formattedPath);
                    }
                }
            }
        }

        #endregion IFTFileProgressEventsHandler

        #region IFileTransferFilePreciseProgressEventsHandler

        /// <summary>
        /// Precise progress matches only the exact task id. Unlike task and file progress, a pair
        /// stored with the ProgressType.Device value receives nothing here.
        /// </summary>
        public void OnFileSendingUpdateProgress(TTaskIdent taskId, string formattedPath, int value)
        {
            lock (_filePreciseProgressEventHandlerLock)
            {
                foreach (var pair in _filePreciseProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId)
                    {
                        pair.Key?.OnFileSendingUpdateProgress(taskId, formattedPath, value);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards fine-grained receiving progress for one file, for listeners registered under
        /// this exact task id only.
        /// </summary>
        public void OnFileReceivingUpdateProgress(TTaskIdent taskId, string formattedPath, int value)
        {
            lock (_filePreciseProgressEventHandlerLock)
            {
                foreach (var pair in _filePreciseProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId)
                    {
                        pair.Key?.OnFileReceivingUpdateProgress(taskId, formattedPath, value);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a file's progress subscription notice, with its current value, for exact task
        /// id matches only.
        /// </summary>
        public void OnFileSubscribedToProgress(TTaskIdent taskId, string path, int value)
        {
            lock (_filePreciseProgressEventHandlerLock)
            {
                foreach (var pair in _filePreciseProgressEventHandlers)
                {
                    if (pair.Value == taskId.taskId)
                    {
                        pair.Key?.OnFileSubscribedToProgress(taskId, path, value);
                    }
                }
            }
        }

        #endregion IFileTransferFilePreciseProgressEventsHandler

        /// <summary>
        /// Classifies a path by its lowercased last extension, checking books, documents, videos,
        /// audio and images in that order and returning the first category whose list contains it.
        /// For example, "Notes.TXT" gives ".txt" and DOCUMENT, "clip.MKV" gives VIDEO, and
        /// "backup.tar.gz" looks only at ".gz" and returns OTHER. A path with no extension yields
        /// an empty string that matches no list, so it also returns OTHER.
        /// </summary>
        public static FileTransferFileType GetFileTypeForPath(string path)
        {
            // Null, empty or whitespace-only input returns UNKNOWN, which callers can tell apart
            // from OTHER, used for an unrecognized but present extension.
            if (string.IsNullOrWhiteSpace(path))
            {
                return FileTransferFileType.UNKNOWN;
            }
            // The lists are rebuilt on every call, and matching uses List.Contains on the
            // lowercased extension, including its leading dot. Entries must therefore be lowercase
            // and start with a dot.
            List<string> books = new List<string> { ".fb2", ".epub", ".lrf", ".lrx", ".cbr", ".cbz", ".cb7", ".cbt", ".cba", ".chm", ".djvu", ".pdb", ".ibooks" };
            List<string> documents = new List<string> { ".doc", ".docx", ".msg", ".odt", ".pages", ".rtf", ".tex", ".txt", ".wpd", ".wps", ".odm", ".docm", ".docx", ".odt", ".ott", ".pdf", ".ini", ".log", ".xml" };
            List<string> videos = new List<string> { ".webm", ".mkv", ".flv", ".flv", ".vob", ".ogv", ".drc", ".mng", ".avi", ".mov",
                ".wmv", ".yuv", ".rm", ".rmvb", ".asf", ".mp4", ".m4p", ".mpg", ".mp2", ".mpeg", ".mpe", ".mpv", ".mpg",
                ".mpeg", ".m2v", ".svi", ".3gp", ".3g2", ".mxf", ".roq", ".nsv", ".flv", ".f4v", ".f4p", ".f4a", ".f4b", ".3g", ".mts", ".divx", ".m4v" };
            List<string> audios = new List<string> { ".mp3", ".amr", ".m4a", ".wav", ".au", ".aac", ".wma", ".midi", ".mid",
                ".aiff", ".wave", ".wav", ".m4r", ".flac", ".aif", ".m3u", ".ape", ".ogg" };
            // This image list also includes ".psd", ".tga" and ".tif", which IsGalleryCategoryFile
            // does not count. A ".tif" file is therefore IMAGE here, but IsGalleryCategoryFile
            // returns false for it.
            List<string> images = new List<string> { ".jpg", ".jpeg", ".jfif", ".exif", ".tiff", ".gif", ".bmp", ".png", ".ppm", ".pgm", ".pbm", ".pnm",  ".webp", ".hdr", ".psd", ".tga", ".tif", ".heic" };

            string ext;

            try
            {
                // Lowercasing before Path.GetExtension makes the match case-insensitive. If
                // GetExtension throws, for example on characters it rejects, the method returns
                // UNKNOWN instead of propagating the error.
                ext = Path.GetExtension(path.ToLower());
            }
            catch (Exception)
            {
                return FileTransferFileType.UNKNOWN;
            }

            // Order matters only if a later list shared an extension with an earlier one; as
            // written, the first list containing ext decides the result.
            if (books.Contains(ext))
            {
                return FileTransferFileType.BOOK;
            }
            if (documents.Contains(ext))
            {
                return FileTransferFileType.DOCUMENT;
            }
            if (videos.Contains(ext))
            {
                return FileTransferFileType.VIDEO;
            }
            if (audios.Contains(ext))
            {
                return FileTransferFileType.MUSIC;
            }
            if (images.Contains(ext))
            {
                return FileTransferFileType.IMAGE;
            }
            else
            {
                // Any extension not found in the five lists, including an empty one, ends here as
                // OTHER.
                return FileTransferFileType.OTHER;
            }
        }

        /// <summary>
        /// Returns true only for extensions in its own image and video lists. Those lists differ
        /// from GetFileTypeForPath: ".3g", ".mts", ".divx", ".psd", ".tga" and ".tif" count as
        /// VIDEO or IMAGE there but not here. Null or whitespace input returns false.
        /// </summary>
        public static bool IsGalleryCategoryFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            //gallery files: pictures and videos
            List<string> images = new List<string> { ".jpg", ".jpeg", ".jfif", ".exif", ".tiff", ".gif", ".bmp",
                ".png", ".ppm", ".pgm", ".pbm", ".pnm",  ".webp", ".hdr", ".heic" };
            // Extensions are matched lowercased and with their leading dot, as in
            // GetFileTypeForPath, so "Trip.MP4" becomes ".mp4" and returns true.
            List<string> videos = new List<string> { ".webm", ".mkv", ".flv", ".vob", ".ogv", ".drc", ".mng",
                ".avi", ".mov", ".wmv", ".yuv", ".rm", ".rmvb", ".asf", ".mp4", ".m4p", ".mpg", ".mp2", ".mpeg", ".mpe", ".mpv", ".mpg", ".mpeg", ".m2v", ".svi", ".3gp", ".3g2", ".mxf", ".roq",
                ".nsv", ".f4v", ".f4p", ".f4a", ".f4b", ".m4v" };

            string ext;

            try
            {
                // Any exception from lowercasing or from GetExtension makes the method return
                // false rather than throw.
                ext = Path.GetExtension(path.ToLower());
            }
            catch (Exception)
            {
                return false;
            }

            // A file with no extension produces an empty string, which is in neither list, so it
            // returns false.
            if (images.Contains(ext) || videos.Contains(ext))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a DTError code to a user-facing string, mostly through DTLocalization resource ids.
        /// param fills the {0} placeholder for codes whose message names a device or peer.
        /// isSenderError chooses between two resources for the free-space and permission errors.
        /// Codes not listed here fall to the default, which returns a fixed English string that is
        /// not localized.
        /// </summary>
        public static string GetErrorText(DTError errId, string param = "", bool isSenderError = false)
        {
            // A null param is turned into an empty string, so string.Format fills the placeholder
            // with nothing instead of receiving null.
            param = param ?? "";

            switch (errId)
            {
                case DTError.DTERR_SUCCESS:
                    return DTLocalization.GetString(6311); //Success
                case DTError.DTERR_FAILED:
                    return DTLocalization.GetString(6229); //Unknown Error
                case DTError.DTERR_VERSION_PROTOCOL_HIGHER:
                    return DTLocalization.GetString(6230); //The protocol version of transmitter and receiver is not supported
                case DTError.DTERR_VERSION_PROTOCOL_LOWER:
                    return string.Format(DTLocalization.GetString(6251), "DAEMON Tools Lite"); //Version of {0} the other device uses is no longer supported
                // Both connection-lost codes, with or without a pending reconnect, share one
                // message.
                case DTError.DTERR_CONN_LOST:
                case DTError.DTERR_CONN_LOST_RECONNECT_PENDING:
                    return DTLocalization.GetString(6231); //Connection lost
                // A data failure is shown with the same resource as DTERR_FAILED, so the user
                // cannot tell the two apart from the text.
                case DTError.DTERR_DATA_FAILED:
                    return DTLocalization.GetString(6229); //Unknown Error
                case DTError.DTERR_CANCELED_BY_REMOTE:
                    return string.Format(DTLocalization.GetString(6232), param); //Canceled by {0}
                case DTError.DTERR_CANCELED_BY_USER:
                    return string.Format(DTLocalization.GetString(4249)); //Canceled by user
                case DTError.DTERR_SERVICE_WASNT_INIT:
                    return DTLocalization.GetString(6233); //Operation failed (service wasn't init)
                case DTError.FSERR_FILESYSTEM:
                    return DTLocalization.GetString(6234); //Operation failed (file system error)
                case DTError.FSERR_HASH_IS_DIFF:
                    return DTLocalization.GetString(6235); //Md5 checksums of source and destination files differ after transfering
                case DTError.DTERR_AUTH_REJECT:
                    // param is inserted into the message, so callers should pass the remote device
                    // name here; with the default empty string the placeholder is left blank.
                    return string.Format(DTLocalization.GetString(6237), param); // {0} rejected to provide access to files (or didn't answer within 2 minutes)
                case DTError.DTERR_AUTH_WIN_GUI_IS_OFF:
                    return string.Format(DTLocalization.GetString(6335), "DAEMON Tools Lite"); // Turn on {0} app to use File Transfer
                case DTError.DTERR_AUTH_MAC_GUI_IS_OFF:
                    return DTLocalization.GetString(6336); // Open app to use File Transer
                case DTError.DTERR_CONNECT_FAILED:
                    return string.Format(DTLocalization.GetString(6246), param); //Couldn't connect to {0}. Pease, keep devices on one Wi-Fi network
                case DTError.FSERR_NO_ACCESS_TO_FILE:
                    return DTLocalization.GetString(6498); //Not Permitted to access
                case DTError.FSERR_FREESPACE:
                    // Chooses the resource by side: for example, a sender error uses 6236 and a
                    // receiver error uses 6306.
                    int freeSpaceRes = isSenderError ? 6236 : 6306;
                    return DTLocalization.GetString(freeSpaceRes); //Not enough free space
                case DTError.FSERR_PERMISSIONS:
                case DTError.FSERR_NO_ACCESS_TO_STORAGE:
                    // On the receiver side this maps to 6306, the same resource as the
                    // receiver-side FSERR_FREESPACE case. On the sender side it uses its own
                    // resource, 6262.
                    int permissionsRes = isSenderError ? 6262 : 6306;
                    return DTLocalization.GetString(permissionsRes);//Folder is not accessible 
                case DTError.FSERR_NOT_SUPPORTED_FILE_SIZE:
                    return DTLocalization.GetString(6305); //File is too large
                case DTError.FSERR_PATH_LENGTH_TOO_LARGE:
                    return DTLocalization.GetString(6316); //Path is too long
                case DTError.DTERR_FEATURE_NOT_SUPPORTED:
                    return DTLocalization.GetString(6506); //Feature is not supported
                case DTError.FSERR_NO_ACCESS_TO_CONTENT:
                // Both no-access codes, for content and for a category, share one message.
                case DTError.FSERR_NO_ACCESS_TO_CATEGORY:
                    return DTLocalization.GetString(6226); //No permissions for this category
                case DTError.FSERR_NO_CATEGORIES_FOUND:
                    return string.Format(DTLocalization.GetString(6656), param);//No categories on "{0}"
                case DTError.DTERR_EXPECTED_DEVID_DIFFERS:
                    return DTLocalization.GetString(6615); //Connection failed (another action is in progress) Request execution failed (another action is in progress on device)
                case DTError.FSERR_CONFIRMATION_NEEDED:
                    // param is passed twice so that both placeholders, {0} and {1}, receive the
                    // same value.
                    return string.Format(DTLocalization.GetString(6631), param, param);//{0} ({1}) has offered you to remove file Remove file? 
                default:
                    // Any DTError value without its own case, including ones added later to the
                    // enum, returns this fixed English string.
                    return "Unknown error";
            }
        }


        //For inividual notifications without notification center
        public static string GetFileTransferWarningText(DTWarning warning, bool isSenderError = false)
        {
            // Maps a DTWarning to localized text. The isSenderError argument does not affect the
            // result. Any warning without a case returns an empty string, so callers can check for
            // "" to mean there is nothing to show.
            switch (warning)
            {
                case DTWarning.DTWARN_SUCCESS:
                    return DTLocalization.GetString(6311); //Success (redundant as warning)
                case DTWarning.DTWARN_PATH_SHORTENED:
                    return DTLocalization.GetString(6317); //File has been reduced to system limits
                case DTWarning.DTWARN_PATH_CHANGED:
                // Both path-changed and path-not-unique warnings share the same message.
                case DTWarning.DTWARN_PATH_NOT_UNIQUE:
                    return DTLocalization.GetString(6319); //File with the name already exists. To avoid overwrites file was renamed
                default:
                    return "";
            }
        }

        /// <summary>
        /// Picks which message describes a finished transfer: a success error code defers to the
        /// warning text, and any other error code wins and the warning is ignored. For example,
        /// (DTERR_SUCCESS, DTWARN_PATH_SHORTENED) gives the path-shortened text, (DTERR_SUCCESS, an
        /// unlisted warning) gives "", and (DTERR_CONN_LOST, DTWARN_PATH_SHORTENED) gives the
        /// connection-lost text.
        /// </summary>
        public static string GetFileTransferErrWarnText(DTError error, DTWarning warning, string param = "", bool isSenderError = false)
        {
            if (error == DTError.DTERR_SUCCESS) //warning maybe
            {
                return GetFileTransferWarningText(warning, isSenderError);
            }

            // param and isSenderError are passed only to GetErrorText. On the warning path, param
            // is not used.
            return GetErrorText(error, param, isSenderError);
        }
    }
}
