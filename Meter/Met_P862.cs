/*
 * Records a received audio signal that sits between two recognised DTMF tones, passes it with a
 * reference buffer to a native scoring routine on a worker thread, and publishes the scores and
 * arrays that routine returns. ResettingSignal and ResettingPhase prepare the reference buffer and
 * a capture array on phase 0. Measure is then called once per analyzer block and runs a receive
 * state machine until the second tone ends the recording. After that, Measure follows
 * Setting.StartP862: -1 allocates buffers and starts the thread, 1 polls progress, the worker sets
 * 2, and the 2 case copies results out, frees unmanaged memory and sets 4.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using CommonData;

namespace Meter
{
    /// <summary>
    /// Measurement step whose per-block Measure call drives both the capture and the hand-off to
    /// the native routine; the native side reads and fills the shared P862_Res structure.
    /// </summary>
    public class Met_P862:Met_
    {
        public string strFname = "S_mW_fdebug.txt";
        /// <summary>
        /// Managed capture buffer for the received signal, filled at currIdx and dropped once its
        /// contents are copied to DegPtr.
        /// </summary>
        public float[] Deg;
        /// <summary>
        /// Reference samples loaded in ResettingPhase; set to null after they are copied to SrcPtr.
        /// </summary>
        public float[] Src;
        /// <summary>
        /// Unmanaged float copies of Deg and Src handed to the native routine through P862_Res;
        /// freed in the StartP862 == 2 case.
        /// </summary>
        public IntPtr DegPtr, SrcPtr;  
        /// <summary>
        /// szDeg and szSrc count valid samples; the *Mem sizes are the allocation lengths, both
        /// raised to the larger of the two signals.
        /// </summary>
        public int szDeg, szDegMem, szSrc, szSrcMem; 
        /// <summary>
        /// Write position in Deg, which doubles as the count of samples captured so far.
        /// </summary>
        public int currIdx = 0; 
        public Thread P862MeasureThread;
        public Setting.RESULT_INFO P862_Res;
        public float Met_AFC_Hz;
        /// <summary>
        /// Whole analyzer blocks to skip after the first tone before capture begins;
        /// cnt2byteDTMF_rcgn_1_OK is the sample offset into the next block.
        /// </summary>
        private int cntDTMF_rcgn_1_OK;
        private int cnt2byteDTMF_rcgn_1_OK;
        /// <summary>
        /// Deadline in seconds of cur_T_s; passing it without the expected tone ends the phase
        /// early.
        /// </summary>
        private float DTMF_rcgn_all_s;
        /// <summary>
        /// Sub-state: 0 waits for the first tone, 1 counts skip blocks, 2 captures and waits for
        /// the second tone.
        /// </summary>
        private int DTMF_1;
        private int cntWait;
        /// <summary>
        /// 0 before capture, 1 while capturing, 2 once the signal is complete and Measure switches
        /// to driving the native routine.
        /// </summary>
        private int StateReceive;
        /// <summary>
        /// Reference samples per 4 ms (Fs/250), so 75*Downsample is always 300 ms and
        /// 150*Downsample is 600 ms at 8 kHz (32) or 16 kHz (64).
        /// </summary>
        private int Downsample;
        
        public Met_P862():base()
        {
        }

        /// <summary>
        /// Resets per-signal state; Downsample returns to 32 here and is raised to 64 only by
        /// ResettingPhase when the rate is 16 kHz.
        /// </summary>
        public void ResettingSignal(Signal _data)
        {
            Reset(_data);
            Setting.bP862Exit = false;
            Downsample = 32;
            Calc.DTMF_0_rcgn_InitFlag = 0;            
        }

        /// <summary>
        /// Only phase 0 loads the reference and resets the capture state, so later phases keep the
        /// capture in progress and update only the response setting.
        /// </summary>
        public void ResettingPhase()
        {
            ResetPhase();
            Setting.Analyzer_param.Fs_Hz = DataPhase.Fs_Hz;
            if (DataPhase.numPhase == 0)
            {
                // The rate is rounded first, so a value such as 15999.7 still selects 64.
                if ((int)(DataPhase.Fs_Hz + .5)==16000) Downsample = 64;
                Setting.Get_P862Buff(DataPhase.Gen_File, out Src, Downsample, DataPhase.Fs_Hz);
                szSrc = Src.Length;

                // Despite the name, the value is in whole seconds: with a 40 ms pulse and 40 ms
                // pause, (15*80+500)/1000 = 1.7 truncates to 1.
                int TimeOut_Recieve_ms = (int)((15 * (DTMF_Modem.Gen_Pulse_ms + DTMF_Modem.Gen_Pause_ms)+500)/1000.0f);
                // Room for the receive timeout plus 4 s of margin, plus the reference length; with
                // 1 s at 8000 Hz that is 40000 + szSrc samples.
                Deg = new float[(int)((TimeOut_Recieve_ms + 4) * DataPhase.Fs_Hz) + szSrc];
                Calc.SetResult("State_Signal","","прием сигнала",null);
                currIdx = 0;
                Setting.StartP862 = -1;
                // The first-tone deadline is one second less than the buffer's duration.
                DTMF_rcgn_all_s = Deg.Length / DataPhase.Fs_Hz - 1;
                StateReceive = 0;               
                DTMF_1 = 0;
                cntWait = 0;
            }
            Met_AFC_Hz = DataPhase.Met_AFC_Hz;
            Calc.DTMF_sz = -1;            
        }

        /// <summary>
        /// Each call advances the timer by one block duration T_s; the first branch captures, the
        /// else branch manages the native computation.
        /// </summary>
        public override void Measure(TStepPhase data)
        {
            cur_T_s += T_s;
            Calc.SetResult("Timer_s", "", cur_T_s, null);
            if (StateReceive < 2)
            {
                base.Measure(data);
                Calc.spectr_dBm_Hz(Calc.FFT, dF_Hz);
                Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
                int DTMF_Rcgn;
                // Recognition result of the current block: 1 marks the first tone, 2 the second.
                DTMF_Rcgn =  Calc.DTMF_01_rcgn();
                if (DTMF_1 == 0)
                {
                    if(DTMF_Rcgn == 1)
                    {
                        DTMF_1  = 1;
                        // Samples from the block start to 300 ms after the tone's sync time, split
                        // into whole blocks and a remainder; at 8000 Hz with a 100 ms sync and
                        // 1024-sample blocks, x = 3200, giving 3 blocks and offset 128.
                        int x = (int)((Calc.DTMF_sync_tm_ms + 500 - 200) * DataPhase.Fs_Hz / 1000);
                        cntDTMF_rcgn_1_OK = x / Setting.Analyzer_param.M_ADC_sz;
                        cnt2byteDTMF_rcgn_1_OK = x - cntDTMF_rcgn_1_OK * Setting.Analyzer_param.M_ADC_sz;
                    }
                }
                else if (DTMF_1 == 1)
                {
                    // One block per call, so this counts blocks until the computed skip has
                    // passed.
                    cntWait++;
                    if (cntWait > cntDTMF_rcgn_1_OK)
                    {
                        StateReceive = 1;
                        DTMF_1 = 2;
                        Calc.DTMF_sz = -1;
                        // The deadline is pushed forward by the elapsed time, giving the second
                        // tone the same window measured from capture start.
                        DTMF_rcgn_all_s += cur_T_s;

                        currIdx = 0;
                        // Capture starts with 300 ms of silence; samples from the current block
                        // follow in the StateReceive == 1 branch below.
                        for (int i = 0; i < 75*Downsample; i++)
                        {
                            Deg[currIdx++] = 0;
                        }                        
                    }
                }
                else
                {
                    // Recording ends only when the recogniser reports the second tone.
                    if (DTMF_Rcgn == 2)
                    {
                        StateReceive = 2;
                        DTMF_1 = 0;

                        // Sample offset of the second tone's sync point plus 300 ms, less one
                        // block, since that block has already been appended.
                        int idxDTMF = (int)((Calc.DTMF_sync_tm_ms + 500 - 200) * DataPhase.Fs_Hz / 1000 - Setting.Analyzer_param.M_ADC_sz);
                        // Trims the tail back by idxDTMF, then adds room for 300 ms of silence and
                        // 320 ms more (2400 + 2560 samples at 8 kHz with Downsample 32).
                        szDeg = currIdx - idxDTMF + 75 * Downsample + (int)(320 * DataPhase.Fs_Hz / 1000);
                        // Zeroes the final 300 ms plus 320 ms so the recording ends in silence,
                        // overwriting any tone samples in that range.
                        for (int i = szDeg - 75 * Downsample - (int)(320 * DataPhase.Fs_Hz / 1000); i < szDeg; i++)
                        {
                            Deg[i] = 0;
                        }
                        // Both allocations use the longer signal's length when they differ; only
                        // szSrc and szDeg samples are copied in, so any extra floats stay
                        // uninitialised.
                        szSrcMem = szSrc; szDegMem = szDeg;
                        if (szDeg > szSrc) { szSrcMem = szDeg; szDegMem = szDeg; }
                        if (szDeg < szSrc) { szSrcMem = szSrc; szDegMem = szSrc; }
                        
                        // Four bytes per float sample.
                        SrcPtr = Marshal.AllocHGlobal(szSrcMem * 4);
                        DegPtr = Marshal.AllocHGlobal(szDegMem * 4);
                        
                        Marshal.Copy(Src, 0, SrcPtr, szSrc);
                        Marshal.Copy(Deg, 0, DegPtr, szDeg);
                        // The managed arrays are released; from here on only the unmanaged copies
                        // hold the signals.
                        Deg = null; 
                        Src = null; 
                        // Returning skips the deadline check and the block copy for this call; the
                        // next call enters the else branch with StartP862 still -1.
                        return;
                    }                    
                }
              
                // Deadline passed: the state shows which tone was not seen, and both outcomes send
                // the step to the last phase.
                if (cur_T_s > DTMF_rcgn_all_s)
                {
                    if (StateReceive == 0)
                    {
                        Calc.SetResult("State_Signal", "", "нет 1го DTMF", null);
                        BreakPhase(data);
                        data.NextPhase = DataSignal.StepPhase.Count-1;
                    }
                    if (StateReceive == 1)
                    {
                        Calc.SetResult("State_Signal", "", "нет 2го DTMF", null);
                        BreakPhase(data);
                        DTMF_1 = 0;
                        StateReceive = 0;
                        data.NextPhase = DataSignal.StepPhase.Count-1;
                    }
                }
                else
                {
                    // Appends the block from the remainder offset; the first block after the skip
                    // starts mid-block, later ones start at 0.
                    if (StateReceive == 1)
                    {
                        for (int i = cnt2byteDTMF_rcgn_1_OK; i < Setting.Analyzer_param.M_ADC_sz; i++)
                        {
                            Deg[currIdx++] = Setting.Analyzer_param.M_ADC[i];
                        }
                        cnt2byteDTMF_rcgn_1_OK = 0;
                    }
                }
            }
            else
            {
                // Setting.StartP862 is written by the worker thread (2) and read here on each
                // call, so this switch is the handshake with the thread.
                switch (Setting.StartP862)
                {
                    case -1://запуск потока
                        // Frame-based result arrays are sized from the longer signal.
                        int SignalMax_sz = Math.Max(szDeg, szSrc);

                            // 80 bytes handed to the native side; freed in the 2 case.
                            P862_Res.Reserv = Marshal.AllocHGlobal(80);

                            P862_Res.Compress = 1;
                            P862_Res.szSrc = szSrc; P862_Res.Src = SrcPtr;
                            P862_Res.szDeg = szDeg; P862_Res.Deg = DegPtr;

                            // D*16/4 equals D*4: 128 entries at Downsample 32, 256 at 64.
                            P862_Res.P862_AFC_size = Downsample*16/4;
                            P862_Res.P862_AFC_dB = Marshal.AllocHGlobal(P862_Res.P862_AFC_size * 4);
                            P862_Res.P862_AFC_Hz = Marshal.AllocHGlobal(P862_Res.P862_AFC_size * 4);

                            // Samples in 16 ms, rounded: 128 at 8000 Hz.
                            int dF =(int)(0.016f * Setting.Analyzer_param.Fs_Hz + .5);
                            // Reference length minus 320 ms, in 16 ms steps, rounded down to even:
                            // (80000 - 2560) / 128 = 605, giving 604.
                            P862_Res.P862_Delay_size = (szSrc-(int)(320 * DataPhase.Fs_Hz / 1000)) / dF/2*2;
                            P862_Res.P862_Delay_ms = Marshal.AllocHGlobal(P862_Res.P862_Delay_size * 4);
                            P862_Res.P862_Delay_s = Marshal.AllocHGlobal(P862_Res.P862_Delay_size * 4);

                            P862_Res.P862_DelayHist_size = 251; 
                            P862_Res.P862_DelayHist_pc = Marshal.AllocHGlobal(P862_Res.P862_DelayHist_size * 4);
                            P862_Res.P862_DelayHist_ms = Marshal.AllocHGlobal(P862_Res.P862_DelayHist_size * 4);

                            // Voice-activity arrays hold one value per Downsample samples, i.e.
                            // per 4 ms.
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


                            // One entry per 16 ms frame after 600 ms: (80000 - 4800) / 128 = 587
                            // at 8 kHz.
                            P862_Res.P862_frame_is_bad_size =  (SignalMax_sz - 150 * Downsample)/ (Downsample * 16 / 4);
                            // Flag arrays use one byte per frame, unlike the four-byte time
                            // arrays.
                            P862_Res.P862_frame_is_bad_flg = Marshal.AllocHGlobal(P862_Res.P862_frame_is_bad_size);
                            P862_Res.P862_frame_is_bad_s = Marshal.AllocHGlobal(P862_Res.P862_frame_is_bad_size * 4);

                            P862_Res.P862_frame_was_skipped_size =  (SignalMax_sz - 150 * Downsample)/ (Downsample * 16 / 4);
                            P862_Res.P862_frame_was_skipped_flg = Marshal.AllocHGlobal(P862_Res.P862_frame_was_skipped_size);
                            P862_Res.P862_frame_was_skipped_s = Marshal.AllocHGlobal(P862_Res.P862_frame_was_skipped_size * 4);
                        // Set before the thread starts, so the worker's later write of 2 is not
                        // overwritten here.
                        Setting.StartP862 = 1;
                        Calc.SetResult("State_Signal","","обработка 0%",null);
   
                        P862_Res.Fs_Hz = (int)Setting.Analyzer_param.Fs_Hz;
                        P862_Res.Met_AFC_Hz = Met_AFC_Hz;
                        P862_Res.P862_gen_peak_dBm = data.Gen_File_L_dBm;
                        P862_Res.P862_met_scale_dB = Setting.fMet_Max_L[(int)data.Met_Max_L];
                        // The worker fills P862_Res through a ref call; Measure reads its results
                        // only after StartP862 becomes 2.
                        P862MeasureThread = new Thread(new ThreadStart(StartP862MeasureThread));
                        P862MeasureThread.Start();
                        break;
                    case 1:
                         // Forwards the exit request to the native side, which may stop the
                         // computation early.
                         if (Setting.bP862Exit == true) Met_.set_Exites(Setting.bP862Exit);                       
                        int Cur_P862States =0;
                        Met_.get_States(ref Cur_P862States);
                        // Progress is shown only below 100; the final value is shown in the 2
                        // case.
                        if (Cur_P862States < 100)
                        {
                            Calc.SetResult("State_Signal", "", "обработка " + Cur_P862States.ToString() + "%", null);
                        }
                        break;
                    // Worker finished: every unmanaged buffer is freed after its contents are
                    // copied, each only if its pointer is non-zero, and the field is zeroed.
                    case 2:                        
                        int i;
                        
                        int Cur_P862States_last =0;
                        Met_.get_States(ref Cur_P862States_last);
                        Calc.SetResult("State_Signal","","обработка " + Cur_P862States_last.ToString()+"%",null);
                 
                        P862MeasureThread = null;
                        if (SrcPtr != IntPtr.Zero) { Marshal.FreeHGlobal(SrcPtr); SrcPtr = IntPtr.Zero; P862_Res.Src = IntPtr.Zero; }
                        if (DegPtr != IntPtr.Zero) { Marshal.FreeHGlobal(DegPtr); DegPtr = IntPtr.Zero; P862_Res.Deg = IntPtr.Zero; }
                        
                        Calc.SetResult("MOS", "", P862_Res.PESQ_MOS, null);
                        Calc.SetResult("LQ", "", P862_Res.PESQ_LQ, null);
                        Calc.SetResult("Att_dB", "", P862_Res.P862_att_dB, null);
                        Calc.SetResult("P862_Err_cnt", "", P862_Res.P862_frame_is_bad_1, null);
                        Calc.SetResult("P862_Loss_cnt", "", P862_Res.P862_frame_was_skipped_1, null);


                        // Copies use the *_ret counts set by the native side, not the allocated
                        // sizes; if a pointer is zero the array stays all zeros.
                        float[] _P862_AFC_dB = new float[P862_Res.P862_AFC_size_ret];
                        float[] _P862_AFC_Hz = new float[P862_Res.P862_AFC_size_ret];
                        if (P862_Res.P862_AFC_dB != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_AFC_dB, _P862_AFC_dB, 0, P862_Res.P862_AFC_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_AFC_dB); P862_Res.P862_AFC_dB = IntPtr.Zero;
                        }
                        if (P862_Res.P862_AFC_Hz != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_AFC_Hz, _P862_AFC_Hz, 0, P862_Res.P862_AFC_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_AFC_Hz); P862_Res.P862_AFC_Hz = IntPtr.Zero;
                        }

                        // SetArr is called only when this result key exists in MetPar.Val.
                        if (MetPar.Val["AFR_dB_Hz"] != null)
                                     Calc.SetArr(_P862_AFC_Hz, _P862_AFC_dB, P862_Res.P862_AFC_size_ret, "AFR_dB_Hz");
                        Calc.SetResult("AFR_dB_Hz", "Class_P862_AFC", _P862_AFC_dB, _P862_AFC_Hz);
                        _P862_AFC_dB = null;
                        _P862_AFC_Hz = null;

                        float[] arrP862_Delay_ms    = new float[P862_Res.P862_Delay_size_ret];
                        float[] arrP862_Delay_ms_s  = new float[P862_Res.P862_Delay_size_ret];
                        if (P862_Res.P862_Delay_ms != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_Delay_ms, arrP862_Delay_ms, 0, P862_Res.P862_Delay_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_Delay_ms); P862_Res.P862_Delay_ms = IntPtr.Zero;
                        }
                        if (P862_Res.P862_Delay_s != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_Delay_s, arrP862_Delay_ms_s, 0, P862_Res.P862_Delay_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_Delay_s); P862_Res.P862_Delay_s = IntPtr.Zero;
                        }

                        if (MetPar.Val["P862_Delayl_ms_s"] != null)
                                    Calc.SetArr(arrP862_Delay_ms_s, arrP862_Delay_ms, P862_Res.P862_Delay_size_ret, "P862_Delayl_ms_s");
                        Calc.SetResult("P862_Delayl_ms_s", "", arrP862_Delay_ms, arrP862_Delay_ms_s);
                        arrP862_Delay_ms = null;
                        arrP862_Delay_ms_s = null;

                        float[] arrP862_DelayHist_ms = new float[P862_Res.P862_DelayHist_size_ret];
                        float[] arrP862_DelayHist_pc = new float[P862_Res.P862_DelayHist_size_ret];
                        if (P862_Res.P862_DelayHist_pc != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_DelayHist_pc, arrP862_DelayHist_ms, 0, P862_Res.P862_DelayHist_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_DelayHist_pc); P862_Res.P862_DelayHist_pc = IntPtr.Zero;
                        }
                        if (P862_Res.P862_DelayHist_ms != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_DelayHist_ms, arrP862_DelayHist_pc, 0, P862_Res.P862_DelayHist_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_DelayHist_ms); P862_Res.P862_DelayHist_ms = IntPtr.Zero;
                        }

                        
                        if (MetPar.Val["P862_Histogram"] != null)
                                    Calc.SetArr(arrP862_DelayHist_pc, arrP862_DelayHist_ms, P862_Res.P862_DelayHist_size_ret, "P862_Histogram");
                        Calc.SetResult("P862_Histogram", "", arrP862_DelayHist_ms, arrP862_DelayHist_pc);
                        arrP862_DelayHist_ms = null;
                        arrP862_DelayHist_pc = null;

                        // Reserv is freed here, between the array copies.
                        if (P862_Res.Reserv != IntPtr.Zero) { Marshal.FreeHGlobal(P862_Res.Reserv); P862_Res.Reserv = IntPtr.Zero; }
                        Calc.SetResult("P862_DelayAm_ms", "", P862_Res.P862_Delay_ptp_ms, null);
                        Calc.SetResult("P862_DelaySKO_ms", "", P862_Res.P862_Delay_std_ms, null);

                         // The reference level curves are passed to SetArr only; no SetResult is
                         // made for them.
                         float[] arrP862_SignalEt_dBm_s = new float[P862_Res.szSrc_logVAD_ret];
                        float[] arrP862_SignalEt_dBm_s_s = new float[P862_Res.szSrc_logVAD_ret];
                        if (P862_Res.Src_logVAD != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.Src_logVAD, arrP862_SignalEt_dBm_s, 0, P862_Res.szSrc_logVAD_ret);
                            Marshal.FreeHGlobal(P862_Res.Src_logVAD); P862_Res.Src_logVAD = IntPtr.Zero;
                        }
                        if (P862_Res.Src_logVAD_s != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.Src_logVAD_s, arrP862_SignalEt_dBm_s_s, 0, P862_Res.szSrc_logVAD_ret);
                            Marshal.FreeHGlobal(P862_Res.Src_logVAD_s); P862_Res.Src_logVAD_s = IntPtr.Zero;
                        }

                        if (MetPar.Val["P862_SignalEt_dBm_s"] != null)
                                    Calc.SetArr(arrP862_SignalEt_dBm_s_s, arrP862_SignalEt_dBm_s, P862_Res.szSrc_logVAD_ret, "P862_SignalEt_dBm_s");
                        arrP862_SignalEt_dBm_s     = null;
                        arrP862_SignalEt_dBm_s_s = null;

                        float[] arrDeg_logVAD = new float[P862_Res.szDeg_logVAD_ret];
                        float[] arrDeg_logVAD_s = new float[P862_Res.szDeg_logVAD_ret];
                        if (P862_Res.Deg_logVAD != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.Deg_logVAD, arrDeg_logVAD, 0, P862_Res.szDeg_logVAD_ret);
                            Marshal.FreeHGlobal(P862_Res.Deg_logVAD); P862_Res.Deg_logVAD = IntPtr.Zero;
                        }
                        if (P862_Res.Deg_logVAD_s != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.Deg_logVAD_s, arrDeg_logVAD_s, 0, P862_Res.szDeg_logVAD_ret);
                            Marshal.FreeHGlobal(P862_Res.Deg_logVAD_s); P862_Res.Deg_logVAD_s = IntPtr.Zero;
                        }
                        // The VAD arrays are only freed; their contents are not read.
                        if (P862_Res.Deg_VAD != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(P862_Res.Deg_VAD); 
                            P862_Res.Deg_VAD = IntPtr.Zero;
                        }
                        if (P862_Res.Src_VAD != IntPtr.Zero)
                        {                     
                            Marshal.FreeHGlobal(P862_Res.Src_VAD); 
                            P862_Res.Src_VAD = IntPtr.Zero;
                        }

                        if (MetPar.Val["P862_Signal_dBm_s"] != null)
                                    Calc.SetArr(arrDeg_logVAD_s, arrDeg_logVAD, P862_Res.szDeg_logVAD_ret, "P862_Signal_dBm_s");
                        arrDeg_logVAD = null;
                        arrDeg_logVAD_s = null;

                        // Frame flags come back as bytes and are widened to floats for SetArr and
                        // SetResult.
                        float[] arrP862_frame_is_bad_flg  = new float[P862_Res.P862_frame_is_bad_size_ret];
                        float[] arrP862_frame_is_bad_err_s = new float[P862_Res.P862_frame_is_bad_size_ret];
                        
                        if (P862_Res.P862_frame_is_bad_flg != IntPtr.Zero)
                        {
                            byte[] bP862_frame_is_bad_flg  = new byte[P862_Res.P862_frame_is_bad_size_ret];
                            Marshal.Copy(P862_Res.P862_frame_is_bad_flg, bP862_frame_is_bad_flg, 0, P862_Res.P862_frame_is_bad_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_frame_is_bad_flg); P862_Res.P862_frame_is_bad_flg = IntPtr.Zero;
                            for (i = 0; i < P862_Res.P862_frame_is_bad_size_ret; i++)
                                arrP862_frame_is_bad_flg[i] = bP862_frame_is_bad_flg[i];
                        }
                        if (P862_Res.P862_frame_is_bad_s != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_frame_is_bad_s, arrP862_frame_is_bad_err_s, 0, P862_Res.P862_frame_is_bad_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_frame_is_bad_s); P862_Res.P862_frame_is_bad_s = IntPtr.Zero;
                        }
                        if (MetPar.Val["P862_Err_cnt_s"] != null)
                                    Calc.SetArr(arrP862_frame_is_bad_err_s, arrP862_frame_is_bad_flg, P862_Res.P862_frame_is_bad_size_ret, "P862_Err_cnt_s");
                        Calc.SetResult("P862_Err_cnt_s", "", arrP862_frame_is_bad_flg, arrP862_frame_is_bad_err_s);
                        arrP862_frame_is_bad_flg   = null;
                        arrP862_frame_is_bad_err_s = null;

                        float[] P862_frame_was_skipped_flg = new float[P862_Res.P862_frame_was_skipped_size_ret];
                        float[] P862_frame_was_skipped_loss = new float[P862_Res.P862_frame_was_skipped_size_ret];
                        
                        if (P862_Res.P862_frame_was_skipped_flg != IntPtr.Zero)
                        {
                            byte[] bP862_frame_was_skipped_flg = new byte[P862_Res.P862_frame_was_skipped_size_ret];
                            Marshal.Copy(P862_Res.P862_frame_was_skipped_flg, bP862_frame_was_skipped_flg, 0, P862_Res.P862_frame_was_skipped_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_frame_was_skipped_flg); P862_Res.P862_frame_was_skipped_flg = IntPtr.Zero;
                            for (i = 0; i < P862_Res.P862_frame_was_skipped_size_ret; i++)
                                P862_frame_was_skipped_flg[i] = bP862_frame_was_skipped_flg[i];
                        }
                        if (P862_Res.P862_frame_was_skipped_s != IntPtr.Zero)
                        {
                            Marshal.Copy(P862_Res.P862_frame_was_skipped_s, P862_frame_was_skipped_loss, 0, P862_Res.P862_frame_was_skipped_size_ret);
                            Marshal.FreeHGlobal(P862_Res.P862_frame_was_skipped_s); P862_Res.P862_frame_was_skipped_s = IntPtr.Zero;
                        }
                        if (MetPar.Val["P862_Loss_cnt_s"] != null)
                                    Calc.SetArr(P862_frame_was_skipped_loss, P862_frame_was_skipped_flg, P862_Res.P862_frame_was_skipped_size_ret, "P862_Loss_cnt_s");
                        Calc.SetResult("P862_Loss_cnt_s", "", P862_frame_was_skipped_flg, P862_frame_was_skipped_loss);
                        P862_frame_was_skipped_flg  = null;
                        P862_frame_was_skipped_loss = null;
                        
                        // Reset so a following signal starts waiting for the first tone again.
                        DTMF_1 = 0;
                        StateReceive = 0;
                        NextPhase(data);
                        // No case handles 4, so later Measure calls on this branch do nothing
                        // until the state is reset.
                        Setting.StartP862 = 4;
                        break;
                    // 0 means no computation is pending.
                    case 0:
                        break;
                }
            }
        }
        /// <summary>
        /// Appends a marker line to fprintf1.txt in the working directory, only when the pointer is
        /// zero.
        /// </summary>
        void DebugInfo(IntPtr ptr, String Name)
        {
            if (ptr == IntPtr.Zero)
            {
                String sFname = "fprintf1.txt";
                using (StreamWriter sw = new StreamWriter(sFname, true, Encoding.Default))
                {
                    sw.WriteLine("******************");
                    sw.WriteLine(Name + "=Zero");
                    sw.WriteLine("******************");
                }
            }
        }
        /// <summary>
        /// Same as above for a null managed array.
        /// </summary>
        void DebugInfo(float[] arr, String Name)
        {
            if (arr == null)
            {
                String sFname = "fprintf1.txt";
                using (StreamWriter sw = new StreamWriter(sFname, true, Encoding.Default))
                {
                    sw.WriteLine("******************");
                    sw.WriteLine(Name + "=NULL");
                    sw.WriteLine("******************");
                }
            }
        }
        /// <summary>
        /// Worker thread body: blocks in the native call, then sets 2 so the next Measure call
        /// collects results.
        /// </summary>
        private void StartP862MeasureThread()
        {
           Met_.start_pesq_buff_struct(ref P862_Res);
           Setting.StartP862 = 2;
            
        }
    }
}
