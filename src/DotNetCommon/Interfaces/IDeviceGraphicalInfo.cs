/*
 * Describes a bindable disc space panel. It extends INotifyPropertyChanged so that views can
 * observe changes. It exposes one Visibility for each fill and legend part, ready-formatted
 * strings, space amounts as long, percentages as double, and a refresh method.
 */
using System.Windows;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.FileSystem;
using EngineLib;

namespace DotNetCommon.Interfaces {
    public interface IDeviceGraphicalInfo : System.ComponentModel.INotifyPropertyChanged {
        Visibility VisibilityFinalized { get; }
        Visibility VisibilityNoDeviceFill { get; }
        Visibility VisibilityCustomDeviceFill { get; }
        Visibility VisibilityEmptyDeviceFill { get; }
        Visibility VisibilityUsedSpaceFill { get; }
        Visibility VisibilityPlannedSpaceFill { get; }
        Visibility VisibilityExceededSpaceFill { get; }
        Visibility VisibilityLegend { get; }
        Visibility VisibilityFreeSpaceLegend { get; }
        Visibility VisibilityUsedSpaceLegend { get; }
        Visibility VisibilityPlannedSpaceLegend { get; }
        Visibility VisibilityExceededSpaceLegend { get; }

        string MediaTypeStr { get; }
        string MediaSizeStr { get; }
        string FileSystemStr { get; }
        string AvailableSpaceStr { get; }
        string PlannedSpaceStr { get; }
        string ExceededSpaceStr { get; }
        string UsedSpaceStr { get; }
        string DT10YouAreUsingSpaceStr { get; }
        /// <summary>
        /// The only status input: it takes a DiscInfoPanelStatus, while every Visibility member
        /// here is read-only.
        /// </summary>
        DiscInfoPanelStatus InfoPanelStatus { get; set; }
        long MaxSpace { get; }
        /// <summary>
        /// FreeSpace, UsedSpace and PlannedSpace are settable, while MaxSpace, AvailableSpace and
        /// ExceededSpace can only be read.
        /// </summary>
        long FreeSpace { get; set; }
        long AvailableSpace { get; }
        long UsedSpace { get; set; }
        long PlannedSpace { get; set; }
        long ExceededSpace { get; }
        double UsedSpacePercentage { get; }
        double PlannedSpacePercentage { get; }  
        
        /// <summary>
        /// Takes no arguments and returns nothing, so its results show up only through the
        /// properties.
        /// </summary>
        void RefreshDeviceGraphicalInfo();
    }
}
