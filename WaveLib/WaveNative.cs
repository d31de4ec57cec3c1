using System;
using System.Runtime.InteropServices;

namespace WaveLib
{
	// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/multimed/htm/_win32_win32_waveform_constants.asp

	/// <summary>
	/// Managed wrapper class for coredll.dll
	/// 
	/// Additional info avaible on http://msdn.microsoft.com/library/en-us/multimed/htm/_win32_wave_reference_functions_list.asp
	/// </summary>
	internal class WaveNative
	{
		// Use this instead of WAVEHDR as it allows us to marshal more efficiently :)
		public struct WaveHdr1
		{
			/// <summary>
			/// The field order follows the native WAVEHDR. With 4-byte pointers the struct is 32
			/// bytes, equal to SizeofWAVEHDR.
			/// </summary>
			public IntPtr lpData;
			public int dwBufferLength;
			public int dwBytesRecorded;
			public IntPtr dwUser;
			public int dwFlags;
			public int dwLoops;
			public IntPtr lpNext;
			public int reserved;
		}
		/// <summary>
		/// Signature for a CALLBACK_FUNCTION callback passed to waveInOpen. The delegate instance
		/// must stay referenced while the device is open, or the collector may reclaim it.
		/// </summary>
		public delegate void WaveDelegate(IntPtr hdrvr,
			int uMsg,
			int dwUser,
			ref WaveHdr1 wavhdr,
			int dwParam2);

		/// <summary>
		/// MMRESULT codes returned by the wave functions. Only 0 means success, and
		/// WaveOutHelper.Try throws on any other value.
		/// </summary>
		public const int MMSYSERR_NOERROR			= 0;                    /* no error */
		public const int MMSYSERR_BASE				= 0;
        public const int MMSYSERR_ERROR				= 1;                    /* unspecified error */ 
        public const int MMSYSERR_BADDEVICEID		= 2;                    /* device ID out of range */ 
        public const int MMSYSERR_NOTENABLED		= 3;                    /* driver failed enable */ 
        public const int MMSYSERR_ALLOCATED			= 4;                    /* device already allocated */ 
        public const int MMSYSERR_INVALHANDLE		= 5;                    /* device handle is invalid */ 
        public const int MMSYSERR_NODRIVER			= 6;                    /* no device driver present */ 
        public const int MMSYSERR_NOMEM				= 7;                    /* memory allocation error */ 
        public const int MMSYSERR_NOTSUPPORTED		= 8;                    /* function isn't supported */ 
        public const int MMSYSERR_BADERRNUM			= 9;                    /* error value out of range */ 
        public const int MMSYSERR_INVALFLAG			= 10;                   /* invalid flag passed */ 
        public const int MMSYSERR_INVALPARAM		= 11;                   /* invalid parameter passed */ 
        public const int MMSYSERR_HANDLEBUSY		= 12;					/* handle being used */
																			/* simultaneously on another */
																			/* thread (eg callback) */
        public const int MMSYSERR_INVALIDALIAS		= 13;                   /* specified alias not found */ 
        public const int MMSYSERR_BADDB				= 14;                   /* bad registry database */ 
        public const int MMSYSERR_KEYNOTFOUND		= 15;                   /* registry key not found */ 
        public const int MMSYSERR_READERROR			= 16;                   /* registry read error */ 
        public const int MMSYSERR_WRITEERROR		= 17;                   /* registry write error */ 
        public const int MMSYSERR_DELETEERROR		= 18;                   /* registry delete error */ 
        public const int MMSYSERR_VALNOTFOUND		= 19;                   /* registry value not found */ 
        public const int MMSYSERR_NODRIVERCB		= 20;                   /* driver does not call DriverCallback */ 
        /// <summary>
        /// Equals the highest defined code, so the defined errors span 1 to 20.
        /// </summary>
        public const int MMSYSERR_LASTERROR			= 20;                   /* last error in range */
#region WaveOut
		// callback stuff
		public const int MM_WOM_OPEN      = 0x3BB;
		public const int MM_WOM_CLOSE     = 0x3BC;
		/// <summary>
		/// Sent to the callback window when the device returns a header. lParam is that header's
		/// pointer, which RWaveOutMsgWindow forwards.
		/// </summary>
		public const int MM_WOM_DONE      = 0x3BD;
		
		public const int MM_WIM_OPEN      = 0x3BE;
		public const int MM_WIM_CLOSE     = 0x3BF;
		public const int MM_WIM_DATA      = 0x3C0;

		// flags for dwFlags param of waveOutOpen() and waveInOpen()
		public const int CALLBACK_TYPEMASK    = 0x00070000;    /* callback type mask */
		public const int CALLBACK_NULL        = 0x00000000;    /* no callback */
		public const int CALLBACK_WINDOW      = 0x00010000;    /* dwCallback is a HWND */
		public const int CALLBACK_TASK        = 0x00020000;    /* dwCallback is a HTASK */
		public const int CALLBACK_FUNCTION    = 0x00030000;    /* dwCallback is a FARPROC */
		/// <summary>
		/// Shares the value of CALLBACK_TASK, so in this mode dwCallback is a thread ID.
		/// </summary>
		public const int CALLBACK_THREAD      = (CALLBACK_TASK);/* thread ID replaces 16 bit task */
		public const int CALLBACK_EVENT       = 0x00050000;    /* dwCallback is an EVENT Handle */


		// wavehdr_tag
		public const int TIME_MS          = 0x0001;  /* time in milliseconds */
		public const int TIME_SAMPLES     = 0x0002;  /* number of wave samples */
		public const int TIME_BYTES       = 0x0004;  /* current byte offset */

		// wave out's
		public const int WAVE_FORMAT_QUERY       = 1;
		public const int WAVE_ALLOWSYNC          = 2;
		public const int WAVE_MAPPED             = 4;
		public const int WAVE_FORMAT_DIRECT      = 8;
		/// <summary>
		/// 1 | 8 = 9.
		/// </summary>
		public const int WAVE_FORMAT_DIRECT_QUERY= (WAVE_FORMAT_QUERY | WAVE_FORMAT_DIRECT);

		/// <summary>
		/// Passed as uSize to the header functions. It must match the 32-byte layout built by
		/// allocWaveHdr.
		/// </summary>
		public const uint SizeofWAVEHDR = 32;
		/// <summary>
		/// Lets the system choose an output device that accepts the format.
		/// </summary>
		public const int WAVE_MAPPER = -1;
		private const string mmdll = "coreDll.dll";
		/// <summary>
		/// All entry points come from coreDll.dll. None take string arguments, so CharSet has no
		/// effect.
		/// </summary>
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutGetNumDevs();

		// Prepare data for playback
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutPrepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, uint uSize);

		// cleanup prepared data
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutUnprepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, uint uSize);

		// write data - non blocking
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutWrite(IntPtr hWaveOut, IntPtr lpWaveOutHdr, uint uSize);

		// open a audio out device channel
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutOpen(ref IntPtr hWaveOut, int uDeviceID,
			WaveFormat lpFormat, IntPtr dwCallback, uint dwInstance, uint dwFlags);

		/// <summary>
		/// Stops output and marks every queued header done, returning each to the callback. This is
		/// what lets all_cnt reach zero after Stop.
		/// </summary>
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutReset(IntPtr hWaveOut);

		/// <summary>
		/// Close fails while headers are still queued, so the device is reset or drained first.
		/// </summary>
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutClose(IntPtr hWaveOut);

		// pause playback    
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutPause(IntPtr hWaveOut);

		// resume playback    
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutRestart(IntPtr hWaveOut);

		// Gets the current position
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutGetPosition(IntPtr hWaveOut, out int lpInfo, int uSize);

		// Sets the volume
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutSetVolume(IntPtr hWaveOut, int dwVolume);

		// Gets the volume
		[DllImport(mmdll, CharSet = CharSet.Auto)]
		public static extern int waveOutGetVolume(IntPtr hWaveOut, out int dwVolume);
#endregion		

#region WaveIn
		[DllImport("coreDll.dll")]
		public static extern int waveInGetNumDevs();

		/// <summary>
		/// cbwh is the header size in bytes.
		/// </summary>
		[DllImport("coreDll.dll")]
		public static extern int waveInAddBuffer(IntPtr hwi, ref WaveHdr1 pwh, int cbwh);

		[DllImport("coreDll.dll")]
		public static extern int waveInClose(IntPtr hwi);

		// This is CALLBACK_FUNCTION friendly
		[DllImport("coreDll.dll")]
		public static extern int waveInOpen(out IntPtr phwi,int uDeviceID,WaveFormat lpFormat,
			WaveDelegate dwCallback, int dwInstance, int dwFlags);

		[DllImport("coreDll.dll")]
		public static extern int waveInPrepareHeader(IntPtr hWaveIn, ref WaveHdr1 lpWaveInHdr, int uSize);

		[DllImport("coreDll.dll")]
		public static extern int waveInUnprepareHeader(IntPtr hWaveIn, ref WaveHdr1 lpWaveInHdr, int uSize);

		[DllImport("coreDll.dll")]
		public static extern int waveInReset(IntPtr hwi);

		/// <summary>
		/// Recording fills only buffers already added with waveInAddBuffer.
		/// </summary>
		[DllImport("coreDll.dll")]
		public static extern int waveInStart(IntPtr hwi);

		[DllImport("coreDll.dll")]
		public static extern int waveInStop(IntPtr hwi);
#endregion
	}
}
