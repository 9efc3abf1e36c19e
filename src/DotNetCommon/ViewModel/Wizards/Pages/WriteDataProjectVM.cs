/*
 * Backs a wizard page where the user builds a data project (files, folders, boot image, password)
 * for burning, writing or an image, and checks it before moving on. An engine-side tree
 * (ProjectTree) holds the project nodes, and fsTree mirrors it as FSItem view items; DisplayTree
 * rebuilds the view from the engine tree, and MoveItem edits both explicitly. Selection state
 * lives in CurrentNode, PreviousNode and SelectedItems, with items flagged through bSelected and
 * IsMarked. Size changes flow through ChangeProgress, either to an external OnProgressChanged
 * handler or into PlannedSpace. Page settings move between static saved_ fields, profile
 * preferences and the boot, password and file system properties.
 */
using EngineLib;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using JalraLia.NET.Common.Interfaces;
using DotNetCommon.Enums;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.FileSystem;
using DotNetCommon.ViewModel.Wizards.Base;
using JalraLia.NET.Common.Utils;
using System.Windows.Controls;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    /// <summary>
    /// Page view model that adds project tree editing, multi-selection, boot and password settings
    /// on top of the device selection base; the implemented interfaces let shared validators and
    /// views reach those settings and the selection.
    /// </summary>
    public class WriteDataProjectVM : DataAudioDeviceSelectionVM, IPasswordSetModel, IBootableControls, ISelectableContainer, IBrowseImageFileModel
    {
        /// <summary>
        /// Direction the next sort by name or size will use; each sort method flips its flag right
        /// after sorting, so a second click reverses the order.
        /// </summary>
        private bool m_IsDescendingName;
        private bool m_IsDescendingSize;
        /// <summary>
        /// Which column shows a direction arrow; the sort methods set one and clear the other.
        /// </summary>
        private bool m_ShowDirectionName;
        private bool m_ShowDirectionSize;

        /// <summary>
        /// View tree of FSItem nodes that mirrors ProjectTree; views bind to it and the selection
        /// methods walk it through GetAllItems.
        /// </summary>
        public FSTreeModel fsTree;
        /// <summary>
        /// Engine-side files tree created once in the constructor; it is what gets imported,
        /// sorted, moved, deleted and labeled.
        /// </summary>
        public readonly ITree ProjectTree;

        /// <summary>
        /// Sort arrow icons looked up in application resources; TryFindResource gives null when a
        /// key is missing, and the arrow then shows nothing.
        /// </summary>
        private readonly ImageSource m_SortDescendingIconSource = Application.Current.TryFindResource("Descending") as ImageSource;
        private readonly ImageSource m_SortAscendingIconSource = Application.Current.TryFindResource("Ascending") as ImageSource;

        private FSItem _currentNode;
        /// <summary>
        /// Setting a different non-null node marks it bSelected and clears bSelected on
        /// PreviousNode, so only one node carries the selected look. IsMarkedAsBoot is raised
        /// before the equality check so the boot state refreshes even when the same node is set
        /// again; setting null stops after the CurrentNode notification and changes no flags.
        /// </summary>
        public FSItem CurrentNode
        {
            get => _currentNode;
            set
            {
                OnPropertyChanged(nameof(IsMarkedAsBoot));
                if (_currentNode == value) return;
                _currentNode = value;
                OnPropertyChanged(nameof(CurrentNode));
                if (_currentNode == null) return;
                _currentNode.bSelected = true;
                if (PreviousNode != null)
                    PreviousNode.bSelected = false;
                OnPropertyChanged(nameof(CurrentNode));
                OnPropertyChanged(nameof(IsMarkedAsBoot));
            }
        }

        /// <summary>
        /// Boot mark of the selected node, for the view.
        /// </summary>
        public bool IsMarkedAsBoot => CurrentNode != null && CurrentNode.IsMarkedAsBoot;

        /// <summary>
        /// Anchor for range selection in SelectItemShiftMode; SelectItem stores the old CurrentNode
        /// here before switching to the new one.
        /// </summary>
        public FSItem PreviousNode
        {
            get => _previousNode;
            set
            {
                if (_previousNode == value) return;
                _previousNode = value;
            }
        }

        private FSItem _previousNode;
        /// <summary>
        /// Values recorded at the end of UpdateProjectTree: _prevLabel lets CanClearAll spot a
        /// renamed root, _prevNeedErase feeds the password rules, and Clear resets _prevNeedErase
        /// to false.
        /// </summary>
        private bool _prevNeedErase;
        private string _prevLabel;
        private string _prevDeviceId = "";
        /// <summary>
        /// Byte limits for the file size checks in MoveNextPageCommandExecute: 4294967296 is 2^32
        /// and 2147483648 is 2^31.
        /// </summary>
        private const long SIZE_4GB = 4294967296L;
        private const long SIZE_2GB = 2147483648L;

        /// <summary>
        /// Turned off while the image import dialog is open and back on afterward; the setter
        /// notifies on every assignment, even an unchanged value.
        /// </summary>
        private bool _allowDrop = false;
        public bool AllowDrop
        {
            get => _allowDrop;
            set
            {
                _allowDrop = value;
                OnPropertyChanged(nameof(AllowDrop));
            }
        }

        /// <summary>
        /// False when nothing is current; otherwise reports the current item's rename state.
        /// </summary>
        public bool IsTreeInEditMode
        {
            get
            {
                if (CurrentNode == null)
                    return false;
                return CurrentNode.IsEditing;
            }
        }

        /// <summary>
        /// Set by CanMarkAsBoot each time the mark command's can-execute is queried; notifies only
        /// on a real change.
        /// </summary>
        public System.Windows.Visibility _visibilityBootableControls = Visibility.Collapsed;
        public Visibility VisibilityBootableControls
        {
            get => _visibilityBootableControls;
            set
            {
                if (_visibilityBootableControls != value)
                {
                    _visibilityBootableControls = value;
                    OnPropertyChanged(nameof(VisibilityBootableControls));
                }
            }
        }

        private ImageSource _smallPageIco;

        public ImageSource SmallPageIco
        {
            get => _smallPageIco;
            set
            {
                if (_smallPageIco == value) return;
                _smallPageIco = value;
                OnPropertyChanged(nameof(SmallPageIco));
            }
        }

        /// <summary>
        /// When set, the next device import in UpdateProjectTree passes true to CReplaceOptions and
        /// the flag is reset there, so it affects one import only.
        /// </summary>
        public bool IsImportSilentLeavePlannedProjectFiles;

        /// <summary>
        /// The engine tree and its view mirror are created first because the event wiring and the
        /// UpdateProjectTree call below need both. For BurnData the disc info callback runs once
        /// now and is also stored in PostUpdateProjectTree, so it runs again after each tree
        /// rebuild.
        /// </summary>
        public WriteDataProjectVM(DTWizardBase wizard, bool isBurnMode = true, bool isEditMode = false) : base(wizard, isBurnMode, isEditMode)
        {
            m_IsDescendingName = false;
            m_IsDescendingSize = false;
            m_ShowDirectionName = false;
            m_ShowDirectionSize = false;
            AllowDrop = true;

            ProjectTree = EngineHelper.DaemonEngine.CreateFilesTree();
            fsTree = new FSTreeModel(ProjectTree, Wizard.WizardWindow, ElementToReturnFocusTo);

            if (Wizard.WizardType == ProjectType.BurnData)
            {
                PageName.TranslationId = 8899;
                OnPostUpdateDiscInfo();
                PostUpdateProjectTree = OnPostUpdateDiscInfo;
            }
            else if (Wizard.WizardType == ProjectType.WriteProtectedData)
            {
                PageName.TranslationId = 8850;
            }
            else
            {
                PageName.TranslationId = 8890;
            }

            // EditDataImage overrides the page name chosen by the branch above.
            if (Wizard.WizardType == ProjectType.EditDataImage)
                PageName.TranslationId = 9323;

            // Only burn and protected-write pages rebuild the tree when the physical device
            // changes; every page rebuilds on a device selection change.
            if (Wizard.WizardType == ProjectType.BurnData || Wizard.WizardType == ProjectType.WriteProtectedData)
                OnCurrentPhysicalDeviceChanged += delegate { UpdateProjectTree(); };

            OnCurrentPhysicalDeviceSelectionChanged += UpdateProjectTree;
            // On a language change only the size strings in the view are reformatted.
            TranslationManager.Instance.LanguageChanged += (sender, args) => RetranslateFSTree();

            // Initial build, so the page opens with an empty tree or with content imported from
            // the device.
            UpdateProjectTree();
        }

        /// <summary>
        /// Defaults for the boot parameters, used by the field initializers and SetInitialValues;
        /// the load segment is kept as hex text.
        /// </summary>
        private static string _loadSegmentDefault = "7C0";
        private static uint _sectorsCountDefault = 1;
        private static TEmulationType _emuTypeDefault = TEmulationType.et144diskette;

        /// <summary>
        /// Refreshes the disc info panel state before the base show logic runs.
        /// </summary>
        public override void OnShowPage()
        {
            SetDiscInfoPanelStatus();
            base.OnShowPage();
        }

        /// <summary>
        /// Resets every page field to defaults. ClearAll(true) clears and rebuilds the tree without
        /// asking, then a fresh label is generated and copied onto the root view item so the engine
        /// label and the shown name agree.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            ImagePath = "";
            CurrentEmulationType = EmulationTypesCollection.FirstOrDefault(baType => baType.Value == _emuTypeDefault);
            SectorsCount = _sectorsCountDefault;
            LoadSegment = _loadSegmentDefault;
            ClearAll(true);
            ProjectTree.Label = fsTree.NewLabel();
            fsTree.Root[0].FileName = ProjectTree.Label;
            Password = PasswordConfirm = "";
            CurrentFileSystem = FileSystemsCollection.FirstOrDefault();
        }

        /// <summary>
        /// Static snapshot written by SaveFieldStates and read by LoadFieldStates; being static, it
        /// is shared by every instance of this page.
        /// </summary>
        private static ViewModelItem<TEmulationType> saved_CurrentEmulationType;
        private static uint saved_SectorsCount;
        private static string saved_LoadSegment;
        private static string saved_FileName;
        private static DiscType saved_ImageTargetDiscType;
        private static DiskFileSystemType saved_CurrentFileSystem;

        /// <summary>
        /// Restores the snapshot after the base restore. The tree is cleared and rebuilt first,
        /// because the rebuild resets the root name; the saved name is applied afterward. A lookup
        /// with no match throws inside First and is swallowed, leaving that field unchanged, and a
        /// failed file system lookup also skips the disc type.
        /// </summary>
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();
            ImagePath = "";
            ClearAll(true);
            CurrentEmulationType = saved_CurrentEmulationType;
            SectorsCount = saved_SectorsCount;
            LoadSegment = saved_LoadSegment;
            try
            {
                CurrentFileSystem = FileSystemsCollection.First(item => item.Value == saved_CurrentFileSystem);
                ImageTargetDiscType = AvailableTargetDiscTypes.First(item => item.Value == saved_ImageTargetDiscType);
            }
            catch (Exception) { }
            fsTree.Root[0].FileName = saved_FileName;
            Password = PasswordConfirm = "";
        }

        public override void LoadFromProfile(bool resetData)
        {
            // Preference class is chosen by mode: burn first, then edit, otherwise create; the
            // same choice is made in SaveToProfile and CanMoveToNextPage.
            var type = IsBurnMode ? typeof(BurnDataPreferences) : IsEditMode ? typeof(EditImagePreferences) : typeof(CreateDataPreferences);
            var properties = Wizard.Preferences.GetPreferences(type) as DataPreferences;

            // No stored preferences of that class means fresh defaults, and the base profile load
            // is skipped.
            if (properties == null)
            {
                SetInitialValues();
                return;
            }

            base.LoadFromProfile(resetData);
            // resetData also empties the image path, password and tree.
            if (resetData)
            {
                ImagePath = "";
                Password = PasswordConfirm = "";
                ClearAll(true);
            }

            SectorsCount = properties.SectorsCount;
            LoadSegment = properties.LoadSegment;
            // Defaults are set first so a value missing from its collection leaves the first entry
            // rather than a stale selection. The First lookups below throw on no match and stop at
            // that point, so later fields keep the defaults set here.
            CurrentFileSystem = FileSystemsCollection.FirstOrDefault();
            ImageTargetDiscType = AvailableTargetDiscTypes.FirstOrDefault();
            CurrentEmulationType = EmulationTypesCollection.FirstOrDefault();
            try
            {
                CurrentFileSystem = FileSystemsCollection.First(item => item.Value == properties.FileSystem);
                ImageTargetDiscType = AvailableTargetDiscTypes.First(item => item.Value == properties.DiscType);
                CurrentEmulationType = EmulationTypesCollection.First(item => item.Value == properties.EmulationType);
            }
            catch (Exception)
            {
            }
            // Root name from the profile is applied last, after any tree rebuild above.
            fsTree.Root[0].FileName = properties.ProjectName;
        }

        /// <summary>
        /// Builds a fresh preference object of the mode's class from the current fields and hands
        /// it to the wizard preferences. A null selection makes .Value throw; the catch then skips
        /// the rest of that block, and those fields keep the values the new object was constructed
        /// with.
        /// </summary>
        public override void SaveToProfile()
        {
            base.SaveToProfile();
            DataPreferences properties;
            if (IsBurnMode)
                properties = new BurnDataPreferences();
            else if (IsEditMode)
                properties = new EditImagePreferences();
            else
                properties = new CreateDataPreferences();

            properties.ProjectName = fsTree.Root[0].FileName;
            properties.SectorsCount = SectorsCount;
            properties.LoadSegment = LoadSegment;
            try
            {
                properties.DiscType = ImageTargetDiscType.Value;
                properties.FileSystem = CurrentFileSystem.Value;
                properties.EmulationType = CurrentEmulationType.Value;
            }
            catch (Exception)
            {

            }
            Wizard.Preferences.AddPreferences(properties);
        }

        /// <summary>
        /// Copies the current fields into the static snapshot; the emulation type is stored as the
        /// list item itself, the disc type and file system as their enum values.
        /// </summary>
        public override void SaveFieldStates()
        {
            base.SaveFieldStates();
            saved_FileName = fsTree.Root[0].FileName;
            saved_CurrentEmulationType = CurrentEmulationType;
            saved_SectorsCount = SectorsCount;
            saved_LoadSegment = LoadSegment;
            try
            {
                saved_ImageTargetDiscType = ImageTargetDiscType.Value;
                saved_CurrentFileSystem = CurrentFileSystem.Value;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs its checks in order and stops, after a message, at the first that fails: license
        /// and feature state, an empty project, space limits, FAT32 and non-UDF file size limits,
        /// then a confirm prompt for files over 2 GB. Only when all pass is the engine label synced
        /// from the root view item and the base move performed.
        /// </summary>
        public override bool MoveNextPageCommandExecute()
        {
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!Wizard.CheckFeatureState())
                return false;

            // A project with nothing to write cannot move on; burn mode and the other modes show
            // different messages.
            if (!ProjectIsChanged())
            {
                if (IsBurnMode)
                {
                    DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8236), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8364), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Space fails when PlannedSpace has reached MaxSpace, or when ExceededSpace is
            // positive: the linked USB collection model's value when one is linked, this page's
            // own otherwise.
            if (!CheckAvailableDiscSpace() ||
                 !(LinkedParentVM is USBCollectionDeviceBaseVM) && ExceededSpace > 0 ||
                 LinkedParentVM is USBCollectionDeviceBaseVM && (LinkedParentVM as USBCollectionDeviceBaseVM).ExceededSpace > 0)
            {
                //Project size is more than max available space on disc
                if (IsBurnMode || IsUsbMode)
                {
                    DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(4438), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                // For image modes the user may go on despite the size; a Yes returns true at once,
                // before the file size checks and the label sync below.
                var message = DTLocalization.GetString(8704);
                try
                {
                    // The message names the USB device when no physical device is set here and a
                    // USB collection is linked, otherwise the target disc type; if formatting
                    // throws, the unformatted text is kept.
                    if (CurrentPhysicalDevice == null &&
                        LinkedParentVM != null &&                         
                        LinkedParentVM is USBCollectionDeviceBaseVM)
                    {
                        message = string.Format(DTLocalization.GetString(8704), (LinkedParentVM as USBCollectionDeviceBaseVM).CurrentPhysicalDevice.DisplayName);
                    }
                    else
                    {
                        message = string.Format(DTLocalization.GetString(8704), ImageTargetDiscType.DisplayName);
                    }
                }
                catch (Exception) { }
                var dialogResult = DTMessageBox.Show(Wizard.WizardWindow, message, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dialogResult == MessageBoxResult.Yes)
                    return true;
                return false;
            }

            // Largest single file in the view tree, compared against the byte limits below.
            long maxFileSize = fsTree.GetMaxFileSize();
            // A FAT32 drive on a linked USB collection blocks any file larger than 4294967296
            // bytes.
            if (LinkedParentVM is USBCollectionDeviceBaseVM &&
                (LinkedParentVM as USBCollectionDeviceBaseVM).CurrentPhysicalDevice.Value.DriveFormat.ToLower() == "fat32" &&
                maxFileSize > SIZE_4GB)
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(9089), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            // Any file system other than UDF blocks files larger than 4294967296 bytes.
            if ((CurrentFileSystem.Value != DiskFileSystemType.fsUDF) && (maxFileSize > SIZE_4GB))
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8157), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if ((CurrentFileSystem.Value != DiskFileSystemType.fsUDF) && (maxFileSize > SIZE_4GB))
            {
                DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(8157), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            // A file between 2^31 and 2^32 bytes on a non-UDF system needs confirmation; for
            // example a 3 GB file passes the checks above, sets msgResId, and any answer but Yes
            // stops the move.
            int msgResId = 0;
            if ((CurrentFileSystem.Value != DiskFileSystemType.fsUDF) && (maxFileSize > SIZE_2GB))
            {
                msgResId = 8158;
            }
            if (msgResId != 0 && DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(msgResId), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return false;
            }

            // The edited root name is copied into the engine label before the base moves on.
            ProjectTree.Label = fsTree.Root[0].FileName;
            return base.MoveNextPageCommandExecute();
        }

        /// <summary>
        /// Changing the erase option rebuilds the tree and clears the boot flag before the base
        /// handler runs.
        /// </summary>
        protected override void OnAfterEraseChanged()
        {
            UpdateProjectTree();
            IsBootable = false;
            base.OnAfterEraseChanged();
        }

        /// <summary>
        /// Rebuilds the engine tree for the current device and mode, then redraws the view, behind
        /// a wait dialog. Imported nodes are dropped first; in Continue mode with media in the
        /// device the device's content is imported again, otherwise planned space is reset and a
        /// new label generated. The label, erase flag and device id are recorded for later
        /// comparisons before PostUpdateProjectTree runs.
        /// </summary>
        public void UpdateProjectTree()
        {
            var deviceId = "";
            if (CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null)
                deviceId = CurrentPhysicalDevice.Value.GetDeviceId();

            WaitDialog.ShowDialogStatic(DTLocalization.GetString(8081));
            ProjectTree.DeleteAllImported();
            // GetDeviceInfo(0) reads the first device info entry; a dtNO_MEDIA disk type sends
            // control to the else branch.
            if (CurrentProjectContinuationMode == ProjectContinuationMode.Continue && CurrentPhysicalDevice != null && CurrentPhysicalDevice.Value != null && CurrentPhysicalDevice.Value.GetDeviceInfo(0).GetDiskType() != DiskType.dtNO_MEDIA)
            {
                var iMM = EngineHelper.DaemonEngine.GetMediaManager();
                byte bResult = 0;
                CReplaceOptions replaceOptions;
                // The silent flag is consumed here so only this import uses it.
                if (IsImportSilentLeavePlannedProjectFiles)
                {
                    replaceOptions = new CReplaceOptions(Application.Current.MainWindow, true);
                    IsImportSilentLeavePlannedProjectFiles = false;
                }
                else
                {
                    replaceOptions = new CReplaceOptions(Application.Current.MainWindow, false);
                }

                // Imports the device's existing tree into ProjectTree with the replace options
                // chosen above.
                iMM.ImportTreeFromDevice(ProjectTree, CurrentPhysicalDevice.Value, replaceOptions, ref bResult);

                INodeList sTreeNodeList;
                ProjectTree.GetRootNodeList(out sTreeNodeList);
                long size, importedSize;
                uint filesCount, foldersCount;
                sTreeNodeList.GetFullSize(out size, out importedSize, out filesCount, out foldersCount);

                DisplayTree();
            }
            else
            {
                ProjectTree.DeleteAllImported();
                INodeList sTreeNodeList;
                ProjectTree.GetRootNodeList(out sTreeNodeList);
                long size, importedSize;
                uint filesCount, foldersCount;
                sTreeNodeList.GetFullSize(out size, out importedSize, out filesCount, out foldersCount);
                // Planned space is set from what remains after imported nodes are deleted, so
                // files added by the user keep counting after a device change.
                PlannedSpace = size;
                // A new label replaces any name taken from an earlier import.
                ProjectTree.Label = fsTree.NewLabel();
                DisplayTree();
            }
            // Recorded after DisplayTree, so _prevLabel equals the shown root name that
            // CanClearAll compares against.
            _prevLabel = fsTree.Root[0].FileName;
            _prevNeedErase = NeedErase;
            _prevDeviceId = deviceId;
            WaitDialog.TryCloseWaitDialog();
            PostUpdateProjectTree?.Invoke();
        }

        /// <summary>
        /// Reformats each view item's size string for the new language; items whose size string is
        /// null or empty are left alone.
        /// </summary>
        private void RetranslateFSTree()
        {
            fsTree.GetAllItems(false).ToList().ForEach(item =>
            {
                if (!string.IsNullOrEmpty(item.Size))
                    item.Size = EngineHelper.GetFileSizeString(item.SizeInBytes);
            });
        }

        /// <summary>
        /// Reports whether the project holds anything to write: false for an empty root list, true
        /// when the tree's full size is nonzero, otherwise whatever HasPlannedItems finds. For
        /// example, a tree holding only an empty new folder has size 0 and falls through to
        /// HasPlannedItems.
        /// </summary>
        public bool ProjectIsChanged()
        {
            ProjectTree.GetRootNodeList(out var rootNodeList);
            int count = 0;
            rootNodeList.Count(out count);
            if (count == 0) return false;
            long importedSize = 0;
            long size = 0;
            uint filesCount = 0;
            uint foldersCount = 0;
            rootNodeList.GetFullSize(out size, out importedSize, out filesCount, out foldersCount);
            if (size != 0) return true;
            if (HasPlannedItems(rootNodeList))
                return true;
            return false;
        }

        /// <summary>
        /// Walks the list from its first node: a node that is not burnt, imported or picked up and
        /// has size 0 ends the search with false. When a node has a child list, the result of
        /// searching that list is returned at once, so later siblings are reached only after nodes
        /// without a child list.
        /// </summary>
        private bool HasPlannedItems(INodeList rootNodeList)
        {
            int count;
            rootNodeList.Count(out count);
            for (var it = 0; it < count; it++)
            {
                INode iNode;
                rootNodeList.GetItem(it, out iNode);
                if (!iNode.Burnt && !iNode.Imported && !iNode.PickedUp)
                {
                    long currentImportedSize, currentSize;
                    iNode.GetSize(out currentSize, out currentImportedSize);
                    if (currentSize == 0) return false;
                }
                INodeList childrenNodes;
                iNode.GetNodeList(out childrenNodes);
                if (childrenNodes != null)
                    return HasPlannedItems(childrenNodes);
            }
            return false;
        }

        /// <summary>
        /// With a changed project, asks whether to discard it unless silent; a No keeps the page
        /// open, any other outcome clears the tree. An unchanged project is cleared only in New
        /// mode.
        /// </summary>
        public override bool CanClose(bool silent)
        {
            if (ProjectIsChanged())
            {
                var message = DTLocalization.GetString(4056);
                if (!silent && DTMessageBox.Show(Wizard.WizardWindow, message, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    return false;
                Clear();
                return true;
            }
            if (CurrentProjectContinuationMode == ProjectContinuationMode.New)
                Clear();
            return true;
        }

        /// <summary>
        /// A locked wizard that is not fully unlocked skips every check and returns true. Password
        /// and boot settings must pass first; an invalid profile makes the base check run with
        /// resetErrorState false and without notifying the linked model.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (!Wizard.IsWizardUnlocked && !Wizard.FullyUnlocked)
                return true;

            if (!WizardPageValidations.IsPasswordParamsValid(this)) return false;
            if (!WizardPageValidations.IsBootableParamsValid(this)) return false;

            var type = IsBurnMode ? typeof(BurnDataPreferences) : IsEditMode ? typeof(EditImagePreferences) : typeof(CreateDataPreferences);
            if (!WizardPageValidations.IsProfileValid(this, type))
                return base.CanMoveToNextPage(false);

            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        /// <summary>
        /// Empties both trees and resets selection, boot and silent-import flags, then overwrites
        /// planned space with 0 through ChangeProgress. It does not rebuild; ClearAll follows it
        /// with UpdateProjectTree.
        /// </summary>
        public void Clear()
        {
            DeSelectAll();

            if (ProjectTree != null)
                ProjectTree.DeleteAll();
            if (fsTree != null)
            {
                fsTree.RemoveAll();
                fsTree.ClearTree();
            }
            IsBootable = false;
            IsImportSilentLeavePlannedProjectFiles = false;
            _prevNeedErase = false;

            ChangeProgress(false, 0L, true);
        }

        /// <summary>
        /// Sorts the engine tree, then rebuilds the whole view from its root list, and sets the
        /// root item's name from the engine label.
        /// </summary>
        public void DisplayTree()
        {
            ProjectTree.SortTree();
            ProjectTree.GetRootNodeList(out var rootNodeList);
            fsTree.RemoveAll();
            //Clean up SelectedItems list before cause all items are new items in current tree
            SelectedItems.Clear();
            fsTree.DisplayTree(null, rootNodeList);
            fsTree.Root[0].FileName = ProjectTree.Label;
        }

        /// <summary>
        /// Sorts with the current direction, then flips it so the next call sorts the other way;
        /// the size arrow is shown and the name arrow hidden. The arrow notifications are raised
        /// before the flip.
        /// </summary>
        public void SortTreeBySize()
        {
            fsTree.SortBySize(m_IsDescendingSize);

            m_ShowDirectionSize = true;
            m_ShowDirectionName = false;

            OnPropertyChanged(nameof(SortSizeDirectionImageSource));
            OnPropertyChanged(nameof(SortNameDirectionImageSource));

            m_IsDescendingSize = !m_IsDescendingSize;
            // Selection changed is fired from a short-lived thread after a 200 ms pause,
            // marshalled back to the UI dispatcher, so listeners run after this call has returned
            // rather than inside it.
            new Thread(() =>
            {
                Thread.Sleep(200);
                ThreadHelper.ExecuteInMainDispatcher(FireSelectionChanged);
            }).Start();
        }

        /// <summary>
        /// Same steps as SortTreeBySize, for names.
        /// </summary>
        public void SortTreeByName()
        {
            fsTree.SortByName(m_IsDescendingName);

            m_ShowDirectionName = true;
            m_ShowDirectionSize = false;

            OnPropertyChanged(nameof(SortSizeDirectionImageSource));
            OnPropertyChanged(nameof(SortNameDirectionImageSource));

            m_IsDescendingName = !m_IsDescendingName;
            new Thread(() =>
            {
                Thread.Sleep(200);
                ThreadHelper.ExecuteInMainDispatcher(FireSelectionChanged);
            }).Start();
        }

        /// <summary>
        /// Starts the import on a new thread so the caller returns at once; the work itself is
        /// marshalled to the UI dispatcher.
        /// </summary>
        public void OnImageImport(string fileName, bool isImportDiscType = false)
        {
            new Thread(() => { OnImageImportThread(fileName, isImportDiscType); }).Start();
        }
        /// <summary>
        /// Imports an image file's tree into ProjectTree. The wait dialog and media manager are set
        /// up on the UI dispatcher, then the import, disc type and file system selection, view
        /// rebuild and boot parameter read all run in one dispatcher call. fileSystem starts as
        /// ISO9660 Joliet and mediaType as unknown, and those values are used when the import fails
        /// or is cancelled.
        /// </summary>
        public void OnImageImportThread(string fileName, bool isImportDiscType)
        {
            int bAdditionalInfoPresent;
            DiskFileSystemType fileSystem = DiskFileSystemType.fsISO9660Joliet;
            MediaType mediaType = MediaType.dtMediaTypeUnknown;

            IMediaManager iMediaManager = null;
            string mainText =  null;
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                mainText = DTLocalization.GetString(8081) + "...";
                WaitDialog.ShowDialogStatic(mainText, null, null, false, true);
                iMediaManager = EngineHelper.DaemonEngine.GetMediaManager();
            });
            string bsPassword = string.Empty;

            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                var replaceOptions = new CReplaceOptions(Application.Current.MainWindow, false);
                long prevProjectSize = fsTree.ProjectSize;
                if (iMediaManager != null)
                {
                    try
                    {
                        // A password-protected image raises UnauthorizedAccessException; the user
                        // is asked for a password and the import is retried until it succeeds or
                        // the request returns null, which leaves the whole dispatcher action
                        // early.
                        iMediaManager.ImportTree(fileName, ProjectTree, bsPassword, replaceOptions, out fileSystem, out bAdditionalInfoPresent, out mediaType);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        WaitDialog.TryCloseWaitDialog();
                        bsPassword = TCDevicePasswordRequest.RequestPassword();
                        if (bsPassword == null)
                            return;
                        while (bsPassword != null)
                        {
                            if (iMediaManager != null)
                            {
                                try
                                {
                                    WaitDialog.ShowDialogStatic(mainText, null, null, false, true);
                                    iMediaManager.ImportTree(fileName, ProjectTree, bsPassword, replaceOptions, out fileSystem, out bAdditionalInfoPresent, out mediaType);
                                    // Setting null ends the retry loop after a successful import.
                                    bsPassword = null;
                                }
                                catch (UnauthorizedAccessException)
                                {
                                    WaitDialog.TryCloseWaitDialog();
                                    DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(1515), MessageBoxButton.OK, MessageBoxImage.Error);
                                    bsPassword = TCDevicePasswordRequest.RequestPassword();
                                    if (bsPassword == null)
                                        return;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // Only the data image wizard with isImportDiscType picks the target disc type from
                // the image's media type: CD kinds map to CD, DVD and DDCD kinds to DVD or, when
                // the project exceeds DVD_4448_MB_IN_BYTES, DVD_DL, and BD and HD DVD kinds to BD.
                // Unknown leaves the type unchanged; any other value throws.
                if (Wizard is CreateDataImageWizard && isImportDiscType)
                {
                    switch (mediaType)
                    {
                        case MediaType.dtMediaTypeUnknown:
                            break;
                        case MediaType.dtMediaTypeCDROM:
                        case MediaType.dtMediaTypeCD_R:
                        case MediaType.dtMediaTypeCD_RW:
                            ImageTargetDiscType = AvailableTargetDiscTypes.FirstOrDefault(itdt => itdt.Value == DiscType.CD);
                            break;
                        case MediaType.dtMediaTypeDVD_ROM:
                        case MediaType.dtMediaTypeDVD_RAM:
                        case MediaType.dtMediaTypeDVD_R:
                        case MediaType.dtMediaTypeDVD_RW:
                        case MediaType.dtMediaTypeDVDpR:
                        case MediaType.dtMediaTypeDVDpRW:
                        case MediaType.dtMediaTypeDDCD:
                        case MediaType.dtMediaTypeDDCD_R:
                        case MediaType.dtMediaTypeDDCD_RW:
                            if (fsTree.ProjectSize > DVD_4448_MB_IN_BYTES)
                                ImageTargetDiscType = AvailableTargetDiscTypes.FirstOrDefault(itdt => itdt.Value == DiscType.DVD_DL);
                            else
                                ImageTargetDiscType = AvailableTargetDiscTypes.FirstOrDefault(itdt => itdt.Value == DiscType.DVD);
                            break;
                        case MediaType.dtMediaTypeBDROM:
                        case MediaType.dtMediaTypeBD_R:
                        case MediaType.dtMediaTypeBD_RE:
                        case MediaType.dtMediaTypeHD_DVD_ROM:
                        case MediaType.dtMediaTypeHD_DVD_RAM:
                        case MediaType.dtMediaTypeHD_DVD_R:
                        case MediaType.dtMediaTypeHD_DVD_RW:
                            ImageTargetDiscType = AvailableTargetDiscTypes.FirstOrDefault(itdt => itdt.Value == DiscType.BD);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
                
                // A file system with no matching entry keeps the current selection.
                try
                {
                    CurrentFileSystem = FileSystemsCollection.First(item => item.Value == fileSystem);
                }
                catch (Exception) { }

                DisplayTree();
                // Planned space grows by what the import added, measured against the size taken
                // before it.
                ChangeProgress(true, fsTree.ProjectSize - prevProjectSize);
                // A boot image at index 0 marks the project bootable and loads its emulation, load
                // segment and sector count into the page.
                ProjectTree.GetBootImage(0, out INode pIMagesNode);
                if (pIMagesNode != null)
                {
                    IsBootable = true;
                    ProjectTree.GetBootParameters(out TEmulationType emuType, out ushort loadSegment, out ushort sectorsCount);

                    // Each emulation type maps to a fixed index in EmulationTypesCollection,
                    // matching the order in which CreateEmulationTypesCollection adds them.
                    switch(emuType)
                    {
                        case TEmulationType.etNoEmulation:
                            CurrentEmulationType = EmulationTypesCollection[0];
                            break;
                        case TEmulationType.et120diskette:
                            CurrentEmulationType = EmulationTypesCollection[1];
                            break;
                        case TEmulationType.et144diskette:
                            CurrentEmulationType = EmulationTypesCollection[2];
                            break;
                        case TEmulationType.et288diskette:
                            CurrentEmulationType = EmulationTypesCollection[3];
                            break;
                        case TEmulationType.etHardDrive:
                            CurrentEmulationType = EmulationTypesCollection[4];
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Stored as uppercase hex text; for example 1984 becomes "7C0".
                    LoadSegment = loadSegment.ToString("X");
                    SectorsCount = sectorsCount;
                }
            });
            // Closed in its own dispatcher call, so it also runs when the import action returned
            // early.
            ThreadHelper.ExecuteInMainDispatcher(WaitDialog.TryCloseWaitDialog);
        }

        /// <summary>
        /// Null unless name was the last sorted column; otherwise the icon for the current
        /// m_IsDescendingName, which SortTreeByName flips right after sorting.
        /// </summary>
        public ImageSource SortNameDirectionImageSource
        {
            get
            {
                if (!m_ShowDirectionName) return null;

                if (!m_IsDescendingName) return m_SortAscendingIconSource;
                return m_SortDescendingIconSource;
            }
        }

        /// <summary>
        /// Null unless size was the last sorted column; otherwise the icon for the current
        /// m_IsDescendingSize, which SortTreeBySize flips right after sorting.
        /// </summary>
        public ImageSource SortSizeDirectionImageSource
        {
            get
            {
                if (!m_ShowDirectionSize) return null;

                if (!m_IsDescendingSize) return m_SortAscendingIconSource;
                return m_SortDescendingIconSource;
            }
        }

        public FSTreeModel FileSystem => fsTree;

        /// <summary>
        /// Adds the given paths under the current node, or under the root when nothing is current,
        /// on a background thread behind a wait dialog. The view tree's file system is set from the
        /// current selection before the thread starts. Afterward a folder target is expanded and
        /// re-sorted by name on the UI thread, and planned space grows by the size difference.
        /// </summary>
        public void AddFiles(StringCollection fileNames)
        {
            var prevProjectSize = fsTree.ProjectSize;
            var message = DTLocalization.GetString(523);
            var caption = DTLocalization.GetString(5005);
            fsTree.SetFileSystem(CurrentFileSystem.Value);
            WaitDialog.ShowDialogStatic(message, caption, null, true);

            new Thread(() =>
            {
                var target = fsTree.Root[0];
                if (CurrentNode != null)
                {
                    target = CurrentNode;
                }

                var result = AddReplaceResult.NotDefined;
                fsTree.AddFiles(target, fileNames, ref result, true);
                if (target.IsFolder)
                {
                    target.IsExpanded = true;
                    ThreadHelper.ExecuteInMainDispatcher(() => target.SortByName());
                }

                ThreadHelper.ExecuteInMainDispatcher(() => { ChangeProgress(true, fsTree.ProjectSize - prevProjectSize); });
                WaitDialog.TryCloseWaitDialog();
            }).Start();
        }

        /// <summary>
        /// Moves the view items into target in both trees. The target's engine node list is used,
        /// or the root list when the target has no engine node. A same-named folder gets a unique
        /// name instead; a same-named file prompts to replace or leave, and a ReplaceAll or
        /// LeaveAll answer is reused for the rest of the batch without asking again.
        /// </summary>
        public void MoveItem(List<FSItem> sources, FSItem target)
        {
            INodeList tNodeList;
            if (target.fsItem != null)
                target.fsItem.GetNodeList(out tNodeList);
            else
                ProjectTree.GetRootNodeList(out tNodeList);
            if (tNodeList != null)
            {
                AddReplaceResult result = AddReplaceResult.None;
                bool bCanLeave = true;
                foreach (var source in sources)
                {
                    tNodeList.FindNode(source.fsItem.Name, out INode tNode);
                    if (tNode != null)
                    {
                        if (source.fsItem.type == EngineLib.ImageType.itFolder)
                        {
                            source.FileName = EngineHelper.GetUniqueFolderName(tNodeList, source.FileName);
                        }
                        else
                        {
                            switch (result)
                            {
                                case AddReplaceResult.ReplaceAll:
                                    break;

                                case AddReplaceResult.LeaveAll:
                                    break;

                                default:
                                    // After one Leave answer, bCanLeave turns false, so later
                                    // prompts in this batch no longer offer leave.
                                    result = AddReplaceDialog.Show(Wizard.WizardWindow, source.FileName, showMultiple: false, canLeave: bCanLeave);
                                    break;

                            }

                            // None ends the loop over sources; sources already moved stay moved.
                            if (result == AddReplaceResult.None)
                                break;

                            if (result == AddReplaceResult.Leave || result == AddReplaceResult.None)
                                bCanLeave = false;

                            // Leave skips this source, so it is not moved.
                            if (result == AddReplaceResult.Leave || result == AddReplaceResult.LeaveAll)
                                continue;

                            // On replace, the existing child view item and its engine node are
                            // removed before the move.
                            foreach (var item in target.Children)
                            {
                                if (item.fsItem == tNode)
                                {
                                    target.Children.Remove(item);
                                    break;
                                }
                            }
                            ProjectTree.DeleteNode(tNode);
                        }
                    }
                    ProjectTree.MoveNode(source.fsItem, tNodeList);
                    fsTree.MoveNode(source, target);
                }
                // After the batch the selection collapses to the target.
                DeSelectAll();
                target.bSelected = true;
                CurrentNode = target;
            }
        }

        /// <summary>
        /// Makes the view re-query the remove, rename and clear commands; called after selection
        /// changes. The casts rely on those properties returning the RelayCommand objects their
        /// getters create.
        /// </summary>
        public void OnCanExecuteButtonsChanged()
        {
            (RemoveItemCommand as RelayCommand).OnCanExecuteChanged();
            (RenameItemCommand as RelayCommand).OnCanExecuteChanged();
            (ClearAllCommand as RelayCommand).OnCanExecuteChanged();
        }

        /// <summary>
        /// Untyped view of SelectedItems for the selection interface; it reads the field on each
        /// call, so it follows the reassignments made by SelectAll and DeSelectAll.
        /// </summary>
        public IEnumerable<object> ISelectedItems => SelectedItems;
        public List<FSItem> SelectedItems = new List<FSItem>();

        /// <summary>
        /// Marks every item from GetAllItems(true) and makes the first one current.
        /// </summary>
        public void SelectAll()
        {
            SelectedItems = fsTree.GetAllItems(true).ToList();
            SelectedItems.ForEach(item => item.IsMarked = true);
            CurrentNode = SelectedItems.FirstOrDefault();
            OnCanExecuteButtonsChanged();
        }
        public void DeSelectAll()
        {
            DeSelectAll(true);
        }
        /// <summary>
        /// Clears mark, selection and edit flags on every view item and empties SelectedItems;
        /// resetCurrentNode decides whether CurrentNode is also cleared.
        /// </summary>
        public void DeSelectAll(bool resetCurrentNode)
        {
            SelectedItems = fsTree.GetAllItems(true).ToList();
            SelectedItems.ForEach(item => item.IsMarked = false);
            SelectedItems.ForEach(item => item.bSelected = false);
            SelectedItems.ForEach(item => item.IsEditing = false);
            SelectedItems.Clear();
            if (resetCurrentNode)
                CurrentNode = null;
            OnCanExecuteButtonsChanged();
        }


        /// <summary>
        /// Anything that is not an FSItem is ignored.
        /// </summary>
        public void DeSelectItem(object item)
        {
            var fsItem = item as FSItem;
            if (fsItem != null)
                DeSelectItem(fsItem);
        }
        /// <summary>
        /// Also clears CurrentNode when the item is current.
        /// </summary>
        public void DeSelectItem(FSItem item)
        {
            if (item != null)
            {
                if (CurrentNode == item)
                    CurrentNode = null;
                item.IsMarked = false;
                item.bSelected = false;
                if (SelectedItems.Contains(item))
                    SelectedItems.Remove(item);
            }
        }

        public void SelectItem(object item, bool isSingleSelection = false)
        {
            var fsItem = item as FSItem;
            if (fsItem != null)
                SelectItem(fsItem, isSingleSelection);
        }
        /// <summary>
        /// Adds item to the selection and makes it current; with isSingleSelection all other items
        /// are cleared first. The old current node becomes PreviousNode, the anchor for a later
        /// shift range.
        /// </summary>
        public void SelectItem(FSItem item, bool isSingleSelection = false)
        {
            if (item == null)
                return;

            if (isSingleSelection)
                DeSelectAll();

            // Clears the selected look from the node before last; the CurrentNode setter then
            // clears it from the node that becomes PreviousNode here, so only the new item keeps
            // bSelected while IsMarked keeps the multi-selection.
            if (PreviousNode != null)
                PreviousNode.bSelected = false;

            if (CurrentNode != null)
                PreviousNode = CurrentNode;

            CurrentNode = item;
            item.bSelected = true;
            item.IsMarked = true;
            if (!SelectedItems.Contains(item))
                SelectedItems.Add(item);
        }

        /// <summary>
        /// Toggles one item: a selected item is unmarked and removed while CurrentNode is kept; an
        /// unselected item goes through SelectItem without clearing the others.
        /// </summary>
        public void SelectOrDeselectItem(FSItem item)
        {
            if (item != null)
            {
                if (SelectedItems.Contains(item))
                {
                    item.IsMarked = false;
                    item.bSelected = false;

                    if (SelectedItems.Contains(item))
                    {
                        SelectedItems.Remove(item);
                    }
                }
                else
                {
                    SelectItem(item);
                }
            }

        }

        /// <summary>
        /// Selects the range between PreviousNode and item in GetAllItems(true) order, whichever
        /// comes first. Clicking the anchor itself becomes a single selection. Without
        /// ctrlShiftSelectionMode earlier marks are cleared while CurrentNode is kept; with it, the
        /// range is added to them.
        /// </summary>
        public void SelectItemShiftMode(FSItem item, bool ctrlShiftSelectionMode = false)
        {
            if (item == null)
                return;

            if (PreviousNode == item)
            {
                SelectItem(item, true);
                return;
            }

            if (!ctrlShiftSelectionMode)
                DeSelectAll(resetCurrentNode: false);

            // With no anchor, the second listed item is used, or the first when there is only one.
            if (PreviousNode == null)
            {
                var fsItems = fsTree.GetAllItems(true).ToList();
                if (fsItems.Count > 1)
                    PreviousNode = fsItems[1];
                else
                    PreviousNode = fsItems[0];
            }

            bool bMarkNode = false;

            CurrentNode = item;
            CurrentNode.bSelected = true;

            // Marking starts at the first of item or PreviousNode met in order and stops after the
            // other; for example with items A, B, C, D, anchor B and a click on D, the items B, C
            // and D are marked.
            foreach (var fsItem in fsTree.GetAllItems(true))
            {
                if (!bMarkNode)
                {
                    if (fsItem == item || fsItem == PreviousNode)
                    {
                        bMarkNode = true;
                        fsItem.IsMarked = true;
                        if (SelectedItems.Contains(fsItem)) continue;
                        SelectedItems.Add(fsItem);
                        continue;
                    }
                }
                if (bMarkNode)
                {
                    fsItem.IsMarked = true;
                    if (!SelectedItems.Contains(fsItem)) SelectedItems.Add(fsItem);
                    if (fsItem == item || fsItem == PreviousNode) return;
                }
            }
        }

        /// <summary>
        /// True only while planned space is strictly below the maximum; equal sizes count as not
        /// fitting.
        /// </summary>
        public bool CheckAvailableDiscSpace()
        {
            return PlannedSpace < MaxSpace;
        }

        /// <summary>
        /// Sends a size change to OnProgressChanged when a handler is set, so an outer model can
        /// track space; otherwise applies it to PlannedSpace here: overwrite sets it, add adds,
        /// else subtracts, and the space properties are refreshed. For example, PlannedSpace 100
        /// with add false and size 30 becomes 70.
        /// </summary>
        private void ChangeProgress(bool add, long size, bool owerwrite = false)
        {
            if (OnProgressChanged != null)
            {
                OnProgressChanged(add, size, owerwrite);
            }
            else
            {
                if (owerwrite)
                {
                    PlannedSpace = size;
                }
                else
                {
                    if (add)
                        PlannedSpace = PlannedSpace + size;
                    else
                        PlannedSpace = PlannedSpace - size;
                }
                OnPropertyChanged(nameof(PlannedSpace));
                OnPropertyChanged(nameof(PlannedSpaceStr));
                OnPropertyChanged(nameof(ExceededSpace));
                OnPropertyChanged(nameof(ExceededSpaceStr));
            }
        }

        /// <summary>
        /// Picks the password checkbox tooltip: used space on a disc not being erased takes
        /// precedence, then a bootable project, otherwise none; then password availability is
        /// re-read.
        /// </summary>
        private void OnPostUpdateDiscInfo()
        {
            if (!_prevNeedErase && UsedSpace > 0)
                IsSetPasswordCheckBoxTooltip = DTLocalization.GetString(8694);
            else if (IsBootable)
                IsSetPasswordCheckBoxTooltip = DTLocalization.GetString(8693);
            else
                IsSetPasswordCheckBoxTooltip = null;
            OnPropertyChanged(nameof(IsSetPasswordEnabled));
        }

#pragma warning disable 0067 // Suppress warning message about unused event (it's used by instances of this class)
        public delegate void SelectionChangedHandler();
        /// <summary>
        /// Raised through FireSelectionChanged after sorting and after folder creation.
        /// </summary>
        public event SelectionChangedHandler OnSelectionChanged;
#pragma warning restore 0067

        public void FireSelectionChanged()
        {
            if (OnSelectionChanged != null) OnSelectionChanged();
        }

        /// <summary>
        /// When set, receives (add, size, overwrite) and this page leaves PlannedSpace alone.
        /// </summary>
        public Action<bool, long, bool> OnProgressChanged = null;

        #region Password

        private string _sourcePath;
        /// <summary>
        /// Ignores an unchanged value and any nonempty path that fails image validation, so a
        /// rejected file keeps the old path; an empty string clears it without validation. In the
        /// edit image wizard an accepted path is passed to SetEditImage before the notification.
        /// </summary>
        public string ImagePath
        {
            get => _sourcePath;
            set
            {
                if (_sourcePath == value || (value.Length > 0 && !Validators.ValidateDragNDropImage(value, ImagesType.AllImgEngineImages)))
                    return;

                _sourcePath = value;

                if (Wizard is CreateDataImageWizard && Wizard.WizardType == ProjectType.EditDataImage)
                    (Wizard as CreateDataImageWizard).SetEditImage(ImagePath);
                _sourcePath = value;
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        private RelayCommand _browse;

        public ICommand BrowseCommand
        {
            get { return _browse ?? (_browse = new RelayCommand(Browse, BrowseCanExecute)); }
        }

        /// <summary>
        /// Opens a file dialog for disc images, starting in the folder of the current path when
        /// that folder exists; a path FileInfo rejects is ignored by the catch. A chosen file still
        /// goes through the ImagePath validation.
        /// </summary>
        private void Browse()
        {
            var ofDialog = new OpenFileDialog();
            ofDialog.CheckFileExists = true;
            ofDialog.Filter = EngineHelper.GetReadImageMask(ImagesType.AllDiscImagesExcludeAudio);
            try
            {
                var fileInfo = new System.IO.FileInfo(ImagePath);
                if (fileInfo.Directory != null && fileInfo.Directory.Exists)
                {
                    ofDialog.InitialDirectory = fileInfo.Directory.FullName;
                }
            }
            catch (Exception) { }
            if (ofDialog.ShowDialog() == true)
            {
                ImagePath = ofDialog.FileName;
            }
        }

        private bool BrowseCanExecute()
        {
            return true;
        }

        private RelayCommand _createFolderCommand;
        public ICommand CreateFolderCommand
        {
            get
            {
                if (_createFolderCommand == null)
                {
                    _createFolderCommand = new RelayCommand(CreateFolder, CanCreateFolder);
                }
                return _createFolderCommand;
            }
        }

        /// <summary>
        /// Creates a folder under the current node, or under the root when nothing is current,
        /// selects it and puts it into rename mode. Selection changed is fired 500 ms later on the
        /// UI dispatcher from a background thread.
        /// </summary>
        private void CreateFolder()
        {
            var parentItem = fsTree.Root[0];
            if (CurrentNode != null)
            {
                CurrentNode.bSelected = false;
                CurrentNode.IsMarked = false;
                parentItem = CurrentNode;
                DeSelectAll();
            }
            var newFolder = fsTree.CreateFolder(parentItem, DTLocalization.GetString(5172));
            parentItem.IsExpanded = true;
            newFolder.bSelected = true;
            newFolder.IsExpanded = true;
            newFolder.IsEditing = true;
            SelectItem(newFolder);

            new Thread(() =>
            {
                Thread.Sleep(500);
                ThreadHelper.ExecuteInMainDispatcher(FireSelectionChanged);
            }).Start();
        }

        /// <summary>
        /// Allowed with no selected item or exactly one.
        /// </summary>
        private bool CanCreateFolder()
        {
            if (SelectedItems.Count == 0)
                return true;
            if (SelectedItems.Count == 1)
                return true;
            return false;
        }

        private RelayCommand _addFilesCommand;
        public ICommand AddFilesCommand
        {
            get
            {
                if (_addFilesCommand == null)
                {
                    _addFilesCommand = new RelayCommand(() => { AddFiles(); }, () => { return CanAddFiles; });
                }
                return _addFilesCommand;
            }
        }

        /// <summary>
        /// Shows an open dialog for any file and adds the chosen files through
        /// AddFiles(StringCollection); drop and Next are re-enabled whether or not files were
        /// chosen.
        /// </summary>
        private void AddFiles()
        {
            var fileNames = EngineHelper.ShowOpenDialog(BaseApp.langManager.GetString(4042) + "(*.*)|*.*||", BaseApp.langManager.GetString(8367));
            if (fileNames != null)
                AddFiles(fileNames);
            AllowDrop = true;
            NextIsEnabled = true;
            OnPropertyChanged("NextIsEnabled");
        }

        private bool CanAddFiles
        {
            get { return true; }
        }

        private RelayCommand _importFromImageCommand;
        public ICommand ImportFromImageCommand
        {
            get
            {
                if (_importFromImageCommand == null)
                {
                    _importFromImageCommand = new RelayCommand(ImportFromImage, () => { return CanImportFromImage; });
                }
                return _importFromImageCommand;
            }
        }

        /// <summary>
        /// Drop is off while the dialog is open; the chosen image is imported in the background,
        /// and drop and Next come back on as soon as the import has started.
        /// </summary>
        private void ImportFromImage()
        {
            var ofDialog = new OpenFileDialog();
            ofDialog.Filter = EngineHelper.GetReadImageMask(ImagesType.AllDiscImagesExcludeAudio);
            ofDialog.CheckFileExists = true;
            AllowDrop = false;
            if (ofDialog.ShowDialog() == true)
            {
                OnImageImport(ofDialog.FileName);
            }
            AllowDrop = true;
            NextIsEnabled = true;
            OnPropertyChanged("NextIsEnabled");
        }

        private bool CanImportFromImage
        {
            get { return true; }
        }

        private RelayCommand _removeCommand;
        public ICommand RemoveItemCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new RelayCommand(() => { RemoveItem(); }, () => { return CanRemoveItem; });
                }
                return _removeCommand;

            }
        }

        /// <summary>
        /// After confirmation, removes every marked item and picks a neighbor to select. The
        /// neighbor is the item after the last active one in GetAllItems(true) order, or, when that
        /// one is last in the list, the nearest earlier item that is neither marked nor selected;
        /// if the neighbor's parent is the first selected item, the item at lastActiveIndex minus
        /// one is taken instead. Planned space drops by the size difference.
        /// </summary>
        private void RemoveItem()
        {
            if (SelectedItems.Count != 0)
            {
                var dialogResult = DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(526), MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (dialogResult == MessageBoxResult.Yes)
                {
                    var prevProjectSize = fsTree.ProjectSize;

                    var lastActiveItem = fsTree.GetAllItems(true).Last(item => item.bSelected || item.IsMarked);
                    var lastActiveIndex = fsTree.GetAllItems(true).ToList().IndexOf(lastActiveItem);
                    if (lastActiveIndex == fsTree.GetAllItems(true).ToList().Count - 1)
                    {
                        while ((lastActiveItem.IsMarked || lastActiveItem.bSelected) && lastActiveIndex > 0)
                        {
                            lastActiveIndex--;
                            lastActiveItem = fsTree.GetAllItems(true).ToList().ElementAt(lastActiveIndex);
                        }
                        lastActiveItem = fsTree.GetAllItems(true).ToList().ElementAt(lastActiveIndex);
                    }
                    else
                        lastActiveItem = fsTree.GetAllItems(true).ToList().ElementAt(lastActiveIndex + 1);

                    if ((lastActiveIndex - 1 > 0) && lastActiveItem.Parent.Equals(SelectedItems.First()))
                    {
                        lastActiveIndex--;
                        lastActiveItem = fsTree.GetAllItems(true).ToList().ElementAt(lastActiveIndex);
                    }

                    var removingItems = fsTree.GetAllItems(true).Where(item => item.IsMarked).ToList();
                    removingItems.ForEach(item =>
                    {
                        // MarkItemAsBoot is called on a boot-marked item before removal, and
                        // IsBootable takes the item's mark as it stands after that call.
                        if (item.IsMarkedAsBoot)
                        {
                            fsTree.MarkItemAsBoot(item);
                            IsBootable = item.IsMarkedAsBoot;
                        }
                        fsTree.Remove(item);
                    });

                    fsTree.GetAllItems(true).ToList().ElementAt(0).bSelected = false;
                    // A neighbor that survived becomes the single selection; otherwise CurrentNode
                    // falls back to a removed item and, since that is no longer in the tree,
                    // selection is cleared.
                    if (fsTree.GetAllItems(true).ToList().IndexOf(lastActiveItem) >= 0)
                    {
                        SelectItem(lastActiveItem, true);
                        CurrentNode = lastActiveItem;
                    }
                    else
                    {
                        if (SelectedItems.Count > 0)
                            CurrentNode = removingItems.ElementAt(SelectedItems.Count - 1);
                        if (fsTree.GetAllItems(true).ToList().IndexOf(CurrentNode) < 0)
                        {
                            CurrentNode = null;
                            DeSelectAll();
                        }
                    }

                    //Calculating Progress
                    var newProjectSize = fsTree.ProjectSize;
                    var diff = prevProjectSize - newProjectSize;

                    ChangeProgress(false, diff);
                }
                OnCanExecuteButtonsChanged();
            }
        }

        /// <summary>
        /// True when a non-root item is current and something is selected, or when more than one
        /// item is selected.
        /// </summary>
        private bool CanRemoveItem
        {
            get
            {
                return ((CurrentNode != null && CurrentNode != fsTree.Root[0] && SelectedItems.Count > 0) || (SelectedItems.Count > 1));
            }
        }

        private RelayCommand _renameCommand;
        public ICommand RenameItemCommand
        {
            get
            {
                if (_renameCommand == null)
                {
                    _renameCommand = new RelayCommand(() => { RenameItem(); }, () => { return CanRename; });
                }
                return _renameCommand;
            }
        }

        /// <summary>
        /// Makes the current node the only selection and switches it into edit mode.
        /// </summary>
        private void RenameItem()
        {
            if (CurrentNode != null)
            {
                SelectItem(CurrentNode, true);
                CurrentNode.IsEditing = true;
            }
        }

        /// <summary>
        /// Needs a current node and exactly one selected item.
        /// </summary>
        private bool CanRename
        {
            get
            {
                return CurrentNode != null && SelectedItems.Count == 1;
            }
        }

        private RelayCommand _clearAllCommand;
        public ICommand ClearAllCommand
        {
            get
            {
                if (_clearAllCommand == null)
                {
                    _clearAllCommand = new RelayCommand(() => { ClearAll(false); }, () => { return CanClearAll; });
                }
                return _clearAllCommand;
            }
        }

        /// <summary>
        /// bSilent skips the confirmation; the tree is then cleared and rebuilt, which re-imports
        /// device content in Continue mode.
        /// </summary>
        private void ClearAll(bool bSilent)
        {
            if (bSilent || DTMessageBox.Show(Wizard.WizardWindow, DTLocalization.GetString(9077), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Clear();
                UpdateProjectTree();
            }
        }

        /// <summary>
        /// Enabled when the project has content or the root name differs from the label recorded by
        /// the last UpdateProjectTree.
        /// </summary>
        private bool CanClearAll
        {
            get
            {
                var label = fsTree.Root[0].FileName;

                if (ProjectIsChanged() || label != _prevLabel)
                    return true;

                return false;
            }
        }

        private RelayCommand _markAsBootCommand;
        public RelayCommand MarkAsBootCommand
        {
            get
            {
                return _markAsBootCommand ?? (_markAsBootCommand = new RelayCommand(MarkAsBoot, CanMarkAsBoot));
            }
        }

        /// <summary>
        /// IsBootable follows the current node's boot mark after MarkItemAsBoot runs.
        /// </summary>
        private void MarkAsBoot()
        {
            if (CurrentNode != null)
            {
                fsTree.MarkItemAsBoot(CurrentNode);
                IsBootable = CurrentNode.IsMarkedAsBoot;
            }
        }

        /// <summary>
        /// Each can-execute query also sets VisibilityBootableControls. Protected-write projects
        /// never allow marking; otherwise it needs one selected non-root file with the password
        /// option off.
        /// </summary>
        private bool CanMarkAsBoot()
        {
            if (Wizard.WizardType == ProjectType.WriteProtectedData)
            {
                VisibilityBootableControls = Visibility.Collapsed;
                return false;
            }

            var canMark = !IsSetPasswordChecked && CurrentNode != null && CurrentNode != fsTree.Root[0] && !CurrentNode.IsFolder && SelectedItems.Count == 1;
            VisibilityBootableControls = canMark ? Visibility.Visible : Visibility.Collapsed;
            return canMark;
        }

        private bool _isSetPasswordOptional;
        public bool IsSetPasswordOptional
        {
            get => _isSetPasswordOptional;
            set
            {
                if (_isSetPasswordOptional == value) return;
                _isSetPasswordOptional = value;
                OnPropertyChanged(nameof(IsSetPasswordOptional));
            }
        }

        /// <summary>
        /// Password is available only for a non-bootable project whose disc was being erased or had
        /// no used space at the last tree update; reading it while unavailable also unchecks the
        /// password option. For example, used space with NeedErase false gives false.
        /// </summary>
        public bool IsSetPasswordEnabled
        {
            get
            {
                var bRet = !IsBootable && (_prevNeedErase || (UsedSpace <= 0));
                if (!bRet)
                    IsSetPasswordChecked = false;

                return bRet;
            }
        }


        private bool _isSetPasswordChecked;
        public bool IsSetPasswordChecked
        {
            get => _isSetPasswordChecked;
            set
            {
                if (_isSetPasswordChecked == value) return;
                _isSetPasswordChecked = value;
                OnPropertyChanged(nameof(IsSetPasswordChecked));
                OnPropertyChanged(nameof(NextIsEnabled));
            }
        }

        private string _password;
        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;
                _password = value;
                OnPropertyChanged(nameof(Password));
                OnPropertyChanged(nameof(NextIsEnabled));
            }
        }

        private string _passwordConfirm;
        public string PasswordConfirm
        {
            get => _passwordConfirm;
            set
            {
                if (_passwordConfirm == value) return;
                _passwordConfirm = value;
                OnPropertyChanged(nameof(PasswordConfirm));
                OnPropertyChanged(nameof(NextIsEnabled));
            }
        }

        private string _isProtectedDisabledTooltip;
        public string IsSetPasswordCheckBoxTooltip
        {
            get => _isProtectedDisabledTooltip;
            set
            {
                if (_isProtectedDisabledTooltip == value) return;
                _isProtectedDisabledTooltip = value;
                OnPropertyChanged(nameof(IsSetPasswordCheckBoxTooltip));
            }
        }

        #endregion Password

        #region IBootableModel implementaion

        private bool _isBootable;

        /// <summary>
        /// Changing it refreshes password availability and the Next button text and style.
        /// </summary>
        public bool IsBootable
        {
            get => _isBootable;
            set
            {
                if (_isBootable == value) return;
                _isBootable = value;
                OnPropertyChanged(nameof(IsBootable));
                OnPropertyChanged(nameof(IsSetPasswordEnabled));

                SetNextButtonText();
                OnPropertyChanged(nameof(NextButtonStyle));
            }
        }
        /// <summary>
        /// Starts from the static defaults so a new page has them before any profile load.
        /// </summary>
        private string _loadSegment = _loadSegmentDefault;
        public string LoadSegment
        {
            get => _loadSegment;
            set
            {
                if (_loadSegment == value) return;
                _loadSegment = value;
                OnPropertyChanged(nameof(LoadSegment));
                OnPropertyChanged(nameof(NextIsEnabled));
            }
        }
        private uint _sectorsCount = _sectorsCountDefault;
        public uint SectorsCount
        {
            get => _sectorsCount;
            set
            {
                if (_sectorsCount == value) return;
                _sectorsCount = value;
                OnPropertyChanged(nameof(SectorsCount));
                OnPropertyChanged(nameof(NextIsEnabled));
            }
        }

        private List<ViewModelItem<TEmulationType>> _emulationTypesCollection;
        /// <summary>
        /// Built lazily on first read; building also sets the default emulation type straight into
        /// the field, without a change notification.
        /// </summary>
        public List<ViewModelItem<TEmulationType>> EmulationTypesCollection
        {
            get
            {
                if (_emulationTypesCollection == null)
                {
                    CreateEmulationTypesCollection();
                }
                return _emulationTypesCollection;
            }
        }
        private void CreateEmulationTypesCollection()
        {
            _emulationTypesCollection = new List<ViewModelItem<TEmulationType>>();
            // The order of these entries fixes the indexes used by OnImageImportThread.
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8109, TEmulationType.etNoEmulation));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8110, TEmulationType.et120diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8111, TEmulationType.et144diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8112, TEmulationType.et288diskette));
            _emulationTypesCollection.Add(new ViewModelItem<TEmulationType>(8113, TEmulationType.etHardDrive));

            _currentEmulationType = _emulationTypesCollection.FirstOrDefault(baType => baType.Value == _emuTypeDefault);
        }

        private ViewModelItem<TEmulationType> _currentEmulationType;
        public ViewModelItem<TEmulationType> CurrentEmulationType
        {
            get => _currentEmulationType;
            set
            {
                if (_currentEmulationType == value) return;
                _currentEmulationType = value;
                OnPropertyChanged(nameof(CurrentEmulationType));
            }
        }

        #endregion IBootableModel implementaion
    }
}
