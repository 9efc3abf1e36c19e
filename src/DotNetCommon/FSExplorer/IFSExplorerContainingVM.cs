/*
 * Lets code read or replace a view model's FSExplorerTransportForVM through one read-write
 * property.
 */
using System.Windows.Controls;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.FileSystem;
using DotNetCommon.Enums;

namespace DotNetCommon.FSExplorer {
    public interface IFSExplorerContainingVM{
        FSExplorerTransportForVM FSExplorerTransportForVM { get; set; }
    }
}
