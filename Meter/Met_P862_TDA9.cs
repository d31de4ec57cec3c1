using System;
using System.Runtime.InteropServices;
using CommonData;

namespace Meter
{
    //-------------------------------------------------------------------------
    public class Met_P862_TDA9 : Met_
    {
        public float[] Deg;
        public float[] Src;

        //-------------------
        public nint DegPtr;
        public nint SrcPtr;
        public int szDeg;
        public int szDegMem;
        public int szSrc;
        public int szSrcMem;
        public int currIdx;

        public System.Threading.Thread P862MeasureThread;
        public CommonData.Setting.RESULT_INFO P862_Res;
        public float Met_AFC_Hz;

        private int cntDTMF_rcgn_1_OK;
        private int cnt2byteDTMF_rcgn_1_OK;
        private float DTMF_rcgn_all_s;
        private int DTMF_1;
        private int cntWait;

        private int StateReceive;
        private float DTMF_T_s;
        private int tm_P862_count;

        private int Downsample;

        //---------------------------------------------------------------------
        public Met_P862_TDA9()
        {
        }

        // 0
        //---------------------------------------------------------------------
        public void ResettingSignal(CommonData.Signal _data)
        {
            Reset(_data);

            Calc.SetResult("State_Signal", "", "", null);

            CommonData.Setting.bP862Exit = false;
            Downsample = 32;

            Calc.DTMF_0_rcgn_InitFlag = 0;

            Calc.InitPulseDetct(512, 0, 15000);
        }

        // 1
        //---------------------------------------------------------------------
        public void ResettingPhase()
        {
            ResetPhase();
            CommonData.Setting.Analyzer_param.Fs_Hz = DataPhase.Fs_Hz;

            if (DataPhase.numPhase == 0)
            {
                if ((int)(DataPhase.Fs_Hz + 0.5f) == 16000) 
                {
                    Downsample = 64;
                }
                CommonData.Setting.Get_P862Buff(
                    DataPhase.Gen_File, 
                    out Src, 
                    Downsample, 
                    DataPhase.Fs_Hz);
                szSrc = Src.Length;

                int npulse = 15;
                double mcD = (npulse * 
                    (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms) + 500) / 1000.0;
                Deg = new float[(int)((mcD + 4) * DataPhase.Fs_Hz) + szSrc];
                currIdx = 0;

                Calc.SetResult("State_Signal", "", "прием сигнала", null);
                CommonData.Setting.StartP862 = -1;

                // максимальное время ожидания 1го и 2го DTMF
                DTMF_rcgn_all_s = Deg.Length / DataPhase.Fs_Hz - 1;

                StateReceive = 0;
                DTMF_1 = 0;
                cntWait = 0;
                DTMF_T_s = 0.0f;
            }
            Met_AFC_Hz = DataPhase.Met_AFC_Hz;

            Calc.DTMF_sz = -1;
            DTMF_1 = 0;
            cntWait = 0;

        }


        // 2
        // 3
        // 4
        // 5
        // 6
        //---------------------------------------------------------------------
        public override void Measure(CommonData.TStepPhase data)
        {
            base.Measure(data);

            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);

            Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz);
            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);

            if (data.Gen_On)
            {
                Calc.SetResult("State_Signal", "", "передача сигнала", null);
                return;   // Генерация
            }
            //============================================
            switch (data.CodeForExit)
            {
                // 6
                //--- CODE_FOR_EXIT.SEND_P862R_DTMF -------------------
                case Constants.CODE_FOR_EXIT.SEND_P862R_DTMF:
                    DTMF_T_s += T_s;
                    int decodDTMF = Calc.DTMF_01_rcgn();

                    // 1й дтмф еще не пришел
                    //------------------------------------------------------------------
                    if (DTMF_1 == 0)
                    {
                        Calc.SetResult("State_Signal", "", "жду 1й DTMF", null);
                        if (decodDTMF == 1)
                        {
                            DTMF_1 = 1;

                            int  cnt = (int)((Calc.DTMF_sync_tm_ms + 500 - 200) * DataPhase.Fs_Hz / 1000);
                            cntDTMF_rcgn_1_OK = cnt / Setting.Analyzer_param.M_ADC_sz;
                            cnt2byteDTMF_rcgn_1_OK = cnt - cntDTMF_rcgn_1_OK * Setting.Analyzer_param.M_ADC_sz;
                        }
                    }
                    else
                    if (DTMF_1 == 1)
                    {
                        Calc.SetResult("State_Signal", "", "принят 1й DTMF", null);

                        cntWait++;
                        if (cntWait > cntDTMF_rcgn_1_OK)
                        {
                            StateReceive = 1;       // 1й DTMF - принят, идет прием сигнала Деги

                            DTMF_1 = 2;             // 1й DTMF - обработан, дежурим принимая, ждем 2й DTMF

                            Calc.DTMF_sz = -1;

                            DTMF_T_s = 0.0f;

                            currIdx = 0;
                            for (int i = 0; i < 75 * Downsample; i++)
                            {
                                Deg[currIdx++] = 0;
                            }
                        }
                    }
                    else
                    {
                        // 2й DTMF наступил
                        //------------------------------------------------------------------
                        if (decodDTMF == 2)
                        {
                            StateReceive = 2;
                            DTMF_1 = 0;
                            int arc = (int)((Calc.DTMF_sync_tm_ms + 500 - 200) * DataPhase.Fs_Hz / 1000 - Setting.Analyzer_param.M_ADC_sz);
                            szDeg = currIdx - arc + 75 * Downsample + (int)(320 * DataPhase.Fs_Hz / 1000);

                            for (int i = szDeg - 75 * Downsample - (int)(320 * DataPhase.Fs_Hz / 1000); i < szDeg; i++)
                            {
                                Deg[i] = 0;
                            }

                            szSrcMem = szSrc;
                            szDegMem = szDeg;
                            if (szDeg > szSrc) { szSrcMem = szDeg; szDegMem = szDeg; }
                            else if (szDeg < szSrc) { szSrcMem = szSrc; szDegMem = szSrc; }

                            SrcPtr = Marshal.AllocHGlobal(szSrcMem * 4);
                            DegPtr = Marshal.AllocHGlobal(szDegMem * 4);

                            Marshal.Copy(Src, 0, SrcPtr, szSrc);
                            Marshal.Copy(Deg, 0, DegPtr, szDeg);

                            Deg = null; Src = null;
                            //+++++++++++++++++++++++++++
                            base.NextPhase(data);
                        }
                        else
                        {
                            Calc.SetResult("State_Signal", "", "жду 2й DTMF", null);
                        }
                    }

                    //------------------------------------------------------------------
                    if (DTMF_T_s > DTMF_rcgn_all_s)
                    {
                        if (StateReceive == 0)
                        {
                            Calc.SetResult("State_Signal", "", "нет 1го DTMF", null);

                            BreakPhase(data);

                            data.NextPhase = DataSignal.StepPhase.Count - 1;
                        }

                        if (StateReceive == 1)
                        {
                            Calc.SetResult("State_Signal", "", "нет 2го DTMF", null);

                            BreakPhase(data);

                            DTMF_1 = 0;
                            StateReceive = 0;
                            DTMF_T_s = 0.0f;

                            data.NextPhase = DataSignal.StepPhase.Count - 1;
                        }
                    }
                    else if (StateReceive == 1)
                    {
                        for (int i = cnt2byteDTMF_rcgn_1_OK; i < Setting.Analyzer_param.M_ADC_sz; i++)
                        {
                            Deg[currIdx++] = Setting.Analyzer_param.M_ADC[i];
                        }
                        cnt2byteDTMF_rcgn_1_OK = 0;
                    }

                    break;

#if !BREAK_P862
                // 2
                case CommonData.Constants.CODE_FOR_EXIT.EXIT_P862R:
                    switch (CommonData.Setting.StartP862)
                    {
                        // -1
                        //-------------------------------------------------
                        case -1:
                            int szMem = Math.Max(szDeg, szSrc);

                            P862_Res.Reserv = Marshal.AllocHGlobal(80);
                            P862_Res.Compress = 1;
                            P862_Res.szSrc = szSrc;
                            P862_Res.Src = SrcPtr;
                            P862_Res.szDeg = szDeg;
                            P862_Res.Deg = DegPtr;

                            P862_Res.P862_AFC_size = Downsample * 8 / 2;
                            P862_Res.P862_AFC_dB = Marshal.AllocHGlobal(P862_Res.P862_AFC_size * 4);
                            P862_Res.P862_AFC_Hz = Marshal.AllocHGlobal(P862_Res.P862_AFC_size * 4);

                            int P_P862_Delay_ms = (int)(0.016f * CommonData.Setting.Analyzer_param.Fs_Hz + 0.5f);
                            P862_Res.P862_Delay_size = (szSrc - (int)(320 * DataPhase.Fs_Hz / 1000)) / P_P862_Delay_ms / 2 * 2;
                            P862_Res.P862_Delay_ms = Marshal.AllocHGlobal(P862_Res.P862_Delay_size * 4);
                            P862_Res.P862_Delay_s = Marshal.AllocHGlobal(P862_Res.P862_Delay_size * 4);

                            P862_Res.P862_DelayHist_size = 251;
                            P862_Res.P862_DelayHist_pc = Marshal.AllocHGlobal(P862_Res.P862_DelayHist_size * 4);
                            P862_Res.P862_DelayHist_ms = Marshal.AllocHGlobal(P862_Res.P862_DelayHist_size * 4);

                            P862_Res.szSrc_logVAD = szSrc / Downsample;
                            P862_Res.Src_logVAD = Marshal.AllocHGlobal(P862_Res.szSrc_logVAD * 4);
                            P862_Res.Src_logVAD_s = Marshal.AllocHGlobal(P862_Res.szSrc_logVAD * 4);
                            P862_Res.szSrc_VAD = szSrc / Downsample;
                            P862_Res.Src_VAD = Marshal.AllocHGlobal(P862_Res.szSrc_VAD * 4);

                            P862_Res.szDeg_logVAD = szDeg / Downsample;
                            P862_Res.Deg_logVAD = Marshal.AllocHGlobal(P862_Res.szDeg_logVAD * 4);
                            P862_Res.Deg_logVAD_s = Marshal.AllocHGlobal(P862_Res.szDeg_logVAD * 4);
                            P862_Res.szDeg_VAD = szDeg / Downsample;
                            P862_Res.Deg_VAD = Marshal.AllocHGlobal(P862_Res.szDeg_VAD * 4);

                            P862_Res.P862_frame_is_bad_size = (szMem - 150 * Downsample) / (Downsample * 8 / 2);
                            P862_Res.P862_frame_is_bad_flg = Marshal.AllocHGlobal(P862_Res.P862_frame_is_bad_size * 4);
                            P862_Res.P862_frame_is_bad_s = Marshal.AllocHGlobal(P862_Res.P862_frame_is_bad_size * 4);

                            P862_Res.P862_frame_was_skipped_size = (szMem - 150 * Downsample) / (Downsample * 8 / 2);
                            P862_Res.P862_frame_was_skipped_flg = Marshal.AllocHGlobal(P862_Res.P862_frame_was_skipped_size * 4);
                            P862_Res.P862_frame_was_skipped_s = Marshal.AllocHGlobal(P862_Res.P862_frame_was_skipped_size * 4);

                            Setting.StartP862 = 1;
                            Calc.SetResult("State_Signal", "", "обработка 0%", null);

                            P862_Res.Fs_Hz = (int)CommonData.Setting.Analyzer_param.Fs_Hz;
                            P862_Res.Met_AFC_Hz = Met_AFC_Hz;
                            P862_Res.P862_gen_peak_dBm = data.Gen_File_L_dBm;
                            P862_Res.P862_met_scale_dB = Setting.fMet_Max_L[data.Met_Max_L];

                            tm_P862_count = Environment.TickCount;

                            P862MeasureThread = new System.Threading.Thread(
                                new System.Threading.ThreadStart(StartP862MeasureThread));
                            P862MeasureThread.Start();
                            DTMF_T_s = 0.0f;
                            System.Threading.Thread.Sleep(1000);
                            break;

                        // 1
                        //-----------------------------------------
                        case 1:
                            if (CommonData.Setting.bP862Exit)
                            {
                                Met_.set_Exites(CommonData.Setting.bP862Exit);
                            }
                            int state = 0;
                            Met_.get_States(ref state);
                            if (state < 100)
                            {
                                Calc.SetResult("State_Signal", "", "обработка " + state.ToString() + "%", null);
                            }
                            break;

                        // 2
                        //-----------------------------------------
                        case 2:
                            int state_2 = 0;
                            Met_.get_States(ref state_2);
                            Calc.SetResult("State_Signal", "", "обработка " + state_2.ToString() + "%", null);

                            P862MeasureThread = null;
                            if (SrcPtr != System.IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(SrcPtr);
                                SrcPtr = System.IntPtr.Zero; P862_Res.Src = System.IntPtr.Zero;
                            }
                            if (DegPtr != System.IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(DegPtr);
                                DegPtr = System.IntPtr.Zero; P862_Res.Deg = System.IntPtr.Zero;
                            }

                            Calc.SetResult("MOS", "Class_P862_MOS", P862_Res.PESQ_MOS, null);
                            Calc.SetResult("LQ", "Class_P862_LQ", P862_Res.PESQ_LQ, null);
                            Calc.SetResult("Att_dB", "", P862_Res.P862_att_dB, null);
                            Calc.SetResult("P862_Err_cnt", "Class_P862_Err", P862_Res.P862_frame_is_bad_1, null);
                            Calc.SetResult("P862_Loss_cnt", "Class_P862_Loss", P862_Res.P862_frame_was_skipped_1, null);

                            //--- графики-АЧХ Класс_P862_AFC ---
                            float[] tmp_dB = new float[P862_Res.P862_AFC_size_ret];
                            float[] tmp_Hz = new float[P862_Res.P862_AFC_size_ret];
                            if (P862_Res.P862_AFC_dB != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_AFC_dB, tmp_dB, 0, P862_Res.P862_AFC_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_AFC_dB);
                                P862_Res.P862_AFC_dB = System.IntPtr.Zero;
                            }
                            if (P862_Res.P862_AFC_Hz != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_AFC_Hz, tmp_Hz, 0, P862_Res.P862_AFC_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_AFC_Hz);
                                P862_Res.P862_AFC_Hz = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["AFR_dB_Hz"] != null)
                            {
                                Calc.SetArr(tmp_Hz, tmp_dB, P862_Res.P862_AFC_size_ret, "AFR_dB_Hz");
                            }
                            Calc.SetResult("AFR_dB_Hz", "Class_P862_AFC", tmp_dB, tmp_Hz);
                            tmp_dB = null; tmp_Hz = null;

                            //--- гистограммы-задержек Класс_P862_Delay ---
                            float[] tmp_ms = new float[P862_Res.P862_Delay_size_ret];
                            float[] tmp_s = new float[P862_Res.P862_Delay_size_ret];
                            if (P862_Res.P862_Delay_ms != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_Delay_ms, tmp_ms, 0, P862_Res.P862_Delay_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_Delay_ms);
                                P862_Res.P862_Delay_ms = System.IntPtr.Zero;
                            }
                            if (P862_Res.P862_Delay_s != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_Delay_s, tmp_s, 0, P862_Res.P862_Delay_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_Delay_s);
                                P862_Res.P862_Delay_s = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_Delayl_ms_s"] != null)
                            {
                                Calc.SetArr(tmp_s, tmp_ms, P862_Res.P862_Delay_size_ret, "P862_Delayl_ms_s");
                            }
                            Calc.SetResult("P862_Delayl_ms_s", "", tmp_ms, tmp_s);
                            tmp_ms = null; tmp_s = null;

                            //--- графики-распределения-задержек Класс_P862_Hist ---
                            float[] tmp_pc = new float[P862_Res.P862_DelayHist_size_ret];
                            float[] tmp_delay_ms = new float[P862_Res.P862_DelayHist_size_ret];
                            if (P862_Res.P862_DelayHist_pc != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_DelayHist_pc, tmp_pc, 0, P862_Res.P862_DelayHist_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_DelayHist_pc);
                                P862_Res.P862_DelayHist_pc = System.IntPtr.Zero;
                            }
                            if (P862_Res.P862_DelayHist_ms != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_DelayHist_ms, tmp_delay_ms, 0, P862_Res.P862_DelayHist_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_DelayHist_ms);
                                P862_Res.P862_DelayHist_ms = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_Histogram"] != null)
                            {
                                Calc.SetArr(tmp_delay_ms, tmp_pc, P862_Res.P862_DelayHist_size_ret, "P862_Histogram");
                            }
                            Calc.SetResult("P862_Histogram", "", tmp_pc, tmp_delay_ms);
                            tmp_pc = null; tmp_delay_ms = null;

                            if (P862_Res.Reserv != System.IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(P862_Res.Reserv);
                                P862_Res.Reserv = System.IntPtr.Zero;
                            }

                            Calc.SetResult("P862_DelayAm_ms", "Class_P862_Delay", P862_Res.P862_Delay_ptp_ms, null);
                            Calc.SetResult("P862_DelaySKO_ms", "Class_P862_DelaySKO", P862_Res.P862_Delay_std_ms, null);
                            //--- графики-уровеней-сигнала-VAD Класс_P862_SignalEt + Класс_P862_Signal ---
                            float[] k1 = new float[P862_Res.szSrc_logVAD_ret];
                            float[] k1_s = new float[P862_Res.szSrc_logVAD_ret];
                            if (P862_Res.Src_logVAD != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.Src_logVAD, k1, 0, P862_Res.szSrc_logVAD_ret);
                                Marshal.FreeHGlobal(P862_Res.Src_logVAD);
                                P862_Res.Src_logVAD = System.IntPtr.Zero;
                            }
                            if (P862_Res.Src_logVAD_s != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.Src_logVAD_s, k1_s, 0, P862_Res.szSrc_logVAD_ret);
                                Marshal.FreeHGlobal(P862_Res.Src_logVAD_s);
                                P862_Res.Src_logVAD_s = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_SignalEt_dBm_s"] != null)
                            {
                                Calc.SetArr(k1_s, k1, P862_Res.szSrc_logVAD_ret, "P862_SignalEt_dBm_s");
                            }
                            k1 = null; k1_s = null;

                            float[] k2 = new float[P862_Res.szDeg_logVAD_ret];
                            float[] k2_s = new float[P862_Res.szDeg_logVAD_ret];
                            if (P862_Res.Deg_logVAD != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.Deg_logVAD, k2, 0, P862_Res.szDeg_logVAD_ret);
                                Marshal.FreeHGlobal(P862_Res.Deg_logVAD);
                                P862_Res.Deg_logVAD = System.IntPtr.Zero;
                            }
                            if (P862_Res.Deg_logVAD_s != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.Deg_logVAD_s, k2_s, 0, P862_Res.szDeg_logVAD_ret);
                                Marshal.FreeHGlobal(P862_Res.Deg_logVAD_s);
                                P862_Res.Deg_logVAD_s = System.IntPtr.Zero;
                            }
                            if (P862_Res.Deg_VAD != System.IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(P862_Res.Deg_VAD);
                                P862_Res.Deg_VAD = System.IntPtr.Zero;
                            }
                            if (P862_Res.Src_VAD != System.IntPtr.Zero)
                            {
                                Marshal.FreeHGlobal(P862_Res.Src_VAD);
                                P862_Res.Src_VAD = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_Signal_dBm_s"] != null)
                            {
                                Calc.SetArr(k2_s, k2, P862_Res.szDeg_logVAD_ret, "P862_Signal_dBm_s");
                            }
                            k2 = null; k2_s = null;

                            //--- графики-потери-пакетов Калсс_P862_Err_F ---
                            float[] q_is_bad_flg = new float[P862_Res.P862_frame_is_bad_size_ret];
                            float[] q_is_bad_s = new float[P862_Res.P862_frame_is_bad_size_ret];
                            if (P862_Res.P862_frame_is_bad_flg != System.IntPtr.Zero)
                            {
                                byte[] pp = new byte[P862_Res.P862_frame_is_bad_size_ret];
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_frame_is_bad_flg, pp, 0, P862_Res.P862_frame_is_bad_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_frame_is_bad_flg);
                                P862_Res.P862_frame_is_bad_flg = System.IntPtr.Zero;
                                for (int i = 0; i < P862_Res.P862_frame_is_bad_size_ret; i++)
                                {
                                    q_is_bad_flg[i] = pp[i];
                                }
                            }
                            if (P862_Res.P862_frame_is_bad_s != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_frame_is_bad_s, q_is_bad_s, 0, P862_Res.P862_frame_is_bad_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_frame_is_bad_s);
                                P862_Res.P862_frame_is_bad_s = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_Err_cnt_s"] != null)
                            {
                                Calc.SetArr(q_is_bad_s, q_is_bad_flg, P862_Res.P862_frame_is_bad_size_ret, "P862_Err_cnt_s");
                            }
                            Calc.SetResult("P862_Err_cnt_s", "", q_is_bad_flg, q_is_bad_s);
                            q_is_bad_flg = null; q_is_bad_s = null;

                            //--- графики-потери-пакетов Калсс_P862_Loss_F ---
                            float[] q_was_skipped_flg = new float[P862_Res.P862_frame_was_skipped_size_ret];
                            float[] q_was_skipped_s = new float[P862_Res.P862_frame_was_skipped_size_ret];
                            if (P862_Res.P862_frame_was_skipped_flg != System.IntPtr.Zero)
                            {
                                byte[] bb = new byte[P862_Res.P862_frame_was_skipped_size_ret];
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_frame_was_skipped_flg, bb, 0, P862_Res.P862_frame_was_skipped_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_frame_was_skipped_flg);
                                P862_Res.P862_frame_was_skipped_flg = System.IntPtr.Zero;
                                for (int i = 0; i < P862_Res.P862_frame_was_skipped_size_ret; i++)
                                {
                                    q_was_skipped_flg[i] = bb[i];
                                }
                            }
                            if (P862_Res.P862_frame_was_skipped_s != System.IntPtr.Zero)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(P862_Res.P862_frame_was_skipped_s, q_was_skipped_s, 0, P862_Res.P862_frame_was_skipped_size_ret);
                                Marshal.FreeHGlobal(P862_Res.P862_frame_was_skipped_s);
                                P862_Res.P862_frame_was_skipped_s = System.IntPtr.Zero;
                            }
                            if (CommonData.MetPar.Val["P862_Loss_cnt_s"] != null)
                            {
                                Calc.SetArr(q_was_skipped_s, q_was_skipped_flg, P862_Res.P862_frame_was_skipped_size_ret, "P862_Loss_cnt_s");
                            }
                            Calc.SetResult("P862_Loss_cnt_s", "", q_was_skipped_flg, q_was_skipped_s);
                            q_was_skipped_flg = null; q_was_skipped_s = null;

                            DTMF_1 = 0;
                            StateReceive = 0;
                            DTMF_T_s = 0.0f;

                            int ktm_P862_count = Environment.TickCount - tm_P862_count;
                            int K = 12 * 1000 - ktm_P862_count;
                            if (!Setting.bPassiveStart && data.Direct != 3)
                            {
                                NextPhaseDelay(data, K);
                                Setting.StartP862 = 4;
                            }
                            else
                            {
                                NextPhaseDelay(data, K);
                                Setting.StartP862 = 4;
                            }

                            break;
                    }
                    break;
#endif
                // 3
                case CommonData.Constants.CODE_FOR_EXIT.SEND_INIT_DTMF:
                // 4
                case CommonData.Constants.CODE_FOR_EXIT.SEND_EMPTY_DTMF:
                    break;

                // 5
                case CommonData.Constants.CODE_FOR_EXIT.WAIT_SYNC_DTMF:
                    if (DataSignal.id_Signal == 876)
                    {
                        if (Calc.CheckPulseDetct())
                        {
                            data.NextPhase = DataSignal.StepPhase.Count - 1;
                            NextPhase(data);
                            Calc.DTMF_sz = -1;
                            break;
                        }
                    }

                    int decodDTMF_sync = Calc.DTMF_01_rcgn();

                    // ждем появления 1го синхроDTMF
                    if (DTMF_1 == 0)
                    {
                        Calc.SetResult("State_Signal", "", "жду синхроDTMF", null);

                        if (decodDTMF_sync == 2)
                            DTMF_1 = 1;
                    }

                    if (DTMF_1 == 1)
                    {
                        NextPhaseDelay(data, Calc.DTMF_sync_tm_ms);
                        Calc.DTMF_sz = -1;
                        DTMF_1 = -1;
                        StateReceive = 0;
                        DTMF_T_s = 0.0f;
                        Calc.SetResult("State_Signal", "", "принят синхроDTMF", null);
                    }
                    break;

                default:
                    break;
            }
        }
        //---------------------------------------------------------------------
        private void StartP862MeasureThread()
        {
            Met_.start_pesq_buff_struct(ref P862_Res);
            Setting.StartP862 = 2;
        }
    }// end class Met_P862_TDA9
    //-------------------------------------------------------------------------
}
