using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using DotNetCommon.ViewModel.FileSystem;
using DotNetCommon.ViewModel.WavPlayer;
using Microsoft.Win32;


namespace DotNetCommon.Utils {
    /// <summary>
    /// The values are explicit, with AllDiscImages at 0 as the default.
    /// </summary>
    public enum ImagesType {
        /// <summary>
        /// Получить все диск-образы.
        /// </summary>
        AllDiscImages = 0,
        /// <summary>
        /// Все образы - монтируемых устройств
        /// </summary>
        AllMountDiscImages = 1,
        /// <summary>
        /// Все диск-образы за исключением аудио
        /// </summary>
        AllDiscImagesExcludeAudio = 2,
        /// <summary>
        /// Все диск-образы движка
        /// </summary>
        AllImgEngineImages = 3,
        /// <summary>
        /// Только аудио
        /// </summary>
        AudioOnly = 4,

		/// <summary>
		/// Образы и VHD
		/// </summary>
		AllImagesAndVhd = 5,

		/// <summary>
		/// Like AllImagesAndVhd, with iSCSI entries added.
		/// </summary>
		AllImagesAndVhdAndIscsi = 6,
        /// <summary>
        /// Только образы, имеющие доступ для записи и редактирования
        /// </summary>
        BurnEditAvailiableImages = 7,

        /// <summary>
        /// These three have no summary and keep the values 8 to 10.
        /// </summary>
        BootableImages = 8,
        DtImages = 9,
        VhdImages = 10
    }
}
