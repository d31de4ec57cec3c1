/*
 * Measures one signal phase by phase. ResettingSignal sizes the per-level result arrays and arms
 * sync recognition. ResettingPhase runs at each phase start to record that phase's generator level
 * and rescale the ADC, and Measure runs for every data block. In a sync phase Measure waits for
 * Calc.RecgnSign, then either advances the phase or delays measurement; after that it runs
 * Calc.O131_Rx and republishes the per-level arrays. CorrAtt, set from the measured attenuation,
 * links one phase's Measure to the next phase's ADC setting.
 */
using System;
using CommonData;
using Signal_Processing;

namespace Meter
{
	public class Met_O131 : Met_
	{
		public float[] Arr_dBm0;
		public float[] SNR_dB_dBm0;
		public float[] AmplCh_dBm0_dBm0;
		
		public Met_O131()
		{
		}
		
		public void ResettingSignal(Signal _data)
		{
			base.Reset(_data);
			// When the next phase is a sync phase it becomes DataPhase, so the recognizer below
			// gets that phase's timer.
			if ((DataPhase.NextPhase>0) && (((TStepPhase)(_data.StepPhase[DataPhase.NextPhase])).bSync)) DataPhase = ((TStepPhase)(_data.StepPhase[DataPhase.NextPhase]));
			
			Calc.RecgnSignSet(1.5f,DataPhase.Timer_ms/1000.0f,-40f,100f,1);
			
			int Size = 1;
			// Phase 0 gets no slot and phase n uses slot n-1: with 4 phases Size is 3, and a
			// single phase still gets one slot.
			if (_data.StepPhase.Count>1) Size = _data.StepPhase.Count - 1;
			
			Arr_dBm0 = new float[Size];
			SNR_dB_dBm0 = new float[Size];
			AmplCh_dBm0_dBm0 = new float[Size];
			
			for (int i=0;i<Size;i++)
			{
				Arr_dBm0[i] = 0f;
				SNR_dB_dBm0[i] = MetPar.dB;
				AmplCh_dBm0_dBm0[i] = MetPar.dB;
			}
			
			if (MetPar.Val["SNR_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,SNR_dB_dBm0,Size,"SNR_dB_dBm0");
			if (MetPar.Val["AmplCh_dBm0_dBm0"] != null) Calc.SetArr(Arr_dBm0,AmplCh_dBm0_dBm0,Size,"AmplCh_dBm0_dBm0");
		}
		
		public void ResettingPhase()
		{
			base.ResetPhase();
			if (DataSignal.currStepPhase>0)
			{
				Arr_dBm0[DataSignal.currStepPhase - 1] = DataPhase.Gen_L[0];
				if ((DataSignal.currStepPhase-1)>0)
				{
					// Skipped for slot 0; later slots set the ADC from the new level minus the
					// last measured attenuation, plus 14.
					Calc.SetAttAmplADC(DataPhase.Gen_L[0] - CorrAtt + 14);
					DataPhase.Met_Max_L = Calc.FFT.idxM_scl_Vp1;
				}
			}
			
			Calc.O131_Init = 0;
		}
		
		public override void Measure(TStepPhase data)
		{
			int tick = System.Environment.TickCount;
			base.Measure(data);
			
			tick = System.Environment.TickCount;
			
			cur_T_s += T_s;
			Calc.SetResult("Timer_s","",cur_T_s);
			
			Calc.spectr_dBm_Hz(Calc.FFT,dF_Hz*8);
			Calc.SetResult("Spectr_dBm_25Hz","",Calc.Spectr_dBm,Calc.Spectr_Hz);
			
			t_s_Phase += T_s;
			
			if (data.bSync)
			{
				if (retCode == 0) retCode = Calc.RecgnSign(330f,450f,450f,590f);
				if (retCode == 0) return;
				if (retCode == -1) {BreakPhase(data);return;}
				if (retCode == 1)
				{
					// Rounded time since the sign was recognized; for example, t_s_Phase 2.0 s and
					// Recgn_Tim_s 1.25 s give 750 ms.
					int tm_end_sync_ms = (int)((t_s_Phase-Calc.Recgn_Tim_s)*1000 + 0.5);
					if (!data.Gen_On)
					{
						Setting.SyncPhase_timeStart_ms = Setting.CODEC_timeStart_ms + tm_end_sync_ms;
						NextPhase(data);
						Setting.SyncSignal_timeStart_ms = Setting.CODEC_timeStart_ms + tm_end_sync_ms + (DataSignal.Timer_s*1000 - data.Timer_ms);
						return;
					}
					else
					{
						if (tm_end_sync_ms < Setting.Dead_timeEnd_ms) tm_end_sync_ms = Setting.Dead_timeEnd_ms;
						tm_shift_ms = tm_end_sync_ms;
						data.bSync = false;
					}
				}
			}
			
			if (t_s_Phase < (tm_shift_ms/1000f)) return;

			tick = System.Environment.TickCount;
			
			Calc.O131_Rx(data.Gen_L[0]);
			Calc.SetResult("Signal_dBm","",Calc.O131_Sign_dBm);
			Calc.SetResult("Att_dB","",Calc.O131_Att__dB);
			Calc.SetResult("Noise_dBm","Class_O131_Noise",Calc.O131_Nois_dBm);
			Calc.SetResult("SNR_dB","Class_O131_SNR",Calc.O131_SNR__dB);
			
			tick = System.Environment.TickCount;
			if (Calc.O131_Att__dB != MetPar.dB)
			{
				CorrAtt = Calc.O131_Att__dB;
			}
			
			Calc.oscillogram_V_ms(Calc.FFT);
			Calc.SetResult("Osc_V","",Calc.Osc_V,Calc.Osc_ms);
			
			tick = System.Environment.TickCount;
			
			if (DataSignal.currStepPhase>0)
			{
				SNR_dB_dBm0[DataSignal.currStepPhase-1] = Calc.O131_SNR__dB;
				AmplCh_dBm0_dBm0[DataSignal.currStepPhase-1] = Calc.O131_Att__dB;
			}
			Calc.SetResult("SNR_dB_dBm0","Class_O131SNR_dBm_dBm",SNR_dB_dBm0,Arr_dBm0);
			Calc.SetResult("AmplCh_dBm0_dBm0","Class_O131AmplCh_dBm_dBm",AmplCh_dBm0_dBm0,Arr_dBm0);
		}
	}
}
