/*
 * Tracks the current signal and configures generation for its active step phase. SetCurPhase
 * copies the phase's analyzer settings into the shared static Setting.Analyzer_param, then picks a
 * generator by the signal's numeric id and creates it on first use, resets it and runs it.
 * SetCurSignal must come before SetCurPhase, StateCurSignal or StopGenAfterSend, because they read
 * DataSignal without a null check. Writing sends the shared DAC buffer to the device.
 */
#region Using

using CommonData;

#endregion

namespace Generator
{
	public class GenManage
	{
		#region Fields

		public CommonData.Signal DataSignal;

		public Gen_SIN G_SIN;
		public Gen_MTTS G_MTTS;
		public Gen_CALLNUMER G_CALLNUMER;
		public Gen_ECHO G_ECHO;
		public Gen_O131 G_O131;
		public Gen_O42 G_O42;
		public Gen_P862 G_P862;

		#endregion

		#region Properties

		/// <summary>
		/// Returns -1 when no signal has been set, so callers can tell that case apart from a real
		/// id.
		/// </summary>
		public int CurrentSignal
		{
			get
			{
				if (DataSignal != null)
				{
					return DataSignal.id_Signal;
				}
				else
				{
					return -1;
				}
			}
		}

		public bool StateCurSignal
		{
			get
			{
				// Reads the phase at index currStepPhase, so DataSignal must be set and that index
				// must be in range.
				CommonData.TStepPhase item = (CommonData.TStepPhase)DataSignal.StepPhase[DataSignal.currStepPhase];
				return item.Gen_On;
			}
		}

		public bool StopGenAfterSend
		{
			get
			{
				CommonData.TStepPhase item = (CommonData.TStepPhase)DataSignal.StepPhase[DataSignal.currStepPhase];
				return item.bStopGenAfterSend;
			}
		}

		#endregion

		#region Constructor

		public GenManage()
		{
			DataSignal = null;
		}

		#endregion

		#region Public

		public void Generate()
		{

		}

		public void Writing(int size)
		{
			// Caps the byte count at the buffer's full size; for example, a request of 5000 with a
			// full size of 4096 sends 4096 bytes.
			if (size > CommonData.Setting.Analyzer_param.G_DAC_byte_full_sz)
				size = CommonData.Setting.Analyzer_param.G_DAC_byte_full_sz;
			// Передача файла на D/A
			FTDI_Device.FT_Common.Writing(CommonData.Setting.Analyzer_param.G_DAC_byte_full, size);
		}

		#endregion

		#region Новые

		public void SetCurSignal(CommonData.Signal data)
		{
			DataSignal = data;
		}

		public void SetCurPhase()
		{
			CommonData.TStepPhase Phase = (CommonData.TStepPhase)DataSignal.StepPhase[DataSignal.currStepPhase];
			// Параметры АИ
			SetAnalyzerParam(Phase);
			switch (DataSignal.id_Signal)
			{
				// Синус -
				case 58:
				case 245:
				case 257:
				case 786:
				case 800:
				case 809:
				case 840:
				case 843:
				case 891:
					// Generators are kept and reused across phases; in this group and the next
					// two, Reset runs even when Gen_On is false.
					if (G_SIN == null)
						G_SIN = new Gen_SIN();
					G_SIN.Reset();
					if (Phase.Gen_On)
						G_SIN.Generate(Phase.Gen_F[0], Phase.Gen_L[0]);
					break;
				// Валидация И 131
				case 789:
				case 812:
				case 861:
					if (G_O131 == null)
						G_O131 = new Gen_O131();
					G_O131.Reset();
					if (Phase.Gen_On)
						G_O131.Generate(Phase.Gen_L[0]);
					break;
				// Валидация И 42
				case 792:
				case 815:
				case 864:
					if (G_O42 == null)
						G_O42 = new Gen_O42();
					G_O42.Reset();
					if (Phase.Gen_On)
						G_O42.Generate(Phase.Gen_L[0]);
					break;
				//  МТТС -
				case 59:
				case 248:
				case 251:
				case 254:
				case 302:
				case 803:
				case 830:
				case 846:
				case 855:
				case 879:
					if (G_MTTS == null)
						G_MTTS = new Gen_MTTS();
					G_MTTS.Reset();
					if (Phase.Gen_On)
						G_MTTS.Generate(Phase.Gen_L[0]);
					break;
				case 272:
				case 400:
				case 700:
				case 818:
				case 821:
				case 824:
				case 867:
				case 870:
				case 873:
					// When Gen_On is false here, the generator is neither created nor reset, so
					// its earlier state stays as it was.
					if (Phase.Gen_On)
					{
						if (G_CALLNUMER == null)
							G_CALLNUMER = new Gen_CALLNUMER();
						G_CALLNUMER.Reset();
						if (Phase.Gen_On)
							G_CALLNUMER.Generate(Phase.GenParam);
					}
					break;
				case 827:
				case 837:
				case 876:
					if (Phase.Gen_On)
					{
						// For these ids, the exit code picks the generator: P862 uses the whole
						// phase, value 3 uses CALLNUMER, and any other code starts nothing.
						if (Phase.CodeForExit == CommonData.Constants.CODE_FOR_EXIT.P862)
						{
							if (G_P862 == null)
								G_P862 = new Gen_P862();
							G_P862.Reset();
							G_P862.Generate(Phase);
						}
						else
						{
							if (Phase.CodeForExit == (CommonData.Constants.CODE_FOR_EXIT)3)
							{
								if (G_CALLNUMER == null)
									G_CALLNUMER = new Gen_CALLNUMER();
								G_CALLNUMER.Reset();
								G_CALLNUMER.Generate(Phase.GenParam);
							}
						}
					}
					break;
				// Эхо сигнал
				case 299:
				case 849:
				case 852:
					if (Phase.Gen_On)
					{
						if (G_ECHO == null)
							G_ECHO = new Gen_ECHO();
						G_ECHO.Reset();
						if (Phase.Gen_On)
							G_ECHO.Generate(Phase.GenParam);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Writes three fields into global settings that other code reads afterwards.
		/// </summary>
		public void SetAnalyzerParam(CommonData.TStepPhase StepPhase)
		{
			CommonData.Setting.Analyzer_param.type_Obj = StepPhase.type_Obj;
			// Команда I2С
			CommonData.Setting.Analyzer_param.I2C_Command = StepPhase.I2C_Cmd;
			// Частота дискретизации
			CommonData.Setting.Analyzer_param.Fs_Hz = StepPhase.Fs_Hz;
		}

		#endregion
	}
}
