/*
 * Types for waveform audio playback: a buffer fill callback, format tags and multimedia result
 * codes.
 */
using System;
using System.Windows.Threading;

namespace DotNetCommon.ViewModel.WavPlayer {
    #region Delegates

    /// <summary>
    /// Receives an unmanaged pointer and a size to fill.
    /// </summary>
    public delegate void BufferFillEventHandler(IntPtr data, int size);

    #endregion

    /// <summary>
    /// These match the wave format tags for integer PCM and IEEE float samples.
    /// </summary>
    public enum WaveFormats {
        Pcm   = 1,
        Float = 3
    }

    public enum MMRESULT : int {
        MMSYSERR_NOERROR = 0,
        MMSYSERR_ERROR = 1,
        MMSYSERR_BADDEVICEID = 2,
        MMSYSERR_NOTENABLED = 3,
        MMSYSERR_ALLOCATED = 4,
        MMSYSERR_INVALHANDLE = 5,
        MMSYSERR_NODRIVER = 6,
        MMSYSERR_NOMEM = 7,
        MMSYSERR_NOTSUPPORTED = 8,
        MMSYSERR_BADERRNUM = 9,
        MMSYSERR_INVALFLAG = 10,
        MMSYSERR_INVALPARAM = 11,
        MMSYSERR_HANDLEBUSY = 12,
        MMSYSERR_INVALIDALIAS = 13,
        MMSYSERR_BADDB = 14,
        MMSYSERR_KEYNOTFOUND = 15,
        MMSYSERR_READERROR = 16,
        MMSYSERR_WRITEERROR = 17,
        MMSYSERR_DELETEERROR = 18,
        MMSYSERR_VALNOTFOUND = 19,
        MMSYSERR_NODRIVERCB = 20,
        /// <summary>
        /// Wave errors start at 32, separate from the general codes 0 to 20.
        /// </summary>
        WAVERR_BADFORMAT = 32,
        WAVERR_STILLPLAYING = 33,
        WAVERR_UNPREPARED = 34
    }

}
