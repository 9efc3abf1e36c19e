/*
 * Two internal selection contracts, each pairing a current item with the collection it is chosen
 * from. One covers burn speeds, wrapped as ViewModelItem<TSpeed>. The other covers physical
 * devices and adds a refresh command.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.FileSystem;
using EngineLib;

namespace DotNetCommon.Interfaces {
    internal interface IBurnSpeedSelectionModel {
        bool IsSpeedEnabled { get; }
        ViewModelItem<TSpeed> CurrentSpeed { get; set; }
        ObservableCollection<ViewModelItem<TSpeed>> SpeedsCollection { get; }
    }

    internal interface IPhysicalDeviceSelectionModel {
        ICommand RefreshDevicesCommand { get; }
        ViewModelItemIPhysicalDevice CurrentPhysicalDevice { get; set; }
        ObservableCollection<ViewModelItemIPhysicalDevice> PhysicalDevices { get; }
    }
}
