/*
 * Measures harmonic distortion and attenuation across a series of generator levels using
 * Calc.O42_Rx. ResettingSignal arms sync recognition and sizes eight arrays with one slot per
 * phase after the first. ResettingPhase records each phase's level and rescales the ADC from the
 * last measured attenuation, and Measure handles every data block. In a sync phase Measure holds
 * results until Calc.RecgnSign reports success, then either advances the phase or sets a start
 * delay. After that it fills the current phase's slot and republishes every array against
 * Arr_dBm0.
 */
using System;
using CommonData;
using Signal_Processing;

namespace Meter
{
	public class Met_O42 : Met_
	{
		public float[] Arr_dBm0;
		public float[] K2_prc_dBm0;
		public float[] K3_prc_dBm0;
		public float[] K23_prc_dBm0;
		public float[] A2_dB_dBm0;
		public float[] A3_dB_dBm0;
		public float[] A23_dB_dBm0;
		public float[] AmplCh_dBm0_dBm0;
		
		public Met_O42()
		{
		}
		
		public void ResettingSignal(Signal _data)
		{
			base.Reset(_data);
			// A sync phase that follows becomes DataPhase, so RecgnSignSet below uses its Timer_ms
			// as the recognition time.
			if ((DataPhase.NextPhase>0) && (((TStepPhase)(_data.StepPhase[DataPhase.NextPhase])).bSync)) DataPhase = ((TStepPhase)(_data.StepPhase[DataPhase.NextPhase]));
			
			Calc.RecgnSignSet(1.5f,DataPhase.Timer_ms/1000.0f,-40f,100f,1);
			
			int Size = 1;
			// Slot n-1 belongs to phase n; for example, 6 phases give 5 slots, and with one phase
			// the arrays still have length 1.
			if (_data.StepPhase.Count>1) Size = _data.StepPhase.Count - 1;
			
			Arr_dBm0 = new float[Size];
			K2_prc_dBm0 = new float[Size];
			K3_prc_dBm0 = new float[Size];
			K23_prc_dBm0 = new float[Size];
			A2_dB_dBm0 = new float[Size];
			A3_dB_dBm0 = new float[Size];
			A23_dB_dBm0 = new float[Size];
			AmplCh_dBm0_dBm0 = new float[Size];
			
			for (int i=0;i<Size;i++)
			{
				Arr_dBm0[i] = 0f;
				// Values start at MetPar.dB and levels at 0 until the phase that owns the slot is
				// measured.
				K2_prc_dBm0[i] = MetPar.dB;
				K3_prc_dBm0[i] = MetPar.dB;
				K23_prc_dBm0[i] = MetPar.dB;
				A2_dB_dBm0[i] = MetPar.dB;
				A3_dB_dBm0[i] = MetPar.dB;
				A23_dB_dBm0[i] = MetPar.dB;
				AmplCh_dBm0_dBm0[i] = MetPar.dB;
			}
			
			if (MetPar.Val["K2_prc_dBm0"] != null) Calc.SetArr(Arr_dBm0,K2_prc_dBm0,Size,"K2_prc_dBm0");
			if (MetPar.Val["K3_prc_dBm0"] != null) Calc.SetArr(Arr_dBm0,K3_prc_dBm0,Size,"K3_prc_dBm0");
			if (MetPar.Val["K23_prc_dBm0"] != null) Calc.SetArr(Arr_dBm0,K23_prc_dBm0,Size,"K23_prc_dBm0");
			if (MetPar.Val["A2_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,A2_dB_dBm0,Size,"A2_dB_dBm0");
			if (MetPar.Val["A3_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,A3_dB_dBm0,Size,"A3_dB_dBm0");
			if (MetPar.Val["A23_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,A23_dB_dBm0,Size,"A23_dB_dBm0");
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
					// Not done for slot 0; later slots use the new level minus CorrAtt, plus 11.
					Calc.SetAttAmplADC(DataPhase.Gen_L[0] - CorrAtt + 11);
					DataPhase.Met_Max_L = Calc.FFT.idxM_scl_Vp1;
				}
			}
			
			Calc.O42_Init = 0;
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
				// retCode stays 0 while recognition is pending, so RecgnSign is called again on
				// each block until it returns 1 or -1; -1 ends the phase through BreakPhase.
				if (retCode == 0) retCode = Calc.RecgnSign(834.0f,886.0f,1344.0f,1416.0f);
				if (retCode == 0) return;
				if (retCode == -1) {BreakPhase(data);return;}
				if (retCode == 1)
				{
					int tm_end_sync_ms = (int)((t_s_Phase-Calc.Recgn_Tim_s)*1000 + 0.5);
					if (!data.Gen_On)
					{
						// Generator off: the sync phase start is stored relative to
						// CODEC_timeStart_ms and the phase advances. The signal start then adds
						// the signal timer in ms minus this sync phase's Timer_ms.
						Setting.SyncPhase_timeStart_ms = Setting.CODEC_timeStart_ms + tm_end_sync_ms;
						NextPhase(data);
						Setting.SyncSignal_timeStart_ms = Setting.CODEC_timeStart_ms + tm_end_sync_ms + (DataSignal.Timer_s*1000 - data.Timer_ms);
						return;
					}
					else
					{
						// Generator on: measurement is delayed by the sync end time, at least
						// Dead_timeEnd_ms, and clearing bSync skips recognition for later blocks.
						if (tm_end_sync_ms < Setting.Dead_timeEnd_ms) tm_end_sync_ms = Setting.Dead_timeEnd_ms;
						tm_shift_ms = tm_end_sync_ms;
						data.bSync = false;
					}
				}
			}
			
			// Example: a tm_shift_ms of 800 keeps blocks out of O42_Rx until t_s_Phase reaches 0.8
			// s.
			if (t_s_Phase < (tm_shift_ms/1000f)) return;
			
			tick = System.Environment.TickCount;
			
			Calc.O42_Rx(data.Gen_L[0]);
			Calc.SetResult("Signal_dBm","",Calc.O42_Sign_dBm);
			Calc.SetResult("Att_dB","",Calc.O42_Att__dB);
			Calc.SetResult("Noise_dBm","",Calc.O42_Nois_dBm);
			Calc.SetResult("SNR_dB","",Calc.O42_SNR__dB);
			Calc.SetResult("A2_dB","",Calc.O42_A2___dB);
			Calc.SetResult("A3_dB","",Calc.O42_A3___dB);
			Calc.SetResult("A23_dB","",Calc.O42_A23__dB);
			Calc.SetResult("K2_prc","",Calc.O42_K2___prc);
			Calc.SetResult("K3_prc","",Calc.O42_K3___prc);
			Calc.SetResult("K23_prc","",Calc.O42_K23__prc);
			
			tick = System.Environment.TickCount;
			if (Calc.O42_Att__dB != MetPar.dB)
			{
				CorrAtt = Calc.O42_Att__dB;
			}
			
			Calc.oscillogram_V_ms(Calc.FFT);
			Calc.SetResult("Osc_V","",Calc.Osc_V,Calc.Osc_ms);
			
			tick = System.Environment.TickCount;
			
			if (DataSignal.currStepPhase>0)
			{
				K2_prc_dBm0[DataSignal.currStepPhase-1] = Calc.O42_K2___prc;
				K3_prc_dBm0[DataSignal.currStepPhase-1] = Calc.O42_K3___prc;
				K23_prc_dBm0[DataSignal.currStepPhase-1] = Calc.O42_K23__prc;
				
				A2_dB_dBm0[DataSignal.currStepPhase-1] = Calc.O42_A2___dB;
				A3_dB_dBm0[DataSignal.currStepPhase-1] = Calc.O42_A3___dB;
				A23_dB_dBm0[DataSignal.currStepPhase-1] = Calc.O42_A23__dB;
				
				AmplCh_dBm0_dBm0[DataSignal.currStepPhase-1] = Calc.O42_Att__dB;
			}
			Calc.SetResult("K2_prc_dBm0","",K2_prc_dBm0,Arr_dBm0);
			Calc.SetResult("K3_prc_dBm0","",K3_prc_dBm0,Arr_dBm0);
			Calc.SetResult("K23_prc_dBm0","",K23_prc_dBm0,Arr_dBm0);
			
			Calc.SetResult("A2_dB_dBm0","",A2_dB_dBm0,Arr_dBm0);
			Calc.SetResult("A3_dB_dBm0","",A3_dB_dBm0,Arr_dBm0);
			Calc.SetResult("A23_dB_dBm0","",A23_dB_dBm0,Arr_dBm0);
			
			Calc.SetResult("AmplCh_dBm0_dBm0","",AmplCh_dBm0_dBm0,Arr_dBm0);
		}
	}
}
