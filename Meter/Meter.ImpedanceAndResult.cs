/*
 * Runs three per-block measurement handlers, each called through Measure once per analysis block
 * after ResettingSignal and ResettingPhase. Met_Demod_Result is a state machine: it sends packed
 * results as DTMF phases, then decodes DTMF replies and picks the next phase from the reply code.
 * Both impedance classes take the FFT at 38 tones spaced 100 Hz apart. They average background
 * blocks into a magnitude and phase baseline, then turn later blocks into resistance, reactance,
 * capacitance and inductance curves. All state lives in the shared Calc and CommonData objects, so
 * only one handler can use the receiver and baseline arrays at a time.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.OleDb;

namespace Meter
{
	public class Met_Demod_Result : Met_
	{
		/// <summary>
		/// Symbol count seen on the previous call; a rise in Calc.DTMF_sz counts as progress.
		/// </summary>
		private int prevDTMF_sz;
		/// <summary>
		/// Number of calls in a row without progress; it reaches at most 2 before the receiver is
		/// reset.
		/// </summary>
		private int cnt_prevDTMF;
		private int ret_code = 0;
		/// <summary>
		/// Set after a phase switch is scheduled, so later blocks of the same phase are ignored
		/// until ResettingPhase clears it.
		/// </summary>
		private bool waitNextPhase = false;
		/// <summary>
		/// Counts repeats and stalls; above 2 or 3, depending on the path, the session is
		/// abandoned.
		/// </summary>
		private int cnt_repeat = 0;
		/// <summary>
		/// Send stage in passive mode: 0 start, -1 waiting for Calc._ClQual_Param.bUpdateValues to
		/// clear, 1 build the blocks, 2 done. Stage 2 has no case, so it falls through to
		/// reception.
		/// </summary>
		private int readyResult = 0;
		private bool bWaitQuote = false;
		private int tmWaitQuote = 0;
		/// <summary>
		/// These three fields keep the modem's receive state so ResettingSignal can put it back
		/// into CommonData.DTMF_Modem for the next signal.
		/// </summary>
		public Hashtable ReceiveValues_Result;
		public byte rec_uid_pack_Result;
		public short ReceiveCnt_Block_Result;

		public Met_Demod_Result()
		{
			ReceiveValues_Result = new Hashtable();	rec_uid_pack_Result = 0; ReceiveCnt_Block_Result=0;
		}

		public void ResettingSignal(CommonData.Signal _data)
		{
			Reset(_data);
			Calc.DTMF_sz = -1;
			cnt_repeat = 0;
			if(!CommonData.Setting.bPassiveStart)Calc.SetResult("State_Signal", "" , "жду результатов" , null);
			else Calc.SetResult("State_Signal", "" , "передача блоков" , null);
			readyResult = 0;
			bWaitQuote = false;
			tmWaitQuote = 0;
			Calc.InitPulseDetct(512,0,15000);
			// Hands the kept receive state back to the shared modem, so block counting goes on
			// across signals rather than starting over.
			CommonData.DTMF_Modem.ReceiveValues = ReceiveValues_Result; CommonData.DTMF_Modem.rec_uid_pack = rec_uid_pack_Result; CommonData.DTMF_Modem.ReceiveCnt_Block = ReceiveCnt_Block_Result;
		}

		public void ResettingPhase()
		{
			ResetPhase();
			Calc.DTMF_sz = -1;
			// Lets Measure act again in the new phase after the previous one set waitNextPhase.
			waitNextPhase = false;
		}

		public override void Measure(CommonData.TStepPhase data)
		{
			base.Measure(data);
			cur_T_s += T_s;
			Calc.SetResult("Timer_s", "" , cur_T_s, null);
			Calc.spectr_dBm_Hz(Calc.FFT,dF_Hz*8);
			Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
			t_s_Phase += T_s;
			// For signal id 873, a pulse found by the detector that ResettingSignal set up ends
			// the phase and forces a fresh receiver.
			if(DataSignal.id_Signal == 873 && Calc.CheckPulseDetct())
			{
				BreakPhase(data);
				Calc.DTMF_sz = -1;
				return;
			}
			// While the generator is sending, nothing is received and any pending wait for a reply
			// is dropped. The reply timer starts again once sending stops.
			if(data.Gen_On)
			{
				bWaitQuote = false;
				tmWaitQuote = 0;
				return;
			}
			if(waitNextPhase) return;
			if(CommonData.Setting.bPassiveStart && data.numPhase == 0)
			{
				switch(readyResult)
				{
					case 0:
					if(DataSignal.id_Signal == 873)
					{
						if (!Calc._ClQual_Param.bUpdateValues)
						{
							Calc._ClQual_Param.Count_AccessCalls_cnt++;
							Calc._ClQual_Param.Count_Calls_cnt = CommonData.Setting.curr_cnt;
							Calc._ClQual_Param.Result_Call = CommonData.RESULT_CALL.CALL_INSTALL;
							if(CommonData.MetPar.Val["Result_Call"] != null)
							{
								((object[])((CommonData.Result)CommonData.MetPar.Val["Result_Call"]).Res.Val)[0] = "Вызов состоялся";
							}
							Calc._ClQual_Param.bUpdateValues = true;
						}
						// For id 873 the call statistics are recorded once. The stage then waits
						// in -1 until bUpdateValues is cleared elsewhere.
						readyResult = -1;
						return;
					}
					else
					{
						readyResult = 1;
						return;
					}
					case -1:
						if(!Calc._ClQual_Param.bUpdateValues)readyResult = 1;
						return;
					case 1:
						readyResult = 2;
						// Packs the results into blocks and writes one block into each following
						// phase. Each phase gets 500 ms added to its DTMF length, and the
						// end-of-signal time grows by the sum plus 180000 ms. For example, three
						// blocks of 2000 ms give 3*2500 + 180000 = 187500.
						string msg = "";
						CommonData.DTMF_Modem.AddVal2ToMsg(ref msg, 16);
						CommonData.DTMF_Modem.PackResult(ref msg);
						ArrayList countBlock = new ArrayList();
						CommonData.DTMF_Modem.GetCountBlock(ref countBlock, msg);
						int startPhase = data.numPhase+1, curPhase = 0;
						CommonData.Setting.deltaTimeEndSignalUpdate = 0;
						for(int i=0; i<countBlock.Count; i++)
						{
							curPhase = startPhase+i;
							CommonData.TStepPhase dataPhase = (CommonData.TStepPhase)DataSignal.StepPhase[curPhase];
							dataPhase.Gen_Symbol = (countBlock[i]).ToString();
							CommonData.DTMF_Modem.CreateDTMF(dataPhase);
							dataPhase.Timer_ms = dataPhase.Timer_ms+500;
							CommonData.Setting.deltaTimeEndSignalUpdate += dataPhase.Timer_ms;
						}
						CommonData.Setting.bTimeEndSignalUpdate = true;
						CommonData.Setting.deltaTimeEndSignalUpdate += 180000;
						Calc.SetResult("State_Signal", "" , "передача результатов" , null);
						if(DataSignal.id_Signal == 873)
						{
							// Id 873 starts its first block after a 6000 ms delay and stops
							// handling blocks meanwhile; other ids switch at once.
							NextPhaseDelay(data,6000);
							waitNextPhase = true;
						}
						else
						{
							NextPhase(data);
						}
						Calc.DTMF_sz = -1;
						return;
				}
			}
			// A size of -1 means the receiver must be set up again; the stall counters start over
			// with it.
			if(Calc.DTMF_sz == -1)
			{
				prevDTMF_sz = 0;
				cnt_prevDTMF = 0;
				Calc.DTMF_Rx_init(CommonData.Setting.Analyzer_param.M_ADC_sz,CommonData.Setting.Analyzer_param.Fs_Hz,CommonData.DTMF_Modem.cntFullModemSymbols,0);
			}
			ret_code = Calc.DTMF_Rx();
			// Any growth in the symbol count, or ret_code 1, counts as progress. While the phase
			// has under 20000 ms left, it is extended by 20000 ms so a message in progress is not
			// cut off.
			if(prevDTMF_sz < Calc.DTMF_sz || ret_code == 1)
			{
				cnt_prevDTMF = 0;
				if(data.TimerEnd_ms-Environment.TickCount < 20000)
				{
					data.TimerEnd_ms += 20000;
					CommonData.Setting.bTimeEndSignalUpdate = true;
					CommonData.Setting.deltaTimeEndSignalUpdate += 20000;
				}
				prevDTMF_sz = Calc.DTMF_sz;
				// A message is decoded only when all the expected symbols have arrived and
				// ret_code reports it complete.
				if(Calc.DTMF_sz == CommonData.DTMF_Modem.cntFullModemSymbols && ret_code == 1)
				{
					string msg = "";
					for(int i=0; i<Calc.DTMF_sz; i++)
					{
						// Codes 10 to 15 become the DTMF letters A–D, * and #; 0 to 9 stay digits.
						// For example, {1,14,10} becomes "1*A".
						if(Calc.DTMF_Sym[i] == 10)msg += "A";
						else if(Calc.DTMF_Sym[i] == 11)msg += "B";
						else if(Calc.DTMF_Sym[i] == 12)msg += "C";
						else if(Calc.DTMF_Sym[i] == 13)msg += "D";
						else if(Calc.DTMF_Sym[i] == 14)msg += "*";
						else if(Calc.DTMF_Sym[i] == 15)msg += "#";
						else msg += (Calc.DTMF_Sym[i]).ToString();
					}
					short cntBlock = -1;
					short numBlock = -1;
					cnt_repeat = 0;
					bWaitQuote = false;
					tmWaitQuote = 0;
					bool RepeatSeansSaveResult = false;


                    int iii = CommonData.DTMF_Modem.UnPackDTMF(msg, ref cntBlock, ref numBlock, ref RepeatSeansSaveResult);

					// A nonzero code means UnPackDTMF changed the modem state, so a copy is kept
					// in this object's fields.
					if(iii != 0)
					{
						rec_uid_pack_Result = CommonData.DTMF_Modem.rec_uid_pack;	ReceiveValues_Result = CommonData.DTMF_Modem.ReceiveValues; ReceiveCnt_Block_Result=CommonData.DTMF_Modem.ReceiveCnt_Block;
					}


					switch(iii)
					{
						// Bad checksum: only the receiver is reset, and the sender's next message
						// is waited for.
						case -1: Calc.SetResult("State_Signal", "" , "Ошибка CRC16" , null); Calc.DTMF_sz = -1;break;
						// These codes end the whole session; NextPhase -1 stops the phase chain.
						case 1: case 3: case 4: case 6: case 7:
							Calc.SetResult("State_Signal", "" , "Ошибка передачи" , null);
							BreakSeans(data);
							data.NextPhase = -1;
							Calc.DTMF_sz = -1;
							break;
						// One repeat request is built and placed in phase 1, which is sent after
						// 500 ms. The end time is set to that phase's length plus 20000 ms, not
						// added on. The calling thread then pauses 1000 ms.
						case -2:
							NextPhaseDelay(data,500);
							waitNextPhase = true;
							data.NextPhase = 1;
							string msg_RepeatBlock = "";
							CommonData.DTMF_Modem.AddVal2ToMsg(ref msg_RepeatBlock, 2);
							msg_RepeatBlock += CommonData.DTMF_Modem.msg_RepeatBlock;
							Calc.SetResult("State_Signal", "" , "потеря "+CommonData.DTMF_Modem.RepeatBlock, null);
							
							string command = "";
							CommonData.DTMF_Modem.GetOneBlock(ref command, msg_RepeatBlock);
							CommonData.TStepPhase dataPhase = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							dataPhase.Gen_Symbol = command;
							CommonData.DTMF_Modem.CreateDTMF(dataPhase);
							dataPhase.Timer_ms = dataPhase.Timer_ms+500;
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate = dataPhase.Timer_ms;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;
                            System.Threading.Thread.Sleep(1000);
							break;
						// Chains the stored block phases that need a repeat. Each phase is
						// PrevPhase + blockNumber - 1, and the last one links back to the current
						// phase. For example, blocks [2,5] with PrevPhase 3 give 3→4, 4→7 and
						// 7→numPhase.
						case -4:
							NextPhaseDelay(data,500);
							waitNextPhase = true;
							int startPhase = data.PrevPhase;
							int curPhase = 0;
							string strArr = "";
							CommonData.Setting.deltaTimeEndSignalUpdate = 0;
							for(int i=0; i<CommonData.DTMF_Modem.arrRepeatBlock.Count; i++)
							{
								if(strArr != "")strArr += ",";
								strArr += (CommonData.DTMF_Modem.arrRepeatBlock[i]).ToString();
								curPhase = startPhase + int.Parse(CommonData.DTMF_Modem.arrRepeatBlock[i].ToString())-1;
								dataPhase = (CommonData.TStepPhase)DataSignal.StepPhase[curPhase];
								if(i == CommonData.DTMF_Modem.arrRepeatBlock.Count-1)dataPhase.NextPhase = data.numPhase;
								else dataPhase.NextPhase = startPhase + int.Parse(CommonData.DTMF_Modem.arrRepeatBlock[i+1].ToString())-1;
								if(i == 0)data.NextPhase = curPhase;
								CommonData.Setting.deltaTimeEndSignalUpdate += dataPhase.Timer_ms;
							}
							CommonData.Setting.bTimeEndSignalUpdate = true;
							CommonData.Setting.deltaTimeEndSignalUpdate += 20000;
							Calc.SetResult("State_Signal", "" , "повтор "+strArr, null);
                            System.Threading.Thread.Sleep(1000);
							break;
						// Replies with command 17 from phase 1 and then ends, since that phase's
						// NextPhase is -1. Id 824 gets 1000 ms more on that phase.
						case 17:
							CommonData.Setting.UpdateAllResultInCycle = true;
							Calc.SetResult("State_Signal", "" , "результаты приняты" , null);
							NextPhaseDelay(data,500);
							waitNextPhase = true;
							data.NextPhase = 1;
							string command_17 = "";
							CommonData.DTMF_Modem.AddVal2ToMsg(ref command_17, 17);
							string strOneBlock = "";
							CommonData.DTMF_Modem.GetOneBlock(ref strOneBlock, command_17);
							CommonData.TStepPhase dataPhase_17 = (CommonData.TStepPhase)DataSignal.StepPhase[data.NextPhase];
							dataPhase_17.NextPhase = -1;
							dataPhase_17.Gen_Symbol = strOneBlock;
							CommonData.DTMF_Modem.CreateDTMF(dataPhase_17);
							dataPhase_17.Timer_ms = dataPhase_17.Timer_ms+500;
							if(DataSignal.id_Signal == 824)dataPhase_17.Timer_ms = dataPhase_17.Timer_ms+1000;
                            System.Threading.Thread.Sleep(1000);
							break;
						// The other side has confirmed the results; the session ends.
						case 18:
							Calc.SetResult("State_Signal", "" , "результаты переданы" , null);
							BreakSeans(data);
							data.NextPhase = -1;
							Calc.DTMF_sz = -1;
							break;
						// Progress only: the status shows block numBlock of cntBlock, and the
						// receiver is reset for the next block.
						case 0:
							Calc.SetResult("State_Signal", "" , "принят "+(numBlock).ToString()+" из "+(cntBlock).ToString() , null);
							Calc.DTMF_sz = -1;
							break;
						default:Calc.DTMF_sz = -1;break;
					}					
				}
			}
			else 
			{
				// Symbols arrived earlier but none now. The third stalled call resets the
				// receiver, and after more than 3 repeats the phase ends with a failure status.
				if(prevDTMF_sz > 0)
				{
					if(cnt_prevDTMF < 2)cnt_prevDTMF++;
					else
					{
						cnt_prevDTMF = 0;
						if(cnt_repeat > 3)
						{
							BreakPhase(data);
							Calc.SetResult("State_Signal", "" , "не приняты" , null);
						}
						else Calc.SetResult("State_Signal", "" , "разрыв передачи" , null);
						Calc.DTMF_sz = -1;
					}
					if(data.TimerEnd_ms-Environment.TickCount < 20000)
					{
						data.TimerEnd_ms += 20000;
						CommonData.Setting.bTimeEndSignalUpdate = true;
						CommonData.Setting.deltaTimeEndSignalUpdate += 20000;
						// cnt_prevDTMF is 2 only on the second stalled call, so in active mode for
						// ids 824 and 873 each stall raises cnt_repeat once before the reset.
						if(cnt_prevDTMF == 2 && !CommonData.Setting.bPassiveStart && (DataSignal.id_Signal == 824 || DataSignal.id_Signal == 873))
						{
							cnt_repeat++;
							return;
						}
					}
				}
				else if(Calc.DTMF_sz == 0 && CommonData.Setting.bPassiveStart)
				{
					Calc.SetResult("State_Signal", "" , "жду квитанцию" , null);
					if(!bWaitQuote)
					{
						bWaitQuote=true; tmWaitQuote=Environment.TickCount+CommonData.DTMF_Modem.WaitQuote_ms;
					}
					if(Environment.TickCount > tmWaitQuote)
					{
						// After more than 2 resends the session is restarted with its results
						// saved. Otherwise the phase before this one is sent again.
						if(cnt_repeat > 2)
						{
							RepeatSeansSaveResult(data);
							Calc.DTMF_sz = -1;
							Calc.SetResult("State_Signal", "" , "истекло время" , null);
							return;
						}
						data.NextPhase = data.numPhase-1;
						NextPhase(data);
						Calc.DTMF_sz = -1;
						Calc.SetResult("State_Signal", "" , "повтор "+((data.numPhase-data.PrevPhase).ToString())+" пакета" , null);
						cnt_repeat++;
					}
				}
			}
		}
	}


	public class Met_IMPEDANCE : Met_
	{
		public Met_IMPEDANCE()
		{
		}

		public void ResettingSignal(CommonData.Signal _data)
		{
			Reset(_data);
			// A start of -5 makes the first five background blocks count only as warm-up, kept out
			// of the baseline average.
			Calc.Imped_cntr = -5;
		}

		public void ResettingPhase()
		{
			ResetPhase();
		}

		public override void Measure(CommonData.TStepPhase data)
		{
			float[] F_Hz;
			int l, j, k, I_1;
			float P0_W, Fq_one = 100;
			// Tone k at (k+1)*100 Hz sits at spectrum index (k+1)*N_per_fq. N_delta is the
			// half-width of the bins summed around it; for example, T_s = 0.1 gives N_per_fq = 10
			// and N_delta = 1.
			int N_per_fq = (int)(100f*T_s+0.5f);
			int N_fq = 38;
			float Sum;
			float[] Fq_Hz = new float[N_fq];
			float[] Re_Mdf = new float[N_fq];
			float[] Im_Mdf = new float[N_fq];
			float[] Phi_rad = new float[N_fq];
			float[] ReMdf = new float[N_fq];
			float[] ImMdf = new float[N_fq];
			float Fi_rad;
			int N_delta = (int)(9f*T_s+0.5f);
			float FqrdMdf = 100000;
			float R_Rdf = 600;
			float R_N3 = 500000;	/* amplifier input impedance */
			// R_a is 600 Ω in parallel with 500 kΩ, about 599.28 Ω, which gives a gain factor K3
			// of about 2.0012.
			float R_a = R_Rdf*R_N3/(R_Rdf+R_N3);
			float K3 = (R_Rdf+R_a)/R_a;
			/* FOR DATA EXTRACTION */			
			float[] Z_Om;
			float[] Rez,Cez,Lez;
			float Num;
			float Denom;
			float Denom2;

			base.Measure( data);
			cur_T_s += T_s;
		    Calc.SetResult("Timer_s", "" , cur_T_s, null);

			Calc.spectr_dBm_Hz(Calc.FFT,dF_Hz*8);
			Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

			switch(data.CodeForExit)
			{
				case CommonData.Constants.CODE_FOR_EXIT.EXIT_EXCESS_ANALYZER_LEVEL: /* background measurement */
					Fq_Hz = new float[N_fq];
					// Generator level in dB, made linear and shared evenly over 38 tones; 0 dB
					// gives 1/38, about 0.0263 per tone.
					P0_W = (float)Math.Pow(10.0,(data.Gen_L[0]/10.0))/N_fq;
					for(k=0; k<N_fq; k++)
					{ 
						Fq_Hz[k] = (k+1)*Fq_one; 
						I_1 = N_per_fq+N_per_fq*k;
						l = (I_1-N_delta);
						j = (I_1+N_delta);
						I_1 = l;
						Sum = 0;
						while(I_1 < j)Sum += Calc.FFT.S_mW[I_1++];
						Re_Mdf[k] = K3*(float)Math.Sqrt(P0_W/Sum);
						// S_ReIm_V stores real and imaginary parts in turn, so the tone's pair
						// sits at 2*index and 2*index+1.
						I_1 = 2*(N_per_fq+N_per_fq*k);
						Phi_rad[k] = (float)Math.Atan2(Calc.FFT.S_ReIm_V[I_1+1],Calc.FFT.S_ReIm_V[I_1]);
						// Removes the phase 2π·f·45/Fs from the measured angle before it is
						// averaged or compared.
						Phi_rad[k] = (float)Calc.SubAngle(Phi_rad[k],Calc.NrmAngle((Calc.PI2*Fq_Hz[k]*45/CommonData.Setting.Analyzer_param.Fs_Hz)));
						if(Calc.Imped_cntr >= 0)
						{
							// Running mean: new = (old*n + x)/(n+1). At n = 0 the old value has no
							// weight; at n = 2 with old 0.3 and x 0.6 the result is 0.4.
							Calc.Imped_P0_rad[k] = (Calc.Imped_P0_rad[k]*(float)Calc.Imped_cntr + Phi_rad[k])/((float)Calc.Imped_cntr+1);
							Calc.Imped_M0_1[k] = (Calc.Imped_M0_1[k]*(float)Calc.Imped_cntr + Re_Mdf[k])/((float)Calc.Imped_cntr+1);
						}
					}
					Calc.Imped_cntr++;
					break;
				default:
					F_Hz = new float [N_fq];
					Z_Om = new float [N_fq];
					Phi_rad = new float [N_fq];
					Rez = new float [N_fq];
					Cez = new float [N_fq];
					Im_Mdf = new float [N_fq];
					Lez = new float [N_fq];
					P0_W = (float)Math.Pow(10.0,(data.Gen_L[0]/10.0))/N_fq;
					for(k=0; k<N_fq; k++)
					{ 
						F_Hz[k] = (k+1)*Fq_one;
						I_1 = N_per_fq+N_per_fq*k;		/* 1st freqency index in the problem */
						l = (I_1-N_delta);
						j = (I_1+N_delta);
						I_1 = l;
						Sum = 0;
						while(I_1 < j) Sum += Calc.FFT.S_mW[I_1++];
						Re_Mdf[k] = K3*(float)Math.Sqrt(P0_W/Sum);
						I_1 = 2*(N_per_fq+N_per_fq*k);
						Phi_rad[k] = (float)Math.Atan2(Calc.FFT.S_ReIm_V[I_1+1],Calc.FFT.S_ReIm_V[I_1]);
						Phi_rad[k] = (float)Calc.SubAngle(Phi_rad[k],Calc.NrmAngle((Calc.PI2*F_Hz[k]*45/CommonData.Setting.Analyzer_param.Fs_Hz)));
					}
					for(k=0;k<N_fq;k++)
					{ 
						Fi_rad =(float) Calc.SubAngle(Phi_rad[k],Calc.Imped_P0_rad[k]);
						// Divides by the background magnitude and subtracts the background phase,
						// giving a complex ratio for each tone.
						Re_Mdf[k] = Re_Mdf[k]/Calc.Imped_M0_1[k];
						ReMdf[k] = Re_Mdf[k]*(float)Math.Cos(Fi_rad);
						ImMdf[k] = Re_Mdf[k]*(float)Math.Sin(Fi_rad);
						Num = R_Rdf*R_N3*((ReMdf[k] - 1)*R_N3 - R_Rdf);
						// A negative numerator is clamped to 0, so the resistance found is never
						// negative.
						if(Num < 0)Num = 0;
						Denom = -R_Rdf*R_N3*R_N3*ImMdf[k];
						Denom2 = ((ReMdf[k] - 1)*R_N3 - R_Rdf)*((ReMdf[k] - 1)*R_N3 - R_Rdf) + ImMdf[k]*R_N3*(ImMdf[k]*R_N3);
						Im_Mdf[k] = -100000000;
						Lez[k] = -100000000;
						// The division is done only when Denom2 is large enough compared with
						// Num/100000. Otherwise every output for that tone is set to -100000000.
						if(Math.Abs(Denom2) > Math.Abs(Num/FqrdMdf))
						{
							Rez[k] = Num/Denom2;
							Cez[k] = Denom/Denom2;
							Z_Om[k] = (float)Math.Sqrt(Rez[k]*Rez[k]+Cez[k]*Cez[k]);
							// Phase is given in degrees (57.2958 per radian).
							Phi_rad[k] = (float)57.2958*(float)Math.Atan2(Cez[k],Rez[k]);
							// Reactance more negative than -0.2·R is taken as a capacitance,
							// scaled by 1e9. Reactance above 0.2·R is taken as an inductance
							// X/(2πf), scaled by 1e6. Outputs of neither kind keep -100000000.
							if(Cez[k] < -0.2f*Rez[k])
								Im_Mdf[k] = -1000000000/((float)Calc.PI2*F_Hz[k]*Cez[k]);
							if(Cez[k] > 0.2f*Rez[k])
								Lez[k] = 1000000/((float)Calc.PI2*F_Hz[k]/Cez[k]);
						}
						else
						{
							Rez[k] = -100000000;
							Cez[k] = -100000000;
							Z_Om[k] = -100000000;
							Phi_rad[k] = -100000000;
						}
					}
					Calc.SetResult("Z_Om_Hz","", Z_Om,F_Hz); Calc.SetResult("Ph_grd_Hz","", Phi_rad,F_Hz);Calc.SetResult("R_Om_Hz","", Rez,F_Hz);
					Calc.SetResult("X_Om_Hz","", Cez,F_Hz); Calc.SetResult("C_Om_Hz","", Im_Mdf,F_Hz); Calc.SetResult("L_Om_Hz","", Lez,F_Hz);
					break;
			}	
		}
	}

	public class Met_IMPEDANCE_TDA9 : Met_
	{
		public Met_IMPEDANCE_TDA9()
		{
		}

		public void ResettingSignal(CommonData.Signal _data)
		{
			Reset(_data);
			// Same method as Met_IMPEDANCE, but results are computed only while the generator is
			// on, and the curves are published with class names.
			CommonData.Setting.bSaveSyncPhase_timeStart = true;   
			Calc.Imped_cntr = -5;
			Calc.SetResult("State_Signal", "" , "[...]" , null);
		}

		public void ResettingPhase()
		{
			ResetPhase();
		}

		public override void Measure(CommonData.TStepPhase data)
		{
			float[] F_Hz;
			int l, j, k, I_1;
			float P0_W, Fq_one = 100;
			int N_per_fq = (int)(100f*T_s+0.5f);
			int N_fq = 38;
			float Sum;
			float[] Fq_Hz = new float [N_fq];
			float[] Re_Mdf = new float [N_fq];
			float[] Im_Mdf = new float [N_fq];
			float[] Phi_rad = new float [N_fq];
			float[] ReMdf = new float [N_fq];
			float[] ImMdf = new float [N_fq];
			float Fi_rad;
			int N_delta = (int)(9f*T_s+0.5f);
			float FqrdMdf = 100000;
			float R_Rdf = 600;
			float R_N3 = 500000;	/* amplifier input impedance */
			float R_a = R_Rdf*R_N3/(R_Rdf+R_N3);
			float K3 = (R_Rdf+R_a)/R_a;
			/* FOR DATA EXTRACTION */			
			float[] Z_Om;
			float[] Rez,Cez,Lez;
			float Num;
			float Denom;
			float Denom2;

			base.Measure( data);
			cur_T_s += T_s;
			Calc.SetResult("Timer_s", "" , cur_T_s, null);
			Calc.spectr_dBm_Hz(Calc.FFT,dF_Hz*8);
			Calc.SetResult("Spectr_dBm_25Hz", "" , Calc.Spectr_dBm, Calc.Spectr_Hz);

			// While the generator is off, only the status is updated and nothing is measured.
			if(data.Gen_On)Calc.SetResult("State_Signal", "" , "передача сигнала" , null);
			else
			{
				Calc.SetResult("State_Signal", "" , "прием сигнала" , null);
				return;
			}



			switch(data.CodeForExit)
			{

				case CommonData.Constants.CODE_FOR_EXIT.EXIT_EXCESS_ANALYZER_LEVEL: /* background measurement */

					Fq_Hz = new float [N_fq];
					P0_W = (float)Math.Pow(10.0,(data.Gen_L[0]/10.0))/N_fq;
					for(k=0; k<N_fq; k++)
					{ 
						Fq_Hz[k] = (k+1)*Fq_one; 
						I_1 = N_per_fq+N_per_fq*k;
						l = (I_1-N_delta);
						j = (I_1+N_delta);
						I_1 = l;Sum=0;
						while(I_1 < j)Sum += Calc.FFT.S_mW[I_1++];
						Re_Mdf[k] = K3*(float)Math.Sqrt(P0_W/Sum);
						I_1 = 2*(N_per_fq+N_per_fq*k);
						Phi_rad[k] = (float)Math.Atan2(Calc.FFT.S_ReIm_V[I_1+1],Calc.FFT.S_ReIm_V[I_1]);
						Phi_rad[k] = (float)Calc.SubAngle(Phi_rad[k],Calc.NrmAngle((Calc.PI2*Fq_Hz[k]*45/CommonData.Setting.Analyzer_param.Fs_Hz)));
						if(Calc.Imped_cntr >= 0)
						{
							Calc.Imped_P0_rad[k] = (Calc.Imped_P0_rad[k]*(float)Calc.Imped_cntr + Phi_rad[k])/((float)Calc.Imped_cntr+1);
							Calc.Imped_M0_1[k] = (Calc.Imped_M0_1[k]*(float)Calc.Imped_cntr + Re_Mdf[k])/((float)Calc.Imped_cntr+1);
						}
					}
					Calc.Imped_cntr++;
					break;
				default:
					F_Hz = new float[N_fq];
					Z_Om = new float[N_fq];
					Phi_rad = new float[N_fq];
					Rez = new float[N_fq];
					Cez = new float[N_fq];
					Im_Mdf = new float[N_fq];
					Lez = new float[N_fq];
					P0_W = (float)Math.Pow(10.0,(data.Gen_L[0]/10.0))/N_fq;
					for(k=0; k<N_fq; k++)
					{ 
						F_Hz[k] = (k+1)*Fq_one; 
						I_1 = N_per_fq+N_per_fq*k;		/* 1st freqency index in the problem */
						l = (I_1-N_delta);
						j = (I_1+N_delta);
						I_1 = l;Sum=0;
						while(I_1 < j)Sum += Calc.FFT.S_mW[I_1++];
						Re_Mdf[k] = K3*(float)Math.Sqrt(P0_W/Sum);
						I_1 = 2*(N_per_fq+N_per_fq*k);
						Phi_rad[k] = (float)Math.Atan2(Calc.FFT.S_ReIm_V[I_1+1],Calc.FFT.S_ReIm_V[I_1]);
						Phi_rad[k] = (float)Calc.SubAngle(Phi_rad[k],Calc.NrmAngle((Calc.PI2*F_Hz[k]*45/CommonData.Setting.Analyzer_param.Fs_Hz)));
					}
					for(k=0;k<N_fq;k++)
					{ 
 						Fi_rad =(float) Calc.SubAngle(Phi_rad[k],Calc.Imped_P0_rad[k]);
						// Unlike Met_IMPEDANCE, the magnitude here is not divided by Imped_M0_1;
						// only the background phase is subtracted.
						ReMdf[k] = Re_Mdf[k]*(float)Math.Cos(Fi_rad);
						ImMdf[k] = Re_Mdf[k]*(float)Math.Sin(Fi_rad);
						Num = R_Rdf*R_N3*((ReMdf[k] - 1)*R_N3 - R_Rdf);
						if(Num < 0)Num = 0;
						Denom = -R_Rdf*R_N3*R_N3*ImMdf[k];
						Denom2 = ((ReMdf[k] - 1)*R_N3 - R_Rdf)*((ReMdf[k] - 1)*R_N3 - R_Rdf) + ImMdf[k]*R_N3*(ImMdf[k]*R_N3);
						Im_Mdf[k] = -100000000;
						Lez[k] = -100000000;
						if(Math.Abs(Denom2) > Math.Abs(Num/FqrdMdf))
						{
							Rez[k] = Num/Denom2;
							Cez[k] = Denom/Denom2;
							Z_Om[k] = (float)Math.Sqrt(Rez[k]*Rez[k]+Cez[k]*Cez[k]);
							Phi_rad[k] = (float)57.2958*(float)Math.Atan2(Cez[k],Rez[k]);
							if(Cez[k] < -0.2f*Rez[k])
								Im_Mdf[k] = -1000000000/((float)Calc.PI2*F_Hz[k]*Cez[k]);
							if(Cez[k] > 0.2f*Rez[k])
								Lez[k] = 1000000/((float)Calc.PI2*F_Hz[k]/Cez[k]);
						}
						else
						{
							Rez[k] = -100000000;
							Cez[k] = -100000000;
							Z_Om[k] = -100000000;
							Phi_rad[k] = -100000000;
						}
					}
					Calc.SetResult("Z_Om_Hz","Class_Imped_Z", Z_Om,F_Hz); Calc.SetResult("Ph_grd_Hz","", Phi_rad,F_Hz);Calc.SetResult("R_Om_Hz","Class_Imped_R", Rez,F_Hz);
					Calc.SetResult("X_Om_Hz","Class_Imped_X", Cez,F_Hz); Calc.SetResult("C_Om_Hz","Class_Imped_C", Im_Mdf,F_Hz); Calc.SetResult("L_Om_Hz","Class_Imped_L", Lez,F_Hz);
					break;
			}	
		}
	}
}
