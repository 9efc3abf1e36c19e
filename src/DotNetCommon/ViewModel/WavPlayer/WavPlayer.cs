using System;
using System.Threading;

namespace DotNetCommon.ViewModel.WavPlayer {
    /// <summary>
    /// Streams PCM audio to a waveOut device. A background thread keeps bufferCount buffers of
    /// bufferSize bytes queued, asking the fill callback for each one before it is queued. The
    /// thread owns the device and closes it when playback ends.
    /// </summary>
    public class WavPlayer : IDisposable {
        private readonly object _sync = new object();
        private readonly BufferFillEventHandler _fillProc;
        private readonly WaveOutBuffer[] _buffers;
        private IntPtr _waveOut;
        /// <summary>
        /// Set by Dispose: nothing more is queued and what is queued is dropped.
        /// </summary>
        private volatile bool _stopped;
        /// <summary>
        /// Set by TrackFinished: nothing more is filled, but what is queued still plays.
        /// </summary>
        private volatile bool _trackFinished;

        /// <summary>
        /// Opens the device and starts playing at once. device is a waveOut device id, -1 for the
        /// wave mapper. bufferProc must stay referenced by the caller for as long as any player
        /// lives, because the driver calls it through a native pointer.
        /// </summary>
        public WavPlayer(IntPtr device, WaveFormat format, int bufferSize, int bufferCount, WaveNative.WaveCallback bufferProc, BufferFillEventHandler fillProc) {
            _fillProc = fillProc;
            MMRESULT result = WaveNative.waveOutOpen(out _waveOut, device, format, bufferProc, IntPtr.Zero, WaveNative.CALLBACK_FUNCTION);
            if (result != MMRESULT.MMSYSERR_NOERROR)
                throw new InvalidOperationException("waveOutOpen failed: " + result);

            _buffers = new WaveOutBuffer[bufferCount];
            for (int i = 0; i < bufferCount; i++)
                _buffers[i] = new WaveOutBuffer(_waveOut, bufferSize);

            var thread = new Thread(ThreadProc) { IsBackground = true, Name = "WavPlayer" };
            thread.Start();
        }

        /// <summary>
        /// Called by the fill callback when the track has no more data. The buffer being filled
        /// and those already queued still play; then the device is closed.
        /// </summary>
        public void TrackFinished() {
            _trackFinished = true;
        }

        /// <summary>
        /// Stops playback at once. It does not wait for the playing thread, because the fill
        /// callback may be waiting on the caller's (UI) thread; the thread closes the device itself.
        /// Calling it again does nothing.
        /// </summary>
        public void Dispose() {
            lock (_sync) {
                if (_stopped)
                    return;
                _stopped = true;
                // Hands every queued buffer back, which wakes the thread if it is waiting on one.
                if (_waveOut != IntPtr.Zero)
                    WaveNative.waveOutReset(_waveOut);
            }
        }

        /// <summary>
        /// Fills and queues the buffers in turn, each one as soon as the device has played it.
        /// </summary>
        private void ThreadProc() {
            int index = 0;
            while (!_stopped && !_trackFinished) {
                WaveOutBuffer buffer = _buffers[index];
                buffer.WaitFor();
                if (_stopped)
                    break;
                _fillProc(buffer.Data, buffer.Size);
                if (_stopped)
                    break;
                buffer.Play();
                index = (index + 1) % _buffers.Length;
            }

            // After TrackFinished this lets the queued sound play out; after Dispose the reset has
            // already handed the buffers back.
            foreach (WaveOutBuffer buffer in _buffers)
                buffer.WaitFor();

            lock (_sync) {
                WaveNative.waveOutReset(_waveOut);
                foreach (WaveOutBuffer buffer in _buffers)
                    buffer.Dispose();
                WaveNative.waveOutClose(_waveOut);
                _waveOut = IntPtr.Zero;
            }
        }
    }
}
