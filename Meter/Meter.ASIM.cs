/*
 * Turns each FFT frame into a response at 38 harmonics of 100 Hz and a spectrum, publishing both
 * through Calc.SetResult. In both classes, Measure calls base.Measure first and adds T_s to a
 * running timer. It then sums the FFT power in a window around each harmonic and compares that sum
 * with the generator level split evenly across the harmonics. Met_ASIM_TDA9 also flags each phase
 * start for saving, and it computes the response only while the generator is on.
 */
using System;

using CommonData;

namespace Meter
{
    public class Met_ASIM : Met_
    {
        public Met_ASIM()
        {
        }

        
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);
            Calc.Imped_cntr = 0;
        }
        

        public override void Measure(TStepPhase data)
        {
            int n, x, y, i_Beg, i_End;
            Single HзGlobal = 100;
            Single Ampl, Powr_dBm;
            Int32 nHarm = 38; 
            // The window half-width and the harmonic spacing both scale with T_s. For T_s = 1, sh
            // = 9 and szp = 100, so harmonic n = 0 sums bins 91 to 108 and n = 1 sums bins 191 to
            // 208.
            int sh = (int)(9 * this.T_s + 0.5f);
            int szp = (int)(100 * this.T_s + 0.5f);

            base.Measure(data);
            
            
            cur_T_s = cur_T_s + this.T_s;

            Calc.SetResult("Timer_s", "", cur_T_s);

            float[] arr_harm = new Single[nHarm];
            float[] arr_prc = new Single[nHarm];
            // Converts the generator level from dBm to mW and shares it equally, so 0 dBm gives
            // 1/38 mW per harmonic.
            Ampl = (Single)Math.Pow(10, data.Gen_L[0] / 10d) / nHarm;

            for (n = 0; n < nHarm; n++)
            {
                arr_harm[n] = (n + 1) * HзGlobal;

                y = (int)(szp + szp * n);
                i_Beg = y - sh;
                i_End = y + sh;

                Powr_dBm = 0;
                for (x = i_Beg; x < i_End; x++)
                {
                    // Adds linear mW values, so the conversion to dB happens only after the whole
                    // window is summed.
                    Powr_dBm = Powr_dBm + Calc.FFT.S_mW[x];
                }

                if (Powr_dBm > 0)
                {
                    // Gives the ratio in dB of four times the per-harmonic share to the window
                    // power. A zero or negative sum cannot go through Log10, so -1e+08 marks that
                    // harmonic instead.
                    arr_prc[n] = (Single)(10 * Math.Log10(4 * Ampl / Powr_dBm));
                }
                else
                {
                    arr_prc[n] = -1e+08f;
                }

            }

            Calc.SetResult("AFR_dB_Hz", "", arr_prc, arr_harm);
            // Called with a step of dF_Hz * 8; Spectr_dBm and Spectr_Hz are read only after this
            // call.
            Calc.spectr_dBm_Hz(Calc.FFT, this.dF_Hz * 8);

            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
        }
    }


    public class Met_ASIM_TDA9 : Met_
    {


        
        public Met_ASIM_TDA9()
        {
        }
        
        ///<summary>
        ///Целеуказание сигнала выполнено
        ///</summary>
        public void ResettingSignal(Signal _data)
        {
            base.Reset(_data);
            //сохрание отметки в файле времени начала каждой фазы
            Setting.bSaveSyncPhase_timeStart = true;

            Calc.Imped_cntr = 0;

            // Shows a neutral state text until Measure reports transmit or receive.
            Calc.SetResult("State_Signal", "", "[...]");

        }
        
        public override void Measure(TStepPhase data)
        {
            int n, x, y, i_Beg, i_End;
            Single HзGlobal = 100;
            Single Ampl, Powr_dBm;
            Int32 nHarm = 38;
            int sh = (int)(9 * this.T_s + 0.5f);
            int szp = (int)(100 * this.T_s + 0.5f);

            base.Measure(data);
            
            
            cur_T_s = cur_T_s + this.T_s;

            Calc.SetResult("Timer_s", "", cur_T_s);

            // During receive phases the method returns here, so no response or spectrum is
            // published for them.
            if (data.Gen_On)
            {
                Calc.SetResult("State_Signal", "", "передача сигнала");
            }
            else
            {
                Calc.SetResult("State_Signal", "", "прием сигнала");
                return;
            }

            float[] arr_harm = new Single[nHarm];
            float[] arr_prc = new Single[nHarm];
            Ampl = (Single)Math.Pow(10, data.Gen_L[0] / 10d) / nHarm;

            for (n = 0; n < nHarm; n++)
            {
                arr_harm[n] = (n + 1) * HзGlobal;

                y = (int)(szp + szp*n);
                i_Beg = y - sh;
                i_End = y + sh;

                Powr_dBm = 0;
                for (x = i_Beg; x < i_End; x++)
                {
                    Powr_dBm = Powr_dBm + Calc.FFT.S_mW[x];
                }

                if (Powr_dBm > 0)
                {
                    arr_prc[n] = (Single)(10 * Math.Log10(4 * Ampl / Powr_dBm));
                }
                else
                {
                    arr_prc[n] = -1e+08f;
                }

            }

            Calc.SetResult("AFR_dB_Hz", "", arr_prc, arr_harm);
            Calc.spectr_dBm_Hz(Calc.FFT, this.dF_Hz * 8);

            Calc.SetResult("Spectr_dBm_25Hz", "", Calc.Spectr_dBm, Calc.Spectr_Hz);
        }
    }

}
