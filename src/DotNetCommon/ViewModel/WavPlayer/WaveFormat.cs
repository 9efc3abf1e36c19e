using System.Runtime.InteropServices;

namespace DotNetCommon.ViewModel.WavPlayer {
    /// <summary>
    /// A WAVEFORMATEX for PCM samples, laid out as winmm reads it. Block align and byte rate are
    /// worked out from the three constructor values, so 44100 Hz, 16 bits and 2 channels give 4
    /// bytes a frame and 176400 bytes a second. Packed without padding, as winmm declares it, so
    /// it is 18 bytes long.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class WaveFormat {
        private short wFormatTag;
        private short nChannels;
        private int nSamplesPerSec;
        private int nAvgBytesPerSec;
        private short nBlockAlign;
        private short wBitsPerSample;
        private short cbSize;

        public WaveFormat(int rate, int bits, int channels) {
            wFormatTag = (short)WaveFormats.Pcm;
            nChannels = (short)channels;
            nSamplesPerSec = rate;
            wBitsPerSample = (short)bits;
            cbSize = 0;
            nBlockAlign = (short)(channels * (bits / 8));
            nAvgBytesPerSec = nSamplesPerSec * nBlockAlign;
        }
    }
}
