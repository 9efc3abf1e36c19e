/*
 * Parentless top node, built from a drive with a label-based name or from a path, which can be
 * checked and expanded in one step.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.FSExplorer
{
    public class FSExplorerRootItem : FSExplorerFolderItem
    {
        public FSExplorerRootItem(DriveInfo di, int indentationLevel, bool isVirtualizationEnabled = false) :base(di.RootDirectory.FullName, null, indentationLevel, isVirtualizationEnabled)
        {
            string volName = string.Empty;
            try
            {
                // Example: an empty label on C:\ gives Local Disk (C:\). If reading the label
                // throws, the drive type name is used instead.
                volName = string.IsNullOrWhiteSpace(di.VolumeLabel) ? "Local Disk" : di.VolumeLabel;
            }
            catch (Exception)
            {
                volName = di.DriveType.ToString();
            }
            Name = volName + " (" + di.Name + ")";
        }

        public FSExplorerRootItem(string rootPath, int indentationLevel, bool isVirtualizationEnabled = false) : base(rootPath, null, indentationLevel, isVirtualizationEnabled)
        {

            // Longer paths keep the base name, which is their last segment.
            if (rootPath.Length <= 3)
                Name = rootPath;
        }

        public async Task CheckAndExpand()
        {
            // The fields are set directly, so UpdateParentTree, the size update and
            // CheckRulesAndRefresh all stay idle. The awaited call below does the listing and
            // checking.
            _isChecked = true;
            OnPropertyChanged("IsChecked");
            _isExpanded = true;
            OnPropertyChanged("IsExpanded");
            await InitChildrenAndSetIsCheckedState();
        }
    }
}
