using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using API = System.Runtime.InteropServices.API;

namespace WaveLib
{
	/// <summary>
	/// Handler that fills a sound buffer
	/// </summary>
	public delegate void BufferFillEventHandler(IntPtr data);

	/// <summary>
	/// Represents a wave out device
	/// </summary>
	public class WaveOutPlayer : IDisposable
	{
		/// <summary>
		/// Hidden window that receives MM_WOM_DONE, because the device is opened with
		/// CALLBACK_WINDOW. Completion handling runs on the thread that created this window.
		/// </summary>
		private class RWaveOutMsgWindow : Microsoft.WindowsCE.Forms.MessageWindow
		{
			public delegate void Callback(IntPtr wavhdr);
			
			private Callback mBufferDoneCallback;
			
			public void SetBufferDoneCallback(Callback cb)
			{
				mBufferDoneCallback = cb;
			}
			
			protected override void WndProc(ref Message m)
			{
				// LParam carries the pointer to the header the device has finished with.
				if(m.Msg==WaveNative.MM_WOM_DONE && mBufferDoneCallback!=null)
					mBufferDoneCallback(m.LParam);
				
				base.WndProc (ref m);
			}
		}
		
		private IntPtr m_WaveOut = IntPtr.Zero;
		private volatile bool m_Finished;
		private RWaveOutMsgWindow mWceMessageWindow;
		/// <summary>
		/// Headers not currently queued to the device. Every access locks its SyncRoot.
		/// </summary>
		public Queue mWaveHdrFreeQueue = new Queue();

		/// <summary>
		/// Gets how many WaveOut devices are available
		/// </summary>
		public static int DeviceCount
		{
			get{ return WaveNative.waveOutGetNumDevs(); }
		}
		
		/// <summary>
		/// Opens a WaveOut device
		/// </summary>
		/// <param name="format">PCM data format</param>
		public WaveOutPlayer(WaveFormat format)
		{
            all_cnt = 0;
            cnt_prev = 0;
			// The window is created before waveOutOpen because its Hwnd is passed as the callback
			// target.
			mWceMessageWindow = new RWaveOutMsgWindow();
			mWceMessageWindow.SetBufferDoneCallback(new RWaveOutMsgWindow.Callback(waveOutBufferDone));
			// Two headers of full_cnt bytes each, so at most two buffers are queued to the device
			// at once.
			hdr1 = allocWaveHdr( full_cnt);
			if( hdr1 == IntPtr.Zero )return;
			hdr2 = allocWaveHdr( full_cnt);
			if( hdr2 == IntPtr.Zero )return;
			mWaveHdrFreeQueue.Enqueue(hdr1);
			mWaveHdrFreeQueue.Enqueue(hdr2);
			// The result is stored for the caller to check rather than thrown.
			Result = WaveNative.waveOutOpen(ref m_WaveOut, WaveNative.WAVE_MAPPER, format, mWceMessageWindow.Hwnd, 0, WaveNative.CALLBACK_WINDOW);
			if ( Result != WaveNative.MMSYSERR_NOERROR ) 
			{
				return;
			}

			
			m_Finished = false;
		}
		
		/// <summary>
		/// Frees resources
		/// </summary>
		~WaveOutPlayer()
		{
			// A device that fails to close cannot be reported from the finalizer thread, and an
			// exception thrown there ends the process.
			try
			{
				Dispose();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Stops playing, and then resets the device context to 0 - you should dispose your buffers after calling this function.
		/// </summary>
		public void Stop()
		{
			// Set before the reset so AddNewData stops queuing. The reset returns queued headers
			// through MM_WOM_DONE, which refills the free queue and lowers all_cnt.
			m_Finished = true;
			if(m_WaveOut!=IntPtr.Zero)
				WaveOutHelper.Try(WaveNative.waveOutReset(m_WaveOut));
		}
		
		public void Restart()
		{
			// Discards the pending bytes by count only. Arr_prev is rebuilt on the next
			// AddNewData.
			cnt_prev = 0;
		}
		
		/// <summary>
		/// Headers written to the device and not yet returned. SoundManager polls this to know when
		/// playback has drained.
		/// </summary>
		public int all_cnt;

        public int tm_start;
        public byte[] Arr_prev;
        /// <summary>
        /// Number of valid bytes at the start of Arr_prev that are waiting for a free buffer.
        /// </summary>
        public int cnt_prev;

        /// <summary>
        /// Capacity of each wave buffer in bytes. At 16-bit mono, 128000 bytes is 64000 samples,
        /// which is 4 s at 16 kHz.
        /// </summary>
        public int full_cnt = 128000;
		
		/// <summary>
		/// Appends new data to the pending bytes and sends them to a free output buffer
		/// </summary>
		/// <param name="Arr">Source data</param>
		/// <param name="size">Block size in bytes</param>
        public unsafe void AddNewData(byte[] Arr, int size)
        {
            // Only whole blocks of size bytes are taken from Arr. Example: 1000 bytes with size
            // 256 gives n = 3, so 768 bytes are appended and 232 are dropped.
            if (m_Finished)
            {
                return;
            }
            int n = Arr.Length / size;
            if (n == 0) return;
            byte[] Arr1=null;
            // The pending bytes are copied out first, because Arr_prev is replaced by a larger
            // array below.
            if (cnt_prev > 0)
            {
                Arr1 = new byte[cnt_prev];
                fixed (byte* pArr1 = Arr1)
                {
                    fixed (byte* pArr_prev = Arr_prev)
                    {
                        IntPtr srcPtr = new IntPtr(pArr_prev);
                        System.Runtime.InteropServices.Marshal.Copy(srcPtr, Arr1, 0, cnt_prev);
                    }
                }
            }
            // Holds the old pending bytes followed by the new blocks. Example: 200 pending + 768
            // new = 968 bytes.
            Arr_prev = new byte[n * size + cnt_prev];
            if (cnt_prev > 0)
            {
                fixed (byte* pArr_prev = Arr_prev)
                {
                    fixed (byte* pArr = Arr1)
                    {
                        IntPtr srcPtr = new IntPtr(pArr);
                        System.Runtime.InteropServices.Marshal.Copy(srcPtr, Arr_prev, 0, cnt_prev);
                    }
                }
            }
            fixed (byte* pArr2 = Arr_prev)
            {
                fixed (byte* pArr = Arr)
                {
                    IntPtr srcPtr = new IntPtr(pArr);
                    System.Runtime.InteropServices.Marshal.Copy(srcPtr, Arr_prev, cnt_prev, n * size);
                }
            }
            cnt_prev += n * size;
            if (n*size+cnt_prev < size) return;
            IntPtr hdr = IntPtr.Zero;
            {
                // Checks the queue if there are any headers (placed there on the Done event)
                // it makes more sense replacing the Queue with something else if we want to support more buffers
                Object lockObj;
                lock (lockObj = mWaveHdrFreeQueue.SyncRoot)
                {
                    // When both buffers are with the device, the data stays pending and goes out
                    // on a later call.
                    if (mWaveHdrFreeQueue.Count == 0)
                    {
                        return;
                    }
                    hdr = (IntPtr)mWaveHdrFreeQueue.Dequeue();
                }
                int cnt;
                cnt = cnt_prev;
                // At most one buffer's worth per call. Example: 130000 pending sends 128000 and
                // keeps 2000.
                if (cnt > full_cnt) cnt = full_cnt;
                cnt_prev -= cnt;
                uint* iPtr;
                iPtr = (uint*)(hdr.ToPointer());
                *(uint*)((IntPtr*)iPtr + 1) = (uint)cnt;
                byte* bPtr;
                // The first field is lpData, pointer-sized, which allocWaveHdr points 32 bytes past
                // the header; dwBufferLength follows it.
                bPtr = (byte*)(*(IntPtr*)iPtr).ToPointer();
                for (int j = 0; j < cnt; j++)
                {
                    *bPtr++ = Arr_prev[j];
                }
                // Counted before the write and undone below if the write fails.
                all_cnt++;
                // Prepares the header
                Prepare(hdr);
                // writes the buffer
                if (!Play(hdr))
                {
                    // On a failed write the header goes back to the free queue. Its bytes were
                    // already taken from cnt_prev, so that audio is dropped.
                    lock (lockObj = mWaveHdrFreeQueue.SyncRoot)
                    {
                        UnPrepare(hdr);
                        mWaveHdrFreeQueue.Enqueue(hdr);
                    }
                    all_cnt--;
                }
                // The unsent tail is moved to a new array so pending bytes always start at index
                // 0.
                if (cnt_prev > 0)
                {
                    Arr1 = new byte[cnt_prev];
                    fixed (byte* pArr1 = Arr1)
                    {
                        fixed (byte* pArr_prev = &Arr_prev[cnt])
                        {
                            IntPtr srcPtr = new IntPtr(pArr_prev);
                            System.Runtime.InteropServices.Marshal.Copy(srcPtr, Arr1, 0, cnt_prev);
                        }
                    }
                    Arr_prev = new byte[cnt_prev];
                    fixed (byte* pArr_prev = Arr_prev)
                    {
                        fixed (byte* pArr = Arr1)
                        {
                            IntPtr srcPtr = new IntPtr(pArr);
                            System.Runtime.InteropServices.Marshal.Copy(srcPtr, Arr_prev, 0, cnt_prev);
                        }
                    }
                }
            }
        }
		
		/// <summary>
		/// Frees resources associated with this WaveOut device
		/// </summary>
		public void Dispose()
		{
			try
			{
				// The device is closed before the header memory is released.
				if(m_WaveOut!=IntPtr.Zero)
				{
					Stop();
					WaveOutHelper.Try(WaveNative.waveOutClose(m_WaveOut));
				}

				FreeBuffers();

				if(mWceMessageWindow!=null)
					mWceMessageWindow.Dispose();
			}
			finally
			{
				// Cleared in finally so a second Dispose, including the one from the finalizer,
				// does not close again.
				m_WaveOut = IntPtr.Zero;
				mWceMessageWindow = null;
			}
		}

		/// <summary>
		/// Frees both headers, whether or not they are in the free queue at this moment.
		/// </summary>
		private void FreeBuffers()
		{
			Object lockObj;
			lock(lockObj = mWaveHdrFreeQueue.SyncRoot)
			{
				mWaveHdrFreeQueue.Clear();
				freeWaveHdr(hdr1);
				freeWaveHdr(hdr2);
				hdr1 = IntPtr.Zero;
				hdr2 = IntPtr.Zero;
			}
		}

		private void waveOutBufferDone(IntPtr wavhdr)
		{
			Object lockObj;
			lock(lockObj = mWaveHdrFreeQueue.SyncRoot)
			{
				// Unprepared before being queued so AddNewData can prepare the header again.
				UnPrepare(wavhdr);
				mWaveHdrFreeQueue.Enqueue(wavhdr);
			}
			all_cnt--;
		}
		
		public void Prepare(IntPtr hdr)
		{
			if (m_WaveOut!=IntPtr.Zero) 
				WaveOutHelper.Try(WaveNative.waveOutPrepareHeader( m_WaveOut, hdr, WaveNative.SizeofWAVEHDR));
		}

		public void UnPrepare(IntPtr hdr)
		{
			if (m_WaveOut!=IntPtr.Zero) 
				WaveNative.waveOutUnprepareHeader( m_WaveOut, hdr, WaveNative.SizeofWAVEHDR);
		}

		/// <summary>
		/// Returns false instead of throwing so the caller can recycle the header.
		/// </summary>
		public bool Play(IntPtr hdr)
		{
			int Result = WaveNative.waveOutWrite( m_WaveOut, hdr, WaveNative.SizeofWAVEHDR);
		
			bool bool_ = Result == WaveNative.MMSYSERR_NOERROR;			
			return bool_;
		}

		/// <summary>
		/// One block holds the 32-byte header followed by size data bytes, rounded up to whole
		/// pages. Example: 128000 + 32 with 4096-byte pages gives 32 pages = 131072 bytes. Returns
		/// IntPtr.Zero if the allocation fails.
		/// </summary>
		public unsafe IntPtr allocWaveHdr(int size)
		{
            API.APIsStructs.SYSTEMINFO info = new API.APIsStructs.SYSTEMINFO();
            API.APIsUser32.GetSystemInfo(ref info);
            uint strSize = (uint)(((32 + size) + (long)info.dwPageSize - 1) / (long)info.dwPageSize) * info.dwPageSize;
            IntPtr Buf_ = API.APIsUser32.LocalAlloc(0, strSize);
            if (Buf_ == IntPtr.Zero) return Buf_;
            uint* iPtr;
            iPtr = (uint*)Buf_.ToPointer();
            *(IntPtr*)iPtr = Buf_ + 32; iPtr += IntPtr.Size / 4;//lpData, pointer-sized so it holds on 64-bit
            *iPtr = (uint)size; iPtr++;//dwBufferLength
            *iPtr = 0; iPtr++;//dwBytesRecorded
            *iPtr = 0; iPtr++;//dwUser
            *iPtr = 0; iPtr++;//dwFlags
            *iPtr = 0; iPtr++;//dwLoops
            *iPtr = 0; iPtr++;//lpNext
            *iPtr = 0; iPtr++;//reserved
            // no callback, no next buffer
			return Buf_;
        }

        private void freeWaveHdr(IntPtr hdr)
        {
            if( hdr!=IntPtr.Zero)API.APIsUser32.LocalFree(hdr);
        }

        public int Result;
        IntPtr hdr1, hdr2;
	}
	
	/// <summary>
	/// Used to create WAVEHDR data, that is permanently fixed in memory.
	/// </summary>
	public struct WAVEHDR : IDisposable
	{
		public IntPtr		lpData;					// pointer to locked data block 
		public uint		dwBufferLength;			// length of data buffer 
		public uint		dwBytesRecorded;		// used for input only 
		public uint		dwUser;					// for client's use 
		public uint		dwFlags;				// assorted flags (see defines) 
		public uint		dwLoops;				// loop control counter 
		public IntPtr		lpNext;					// reserved for driver 
		public uint		reserved;				// reserved for driver

		/// <summary>
		/// Allocates bufferLength bytes with LocalAlloc and zero-fills them one byte at a time.
		/// </summary>
		public WAVEHDR(uint bufferLength)
		{
			lpData = API.APIsUser32.LocalAlloc(0, bufferLength);
			dwBufferLength = bufferLength;
			dwBytesRecorded = 0;
			dwUser = 0;
			dwFlags = 0;
			dwLoops = 0;
			lpNext = IntPtr.Zero;
			reserved = 0;
			
			// clear memory
			for(long i=0; i<bufferLength; i++)
				Marshal.WriteByte(lpData, (int)i, 0);
		}

		public void Dispose()
		{
			// Frees only the data buffer. Copies of this struct share lpData, so only one copy
			// should be disposed.
			if(lpData!=IntPtr.Zero)API.APIsUser32.LocalFree(lpData);
		}
	}}
