using System;
using System.Threading;

using CommonData;
using API = System.Runtime.InteropServices.API;

namespace FTDI_Device
{
	///<summary>
	///	Работа с анализатором: загрузка FPGA, интерфейс I2C, EEPROM, питание, аварии и поток отсчетов
	///</summary>
	///	<remarks> Канал A микросхемы FT2232H (индекс 0) работает в режиме MPSSE: загрузка FPGA, I2C и EEPROM.
	///	Канал B (индекс 1) передает поток отсчетов в обе стороны: 16-битные отсчеты со знаком, младший
	///	байт первым, один канал, с частотой, заданной в регистрах кодека</remarks>
	public static class FT_Common
	{
		#region Устройства I2C, регистры и адреса EEPROM

		// Адреса устройств I2C
		private const int DevFPGA = 42;
		private const int DevEEPROM = 81;
		private const int DevC9 = 93;
		private const int DevPSTN = 95;

		// Регистр FPGA управления потоком: бит 0 - ЦАП запущен, запись бита 1 - сброс FIFO АЦП и ЦАП
		private const int RegStream = 10;
		// Регистры модуля С9: напряжения источников питания, по два регистра (мл., ст.) с 112
		private const int RegPower = 112;
		// Регистры модуля ТфОП: статус измерения линии (бит 0x80 - нет связи), код напряжения (ст., мл.),
		// код тока (ст., мл.); серийный номер и версия аппаратуры
		private const int RegLine = 48;
		private const int RegPSTN_ID = 90;

		// Адреса EEPROM: код ключа, дата и состояние калибровки, поправки калибровки (float)
		private const int EEPROM_KeyCode = 70;
		private const int EEPROM_DateClb = 76;
		private const int EEPROM_Calibr = 100;
		// Время записи страницы EEPROM, мс
		private const int EEPROM_WriteTime = 10;

		// Частота I2C, кГц
		private const int I2C_kHz = 100;

		#endregion

		// Канал A: FPGA, I2C, EEPROM
		private static FT_Device ftMPSSE = new FT_Device("", "", 0);
		// Канал B: поток отсчетов АЦП и ЦАП
		private static FT_Device ftStream = new FT_Device("", "", 1);

		// Связь с анализатором установлена
		public static bool I2C_Connect;
		// Код статуса API FTDI последнего обмена
		public static uint Status;
		// 0 - частота I2C задается контроллером FTDI
		public static int I2C_C9 = 0;

		// Источники питания, по индексам POWER_STATE_Enum
		public static PowerState[] pwr_state;

		// Аварии: Alarm[0] бит 0 - перегрузка АЦП, бит 1 - перегрузка ЦАП; счетчики ошибок АЦП и ЦАП
		public static int[] Alarm = new int[1];
		public static int AlarmADC;
		public static int AlarmDAC;
		// Статус FPGA: биты 0-1 - данные АЦП, биты 2-3 - заполнение FIFO ЦАП (в единицах 240000 байт)
		public static int Alarm_Byte;

		// Перегрузка измерителя
		public static bool OverLoading;
		public static bool bChangeOverLoadingState;
		public static bool bAccessCheckOverLoading;
		public static float cntOverLoading;

		// Отсчеты АЦП после чтения, еще не отданные измерителю: целые блоки из них измеритель
		// возьмет следующими (их же проигрывает звук)
		public static byte[] FullStr = new byte[0];
		// Принятые и еще не отданные измерителю байты отсчетов: ADC_Buf[ADC_Pos..ADC_Len)
		private static byte[] ADC_Buf = new byte[0];
		private static int ADC_Pos;
		private static int ADC_Len;

		// Именованная область памяти анализатора
		private static IntPtr hFileMapping = IntPtr.Zero;

		#region Подключение

		///<summary>
		/// Открытие анализатора: загрузка FPGA, настройка I2C, канал отсчетов, поправки калибровки из EEPROM
		///</summary>
		public static bool StartDevices()
		{
			I2C_Connect = false;
			ftMPSSE = new FT_Device(Setting.Analyzer_param.SerialNo_FTDI, "A", 0);
			ftStream = new FT_Device(Setting.Analyzer_param.SerialNo_FTDI, "B", 1);

			// Включение питания и загрузка FPGA
			if (!ftMPSSE.Load(Setting.Analyzer_param.File_Rbf)) {
				Status = ftMPSSE.State;
				CloseAllChannel();
				return false;
			}
			decimal F_kHz = I2C_kHz;
			ftMPSSE.InitController(10, 4, ref F_kHz);

			if (!ftStream.Open(2, 64)) {
				Status = ftStream.State;
				CloseAllChannel();
				return false;
			}

			// Поправки калибровки, до Calc.InitFFT
			byte[] b = new byte[Constants.MaxEEPROMData];
			if (!ftMPSSE.EEPROM_Read_Location_Buffer(0, DevEEPROM, b, b.Length)) {
				Status = ftMPSSE.State;
				CloseAllChannel();
				return false;
			}
			SetCalibrData(b);

			// Версия аппаратуры модуля ТфОП (H3.21 - 321) выбирает номинальные коэффициенты линии
			int[] id = new int[4];
			ftMPSSE.Read_Location_Buffer(RegPSTN_ID, DevPSTN, id, 4);
			Setting.VHARD_PSTN = id[2] * 100 + id[3];

			Alarm[0] = 0;
			AlarmADC = 0;
			AlarmDAC = 0;
			Alarm_Byte = 0;
			ADC_Pos = ADC_Len = 0;
			Status = ftMPSSE.State;
			I2C_Connect = (Status == 0);
			return I2C_Connect;
		}

		///<summary>
		/// Закрытие каналов и выключение питания анализатора
		///</summary>
		public static void CloseAllChannel()
		{
			I2C_Connect = false;
			ftMPSSE.PowerOff();
			ftStream.Close();
			ftMPSSE.Close();
		}

		///<summary>
		/// Обмен с FTDI завис (после спящего режима КПК устройство надо открыть заново)
		///</summary>
		public static bool CheckSuspendMode()
		{
			return I2C_Connect && (ftMPSSE.FTDI_Error || ftStream.FTDI_Error);
		}

		// Область памяти, занятая программой на время работы с анализатором
		public static void SetFileMapping()
		{
			hFileMapping = API.APIsUser32.CreateFileMapping(unchecked((IntPtr)((int)API.APIsConst.INVALID_HANDLE_VALUE)),
				IntPtr.Zero, API.APIsConst.PAGE_READWRITE, 0, 128, "FT_CommonMap");
		}

		public static void CloseFileMapping()
		{
			if (hFileMapping != IntPtr.Zero)
				API.APIsUser32.CloseHandle(hFileMapping);
			hFileMapping = IntPtr.Zero;
		}

		///<summary>
		/// Код ключа в служебном блоке EEPROM (байты 70-71, старший первым) должен совпасть с Setting.KeyCode
		///</summary>
		public static bool CheckEEPROMCode()
		{
			byte[] b = new byte[2];
			if (!ftMPSSE.EEPROM_Read_Location_Buffer(EEPROM_KeyCode, DevEEPROM, b, 2))
				return false;
			return ((b[0] << 8) | b[1]) == Setting.KeyCode;
		}
		#endregion

		#region Питание

		///<summary>
		/// Источники питания: адреса регистров, масштаб кода, нормы
		///</summary>
		public static void InitPower()
		{
			pwr_state = new PowerState[(int)POWER_STATE_Enum.COUNT];
			SetPower(POWER_STATE_Enum.AKB, 1, 0, 100, false);
			SetPower(POWER_STATE_Enum.POWER_STATUS, 1, 0, 255, false);
			SetPower(POWER_STATE_Enum.BATT_LOW, 1, 1, 1, false);
			SetPower(POWER_STATE_Enum.MC_V_BATT, 0.001F, 6.4F, 8.6F, true);
			SetPower(POWER_STATE_Enum.MC_V_PASS, 0.001F, 4.5F, 5.5F, false);
			SetPower(POWER_STATE_Enum.MC_USB_5V, 0.001F, 4.5F, 5.5F, false);
			SetPower(POWER_STATE_Enum.P3_3V_COL, 0.001F, 3.0F, 3.6F, true);
			SetPower(POWER_STATE_Enum.FM_ISO_PW_ON, 1, 1, 1, true);
			SetPower(POWER_STATE_Enum.P3_6V_ISO, 0.001F, 3.3F, 3.9F, true);
			SetPower(POWER_STATE_Enum.P5_0V_ISO, 0.001F, 4.5F, 5.5F, true);
			SetPower(POWER_STATE_Enum.P12_0V_ISO, 0.001F, 11.0F, 13.0F, true);
			SetPower(POWER_STATE_Enum.M12_0V_ISO, 0.001F, -13.0F, -11.0F, true);
			SetPower(POWER_STATE_Enum.PSTN_PW_ON, 1, 1, 1, false);
			SetPower(POWER_STATE_Enum.P4_5V_PSTN, 0.001F, 4.0F, 5.0F, false);
			SetPower(POWER_STATE_Enum.M4_5V_PSTN, 0.001F, -5.0F, -4.0F, false);
			SetPower(POWER_STATE_Enum.MC_P5_0V_AUDIO, 0.001F, 4.5F, 5.5F, false);
			SetPower(POWER_STATE_Enum.MC_P5_0V_USB_LED, 0.001F, 4.5F, 5.5F, false);
			// BATT_LOW читается с линии порта FTDI (Check_BattLow), PSTN_PW_ON включает программа
			pwr_state[(int)POWER_STATE_Enum.BATT_LOW].DevAddress = -1;
			pwr_state[(int)POWER_STATE_Enum.PSTN_PW_ON].DevAddress = -1;
		}

		private static void SetPower(POWER_STATE_Enum idx, float scale, float NormL, float NormH, bool bClose_Dev)
		{
			int i = (int)idx;
			pwr_state[i].DevAddress = DevC9;
			pwr_state[i].AddrL = RegPower + 2 * i;
			pwr_state[i].AddrH = RegPower + 2 * i + 1;
			pwr_state[i].scale = scale;
			pwr_state[i].NormL = NormL;
			pwr_state[i].NormH = NormH;
			pwr_state[i].bClose_Dev = bClose_Dev;
			pwr_state[i].Name = idx.ToString();
			pwr_state[i].s = idx.ToString() + ": {0:0.00} вне нормы [{1:0.0}, {2:0.0}]";
			pwr_state[i].Value = Constants.IllegalVal;
		}

		///<summary>
		/// Чтение источников питания по I2C и сравнение с нормами
		///</summary>
		public static void CheckPower()
		{
			for (int i = 0; i < pwr_state.Length; i++) {
				if (pwr_state[i].DevAddress < 0) continue;
				int L = ftMPSSE.Read_Location(pwr_state[i].AddrL, pwr_state[i].DevAddress);
				int H = ftMPSSE.Read_Location(pwr_state[i].AddrH, pwr_state[i].DevAddress);
				pwr_state[i].IsFind = (L >= 0 && H >= 0);
				if (pwr_state[i].IsFind) {
					pwr_state[i].Value = (short)((H << 8) | L) * pwr_state[i].scale;
					pwr_state[i].State = pwr_state[i].Value >= pwr_state[i].NormL && pwr_state[i].Value <= pwr_state[i].NormH;
				} else {
					pwr_state[i].Value = Constants.IllegalVal;
					pwr_state[i].State = false;
				}
				// Время первого выхода из нормы - отсчет до отключения
				if (pwr_state[i].State) {
					pwr_state[i].cnt_alarm = 0;
					pwr_state[i].tm_critical = 0;
				} else {
					pwr_state[i].cnt_alarm++;
					if (pwr_state[i].bClose_Dev && pwr_state[i].tm_critical == 0)
						pwr_state[i].tm_critical = Environment.TickCount;
				}
			}
			ftMPSSE.Check_BattLow();
		}
		#endregion

		#region Аварии и перегрузка

		public static void GetAlarm()
		{
			byte NStat = 0;
			byte I2C_REG_5 = 0;
			Alarm[0] = ftMPSSE.Check_ALARM(ref NStat, ref I2C_REG_5, ref AlarmDAC, ref AlarmADC);
			Alarm_Byte = NStat;
			Status = ftMPSSE.State;
		}

		public static void ResetAlarm()
		{
			ftMPSSE.ResetALARM();
			Alarm[0] = 0;
			cntOverLoading = 0;
		}

		///<summary>
		/// Перегрузка АЦП учитывается в шагах с контролем перегрузки, пока измеритель принимает блоки
		///</summary>
		public static void CheckOverloading(bool b)
		{
			bool bOver = b && bAccessCheckOverLoading && (Alarm[0] & 1) > 0;
			bChangeOverLoadingState = (bOver != OverLoading);
			OverLoading = bOver;
			if (OverLoading) cntOverLoading++;
		}
		#endregion

		#region I2C

		public static int GetI2C_Value(int dev, int reg)
		{
			return ftMPSSE.Read_Location(reg, dev);
		}

		public static void SetI2C_Value(int dev, int reg, int val)
		{
			ftMPSSE.Write_Location(reg, dev, val);
		}

		public static void GetI2C_Buffer(int dev, int reg, int[] buf, int size)
		{
			ftMPSSE.Read_Location_Buffer(reg, dev, buf, size);
		}

		// Реле модулей
		public static void CmdSetRelay(int dev, int reg, int val)
		{
			SetI2C_Value(dev, reg, val);
		}

		// Реле К6 (обход ФНЧ2): бит 0x20 регистра реле, остальные реле фазы остаются
		public static void CmdSetRelayK6(int dev, int reg, int val)
		{
			SetI2C_Value(dev, reg, (GetI2C_Value(dev, reg) & ~(int)TDA9_U.bypass) | val);
		}
		#endregion

		#region EEPROM

		public static void GetEEPROMInfoDevice(ref byte[] buf, int start, int count)
		{
			ftMPSSE.EEPROM_Read_Location_Buffer(start, DevEEPROM, buf, count);
		}

		// Запись в пределах одной страницы EEPROM (64 байта)
		public static void EEPROM_Write_Page_64(byte[] data, int offset, int devAddress, int page)
		{
			ftMPSSE.EEPROM_Write_Location_Buffer(offset, devAddress, data, page);
		}

		public static void EEPROM_Write_FloatValue(float value, int locAddress, int devAddress)
		{
			byte[] b = BitConverter.GetBytes(value);
			ftMPSSE.EEPROM_Write_Location_Buffer(locAddress, devAddress, b, b.Length);
			Thread.Sleep(EEPROM_WriteTime);
		}

		///<summary>
		/// Отметка калибровки: бит состояния (байт 78) и дата (байты 76-77: день, месяц, год-2000)
		///</summary>
		public static void UpdateEEPROM_Calibr(byte b)
		{
			byte[] buf = new byte[3];
			if (!ftMPSSE.EEPROM_Read_Location_Buffer(EEPROM_DateClb, DevEEPROM, buf, 3)) return;
			// Не записанный байт состояния читается как 0xFF
			int state = (buf[2] == 0xFF) ? 0 : buf[2];
			DateTime d = DateTime.Now;
			int t = d.Day | (d.Month << 5) | ((d.Year - 2000) << 9);
			buf[0] = (byte)(t >> 8);
			buf[1] = (byte)(t & 0xFF);
			buf[2] = (byte)(state | b);
			ftMPSSE.EEPROM_Write_Location_Buffer(EEPROM_DateClb, DevEEPROM, buf, 3);
			Thread.Sleep(EEPROM_WriteTime);
		}

		///<summary>
		/// Обнуление поправок калибровки в EEPROM и в Setting.CalibrData
		///</summary>
		public static void Default_EEPROM_Calibr()
		{
			for (int loc = EEPROM_Calibr; loc < Constants.MaxEEPROMData; loc += 4)
				EEPROM_Write_FloatValue(0, loc, DevEEPROM);
			SetCalibrData(new byte[Constants.MaxEEPROMData]);
		}

		// Поправки калибровки из образа EEPROM
		private static void SetCalibrData(byte[] b)
		{
			TCalibrData c = Setting.CalibrData;
			c.M_clb_dB[0] = GetFloat(b, 100);
			c.M_clb_dB[1] = GetFloat(b, 104);
			c.M_clb_dB[2] = GetFloat(b, 108);
			c.G_clb_dB = GetFloat(b, 112);
			c.KUclb_V = GetFloat(b, 116);
			c.CU0Vclb_1 = GetFloat(b, 120);
			c.KI_posclb_mA = GetFloat(b, 124);
			c.CI0mA_posclb_1 = GetFloat(b, 128);
			c.KI_negclb_mA = GetFloat(b, 132);
			c.CI0mA_negclb_1 = GetFloat(b, 136);
		}

		// Стертая ячейка (FF FF FF FF) - поправки нет
		private static float GetFloat(byte[] b, int loc)
		{
			float v = BitConverter.ToSingle(b, loc);
			return float.IsNaN(v) ? 0 : v;
		}
		#endregion

		#region Линия ТфОП

		///<summary>
		/// Напряжение линии, В; st - статус измерения (бит 0x80 - нет связи)
		///</summary>
		public static float GetHookOn_U(ref int st)
		{
			int[] b = new int[3];
			ftMPSSE.Read_Location_Buffer(RegLine, DevPSTN, b, 3);
			st = b[0];
			float KU = Constants.KUnom_V_320;
			float CU0 = Constants.CU0Vnom_1_320;
			if (Setting.VHARD_PSTN >= 321) {
				KU = Constants.KUnom_V_321;
				CU0 = Constants.CU0Vnom_1_321;
			}
			KU += Setting.CalibrData.KUclb_V;
			CU0 += Setting.CalibrData.CU0Vclb_1;
			return KU * (((b[1] << 8) | b[2]) - CU0);
		}

		public static float GetHookOn_U()
		{
			int st = 0;
			return GetHookOn_U(ref st);
		}

		// При снятой трубке напряжение измеряется тем же каналом
		public static float GetHookOff_U()
		{
			return GetHookOn_U();
		}

		///<summary>
		/// Ток шлейфа, мА: ток датчика и ток через входное сопротивление 600 Ом при напряжении U;
		/// code - код датчика тока
		///</summary>
		public static float GetHookOff_I(float U, ref int code)
		{
			int[] b = new int[2];
			ftMPSSE.Read_Location_Buffer(RegLine + 3, DevPSTN, b, 2);
			code = (b[0] << 8) | b[1];
			float KI = Constants.KInom_mA;
			float CI0 = Constants.CI0mAnom_1;
			if (code >= CI0) {
				KI += Setting.CalibrData.KI_posclb_mA;
				CI0 += Setting.CalibrData.CI0mA_posclb_1;
			} else {
				KI += Setting.CalibrData.KI_negclb_mA;
				CI0 += Setting.CalibrData.CI0mA_negclb_1;
			}
			return KI * (code - CI0) + U / 0.6f;
		}
		#endregion

		#region Поток отсчетов АЦП и ЦАП

		// Передача отсчетов в FIFO ЦАП
		public static void Writing(byte[] data, int size)
		{
			int BytesWr;
			ftStream.Write(data, size, out BytesWr);
		}

		public static void StartDAC()
		{
			SetI2C_Value(DevFPGA, RegStream, 1);
		}

		public static void StopDAC()
		{
			SetI2C_Value(DevFPGA, RegStream, 0);
		}

		// Прерывание передачи, ожидающей канал (при остановке измерения)
		public static void StopWrite()
		{
			lock (ftStream.prExit) {
				ftStream.prExit[0] = true;
			}
		}

		// Сброс FIFO АЦП и ЦАП в FPGA
		public static void CmdResetFIFO()
		{
			SetI2C_Value(DevFPGA, RegStream, 2);
		}

		// Сброс буферов FTDI канала отсчетов
		public static void CmdClearFTDI()
		{
			ftStream.ClearFTDI();
		}

		// Новое чтение: принятые отсчеты сбрасываются
		public static void RestartRead()
		{
			ftStream.RestartInTask();
			ADC_Pos = ADC_Len = 0;
			FullStr = new byte[0];
		}

		///<summary>
		/// Чтение принятых отсчетов АЦП (не меньше numRead байт) после еще не отданного остатка
		///</summary>
		public static void Reading(int numRead)
		{
			byte[] ReadStr;
			int BytesRet;
			ftStream.Read(out ReadStr, numRead, out BytesRet);
			if (ReadStr == null) ReadStr = new byte[0];
			SaveNextADC();
			FullStr = new byte[ADC_Len + ReadStr.Length];
			Buffer.BlockCopy(ADC_Buf, 0, FullStr, 0, ADC_Len);
			Buffer.BlockCopy(ReadStr, 0, FullStr, ADC_Len, ReadStr.Length);
			ADC_Buf = FullStr;
			ADC_Len = FullStr.Length;
		}

		///<summary>
		/// Следующий блок из size отсчетов, если он принят полностью
		///</summary>
		public static bool GetNextADC(short[] adc, int size)
		{
			int n = size * 2;
			if (ADC_Len - ADC_Pos < n) return false;
			Buffer.BlockCopy(ADC_Buf, ADC_Pos, adc, 0, n);
			ADC_Pos += n;
			return true;
		}

		// Остаток отсчетов сохраняется для следующего чтения
		public static void SaveNextADC()
		{
			Buffer.BlockCopy(ADC_Buf, ADC_Pos, ADC_Buf, 0, ADC_Len - ADC_Pos);
			ADC_Len -= ADC_Pos;
			ADC_Pos = 0;
		}
		#endregion
	}
}
