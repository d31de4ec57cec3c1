/*
 * Measures only the phases that have the generator off and no sync flag, with no sync recognition,
 * and gives each such phase its own slot in the per-level arrays. ResettingPhase advances
 * cnt_meter_phase for each such phase. Measure publishes the spectrum for every block, reports
 * transmit or receive state, and runs Calc.O131_Rx only while receiving.
 */
using System;
using CommonData;
using Signal_Processing;

namespace Meter
{
	public class Met_O131_TDA9 : Met_
	{
		public float[] Arr_dBm0;
		public float[] SNR_dB_dBm0;
		public float[] AmplCh_dBm0_dBm0;
		public int cnt_meter_phase;
		
		public Met_O131_TDA9()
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
				// Example: phases sync, transmit, receive, receive give Size 2, and the two
				// receive phases fill slots 0 and 1.
				if ((!data.Gen_On) && (!data.bSync)) Size++;
			}
			
			// -1 means no measured phase yet; ResettingPhase raises it before its first use as an
			// index.
			cnt_meter_phase = -1;
			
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

			Calc.SetResult("State_Signal","","[...]");
		}
		
		public void ResettingPhase()
		{
			base.ResetPhase();
			
			if ((!DataPhase.Gen_On) && (!DataPhase.bSync))
			{
				cnt_meter_phase++;
				Arr_dBm0[cnt_meter_phase] = DataPhase.Gen_L[0];
				if (cnt_meter_phase>0)
				{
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
			
			// Transmit blocks stop after the spectrum, so they never touch CorrAtt or the arrays.
			if (data.Gen_On)
			{
				Calc.SetResult("State_Signal","","передача сигнала");
				return;
			}
			Calc.SetResult("State_Signal","","прием сигнала");

			Calc.O131_Rx(data.Gen_L[0]);
			Calc.SetResult("Signal_dBm","",Calc.O131_Sign_dBm);
			Calc.SetResult("Att_dB","",Calc.O131_Att__dB);
			Calc.SetResult("Noise_dBm","Class_O131_Noise",Calc.O131_Nois_dBm);
			Calc.SetResult("SNR_dB","Class_O131_SNR",Calc.O131_SNR__dB);
			
			if (Calc.O131_Att__dB != MetPar.dB)
			{
				// Only a value other than MetPar.dB, which also fills empty slots, updates
				// CorrAtt, which the next measured phase uses in SetAttAmplADC.
				CorrAtt = Calc.O131_Att__dB;
			}
			
			Calc.oscillogram_V_ms(Calc.FFT);
			Calc.SetResult("Osc_V","",Calc.Osc_V,Calc.Osc_ms);
			
			tick = System.Environment.TickCount;
			
			// Guards blocks that arrive before the first measured phase has started.
			if (cnt_meter_phase>-1)
			{
				SNR_dB_dBm0[cnt_meter_phase] = Calc.O131_SNR__dB;
				AmplCh_dBm0_dBm0[cnt_meter_phase] = Calc.O131_Att__dB;
			}
			
			Calc.SetResult("SNR_dB_dBm0","Class_O131SNR_dBm_dBm",SNR_dB_dBm0,Arr_dBm0);
			Calc.SetResult("AmplCh_dBm0_dBm0","Class_O131AmplCh_dBm_dBm",AmplCh_dBm0_dBm0,Arr_dBm0);
		}
	}
}
