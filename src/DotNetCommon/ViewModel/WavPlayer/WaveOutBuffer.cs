using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DotNetCommon.ViewModel.WavPlayer {
    /// <summary>
    /// One prepared waveOut buffer. Play queues it on the device; WaitFor blocks until the device
    /// has played it, which WaveOutProc reports. A new buffer counts as played, so it can be
    /// filled at once.
    /// </summary>
    public class WaveOutBuffer : IDisposable {
        private readonly IntPtr _waveOut;
        private readonly IntPtr _header;
        private readonly int _headerSize;
        private readonly ManualResetEvent _played = new ManualResetEvent(true);
        /// <summary>
        /// Stored in the header's dwUser, so the device callback can find this buffer again.
        /// </summary>
        private GCHandle _self;

        internal WaveOutBuffer(IntPtr waveOut, int size) {
            _waveOut = waveOut;
            Size = size;
            Data = Marshal.AllocHGlobal(size);
            _self = GCHandle.Alloc(this);

            var header = new WaveNative.WaveHdr {
                lpData = Data,
                dwBufferLength = size,
                dwUser = GCHandle.ToIntPtr(_self)
            };
            _headerSize = Marshal.SizeOf(typeof(WaveNative.WaveHdr));
            _header = Marshal.AllocHGlobal(_headerSize);
            Marshal.StructureToPtr(header, _header, false);
            WaveNative.waveOutPrepareHeader(_waveOut, _header, _headerSize);
        }

        /// <summary>
        /// Native memory of Size bytes that the fill callback writes the samples into.
        /// </summary>
        internal IntPtr Data { get; private set; }

        internal int Size { get; private set; }

        /// <summary>
        /// The device callback given to waveOutOpen. On WOM_DONE it marks the finished buffer as
        /// played; every other message is ignored.
        /// </summary>
        public static void WaveOutProc(IntPtr hWaveOut, int uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2) {
            if (uMsg != WaveNative.WOM_DONE)
                return;
            var header = (WaveNative.WaveHdr)Marshal.PtrToStructure(dwParam1, typeof(WaveNative.WaveHdr));
            var buffer = (WaveOutBuffer)GCHandle.FromIntPtr(header.dwUser).Target;
            buffer._played.Set();
        }

        /// <summary>
        /// Queues the buffer on the device. If the device refuses it, it counts as played, so no
        /// one waits for it.
        /// </summary>
        internal void Play() {
            _played.Reset();
            if (WaveNative.waveOutWrite(_waveOut, _header, _headerSize) != MMRESULT.MMSYSERR_NOERROR)
                _played.Set();
        }

        internal void WaitFor() {
            _played.WaitOne();
        }

        /// <summary>
        /// Only valid once the device has handed the buffer back (played or reset); the header is
        /// unprepared and all native memory freed.
        /// </summary>
        public void Dispose() {
            WaveNative.waveOutUnprepareHeader(_waveOut, _header, _headerSize);
            Marshal.FreeHGlobal(_header);
            Marshal.FreeHGlobal(Data);
            _self.Free();
            _played.Close();
        }
    }
}
