/*
 * Four option groups for project settings. Each pairs its editable values with a read-only enabled
 * flag or state, so views can bind edits and availability separately.
 */
using DotNetCommon.Enums;
using DotNetCommon.ViewModel.Base;
using EngineLib;

namespace DotNetCommon.Interfaces {
    public interface IBootableControls {
        bool IsBootable { get; }
        string LoadSegment { get; set; }
        /// <summary>
        /// The load segment is text, while the sector count is a uint.
        /// </summary>
        uint SectorsCount { get; set; }
        System.Collections.Generic.List<ViewModelItem<TEmulationType>> EmulationTypesCollection { get; }
        ViewModelItem<TEmulationType> CurrentEmulationType { get; set; }
    }

    public interface ISizeSelectionControls {
        bool IsSizeSelectionEnabled { get; }
        SizeMeasurement SizeMeasurement { get; set; }
        uint Size { get; set; }
    }

    public interface IClearSectorsControls {
        bool IsClearSectorsChecked { get; set; }
        bool IsClearSectorsEnabled { get; }
        /// <summary>
        /// The start and end sectors are independent uints; no ordering between them is stated
        /// here.
        /// </summary>
        uint StartSector { get; set; }
        uint EndSector { get; set; }
    }

    public interface ISplitFileControls {
        bool IsSplitFileChecked { get; set; }
        bool IsSplitFileEnabled { get; }
        uint SplitSize { get; }
    }
}
