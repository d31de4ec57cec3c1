/*
 * Uses the same receive-only phase scheme as the O131 variant, but measures a sine signal through
 * Calc.SIN_Main_Rx at the phase's generator level and frequency. Each receive block publishes
 * level, attenuation, frequency shift, noise and SNR, then harmonic distortion, jitter, the M50Hz
 * results and an oscillogram. SNR, SNRps and attenuation are kept per measured phase in arrays
 * indexed by cnt_meter_phase, with the phase generator levels in Arr_dBm0 as their x values.
 */
using System;
using CommonData;
using Signal_Processing;

namespace Meter
{
	public class Met_O132_TDA9 : Met_
	{
		public float[] Arr_dBm0;
		public float[] SNR_dB_dBm0;
		public float[] SNRps_dB_dBm0;
		public float[] AmplCh_dBm0_dBm0;
		public int cnt_meter_phase;
		
		public Met_O132_TDA9()
		{
		}
		
		public void ResettingSignal(Signal _data)
		{
			base.Reset(_data);
			Setting.bSaveSyncPhase_timeStart = true;
			int Size = 0;
			
			for (int i=0;i<_data.StepPhase.Count;i++)
			{
				TStepPhase data = (TStepPhase)(_data.StepPhase[i]);
				// Only phases with the generator off and no sync flag get a slot; for example,
				// five phases with two of them transmitting and none syncing give Size 3.
				if ((!data.Gen_On) && (!data.bSync)) Size++;
			}
			
			cnt_meter_phase = -1;
			
			Arr_dBm0 = new float[Size];
			SNR_dB_dBm0 = new float[Size];
			SNRps_dB_dBm0 = new float[Size];
			AmplCh_dBm0_dBm0 = new float[Size];
			
			for (int i=0;i<Size;i++)
			{
				Arr_dBm0[i] = 0f;
				SNR_dB_dBm0[i] = MetPar.dB;
				SNRps_dB_dBm0[i] = MetPar.dB;
				AmplCh_dBm0_dBm0[i] = MetPar.dB;
			}
			
			if (MetPar.Val["SNR_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,SNR_dB_dBm0,Size,"SNR_dB_dBm0");
			// Each array is registered with Calc.SetArr only when MetPar.Val has its name, and all
			// of them share Arr_dBm0 as x values.
			if (MetPar.Val["SNRps_dB_dBm0"] != null) Calc.SetArr(Arr_dBm0,SNRps_dB_dBm0,Size,"SNRps_dB_dBm0");
			if (MetPar.Val["AmplCh_dBm0_dBm0"] != null) Calc.SetArr(Arr_dBm0,AmplCh_dBm0_dBm0,Size,"AmplCh_dBm0_dBm0");
			
			Calc.SetResult("State_Signal","","[...]");
		}
		
		public void ResettingPhase()
		{
			base.ResetPhase();

			if ((!DataPhase.Gen_On) && (!DataPhase.bSync))
			{
				cnt_meter_phase++;
				// The phase's generator level becomes the x value of this phase's slot in every
				// result array.
				Arr_dBm0[cnt_meter_phase] = DataPhase.Gen_L[0];
				if (cnt_meter_phase>0)
				{
					// From the second measured phase on, the ADC is set from the new level minus
					// the attenuation measured in the previous phase, plus 6.
					Calc.SetAttAmplADC(DataPhase.Gen_L[0] - CorrAtt + 6);
					DataPhase.Met_Max_L = Calc.FFT.idxM_scl_Vp1;
				}
			}
			
			// Cleared at every phase start, whether or not the phase is measured.
			Calc.SIN_Main_Init = 0;
		}
		
		public override void Measure(TStepPhase data)
		{
			int tick = System.Environment.TickCount;
			base.Measure(data);
			
			cur_T_s += T_s;
			Calc.SetResult("Timer_s","",cur_T_s);
			
			Calc.spectr_dBm_Hz(Calc.FFT,dF_Hz*8);
			Calc.SetResult("Spectr_dBm_25Hz","",Calc.Spectr_dBm,Calc.Spectr_Hz);
			
			t_s_Phase += T_s;

			if (data.Gen_On)
			{
				Calc.SetResult("State_Signal","","передача сигнала");
				return;
			}
			Calc.SetResult("State_Signal","","прием сигнала");
			
			tick = System.Environment.TickCount;
			// Receives with the phase's own generator level and frequency; the HD, jitter and
			// M50Hz steps below take no input from this class and run after it in the same block.
			Calc.SIN_Main_Rx(data.Gen_L[0],data.Gen_F[0]);
			Calc.SetResult("Freq_Hz","Class_O132_Freq",Calc.SIN_Freq_Hz);
			Calc.SetResult("Signal_dBm","Class_O132_Signal",Calc.SIN_Signal_dBm);
			Calc.SetResult("Att_dB","Class_O132_Att",Calc.SIN_Att_dB);
			Calc.SetResult("Shift_Hz","Class_O132_Shift",Calc.SIN_Shift_Hz);
			Calc.SetResult("Noise_dBm","Class_O132_Noise",Calc.SIN_Noise_dBm);
			Calc.SetResult("NoisePs_dBm","Class_O132_NoisePs",Calc.SIN_NoisePs_dBm);
			Calc.SetResult("SNR_dB","Class_O132_SNR",Calc.SIN_SNR_dB);
			Calc.SetResult("SNRps_dB","Class_O132_SNRps",Calc.SIN_SNRps_dB);
			
			// MetPar.dB is also the fill value of empty slots; only other values replace CorrAtt.
			if (Calc.SIN_Att_dB != MetPar.dB)
			{
				CorrAtt = Calc.SIN_Att_dB;
			}
			
			tick = System.Environment.TickCount;
			
			Calc.SIN_HD___Rx();
			Calc.SetResult("K2_prc","Class_O132_K2",Calc.SIN_K2_prc);
			Calc.SetResult("K3_prc","Class_O132_K3",Calc.SIN_K3_prc);
			Calc.SetResult("K23_prc","Class_O132_K23",Calc.SIN_K23_prc);
			Calc.SetResult("A2_dB","Class_O132_A2",Calc.SIN_A2_dB);
			Calc.SetResult("A3_dB","Class_O132_A3",Calc.SIN_A3_dB);
			Calc.SetResult("A23_dB","Class_O132_A23",Calc.SIN_A23_dB);
			
			tick = System.Environment.TickCount;
			
			Calc.SIN_Jitt_Rx();
			Calc.SetResult("Jph__4__20_deg","Class_Jph__4__20_deg",Calc.SIN_Jph__4__20);
			Calc.SetResult("Jph_20_300_deg","Class_Jph_20_300_deg",Calc.SIN_Jph_20_300);
			Calc.SetResult("Jph__4_300_deg","Class_Jph__4_300_deg",Calc.SIN_Jph__4_300);
			Calc.SetResult("Jam__4__20_prc","Class_Jam__4__20_prc",Calc.SIN_Jam__4__20);
			Calc.SetResult("Jam_20_300_prc","Class_Jam_20_300_prc",Calc.SIN_Jam_20_300);
			Calc.SetResult("Jam__4_300_prc","Class_Jam__4_300_prc",Calc.SIN_Jam__4_300);
			Calc.SetResult("Jph_deg_Hz","",Calc.SIN_Spc_Jph_deg,Calc.SIN_Spc_Jit_Hz);
			Calc.SetResult("Jam_prc_Hz","",Calc.SIN_Spc_Jam_prc,Calc.SIN_Spc_Jit_Hz);
			
			tick = System.Environment.TickCount;
			
			Calc.SIN_Mk50_Rx();
			Calc.SetResult("M50Hz_min_Hz","",Calc.SIN_Mk50Hz_min_Hz);
			Calc.SetResult("M50Hz_min_dB","Class_O132_M50Hz_minAtt",Calc.SIN_Mk50Hz_min_dB);
			Calc.SetResult("M50Hz_dB_Hz","",Calc.SIN_Mk50Hz_dB,Calc.SIN_Mk50Hz_Hz);
			
			tick = System.Environment.TickCount;
			
			Calc.oscillogram_V_ms(Calc.FFT);
			Calc.SetResult("Osc_V","",Calc.Osc_V,Calc.Osc_ms);
			
			tick = System.Environment.TickCount;
			
			// Each block overwrites the slot, so the last block of a phase decides its stored
			// values.
			if (cnt_meter_phase>-1)
			{
				SNR_dB_dBm0[cnt_meter_phase] = Calc.SIN_SNR_dB;
				SNRps_dB_dBm0[cnt_meter_phase] = Calc.SIN_SNRps_dB;
				AmplCh_dBm0_dBm0[cnt_meter_phase] = Calc.SIN_Att_dB;
			}
			
			Calc.SetResult("SNR_dB_dBm0","Class_O132SNR_dBm_dBm",SNR_dB_dBm0,Arr_dBm0);
			Calc.SetResult("SNRps_dB_dBm0","Class_O132SNRps_dBm_dBm",SNRps_dB_dBm0,Arr_dBm0);
			Calc.SetResult("AmplCh_dBm0_dBm0","Class_O132AmplCh_dBm_dBm",AmplCh_dBm0_dBm0,Arr_dBm0);
		}
	}
}
