/*
 * Drives an FT2232H-type USB bridge through the ftd2xx driver. It opens and configures the
 * channel, loads a configuration bit file into an attached chip, and bit-bangs I2C on the low port
 * byte to read and write registers and EEPROM bytes. Nearly every operation follows the same path:
 * it queues MPSSE command bytes into FT_Out_Buffer with AddToBuffer, sends them with Write and
 * resets OutIndex to 0. It then polls FT_GetStatus until reply bytes appear and pulls them into
 * FT_In_Buffer with Get_FT_In_Buffer. Status and FTDI_Error persist between calls, and each I2C
 * transaction returns at once while either shows an earlier failure. Saved_Port_Value carries the
 * current line levels from Set_Start through the byte routines to Set_Stop, so within a
 * transaction they must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using System.Threading;
using System.IO;

using CommonData;
using API = System.Runtime.InteropServices.API;

namespace FTDI_Device
{
	///<summary>
	///	Класс работы с микросхемой FT2232H-56Q
	///</summary>
	///	<remarks> представляет DLL интерфейс библиотеки ftd2xx.h</remarks>

	public class FT_Device
	{
		#region FTDI_Read/Write

		//Значение порта при включении питая FT2232H

		private const int	SCL_On_Val = 1;
		/// <summary>
		/// Each constant is one bit of the low port byte, from bit 0 (SCL_On_Val, 1) up to bit 7
		/// (Reset_On_Val, 128). The _On_Val set gives the level written, and the _Direct set gives
		/// the matching direction bit, where 1 makes the line an output.
		/// </summary>
		private const int	SDA_OUT_On_Val = 2;
		private const int	SDA_IN_On_Val = 4;
		private const int	NSTATUS_On_Val = 8;
		private const int	CONF_DONE_On_Val = 16;
		private const int	FPGA_On_Val = 32;
		private const int	Power_On_Val = 64;
		private const int	Reset_On_Val = 128;

		//Направление линий порта при включении питая FT2232H

		private const int	SCL_Direct = 1;
		private const int	SDA_OUT_Direct = 2;
		private const int	SDA_IN_Direct = 4;
		private const int	NSTATUS_Direct = 8;
		private const int	CONF_DONE_Direct = 16;
		private const int	FPGA_Direct = 32;
		private const int	Power_Direct = 64;
		private const int	Reset_Direct = 128;
		/// <summary>
		/// 32 | 64 | 128 = 224 (0xE0) keeps the FPGA, power and reset lines driven. The I2C
		/// routines OR in SCL_Direct and SDA_OUT_Direct to get 227 (0xE3), or leave SDA_OUT_Direct
		/// out to release SDA while the device drives it.
		/// </summary>
		private const int Power_FPGA_Direct = FPGA_Direct | Power_Direct | Reset_Direct;

		//Сброс порта
		private const int Reset_Off_Val = 127;

		// Установки времени ответа FTDI
		private const int wrTimeOuts = 100;
		/// <summary>
		/// Read and write timeouts in milliseconds, passed to FT_SetTimeouts by Open, Load and
		/// ResetSetTimeOuts.
		/// </summary>
		private const int rdTimeOuts = 100;
		/// <summary>
		/// Limit in milliseconds for the polling loops timed with Environment.TickCount; passing it
		/// sets FTDI_Error and breaks out of the loop.
		/// </summary>
		private const int WaitTimeOuts = 5000;

		#region I2C_Write/Read

		// Имя системного устройства USB
		private string	pvSerialNo;

		private string	pvDescription;

		/// <summary>
		/// Device index passed to FT_Open by both Open and Load.
		/// </summary>
		private int		pvIndex;

		// Логический номер устройства (берется в системном реестрефе)
		public uint		pvHandle;

		// Код статуса API FTDI
		private uint	Status;

		// Аварийный статус зависание или переполнение в процессе обмена с FTDI
		public bool FTDI_Error;

		// Переменные состояния буфера обмена FTDI
		public uint EventDWord, RxBytes, TxBytes;

		/// <summary>
		/// Count from the last FT_Read in Read(byte[], int); Sync_To_MPSSE also uses it as a bound
		/// when scanning a reply for the echo pair.
		/// </summary>
		private int BytesReturned;
		/// <summary>
		/// Running total in the three-argument Write, and the count reported by the single FT_Write
		/// in the two-argument Write.
		/// </summary>
		private int BytesWritten;

		//Входной буфер приема FTDI
		private byte[] FT_In_Buffer;
		// Размер буфера FTDI
		private uint FT_In_Buffer_Len;

		// Выходной буфер для передачи в FTDI
		private byte[] FT_Out_Buffer;

		// Размер выходного буфера передачи в FTDI
		private uint FT_Out_Buffer_Len;

		// Буфер для для работы с данными в процессе обмена через FTDI
		private byte[] PageData;

		// Входной, выходной буфер для работы в интерфейсе I2C
		private byte[] I2C_In_Buffer;
		private byte[] I2C_Out_Buffer;

		// Индекс выходного буфера передачи в FTDI
		private int OutIndex;
		/// <summary>
		/// Last low-port level set by CmdResetFM_ON, CmdResetFM or the I2C start and stop routines.
		/// Every 0x80 command in the I2C code writes this value ORed with FPGA_On_Val and
		/// Power_On_Val, so those two lines stay high during I2C traffic.
		/// </summary>
		private int Saved_Port_Value;

		private object FTDI;

		// Признак прерывания обмена
		public bool[] prExit;
		#endregion

		#region DLL_ FTDI
		/// <summary>
		/// Every ftd2xx entry point returns a status code where 0 means success, which is why
		/// Status is tested against 0 throughout.
		/// </summary>
		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_Open(int iDev, ref uint pvArg1);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_Close(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static unsafe extern uint FT_Read(uint ftHandle, void* Buffer, int dwBytesToRead, out int lpdwBytesReturned);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_SetTimeouts(uint ftHandle, int dwReadTimeout, int dwWriteTimeout);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern unsafe uint FT_Write(uint ftHandle, void* Buffer, int dwBytesToWrite, out int lpdwBytesWritten);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_SetBitMode(uint ftHandle, char ucMask, char ucEnable);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_GetStatus(uint ftHandle, out uint Rx, out uint Tx, out uint Event);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_GetQueueStatus(uint ftHandle, out uint Rx);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_SetUSBParameters(uint ftHandle, uint InSize, uint OutSize);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_SetLatencyTimer(uint ftHandle, byte Time);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_ResetDevice(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_SetBaudRate(uint ftHandle, int Baud);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_StopInTask(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_RestartInTask(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_CyclePort(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_ResetPort(uint ftHandle);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_Purge(uint ftHandle, uint Mask);

		/// <summary>
		/// Two overloads of FT_ListDevices let the first argument be passed either as a pointer or
		/// as a plain number.
		/// </summary>
		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static unsafe extern uint FT_ListDevices(void* pvArg1, void* pvArg2, uint dwFlags);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static unsafe extern uint FT_ListDevices(uint num, void* pvArg2, uint dwFlags);

		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		public static unsafe extern uint FT_GetDeviceInfo(uint ftHandle, uint* pftType, uint* lpdwID, char* pcSerialNumber,
		char* pcDescription, void* pvDummy);


		[DllImport("ftd2xx.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint FT_EE_UASize(uint ftHandle, out uint sz);

		/// <summary>
		/// Entry points of a separate I2C_dll.dll, distinct from the MPSSE bit-banged I2C written
		/// out further down in this class.
		/// </summary>
		[DllImport("I2C_dll.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern void InitI2C(bool FastMode);

		[DllImport("I2C_dll.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern void FreeI2C();

		[DllImport("I2C_dll.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static unsafe extern bool ReadI2C(int SlaveAddress, int WordAddress, int* buffer, int szBuffer);

		[DllImport("I2C_dll.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static unsafe extern bool WriteI2C(int SlaveAddress, int WordAddress, int* buffer, int szBuffer);

		#endregion



		#region public members
		public string SerialNumber {
			get { return pvSerialNo; }
			set { this.pvSerialNo = value; }
		}
		public string Description {
			get { return pvDescription; }
			set { this.pvDescription = value; }
		}
		public int Index {
			get { return pvIndex; }
			set { this.pvIndex = value; }
		}
		public uint handle {
			get { return pvHandle; }
			set { this.pvHandle = value; }
		}
		/// <summary>
		/// Status of the most recent driver call; nearly every method overwrites it.
		/// </summary>
		public uint State { get { return Status; } }
		#endregion

		public FT_Device() { }

		/// <summary>
		/// Sets the identity fields and allocates the output buffer at 16400 bytes. That holds one
		/// 0x4000-byte page from Load plus the three-byte SendBlock header, 16387 bytes, so
		/// AddToBuffer need not grow it while loading. FT_In_Buffer stays null until
		/// Get_FT_In_Buffer first sees received bytes.
		/// </summary>
		public FT_Device(string Serial, string Desc, int Idx)
		{
			this.SerialNumber = Serial;
			this.Description = Desc;
			this.Index = Idx;

			#region FTDI constants
			FT_Out_Buffer_Len = 16400;
			FT_Out_Buffer = new byte[FT_Out_Buffer_Len];
			I2C_In_Buffer = new byte[64];
			I2C_Out_Buffer = new byte[64];
			OutIndex = 0;
			#endregion

			FTDI = new Object();
			// prExit is an array so it can serve both as the lock object and as a flag. Another
			// thread sets prExit[0] to true to make Read_prev, Read and Write stop after their
			// current driver call.
			prExit = new bool[1];
			prExit[0] = false;
		}

		/// <summary>
		/// Calls FT_Open only when no handle is held, then sets transfer size, latency, timeouts
		/// and baud rate. The transfer size is cntKByte kilobytes less 0x200: cntKByte = 4 gives
		/// 4096 - 512 = 3584 bytes in each direction.
		/// </summary>
		public bool Open(byte LatesTime, int cntKByte)
		{
			#region  Инициализация FTDI
			if (pvHandle == 0) {
				Status = FT_Open(pvIndex, ref pvHandle);
			}
			// When a handle already existed, this test sees whatever Status the previous driver
			// call left. The codes of the four configuration calls replace each other in Status,
			// and only the last one remains.
			if (Status == 0) {
				Status = FT_SetUSBParameters(pvHandle, (uint)cntKByte*1024-0x200, (uint)cntKByte * 1024 - 0x200);
				Status = FT_SetLatencyTimer(pvHandle, LatesTime);
				Status = FT_SetTimeouts(pvHandle, rdTimeOuts, wrTimeOuts);
				Status = FT_SetBaudRate(pvHandle, (int)921600);

				return true;
			} else {
				MessageBox.Show("Ошибка FT_Open Status=" + Status.ToString());
				return false;
			}

			#endregion
		}

		/// <summary>
		/// pvHandle is set to 0 even when nothing was open, so the next Open calls FT_Open again.
		/// </summary>
		public void Close()
		{
			if (pvHandle != 0) {
				Status = FT_Close(pvHandle);
			}
			pvHandle = 0;
		}

		// Очистка буфера FTDI
		public void ClearFTDI()
		{
			// Purges the driver queues first, then drains anything that arrives afterwards. After
			// each read it re-queries the queue length, until the queue is empty or a status call
			// fails.
			ResetBuffers();
			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			if (Status != 0) return;

			while (RxBytes > 0) {
				byte[] Data = new byte[RxBytes];
				// Read(byte[], int) caps the read at Data.Length, which here equals the queue
				// length just seen.
				this.Read(Data, (int)RxBytes);
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				if (Status != 0) return;
			}
		}

        // Быстрый метод чтения
        private int NumRead = 60000;

		/// <summary>
		/// Reads whichever is larger, NumRead bytes or the current queue length, into a scratch
		/// array, then copies out the received part. The parameter NumRead hides the 60000-byte
		/// field, so one FT_Read here may request the whole remainder. On timeout ReadStr stays
		/// null with FTDI_Error true. On an abort or a failed read, ReadStr holds the BytesRet
		/// bytes received so far.
		/// </summary>
		public unsafe void Read_prev(out byte[] ReadStr, int NumRead, out int BytesRet)
		{
			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			int a = (int)RxBytes;
			if (NumRead > a) a = NumRead;

			byte[] ReadStr1 = new byte[a];

			ReadStr = null;
			int BytesReturned1 = 0;
			BytesRet = 0;
			// With an empty queue and a request of 0, nothing is read and ReadStr stays null.
			if (a == 0) return;

			int FirstTime = Environment.TickCount;
			int BufferCount = a;

			int T1 = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - T1 > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				// Закачка данных во входной буфер FTDI
				fixed (byte* p = &ReadStr1[BytesRet]) {
					// Each pass writes at the offset already filled and asks only for the
					// remainder, so partial reads cut short by the driver timeout accumulate in
					// order.
					Status = FT_Read(this.pvHandle, p, BufferCount, out BytesReturned1);
				}

				BytesRet += BytesReturned1;

				BufferCount = a - BytesRet;
				lock (prExit) {
					if (prExit[0]) break;
				}
			} while (BytesRet < a && Status == 0);

			int LastTime = Environment.TickCount;
			if (!FTDI_Error) {
				ReadStr = new byte[BytesRet];
				IntPtr sptr;
				fixed (byte* p = ReadStr1) {
					sptr = new IntPtr(p);
					Marshal.Copy(sptr, ReadStr, 0, BytesRet);
				}
			}
		}

		/// <summary>
		/// Works like Read_prev, but each FT_Read asks for at most the 60000-byte NumRead field. A
		/// target of 150000 bytes, with every read complete, takes three calls of 60000, 60000 and
		/// 30000. RxBytes is refreshed after each read, so callers see the queue length left after
		/// the last pass.
		/// </summary>
		public unsafe void Read(out byte[] ReadStr, int _NumRead, out int BytesRet)
		{
			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			int a = (int)RxBytes;
			if (_NumRead > a) a = _NumRead;

			ReadStr = null;
			int BytesReturned1 = 0;
			BytesRet = 0;
			// A zero target returns before any allocation, with ReadStr null and BytesRet 0.
			if (a == 0) return;

			byte[] ReadStr1 = new byte[a];

			int FirstTime = Environment.TickCount;
			int BufferCount = a;
			if (BufferCount > NumRead) BufferCount = NumRead;

			int T1 = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - T1 > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				// Закачка данных во входной буфер FTDI
				fixed (byte* p = &ReadStr1[BytesRet]) {
					Status = FT_Read(this.pvHandle, p, BufferCount, out BytesReturned1);
					Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				}

				BytesRet += BytesReturned1;

				// Remaining count, capped again at NumRead. When BytesRet reaches the target it
				// becomes 0, and the loop condition ends the loop.
				BufferCount = a - BytesRet;
				if (BufferCount > NumRead) BufferCount = NumRead;
				lock (prExit) {
					if (prExit[0]) break;
				}
			} while (BytesRet < a && Status == 0);
			int LastTime = Environment.TickCount;
			// The copy is skipped only on timeout, so a null ReadStr together with FTDI_Error true
			// tells the caller why.
			if (!FTDI_Error) {
				ReadStr = new byte[BytesRet];
				IntPtr sptr;
				fixed (byte* p = ReadStr1) {
					sptr = new IntPtr(p);
					Marshal.Copy(sptr, ReadStr, 0, BytesRet);
				}
			}
		}


		/// <summary>
		/// Single non-blocking read, used by the protocol code through Get_FT_In_Buffer. It leaves
		/// the count read in BytesReturned and the driver result in Status.
		/// </summary>
		public unsafe void Read(byte[] ReadStr, int NumRead)
		{
			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			int n = (int)RxBytes;
			// Nothing is read when the queue is empty. Otherwise RxBytes are read, capped at the
			// length of ReadStr; NumRead is ignored.
			if (n > ReadStr.Length) n = ReadStr.Length;
			if (n == 0) {
				BytesReturned = 0;
				return;
			}

			fixed (byte* p = ReadStr) {
				Status = FT_Read(this.pvHandle, p, n, out BytesReturned);
			}
		}

		/// <summary>
		/// Writes BytesToWrite bytes from the start of WriteStr, repeating FT_Write for the
		/// unwritten tail whenever a call returns a partial count. It stops on a nonzero status,
		/// after WaitTimeOuts (setting FTDI_Error), or when prExit[0] is set, and BytesWr reports
		/// how many bytes went out. Because the loop test comes at the end, a request of 0 still
		/// makes one FT_Write of zero bytes.
		/// </summary>
		public unsafe void Write(byte[] WriteStr, int BytesToWrite, out int BytesWr)
		{
			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			int PrTM = Environment.TickCount;
			BytesWritten = 0;

			int Written;
			int BufferCount = BytesToWrite - BytesWritten;
			int s = 0;
			// Время начала попытки
			int T1 = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - T1 > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				fixed (byte* p = &WriteStr[BytesWritten]) {
					Status = FT_Write(pvHandle, p, BufferCount, out Written);
				}
				BytesWritten += Written;
				BufferCount = BytesToWrite - BytesWritten;
				lock (prExit) {
					if (prExit[0]) break;
				}
				s++;
			} while (BytesWritten < BytesToWrite && Status == 0);
			// Время сконание попытки
			int LastTime = Environment.TickCount;

			BytesWr = BytesWritten;
		}

		/// <summary>
		/// Single FT_Write of the first BytesWrite bytes with no retry. The MPSSE command sequences
		/// in this class use it, and any shortfall shows only in BytesWritten and Status.
		/// </summary>
		public unsafe void Write(byte[] WriteStr, int BytesWrite)
		{
			fixed (byte* p = WriteStr) {
				Status = FT_Write(this.pvHandle, p, BytesWrite, out BytesWritten);
			}
		}
		#endregion

		#region Write Load

		///<summary>
		///Загрузка в микросхему  с файла XILINX *.BIN
		///</summary>
		///<param name="FileName">имя файла XILINX</param>
		public unsafe bool Load(String FileName)
		{
			// Reads the bit file, opens and resets the device in MPSSE mode, powers the target and
			// starts configuration. It then streams the data in pages of at most 0x4000 bytes and
			// finishes by releasing reset. It opens the device itself with FT_Open, separately
			// from Open. Each failing stage shows a message box and returns false, and the handle
			// is left open in every case.
			int[] pr_tm = new int[10];
			pr_tm[0] = Environment.TickCount;
			if (FileName.Length == 0) {
				MessageBox.Show("Не задано имя файла прошивки");
				return false;
			}

			// Чтение файла прошивки микросхемы
			byte[] PROMData;
			// The whole file is read into PROMData, which is sized from the stream length.
			using (FileStream FmbFile = File.OpenRead(FileName)) {
				PROMData = new byte[FmbFile.Length];
				FmbFile.Read(PROMData, 0, PROMData.Length);
			}

			// Инициализация микросхемы
			int cntKByte = 4;
			// Opens with pvIndex whether or not pvHandle already holds a handle.
			Status = FT_Open(pvIndex, ref pvHandle);

			if (Status == 0) {
				Status = FT_ResetDevice(pvHandle);
				// Mask 0 with mode 0x2 selects MPSSE mode. Line levels and directions are then set
				// by the 0x80 and 0x82 commands, not by this mask.
				Status = FT_SetBitMode(pvHandle, (char)0, (char)0x2);
				// 4096-byte USB transfers, without the 0x200 reduction that Open applies.
				Status = FT_SetUSBParameters(pvHandle, (uint)cntKByte*1024, (uint)cntKByte * 1024);
				Status = FT_SetLatencyTimer(pvHandle, 10);
				Status = FT_SetTimeouts(pvHandle, rdTimeOuts, wrTimeOuts);
				Status = FT_SetBaudRate(pvHandle, (int)921600);
				// Синхронизация FTDI с FT
				bool SyncOK = Sync_To_MPSSE();
				// Loading stops unless the echoes of both probe opcodes were confirmed.
				if (!SyncOK) {
					MessageBox.Show("LoadRBF Режим MPSSE не установлен. Ошибка FTDI.");
					return false;
				}
				// Очистка буфера
				OutIndex = 0;

				// 0x86 with divisor bytes 0 and 0 sets the MPSSE clock divisor to 0, the fastest
				// clock, for the bit stream that follows.
				this.AddToBuffer((int)0x86);
				this.AddToBuffer(0);
				this.AddToBuffer(0);
				this.Write(FT_Out_Buffer, OutIndex);
				OutIndex = 0;

				// Инициализация порта FTDI
				InitStateFTDI();

				// Включение источника питания и сброс
				PowerOn();
				// Reads bit 3 of the high port through Check_BattLow; false means that bit read
				// low, and loading stops.
				bool BattyLow = Check_BattLow();
				// Контроль питания 5V
				if (!BattyLow) {
					MessageBox.Show("Нет питания, BATT_LOW=0", "Внимание!");
					return false;
				}
				// Включение сброса микросхемы
				CmdResetFM_ON();
				// PrgError mirrors CheckStatus, true while NSTATUS reads high. ChkConf starts as
				// StartConfig's result, true when DONE was low before loading. Inside the loop it
				// becomes CheckDone, true once CONF_DONE reads high.
				bool PrgError = false;
				bool ChkConf = true;
				ChkConf = StartConfig();

				int DataLen = 0;
				int HaveToMove = 0;
				pr_tm[1] = Environment.TickCount;
				// The page is 0x4000 bytes, or the file length for a smaller file. A 40000-byte
				// file goes out as 16384, 16384 and 7232 bytes.
				if (ChkConf) {
					if (PROMData.Length > 0x4000)
						PageData = new byte[0x4000];
					else
						PageData = new byte[PROMData.Length];

					int FirstTime = Environment.TickCount;
					FTDI_Error = false;
					// The loop runs while data remains, CONF_DONE is low and NSTATUS is high, and
					// both lines are checked after every page. WaitTimeOuts is measured from the
					// first page, not per page.
					do {
						// Ошибка зависания FTDI - через WaitTimeOuts сброс
						if (Environment.TickCount - FirstTime > WaitTimeOuts) {
							FTDI_Error = true;
							break;
						}
						// Контроль остатка данных
						DataLen = PROMData.Length - HaveToMove;
						if (DataLen > PageData.Length) DataLen = PageData.Length;
						// Готовим новый блок для программирования
						if (DataLen > 0) {
							// Copies the next DataLen bytes into PageData; SendBlock reads them
							// from offset 0.
							fixed (byte* p1 = &PROMData[HaveToMove]) {
								IntPtr Source = new IntPtr(p1);
								Marshal.Copy(Source, PageData, 0, DataLen);
							}
							HaveToMove += DataLen;
							// Программируем
							if (DataLen > 0) SendBlock(DataLen);
						}
						// Each check sends a port query and waits for the reply, so every page
						// costs two extra round trips.
						ChkConf = CheckDone();
						PrgError = CheckStatus();
					} while (!(DataLen == 0 || ChkConf || !PrgError));
				}
				pr_tm[2] = Environment.TickCount;
				// Success needs CONF_DONE high at the last check. Otherwise, NSTATUS still high
				// means the data ran out without DONE, which gets the first message. NSTATUS low
				// gets the second message, with the last driver status.
				if (ChkConf) {
					CompleteProg();
					// Запуск и отмена сброса
					this.AddToBuffer(0x80);
					this.AddToBuffer(0xE6);
					this.AddToBuffer(231);
					this.Write(FT_Out_Buffer, OutIndex);
					OutIndex = 0;
					// Сброс в DrvPulse высоких линий
					INIT_HighPins();
					Thread.Sleep(100);
					// CmdResetFM writes the reset bit as 0 while power and FPGA bits stay 1, then
					// waits 100 ms. It leaves Saved_Port_Value without the reset bit, ready for
					// I2C.
					CmdResetFM(100);
					bool BattyLow_2 = Check_BattLow();
					// Контроль питания 5V
					if (!BattyLow_2) {
						MessageBox.Show("Нет питания, BATT_LOW=0", "Внимание!");
						return false;
					}
				} else {
					if (PrgError) {
						CompleteProg();
						MessageBox.Show("Programmed failed");
						return false;
					}
					MessageBox.Show("Programmed fail - Status=" + Status.ToString());
					return false;
				}
			} else {
				MessageBox.Show("Ошибка FT_Open Status=" + Status.ToString());
				return false;
			}
			pr_tm[3] = Environment.TickCount;
			return true;
		}
		#endregion

		// Ввод входного буфера FTDI
		private void Get_FT_In_Buffer(uint RxBytes)
		{
			// Grows FT_In_Buffer to RxBytes + 1 whenever it is shorter, then reads the queued
			// bytes into it from index 0. The buffer is reused, so positions past the latest read
			// keep bytes from earlier replies. With RxBytes 0 nothing is read, and the previous
			// content stays.
			if (RxBytes > 0) {
				if (FT_In_Buffer_Len < RxBytes + 1) {
					FT_In_Buffer_Len = RxBytes + 1;
					FT_In_Buffer = new byte[FT_In_Buffer_Len];
				}
				this.Read(FT_In_Buffer, (int)RxBytes);
			}
		}
		#region Функции FTDI

		//Синронизация между FTDI и FT

		private bool Sync_To_MPSSE()
		{
			// Probes the MPSSE engine with opcode 0xAA and then 0xAB. For each probe it drains
			// pending input and resends the byte every 10 ms until a reply arrives or WaitTimeOuts
			// passes. It then scans the reply for 0xFA followed by the probe byte. Each probe gets
			// up to five rounds (i from 0 to 4), and the result is true only when both pairs were
			// found.
			bool OpCodeAccepted = false;
			bool BadCodeAccepted = false;
			int i = 0;
			do {
				BytesReturned = 0;
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				if (Status != 0) return false;
				Get_FT_In_Buffer(RxBytes);

				int HardStTime = Environment.TickCount;

				FTDI_Error = false;
				do {
					// Ошибка зависания FTDI - через WaitTimeOuts сброс
					if (Environment.TickCount - HardStTime > WaitTimeOuts) {
						FTDI_Error = true;
						break;
					}
					//Очистка буфера FTDI
					OutIndex = 0;
					// OutIndex is reset first so the buffer holds only the single probe byte.
					AddToBuffer(0xAA);
					this.Write(FT_Out_Buffer, OutIndex);
					// В случае занятости FTDI ожидание ответа
					Thread.Sleep(10);
					Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				} while (!(RxBytes > 0 || Status != 0));
				if (FTDI_Error) return false;

				Get_FT_In_Buffer(RxBytes);
				int n = 0;
				OpCodeAccepted = false;
				do {
					// The scan is bounded both by the queue length seen before the read and by
					// BytesReturned from the read. n < BytesReturned - 1 keeps room for the second
					// byte of the pair.
					if (!(n < (int)RxBytes)) break;

					if (((int)FT_In_Buffer[n] == 0xFA) && (n < BytesReturned - 1)) {
						if (!(n + 1 < (int)RxBytes)) break;
						if (((int)FT_In_Buffer[n + 1]) == 0xAA) OpCodeAccepted = true;
					}
					n++;
				} while (!(BytesReturned <= n || OpCodeAccepted));
				// After five rounds without the pair, the loop gives up with OpCodeAccepted false.
				// The second probe still runs, and the final AND returns false.
				if (OpCodeAccepted || i >= 4) break;
				i++;
			} while (true);

			i = 0;
			do {
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				if (Status != 0) return false;
				Get_FT_In_Buffer(RxBytes);
				int HardStTime = Environment.TickCount;
				FTDI_Error = false;
				do {
					// Ошибка зависания FTDI - через WaitTimeOuts сброс
					if (Environment.TickCount - HardStTime > WaitTimeOuts) {
						FTDI_Error = true;
						break;
					}
					//Очистка буфера FTDI
					OutIndex = 0;
					AddToBuffer(0xAB);
					Write(FT_Out_Buffer, OutIndex);
					// В случае занятости FTDI ожидание ответа
					Thread.Sleep(10);
					Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				} while (!(RxBytes > 0 || Status != 0));
				if (FTDI_Error) return false;

				Get_FT_In_Buffer(RxBytes);
				int n = 0;
				BadCodeAccepted = false;
				do {
					if (!(n < (int)RxBytes)) break;
					if ((int)FT_In_Buffer[n] == 0xFA && n < BytesReturned - 1) {
						if (!(n + 1 < (int)RxBytes)) break;
						if (((int)FT_In_Buffer[n + 1]) == 0xAB) BadCodeAccepted = true;
					}
					n++;
				} while (!(BytesReturned <= n || BadCodeAccepted));
				if (BadCodeAccepted || i >= 4) break;
				i++;
			} while (true);
			return (OpCodeAccepted & BadCodeAccepted);
		}

		///<summary>
		/// Добавление команды одиночного байта в выходной буфер
		///</summary>
		///<param name="L"> байт для добавлени в буфер</param>
		private void AddToBuffer(int L)
		{
			// When OutIndex reaches the end of the buffer, it grows by exactly one byte and the
			// old content is copied, so each byte beyond 16400 costs a full copy. Only the low 8
			// bits of L are stored: 0x1E7 is stored as 0xE7.
			if (FT_Out_Buffer_Len < OutIndex + 1) {
				byte[] NewBuffer = new byte[OutIndex + 1];
				if (FT_Out_Buffer_Len > 0) FT_Out_Buffer.CopyTo(NewBuffer, 0);
				FT_Out_Buffer = NewBuffer;
				FT_Out_Buffer_Len = (uint)(OutIndex + 1);
			}
			FT_Out_Buffer[OutIndex] = (byte)(L & 0xFF);
			OutIndex++;
		}

		/// <summary>
		/// Запуск процесса загрузки
		/// </summary>
		private bool StartConfig()
		{
			// Сброс выходного буфера С++
			this.AddToBuffer(0x80);
			// Three low-port writes with direction 0xE7 go out in one USB write: level 0xC6, then
			// 0xC2, then 0xC6 again. They differ only in bit 2 (value 4, SDA_IN_On_Val), which is
			// written low and then high.
			this.AddToBuffer(0xC6);
			this.AddToBuffer(0xE7);

			//Первичный сброс
			this.AddToBuffer(0x80);
			this.AddToBuffer(0xC2);
			this.AddToBuffer(0xE7);

			// Убрать сброс - отпустить с++
			this.AddToBuffer(0x80);
			this.AddToBuffer(0xC6);
			this.AddToBuffer(0xE7);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			// True when CONF_DONE reads low after the pulse, which Load takes as the go-ahead to
			// send data. If DONE is still high, Load skips programming and reports failure.
			bool ConfigDone = CheckDone();
			return !ConfigDone;
		}

		/// <summary>
		/// Проверка установки сигнала NSTATUS
		/// </summary>
		private bool CheckSetStart()
		{
			// Обработать возможное зависание
			int PingI2C1 = 0, PingI2C2 = 0;
			// Reads the low port (0x81, flushed by 0x87) and succeeds once bits 0 and 1, SCL and
			// SDA_OUT, both read 1. Empty replies after 100 ms and replies with either bit low
			// have separate counters, each retried until it passes 2, so the fourth failure of
			// either kind returns false. A failing status call shows a message and sets
			// FTDI_Error.
			do {
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				if (Status != 0) {
					string Mess = " Зависание FTDI. Код статуса=" + Status.ToString();
					MessageBox.Show(Setting.strErrorI2C + Mess);
					FTDI_Error = true;
					return false;
				}
				// Draining stale bytes here makes FT_In_Buffer[0] after the read belong to this
				// port query.
				Get_FT_In_Buffer(RxBytes);

				// Контроль входных данных
				AddToBuffer(0x81);
				AddToBuffer(0x87);
				this.Write(FT_Out_Buffer, OutIndex);
				OutIndex = 0;
				int PingTime1 = Environment.TickCount;
				FTDI_Error = false;
				do {
					if ((Environment.TickCount - PingTime1) > 100) {
						break;
					}
					Thread.Sleep(1);
					Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				} while (!(RxBytes > 0 || Status != 0));
				// continue goes to the while(true) test and back to the top, so a fresh query is
				// sent.
				if (RxBytes == 0) {
					if (PingI2C1 > 2)
						return false;
					PingI2C1++;
					continue;
				}
				Get_FT_In_Buffer(RxBytes);
				byte PingByte = (byte)(FT_In_Buffer[0] & 0x03);
				if (PingByte == 0x03) break;
				if (PingI2C2 > 2)
					return false;
				PingI2C2++;
			} while (true);
			return true;
		}

		/// <summary>
		/// Проверка сигнала DONE
		/// </summary>
		private bool CheckDone()
		{
            // Drains stale input, reads the low port and returns bit 4 (CONF_DONE_On_Val, 16). A
            // reply byte of 0x5B gives 0x5B & 0x10 = 0x10, so true. A timeout returns false with
            // FTDI_Error set, the same value as DONE low.
            Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			Get_FT_In_Buffer(RxBytes);
			// Чиатем состояние линии DONE
			AddToBuffer(0x81);
			AddToBuffer(0x87);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			// Цикл готовности данных
			int HardStTime = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - HardStTime > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				Thread.Sleep(1);
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			} while (!(RxBytes > 0 || Status != 0));
			if (FTDI_Error) return false;
			// Чтение порта
			Get_FT_In_Buffer(RxBytes);
			byte Ack = 0;
			// FT_In_Buffer_Len is 0 only while no byte has ever been received, and this test keeps
			// the null buffer from being indexed.
			if (FT_In_Buffer_Len > 0) Ack = (byte)(FT_In_Buffer[0] & CONF_DONE_On_Val);
			return (Ack != 0);
		}

		// Блок данных для загрузки микросхемы в FTDI
		private void SendBlock(int Size)
		{
			AddToBuffer(0x19);  // CLKOUT no read
			// The length field is Size - 1, low byte first. Size 16384 gives Count 16383, sent as
			// 0xFF then 0x3F, followed by PageData[0] through PageData[16383].
			int Count = Size - 1;
			int LENH = Count % 256;
			AddToBuffer(LENH);
			LENH = Count / 256 & 0xFF;
			AddToBuffer(LENH);
			LENH = 0;
			// The loop runs up to Count inclusive, so exactly Size data bytes are appended.
			for (; LENH <= Count; LENH++) AddToBuffer(PageData[LENH]);
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		/// <summary>
		/// Проверка состояния NSTATUS
		/// </summary>
		private bool CheckStatus()
		{
            // Sends the same query as CheckDone but tests bit 3 (value 8, NSTATUS_On_Val); true
            // means that line reads high. A timeout also gives false.
            Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			Get_FT_In_Buffer(RxBytes);
			AddToBuffer(0x81);
			AddToBuffer(0x87);
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			int HardStTime = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - HardStTime > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				Thread.Sleep(1);
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			} while (!(RxBytes > 0 || Status != 0));
			if (FTDI_Error) return false;

			byte Ack = 0;
			Get_FT_In_Buffer(RxBytes);
			if (FT_In_Buffer_Len > 0) Ack = (byte)(FT_In_Buffer[0] & 8); //(0x08)
			return (Ack != 0);
		}

		// Команда завершения
		private void CompleteProg()
		{
			// 0x19 with length bytes 1, 0 clocks out Count + 1 = 2 data bytes, both 6, after the
			// last page.
			AddToBuffer(0x19); AddToBuffer(1); AddToBuffer(0); AddToBuffer(6); AddToBuffer(6);
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		// Остановка передачи FTDI -  чтобы при передаче не добавлялись нули в конце передачи
		public void StopDrivers() { Status = FT_StopInTask(pvHandle); }

		// Старт передачи FTDI
		public void StartDrivers() { Status = FT_RestartInTask(pvHandle); }

		// Сброс драйверов FTDI
		public void ResetDrivers()
		{
			// Stops and restarts the driver's receive task, then asks the driver to reset the USB
			// port. Status holds only the result of the last call.
			StopDrivers();
			StartDrivers();
			Status = FT_ResetPort(pvHandle);
		}

		/// <summary>
		/// Сброс буфера обмена FTDI
		/// </summary>
		/// <returns></returns>		
		public bool ResetBuffers()
		{
			// 0x03 Both RX and TX
			// 0x01 TX
			// 0x02 Read

			uint PURGE_RXTX = 0x03;

			// Mask 3 purges both the receive and transmit queues. The method returns true whatever
			// Status becomes.
			Status = FT_Purge(pvHandle, PURGE_RXTX);
			return true;
		}
		#endregion

		#region Init/Set/Send FPGA

		// Включение сброса микросхемы
		public void CmdResetFM_ON()
		{
			// Level 1|2|8|32|64|128 = 235 (0xEB) is written as both the level byte and the
			// direction byte. Bits 2 and 4 become inputs, and the six set bits are driven high.
			// Saved_Port_Value keeps 235 for the next Set_Start, which clears the reset bit.
			OutIndex = 0;
			Saved_Port_Value = Reset_On_Val | SCL_On_Val | FPGA_On_Val | Power_On_Val | NSTATUS_On_Val | SDA_OUT_On_Val;
			int SetValue = Saved_Port_Value;
			AddToBuffer(0x80);
			AddToBuffer(Saved_Port_Value);
			AddToBuffer(SetValue);
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		// Программный сброс FPGA на время ms мс
		public bool CmdResetFM(int ms)
		{
			// Writes level 107 (235 without bit 7, the reset bit) with direction 235, then blocks
			// the calling thread for ms milliseconds. It returns true in every case.
			OutIndex = 0;
			int SetValue = Reset_On_Val | SCL_On_Val | FPGA_On_Val | Power_On_Val | NSTATUS_On_Val | SDA_OUT_On_Val;

			Saved_Port_Value = Power_On_Val | FPGA_On_Val | NSTATUS_On_Val | SDA_OUT_On_Val | SCL_On_Val;
			AddToBuffer(0x80);
			AddToBuffer(Saved_Port_Value);
			AddToBuffer(SetValue);
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			Thread.Sleep(ms);
			return true;
		}

		// Тестирование линии ALARM
		public byte Check_ALARM(ref byte NStat, ref byte I2C_REG_5, ref int AlarmDAC, ref int AlarmADC)
		{
			// Reads register 6 of I2C device 42 into NStat. For each overload bit that is set, it
			// flags ALARM (bit 0x10 gives 1, bit 0x20 gives 2) and pulses the matching bit in
			// register 5: read, set, write, clear, write. NStat 0x31 gives ALARM 3, increments
			// AlarmADC (low two bits are 01) and AlarmDAC, and pulses 0x10 then 0x20. A failed
			// register access returns 0, dropping any flags already set, and I2C_REG_5 is never
			// written.
			byte ALARM = 0;

			// Считать NStat
			int i2c_to_device = 42;
			int i2c_word_addr = 6;

			int NStatRead = Read_Location(i2c_word_addr, i2c_to_device);
			NStat = (byte)NStatRead;
			if (NStatRead < 0) return ALARM;
			Thread.Sleep(1);
			// The overload checks run only when the I2C read left no error. A -1 return, which
			// would set every flag as byte 0xFF, has ended the check above.
			if (Status == 0)
				if (!FTDI_Error) {
					// ADC_Overload 3 и 4 биты
					if ((NStat & 0x10) > 0) {
						ALARM |= 1;
						// Счет переполнений АЦП (2 бита)
						if ((NStat & 0x03) > 0) AlarmADC++;
						// Тестовый сброс сигнала overload АЦП через регистры
						int RegValue = (int)Read_Location(5, i2c_to_device);
						if (RegValue < 0) return 0;
						Thread.Sleep(1);
						RegValue |= 0x10;
						Write_Location(5, i2c_to_device, RegValue);
						if (FTDI_Error) return 0;
						Thread.Sleep(1);
						RegValue &= ~0x10;
						Write_Location(5, i2c_to_device, RegValue);
						if (FTDI_Error) return 0;
					}
					// DAC_Overload 5 бит
					if ((NStat & 0x20) > 0) {
						ALARM |= 2;
						AlarmDAC ++;
						// Тестовый сброс сигнала overload ЦАП через регистры
						int RegValue = (int)Read_Location(5, i2c_to_device); 
						if (RegValue < 0) return 0;
						Thread.Sleep(1);
						RegValue |= 0x20;
						Write_Location(5, i2c_to_device, RegValue);
						if (FTDI_Error) return 0;
						Thread.Sleep(1);
						RegValue &= ~0x20;
						Write_Location(5, i2c_to_device, RegValue);
						if (FTDI_Error) return 0;
					}
				}
			return ALARM;
		}

		public void ResetALARM()
		{
			// Pulses bits 0x10 and 0x20 of register 5 on device 42 together: read, set both,
			// write, clear both, write. It stops after any failed step.
			int i2c_to_device = 42;
			int i2c_word_addr = 5;

			int I2C_REG_5 = (int)Read_Location(5, i2c_to_device);
			if (FTDI_Error || I2C_REG_5 < 0) return;
			I2C_REG_5 |= 0x30;  // 16+32
			Write_Location(i2c_word_addr, i2c_to_device, I2C_REG_5);
			if (FTDI_Error) return;

			I2C_REG_5 &= ~(0x30);  // 16+32
			Write_Location(i2c_word_addr, i2c_to_device, I2C_REG_5);
		}

		// Инициализация высоких линий FTDI FT2232h
		public void INIT_HighPins()
		{
			// High-port level 0 with direction 0x02, so only bit 1 of the high byte is an output,
			// driven low. OutIndex is not reset first, so these bytes are appended to anything
			// already queued.
			AddToBuffer(0x82);  // Set value high bus
			AddToBuffer(0x00);
			AddToBuffer(0x02);  // Direction for port
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		// Питание FTDI, FPGA и ОЗУ
		public void PowerOn()
		{
            // Writes low-port level 0x40 (only Power_On_Val) with direction 0xE7, then waits 400
            // ms. Like INIT_HighPins, it appends to bytes already queued in FT_Out_Buffer.
            AddToBuffer(0x80);
			AddToBuffer(0x40);
			AddToBuffer(0xE7);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			Thread.Sleep(400);
		}

		public void PowerOff()
		{
            // Same direction with level 0, so every output line of the low byte goes low, the
            // power bit included.
            AddToBuffer(0x80);
			AddToBuffer(0x00);
			AddToBuffer(0xE7);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		// Проверка состояния линии BATTLOW
		public bool Check_BattLow()
		{
            // Queries the high port (131 = 0x83, flushed by 135 = 0x87) until exactly one reply
            // byte is queued, draining and resending on each pass. It stores bit 3 of that byte in
            // FT_Common.pwr_state[2].State; a reply of 0x0A gives 0x0A & 8 = 8, so State is true.
            // On timeout it returns false and leaves State unchanged. If a status call fails
            // first, the previous State is returned.
            int MaxCount = 0;
            Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			int HardStTime = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - HardStTime > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}

				OutIndex = 0;
				// Очистка входного буфера
				Get_FT_In_Buffer(RxBytes);

				AddToBuffer(131);
				AddToBuffer(135);
				Write(FT_Out_Buffer, OutIndex);
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			} while (!(RxBytes == 1 || Status != 0));
			if (FTDI_Error) return false;
			OutIndex = 0;
			if (RxBytes == 1) {
				Get_FT_In_Buffer(RxBytes);
				int Ack = (int)FT_In_Buffer[0];
				FT_Common.pwr_state[2].State = (Ack & 8) > 0;
				Thread.Sleep(5);
			}
			if (!FT_Common.pwr_state[2].State && MaxCount < 3)
				MaxCount++;
			return FT_Common.pwr_state[2].State;
		}

		// Статус буфера нормер из документации
		public uint GetStatus() { return FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord); }

		// Рестарт задачи FTDI
		public uint RestartInTask() { return FT_RestartInTask(pvHandle); }

		// Сброс очередей приема и передачи
		public uint Purge() { return FT_Purge(pvHandle, (uint)0x00000003); }

		// Смена таймаута доступа FTDI на ms мс когда I>2 с
		public uint ResetSetTimeOuts(int tm_wr) { return FT_SetTimeouts(pvHandle, rdTimeOuts, tm_wr); }

		#endregion

		#region Управление FTDI по CMD.cs

		// Инициализация состояния линий порта FTDI
		public void InitStateFTDI()
		{
			// Makes all eight low-port lines outputs driven low (0x80, 0x00, 0xFF), which also
			// writes the power and reset bits low. It then sets high-port level 0 with only bit 1
			// as an output.
			OutIndex = 0;
			//Очистка буфера
			AddToBuffer(0x80);
			AddToBuffer(0x00);
			AddToBuffer(0xFF);
			// Включение высоких линий микросхемы
			AddToBuffer(0x82);  // Set value high bus
			AddToBuffer(0x00);
			AddToBuffer(0x02);  // Direction for port
			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
		}

		// Программирует признак старта I2C
		public bool Set_Start()
		{
			// Формируем START в SDA и SCK/
			// во избежании конфликта с NSTATUS, исключил сброс это бита
			// бит ConfDone при записи как "0"вызывети сброс FPGA
			// трафик I2C подразумевает отсутствие RESET

			// Установить биты SCL и SDA
			Saved_Port_Value |= 0x03;
			// Убрать сброс
			Saved_Port_Value &= Reset_Off_Val;

			//Начальная передача
			this.AddToBuffer(0x80);
			// The level is Saved_Port_Value | 3 | 96 with direction 227 (0xE3). Starting from
			// CmdResetFM's 107, this stays 107: SCL and SDA high, reset bit low.
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			// Немедленная передача
			this.AddToBuffer(0x87);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			// CheckSetStart confirms that SCL and SDA both read high before SDA is pulled low. If
			// either reads low, no start is sent, and the caller retries through ReSet_Stop.
			if (!CheckSetStart()) return false;

			// Сброс бита 1 - SDA_OUT_On_Val, чтобы сформировать признак старт
			Saved_Port_Value &= ~(SDA_OUT_On_Val);

			// SDA falls while SCL stays high, which forms the start condition; 0x87 flushes it at
			// once.
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);
			// Немедленная передача
			this.AddToBuffer(0x87);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			// Сброс бита 0 - CLK_On_Val
			Saved_Port_Value &= ~(SCL_On_Val);
			// Сброс бита 1 - SDA_OUT_On_Val, чтобы сформировать признак старт
			Saved_Port_Value &= ~(SDA_OUT_On_Val);

			// SCL then goes low so the first data bit can be set up. Saved_Port_Value now has bits
			// 0 and 1 clear, and the byte routines keep using that value.
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			return true;
		}

		// Программирует признак стоп
		public bool Set_Stop()
		{
			// во избежании конфликта с NSTATUS, исключил сброс это бита
			// бит ConfDone при записи как "0"вызывети сброс FPGA
			// трафик I2C подразумевает отсутствие RESET

			// Сброс бита 0 - CLK_On_Val
			Saved_Port_Value &= ~(SCL_On_Val);
			// Сброс бита 1 - SDA_OUT_On_Val, чтобы сформировать признак стоп
			Saved_Port_Value &= ~(SDA_OUT_On_Val);
			// Убрать сброс
			Saved_Port_Value &= Reset_Off_Val;

			// Three level writes go out in one USB write: SCL and SDA low, then SCL high, then SDA
			// high while SCL is high, which forms the stop condition. Saved_Port_Value ends with
			// both bits set, the state the next Set_Start starts from.
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			// Установить бит 0 - SCL_On_Val
			Saved_Port_Value |= (SCL_On_Val);

			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			// Установить бит 1 - SDA_OUT_On_Val, чтобы сформировать признак стоп
			Saved_Port_Value |= (SDA_OUT_On_Val);

			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			return true;
		}

		public bool ReSet_Stop(string Str)
		{
			// Сбросить бита 1 - SDA_OUT_On_Val, чтобы сформировать признак стоп
			Saved_Port_Value &= ~(SDA_OUT_On_Val);
			// Сбросить бит 0 - SCL_On_Val
			Saved_Port_Value &= ~(SCL_On_Val);

			Saved_Port_Value &= Reset_Off_Val;

			// Direction 224 makes SCL and SDA inputs for 100 ms. The second write drives them
			// again, at the low level the first write's level byte already carries.
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct);

			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			Thread.Sleep(100);

			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);

			Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			// Appends a timestamped line with Str to ResetI2C.txt in the working directory,
			// opening and closing the file on each call.
			string FName = "ResetI2C.txt";
			using (StreamWriter LogFile = new StreamWriter(FName, true, Encoding.Default)) {
				LogFile.WriteLine(DateTime.Now.ToString(Setting.cultureRus) + " " + Str);
			}
			// Returns true in every case. Callers store the result in SetStart_passed, which the
			// next pass overwrites with Set_Start's result.
			return true;

		}

		//Чередование битов ввода и вывода
		private bool ScanIn_Out(int BitCount, byte[] OutBuffPtr)
		{
			// Queues a combined clock-out and clock-in command; the caller must send it. With
			// BitCount 16, BitN is 15. 15 / 8 = 1 gives BitM 0, so opcode 0x35 with length bytes
			// 0, 0 and one data byte. 15 % 8 = 7 then gives opcode 0x37 with length 7 and
			// OutBuffPtr[1].
			int BitN, BitM;
			int i = 0;
			BitN = BitCount - 1;

			// Прием байт
			if ((BitN / 8) > 0) {
				BitM = (BitN / 8) - 1;
				AddToBuffer(0x35);
				AddToBuffer((BitM & 0xFF));
				AddToBuffer(((BitM / 256) & 0xFF));

				do {
					AddToBuffer(OutBuffPtr[i]);
					i++;
				} while (i < BitM);
			}

			// Прием остаточных битов
			if ((BitN % 8) > 0) {
				BitM = BitN % 8;
				AddToBuffer(0x37);
				AddToBuffer(BitM & 0xFF);
				AddToBuffer(OutBuffPtr[i]);
			}
			return true;
		}

		// Ввод данных из буфера устройства
		private bool ScanIn(int BitCount)
		{
			// Queues read commands with no data bytes: whole bytes as 0x24 with the byte count
			// less one, then leftover bits as 0x26 with the bit count less one. BitCount 8 gives
			// 0x24, 0, 0, and BitCount 1 gives 0x26, 0.
			int BitM;
			if ((BitCount / 8) > 0) {
				BitM = (BitCount / 8) - 1;
				AddToBuffer(0x24);
				AddToBuffer((BitM & 0xFF));
				AddToBuffer(((BitM / 256) & 0xFF));
			}
			if ((BitCount % 8) > 0) {
				BitM = BitCount % 8 - 1;
				AddToBuffer(0x26);
				AddToBuffer(BitM & 0xFF);
			}
			return true;
		}

		// Вывод данных в буфер устройства
		private bool ScanOut(int BitCount, byte[] OutBuffPtr)
		{
			// Queues write commands: BitCount / 8 whole bytes as 0x11 with the byte count less
			// one, followed by those bytes. Leftover bits go as 0x13 with the bit count less one
			// and the next byte. BitCount 8 gives 0x11, 0, 0, OutBuffPtr[0], and BitCount 1 gives
			// 0x13, 0, OutBuffPtr[0].
			int i = 0;
			int BitM;
			int BitN = BitCount / 8;
			if (BitN > 0) {
				BitM = BitN - 1;
				AddToBuffer(0x11);
				AddToBuffer((BitM & 0xFF));
				AddToBuffer(((BitM / 256) & 0xFF));
				do {
					AddToBuffer(OutBuffPtr[i]);
					i++;
				} while (i <= BitM);
			}
			if ((BitCount % 8) > 0) {
				BitM = BitCount % 8 - 1;
				AddToBuffer(0x13);
				AddToBuffer((BitM & 0xFF));
				AddToBuffer(OutBuffPtr[i]);
			}
			return true;
		}

		// Отправка байта I2C и чтение ответа ACK
		private bool Send_Byte_Then_Chk_ACK(byte Data)
		{
            // Drains stale input, then sends one USB write that clocks out the byte, releases SDA,
            // clocks in one bit, drives SDA again and flushes. Read_Data puts that bit in bit 0 of
            // I2C_In_Buffer[0]; 0 is an acknowledge and gives true.
            Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			Get_FT_In_Buffer(RxBytes);

			OutIndex = 0;

			I2C_Out_Buffer[0] = Data;
			ScanOut(8, I2C_Out_Buffer);
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			// A direction without SDA_OUT_Direct turns SDA into an input, so the device can drive
			// the acknowledge bit.
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct);
			ScanIn(1);
			this.AddToBuffer(0x80);
			this.AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			this.AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);
			this.AddToBuffer(0x87);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;
			// Собственно чтение байта
			if (Read_Data(I2C_In_Buffer, 1) != 0) return false;
			int Ack = (I2C_In_Buffer[0] & 1);
			if (Ack == 0)
				return true;
			return false;
		}

		// Чтение байта I2C и посылка ответного бита ACK
		private bool Read_Byte_Then_Chk_ACK(ref byte Data, bool send_ACK)
		{
			// Releases SDA, clocks in eight bits, then clocks out one 0 bit in the acknowledge
			// slot. With send_ACK, SDA is driven again before that bit, so the 0 reaches the line.
			// Without it, SDA stays released during the slot and is driven only afterwards.
			bool Nack_state = true;

			Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
			Get_FT_In_Buffer(RxBytes);

			OutIndex = 0;
			AddToBuffer(0x80);
			AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
			AddToBuffer(Power_FPGA_Direct | SCL_Direct);
			ScanIn(8);

			if (send_ACK) {
				AddToBuffer(0x80);
				AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
				AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);
			}
			I2C_Out_Buffer[0] = 0;
			ScanOut(1, I2C_Out_Buffer);
			if (!send_ACK) {
				AddToBuffer(0x80);
				AddToBuffer(Saved_Port_Value | FPGA_On_Val | Power_On_Val);
				AddToBuffer(Power_FPGA_Direct | SCL_Direct | SDA_OUT_Direct);
			}
			AddToBuffer(0x87);
			this.Write(FT_Out_Buffer, OutIndex);
			OutIndex = 0;

			if (Read_Data(I2C_In_Buffer, (short)8) != 0) return false;

			Data = I2C_In_Buffer[0];
			// Nack_state is never changed, so the result is true whenever Read_Data succeeds.
			return Nack_state;
		}

		// Инициализация контроллера интерфейса I2C
		public bool InitController(byte LatesTime, int cntKByte, ref decimal F_kHz)
		{
			// Runs only when FT_Common.I2C_C9 is 0. It derives the clock divisor from the
			// requested kHz and writes the rate actually obtained back into F_kHz.
			if (FT_Common.I2C_C9 == 0) {
				// Фактическая частота управления I2C при FT_Common.I2C_C9=0
				int I2C_Sc9;
				// For 400 kHz, 12000 / (2 * 399) = 15.04, truncated to 15, and F_kHz becomes 12000
				// / ((1 + 15) * 2) = 375. The divisor is sent low byte first after 0x86, followed
				// by 0x85.
				I2C_Sc9 = (int)(12000.0F / (2F * ((float)F_kHz - 1)));
				F_kHz = 12000 / ((1 + I2C_Sc9) * 2);

				OutIndex = 0;
				AddToBuffer(0x86);
				AddToBuffer(I2C_Sc9 & 0xFF);
				AddToBuffer(I2C_Sc9 >> 8);
				AddToBuffer(0x85);
				this.Write(FT_Out_Buffer, OutIndex);
				OutIndex = 0;
			}

			return true;
		}
		#endregion

		#region I2C_Read ... Write/Read

		// Чтение регистра микросхемы по адресу LocAddress и I2C адрессу устройств DevAddress
		public int Read_Location(int LocAddress, int DevAddress)
		{
			// Random read of one register: start, device address with the write bit, register
			// address, repeated start, device address with the read bit, one byte read without
			// acknowledge, stop. DevAddress 42 puts 84 and then 85 on the bus. A failed step logs
			// through ReSet_Stop and restarts from the first start, and the third failed pass also
			// shows a message box. No fourth pass is made, so the result is then -1.
			Thread.Sleep(1);
			bool AckState;
			bool SetStart_passed;
			int i2c_dev;

			byte Data = 0;
			int Retry_count = 0;
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return -1;
				Retry_count++;
				if (Retry_count > 3) return -1;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				i2c_dev = DevAddress << 1;
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 1 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// Write local_addr
				AckState = Send_Byte_Then_Chk_ACK((byte)LocAddress);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 2 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// repeated START to change direction
				i2c_dev = DevAddress << 1 | 1; // Set I2C_RWn = 1 to read from addr_local
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 3 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				Data = 0;
				AckState = Read_Byte_Then_Chk_ACK(ref Data, false);
				// The braced block below runs only when the data read fails, and the loop then
				// repeats.
				if (AckState && SetStart_passed) break;
				{
					string Mess = "код 4 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
				}
			} while (true);
			// The stop is sent only after success. The result is the byte, 0 to 255, which cannot
			// be confused with the -1 failure value.
			SetStart_passed = Set_Stop();
			return Data;
		}

		// Запись данных в ОЗУ микросхемы по адресу LocAddress и I2C адрессу устройств DevAddress
		public bool Write_Location(int LocAddress, int DevAddress, int data)
		{
			// Uses the same retry scheme as Read_Location for start, device address, register
			// address and one data byte; only the low 8 bits of data are sent. It returns false
			// when a fourth pass would be needed or an earlier error is pending, and true after
			// the stop.
			Thread.Sleep(1);
			bool SetStart_passed;
			bool AckState = true;
			int Retry_count = 0;
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return false;
				Retry_count++;
				if (Retry_count > 3) return false;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				int i2c_dev = DevAddress << 1;
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 5 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// Write local_addr
				AckState = Send_Byte_Then_Chk_ACK((byte)LocAddress);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 6 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				byte Data = (byte)(data & 0xFF);
				AckState = Send_Byte_Then_Chk_ACK(Data);
				if (AckState && SetStart_passed) break;
				{
					string Mess = "код 7 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
				}
			} while (true);
			SetStart_passed = Set_Stop();
			return true;
		}

		//Считывание строки данных 
		private uint Read_Data(byte[] Rin_buff, short BitCount)
		{
			// Waits until at least byte_count bytes have arrived, appending each received byte to
			// a 64-byte scratch buffer, then copies bytes 0 through byte_count into Rin_buff. For
			// 8 bits, ladata is 7, with 0 whole bytes and 7 leftover bits, so byte_count is 1. For
			// 1 bit it is 0, so the first non-empty poll ends the wait. The result is the driver
			// status, or 0x12 after a timeout.
			int i, j, byte_count, addata, ladata;
			byte[] buff_internal = new byte[64];
			j = 0;
			ladata = BitCount - 1;
			byte_count = ladata / 8;
			addata = ladata % 8;
			if (addata > 0) byte_count++;
			j = 0;
			int k = 0;
            int StartTMR = Environment.TickCount;
			FTDI_Error = false;
			do {
				// Ошибка зависания FTDI - через WaitTimeOuts сброс
				if (Environment.TickCount - StartTMR > WaitTimeOuts) {
					FTDI_Error = true;
					break;
				}
				Thread.Sleep(1);
				// Определение размера полученных данных
				Status = FT_GetStatus(pvHandle, out RxBytes, out TxBytes, out EventDWord);
				// An empty queue is polled again after the 1 ms sleep; the timeout check at the
				// top bounds this.
				if (RxBytes == 0 && Status == 0) continue;
				int StTime = Environment.TickCount;
				Get_FT_In_Buffer(RxBytes);
				int EndTime = Environment.TickCount;
				j = 0;
				for (; j < RxBytes; j++) {
					buff_internal[k] = FT_In_Buffer[j];
					k++;
				}
				if (k >= byte_count || Status != 0) break;
			} while (true);
			// Передача байт в промежуточный буфер
			for (i = 0; i <= byte_count; i++)
				Rin_buff[i] = buff_internal[i];
			if (FTDI_Error) Status = 0x12;
			return Status;
		}

		// Чтение блока данных
		public bool Read_Location_Buffer(int LocAddress, int DevAddress, int[] Data, int sz)
		{
			// Sequential read of sz bytes into Data. LocAddress -1 skips the address phase and
			// starts directly with the read address, continuing from the device's current
			// position. A failure at any byte restarts the whole transaction through goto Loop1.
			// That jump enters the loop body without the loop test, and it still counts toward the
			// three-pass limit.
			bool AckState;
			bool SetStart_passed;
			int i2c_dev;
			int Retry_count = 0;
		Loop1:
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return false;
				Retry_count++;
				if (Retry_count > 3) return false;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				if (LocAddress != -1) {
					i2c_dev = DevAddress << 1;
					SetStart_passed = Set_Start();
					AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 8 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						continue;
					}
					// Write local_addr
					AckState = Send_Byte_Then_Chk_ACK((byte)LocAddress);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 9 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						continue;
					}
				}
				// repeated START to change direction
				i2c_dev = DevAddress << 1 | 1; // Set I2C_RWn = 1 to read from addr_local
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 10 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// ii != sz - 1 acknowledges every byte except the last: sz 3 gives acknowledge,
				// acknowledge, no acknowledge.
				for (int ii = 0; ii < sz; ii++) {
					byte LData = 0;
					AckState = Read_Byte_Then_Chk_ACK(ref LData, ii != sz - 1);
					Data[ii] = LData;
					if (!AckState || !SetStart_passed) {
						string Mess = "код 11 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						goto Loop1;
					}
				}
				break;
			} while (true);
			SetStart_passed = Set_Stop();
			return true;
		}

		// Чтение байта из EEPROM по адресу LocAddress и по I2C адресу устройства DevAddress
		public int EEPROM_Read_Location(int LocAddress, int DevAddress)
		{
			// Works like Read_Location, but the location goes out as two bytes, high byte first.
			// LocAddress 0x1234 sends 0x12 then 0x34, and any bits above 16 are dropped.
			bool AckState;
			bool SetStart_passed;
			int i2c_dev;
			byte Data = 0;
			int Retry_count = 0;
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return -1;
				Retry_count++;
				if (Retry_count > 3) return -1;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				i2c_dev = DevAddress << 1;
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 12 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// Write local_addr
				byte Address_1 = (byte)((LocAddress & 0xFF00) >> 8);
				AckState = Send_Byte_Then_Chk_ACK(Address_1);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 13 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				byte Address_2 = (byte)(LocAddress & 0xFF);
				AckState = Send_Byte_Then_Chk_ACK(Address_2);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 14 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}

				// repeated START to change direction
				i2c_dev = DevAddress << 1 | 1; // Set I2C_RWn = 1 to read from addr_local
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 15 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				Data = 0;
				AckState = Read_Byte_Then_Chk_ACK(ref Data, false);
				if (AckState && SetStart_passed) break;
				{
					string Mess = "код 16 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
				}

			} while (true);
			SetStart_passed = Set_Stop();
			return Data;
		}

		// Запись байта в EEPROM по адресу LocAddress и по I2C адресу устройства DevAddress
		public bool EEPROM_Write_Location(int LocAddress, int DevAddress, int data)
		{
			// Works like Write_Location, with the two-byte address of EEPROM_Read_Location and one
			// data byte, low 8 bits only.
			bool SetStart_passed;
			bool AckState = true;
			int Retry_count = 0;
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return false;
				Retry_count++;
				if (Retry_count > 3) return false;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				int i2c_dev = DevAddress << 1;
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 17 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// Write local_addr
				byte Address_1 = (byte)((LocAddress & 0xFF00) >> 8);
				AckState = Send_Byte_Then_Chk_ACK(Address_1);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 18 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				byte Address_2 = (byte)(LocAddress & 0xFF);
				AckState = Send_Byte_Then_Chk_ACK(Address_2);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 19 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}

				//Because the EEPROM device can fail to receive the transmitted
				//   byte while busy, this loop ensures a successful write before
				//   terminating the transaction.
				byte Data = (byte)(data & 0xFF);
				AckState = Send_Byte_Then_Chk_ACK(Data);
				if (AckState && SetStart_passed) break;
				{
					string Mess = "код 20 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
				}

			} while (true);

			SetStart_passed = Set_Stop();
			return true;
		}

		// Запись блока данных в EEPROM
		public bool EEPROM_Write_Location_Buffer(int LocAddress, int DevAddress, byte[] data, int sz)
		{
			// Sends the two-byte address, then data[0] through data[sz - 1], in one transaction. A
			// missing acknowledge on any byte restarts from the beginning through goto Loop1 and
			// resends every byte, within the same three-pass limit.
			bool SetStart_passed;
			bool AckState = true;
			int Retry_count = 0;
		Loop1:
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return false;
				Retry_count++;
				if (Retry_count > 3) return false;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				int i2c_dev = DevAddress << 1;
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 21 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				// Write local_addr
				byte Address_1 = (byte)((LocAddress & 0xFF00) >> 8);
				AckState = Send_Byte_Then_Chk_ACK(Address_1);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 22 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				byte Address_2 = (byte)(LocAddress & 0xFF);
				AckState = Send_Byte_Then_Chk_ACK(Address_2);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 23 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}

				//Because the EEPROM device can fail to receive the transmitted
				//   byte while busy, this loop ensures a successful write before
				//   terminating the transaction.
				for (int i = 0; i < sz; i++) {
					AckState = Send_Byte_Then_Chk_ACK(data[i]);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 24 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						goto Loop1;
					}
				}
				break;
			} while (true);
			SetStart_passed = Set_Stop();
			return true;
		}

		// Чтение блока EEPROM
		public bool EEPROM_Read_Location_Buffer(int LocAddress, int DevAddress, byte[] Data, int sz)
		{
			// Block version of EEPROM_Read_Location, with the same LocAddress -1 shortcut and
			// acknowledge pattern as Read_Location_Buffer. Data is filled as bytes arrive, so
			// after a failed pass it may hold bytes from that pass.
			bool AckState;
			bool SetStart_passed;
			int i2c_dev;
			int Retry_count = 0;
		Loop1:
			do {
				// введение защиты от зависания FTDI
				if (Status != 0 || FTDI_Error) return false;
				Retry_count++;
				if (Retry_count > 3) return false;
				OutIndex = 0;
				// Write dev_addr using the broadcasting address
				if (LocAddress != -1) {
					i2c_dev = DevAddress << 1;
					SetStart_passed = Set_Start();
					AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 25 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						continue;
					}
					// Write local_addr
					byte Address_1 = (byte)((LocAddress & 0xFF00) >> 8);
					AckState = Send_Byte_Then_Chk_ACK(Address_1);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 26 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						continue;
					}
					byte Address_2 = (byte)(LocAddress & 0xFF);
					AckState = Send_Byte_Then_Chk_ACK(Address_2);
					if (!AckState || !SetStart_passed) {
						string Mess = "код 27 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						continue;
					}
				}
				// repeated START to change direction
				i2c_dev = DevAddress << 1 | 1; // Set I2C_RWn = 1 to read from addr_local
				SetStart_passed = Set_Start();
				AckState = Send_Byte_Then_Chk_ACK((byte)i2c_dev);
				if (!AckState || !SetStart_passed) {
					string Mess = "код 28 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                        "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
					if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
					SetStart_passed = ReSet_Stop(Mess);
					continue;
				}
				for (int i = 0; i < sz; i++) {
					byte LData = 0;
					AckState = Read_Byte_Then_Chk_ACK(ref LData, i != sz - 1);
					Data[i] = LData;
					if (!AckState || !SetStart_passed) {
						string Mess = "код 29 =" + "DevAddress=" + DevAddress.ToString() + " LocAddress=" + LocAddress.ToString() +
                            "\nACK=" + AckState.ToString() + " SetStart_passed=" + SetStart_passed.ToString();
						if (Retry_count > 2) MessageBox.Show(Setting.strErrorI2C + Mess);
						SetStart_passed = ReSet_Stop(Mess);
						goto Loop1;
					}
				}
				break;
			} while (true);
			SetStart_passed = Set_Stop();
			return true;
		}

		#endregion
	}
}
