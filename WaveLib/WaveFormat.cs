using System;
using System.Runtime.InteropServices;

namespace WaveLib
{
	/// <summary>
	/// WAVEFORMATEX: the PCM format a wave device is opened with. A class, so waveOutOpen receives
	/// it by pointer.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public class WaveFormat
	{
		public short wFormatTag;
		public short nChannels;
		public int nSamplesPerSec;
		public int nAvgBytesPerSec;
		public short nBlockAlign;
		public short wBitsPerSample;
		public short cbSize;

		public WaveFormat(int rate, int bits, int channels)
		{
			wFormatTag = (short)WaveFormats.Pcm;
			nChannels = (short)channels;
			nSamplesPerSec = rate;
			wBitsPerSample = (short)bits;
			cbSize = 0;
			// One block holds one sample of every channel.
			nBlockAlign = (short)(channels * (bits / 8));
			nAvgBytesPerSec = nSamplesPerSec * nBlockAlign;
		}
	}
}
