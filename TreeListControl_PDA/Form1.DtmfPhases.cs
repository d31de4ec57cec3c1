/*
 * Turns a dialled number into signal phases for pulse or tone generation, keeps the DTMF timing
 * parameters in the settings tree within a 30-second phase limit, resets sibling parameters to
 * defaults, and assembles staged DTMF modem messages. PhasePartNumer hands a pending number
 * fragment to CreatePulse or CreateTone. Both cut the fragment into chunks, build one TStepPhase
 * per chunk and chain the phases through the shared numPhase counter and the Signal's OrderPhase
 * map. CalculateDTMFTimer and SetGenDefault read and rewrite TDataEx values kept in tree item
 * tags, then rebuild each item's text. GetMsgDTMF has CreateMsgDTMF build one stage's message and
 * passes any non-empty result to the modem's block splitter.
 */
using System;
using System.Data;

using System.Windows.Forms;

using DataStruct;
using CommonData;

using Microsoft.WindowsCE.Forms;
using System.Collections;

using NewPocketControls;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
    {
        #region Фаза номера
        /// <summary>
        /// Flushes an accumulated number fragment into phases of the signal. An empty fragment
        /// leaves the signal and numPhase untouched, and Met_Max_L is used only on the tone path.
        /// </summary>
        private void PhasePartNumer(Signal sg, bool PulseNumer, ref string partNumer, ref int numPhase, int Met_Max_L)
        {
            if (partNumer.Length > 0)
            {
                if (PulseNumer) 
                { 
                    CreatePulse(sg, partNumer, ref numPhase); 
                }
                else
                {
                    CreateTone(sg, partNumer, ref numPhase, Met_Max_L);                  
                }                
                // Clearing through the ref parameter lets the caller start collecting the next
                // fragment, and a repeated call does not emit the same digits twice.
                partNumer = "";
            }
        }
        /// <summary>
        /// Builds pulse-dialling phases by cutting the number into chunks of at most 16 characters.
        /// Each chunk becomes one phase whose I2C command list carries the timing values, the
        /// packed digit codes and the chunk length. Example: 40 characters give chunks of 16, 16
        /// and 8, so three phases numbered numPhase, numPhase+1 and numPhase+2.
        /// </summary>
        private void CreatePulse(Signal sg, string partNumer_full, ref int numPhase)
        {
            ArrayList a_string = new ArrayList();

            // The do-while runs at least once, so an empty string would still yield one empty
            // chunk. PhasePartNumer only calls this with a non-empty fragment.
            do
            {
                // A remainder longer than 16 gives up its first 16 characters and the loop
                // continues on the rest. Otherwise the whole remainder is the last chunk and break
                // ends the loop.
                if (partNumer_full.Length > 16)
                {
                    a_string.Add(partNumer_full.Substring(0, 16));
                    partNumer_full = partNumer_full.Remove(0, 16);
                }
                else
                {
                    a_string.Add(partNumer_full.Substring(0, partNumer_full.Length));
                    break;
                }
            }
            while (partNumer_full.Length > 0);

            for (int i = 0; i < a_string.Count; i++)
            {
                string partNumer = a_string[i].ToString();

                // type_Obj is set to 1 for pulse and tone phases alike.
                TStepPhase p = new TStepPhase();
                p.type_Obj = 1;

                p.bOverloading = false;                
                // Pulse phases get a fixed 30000 ms timer whatever the chunk length, unlike tone
                // phases, whose timer is computed from the character count.
                p.Timer_ms = 30000;

                // Post-increment: this phase takes the current number and points at the next one.
                // The caller's counter advances through the ref, so later phases continue the
                // chain, and the last phase points at a number not yet taken.
                p.numPhase = numPhase++;
                p.NextPhase = numPhase;

                p.bResetCodec = true;
                // The generator stays off here. The digits travel as packed codes in the I2C list
                // rather than as a GenParam step list.
                p.Gen_On = false;

                TI2C_Cmd i2c = null;
                // { 200, 0 } - выбор микросхемы поворота (DD200 или DD41)
                i2c = new TI2C_Cmd(16, 200, 0);
                p.I2C_Cmd.Add(i2c);
                // { 6, 74 } - компенсация затухания включена(1), оверллодинг выключен(0), выбор ВЧ 1(0)/2(1)
                i2c = new TI2C_Cmd(93, 6, 74);
                p.I2C_Cmd.Add(i2c);
                //Org_pulse._Gen_Period
                int part = (int)(CommonData.SettingTemplate.Imp_CALL.Period_ms * CommonData.SettingTemplate.Imp_CALL.Koef / (CommonData.SettingTemplate.Imp_CALL.Koef + 1f) + .5);
                // Period_ms is split in the ratio Koef:1 and rounded to nearest by adding .5
                // before truncation. With Period_ms 100 and Koef 1.5, this sends (int)(60 + .5) =
                // 60 with 43, and the next command sends (int)(40 + .5) = 40 with 44, so the two
                // parts add back up to the period.
                i2c = new TI2C_Cmd(95, 43, part);
                p.I2C_Cmd.Add(i2c);
                //Org_pulse._Gen_Length
                part = (int)(CommonData.SettingTemplate.Imp_CALL.Period_ms / (1f + CommonData.SettingTemplate.Imp_CALL.Koef) + .5);
                // This is the complement of the part above: Period_ms / (1 + Koef), rounded the
                // same way.
                i2c = new TI2C_Cmd(95, 44, part);
                p.I2C_Cmd.Add(i2c);
                //Org_pulse._Gen_Delay
                part = (int)(CommonData.SettingTemplate.Imp_CALL.Pause_ms / 10 + .5);
                // Pause_ms is divided by 10 before it is sent, so a pause of 700 gives 70.
                i2c = new TI2C_Cmd(95, 45, part);
                p.I2C_Cmd.Add(i2c);

                // Digit codes are packed two per byte starting at position 48, so a full
                // 16-character chunk fills positions 48 to 55.
                int nPos = 48;
                int symbol = 0;
                int first = 0;
                int second = 0;
                int set = 0;

                for (int n = 0; n < partNumer.Length; n++)
                {
                    // set is reset for each character, so any character not listed below, such as
                    // ',' or a lower-case letter, encodes as 0, the same code as 'D'. '0' is 10
                    // and '*', '#', 'A' to 'C' take 11 to 15, so every code fits in four bits.
                    set = 0;
                    if (partNumer[n] == '0') set = 10;
                    if (partNumer[n] == '1') set = 1;
                    if (partNumer[n] == '2') set = 2;
                    if (partNumer[n] == '3') set = 3;
                    if (partNumer[n] == '4') set = 4;
                    if (partNumer[n] == '5') set = 5;
                    if (partNumer[n] == '6') set = 6;
                    if (partNumer[n] == '7') set = 7;
                    if (partNumer[n] == '8') set = 8;
                    if (partNumer[n] == '9') set = 9;
                    if (partNumer[n] == '*') set = 11;
                    if (partNumer[n] == '#') set = 12;
                    if (partNumer[n] == 'A') set = 13;
                    if (partNumer[n] == 'B') set = 14;
                    if (partNumer[n] == 'C') set = 15;
                    if (partNumer[n] == 'D') set = 0;

                    // The first character of each pair goes in the low nibble and the second in
                    // the high nibble. Example for "123": '1' and '2' give (2 << 4) | 1 = 33 at
                    // position 48, and the loop ends with symbol at 1.
                    symbol++;
                    if (symbol == 1) first = set;
                    if (symbol == 2)
                    {
                        second = set;
                        i2c = new TI2C_Cmd(95, nPos, (second << 4) | first);
                        p.I2C_Cmd.Add(i2c);
                        symbol = 0;
                        second = 0;
                        first = 0;
                        nPos++;
                    }
                }
                // An odd-length chunk leaves one unpaired code. It is written alone in the low
                // nibble at the next position, 3 at position 49 in the "123" example.
                if (symbol == 1)
                {
                    i2c = new TI2C_Cmd(95, nPos, first);
                    p.I2C_Cmd.Add(i2c);
                }

                // { 40, 17 } - настройка первое сообщение
                i2c = new TI2C_Cmd(95, 40, 17);
                p.I2C_Cmd.Add(i2c);
                // { 40, 34 } - запуск сообщения (вкл)
                i2c = new TI2C_Cmd(94, 40, 34);
                p.I2C_Cmd.Add(i2c);
                // Written after the start commands. The length is that of this chunk only, so a
                // 40-character number sends 16, 16 and 8 in its three phases.
                i2c = new TI2C_Cmd(95, 46, partNumer.Length);
                p.I2C_Cmd.Add(i2c);

                p.CodeForExit = Constants.CODE_FOR_EXIT.EXIT_UNDEF;

                // Phases are appended in creation order, and OrderPhase maps each phase number to
                // its successor.
                sg.StepPhase.Add(p);

                sg.OrderPhase[p.numPhase] = p.NextPhase;
            }            
        }

        /// <summary>
        /// Builds tone phases. The chunk length is chosen so that a chunk's pause-and-pulse time
        /// fits in 28800 ms. Each phase carries a generator step list (200 ms of silence, then
        /// pause and tone steps per character), the eight configured levels and a timer covering
        /// the whole list.
        /// </summary>
        private void CreateTone(Signal sg, string partNumer_full, ref int numPhase, int Met_Max_L)
        {
            int period_sum = CommonData.SettingTemplate.Tone_CALL.Pause_ms + CommonData.SettingTemplate.Tone_CALL.Pulse_ms;
            // Integer truncation: with Pause_ms 100 and Pulse_ms 100, period_sum is 200 and
            // period_max 144; a period_sum of 250 gives 115.2, so chunks of 115 characters.
            int period_max = (int)(28800f / period_sum);

            ArrayList a_string = new ArrayList();
            
            // Same splitting as in CreatePulse, with period_max in place of 16.
            do
            { 
                if (partNumer_full.Length > period_max)
                {
                    a_string.Add(partNumer_full.Substring(0, period_max));
                    partNumer_full = partNumer_full.Remove(0, period_max);
                }
                else
                {
                    a_string.Add(partNumer_full.Substring(0, partNumer_full.Length));
                    break;
                }
            }
            while (partNumer_full.Length > 0);
            
            for (int i = 0; i < a_string.Count; i++)
            {
                string partNumer = a_string[i].ToString();

                TStepPhase p = new TStepPhase();
                p.type_Obj = 1;

                p.bOverloading = false;
                // Unlike pulse phases, this one turns the generator on and sets bStopGenAfterSend,
                // and its digits travel as GenParam steps.
                p.bStopGenAfterSend = true;                
                p.bResetCodec = true;
                p.Gen_On = true;
                TI2C_Cmd i2c = null;

                // { 200,1 } - выбор микросхемы поворота (DD200 или DD42)
                i2c = new TI2C_Cmd(16, 200, 0x01);
                p.I2C_Cmd.Add(i2c);
                // { 6,222 } - компенсация затухания выключена(0), оверллодинг включен(1), выбор ВЧ 1(0)/2(1)
                i2c = new TI2C_Cmd(93, 6, 0xDE);
                p.I2C_Cmd.Add(i2c);
                // { 40, 25 } - настройка на тоновый набор
                i2c = new TI2C_Cmd(95, 40, 25);
                p.I2C_Cmd.Add(i2c);
                // { 40, 34 } - запуск сообщения (вкл)
                i2c = new TI2C_Cmd(94, 40, 34);
                p.I2C_Cmd.Add(i2c);

                // Met_Max_L is passed through unchanged from PhasePartNumer to every chunk's
                // phase.
                p.Met_Max_L = Met_Max_L;

                // Chained exactly as in CreatePulse, so pulse and tone phases from one caller
                // share one numbering.
                p.numPhase = numPhase++;
                p.NextPhase = numPhase;

                //первая фаза - тишина
                p.GenParam.Add(new TGenParam(0, 0, 0, 0, 200));

                // Each character adds a pause step of Pause_ms, followed by a tone step only if it
                // is one of the sixteen keypad characters. Any other character leaves just the
                // pause, so it still takes Pause_ms but adds no tone.
                for (int n = 0; n < partNumer.Length; n++)
                {
                    //пауза
                    p.GenParam.Add(new TGenParam(0, 0, 0, 0, CommonData.SettingTemplate.Tone_CALL.Pause_ms));
                                        
                    // Indexes 0 to 3 of Gen_L and Gen_F select the row tone and 4 to 7 the column
                    // tone, following the standard DTMF keypad grid. Row 0 is 1 2 3 A, row 1 is 4
                    // 5 6 B, row 2 is 7 8 9 C and row 3 is * 0 # D, with columns 4 to 7 from left
                    // to right. Each tone step lasts Pulse_ms.
                    if (partNumer[n] == '1') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[0], CommonData.SettingTemplate.Tone_CALL.Gen_F[0], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[4], CommonData.SettingTemplate.Tone_CALL.Gen_F[4], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '2') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[0], CommonData.SettingTemplate.Tone_CALL.Gen_F[0], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[5], CommonData.SettingTemplate.Tone_CALL.Gen_F[5], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '3') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[0], CommonData.SettingTemplate.Tone_CALL.Gen_F[0], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[6], CommonData.SettingTemplate.Tone_CALL.Gen_F[6], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));
                    
                    if (partNumer[n] == 'A') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[0], CommonData.SettingTemplate.Tone_CALL.Gen_F[0], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[7], CommonData.SettingTemplate.Tone_CALL.Gen_F[7], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '4') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[1], CommonData.SettingTemplate.Tone_CALL.Gen_F[1], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[4], CommonData.SettingTemplate.Tone_CALL.Gen_F[4], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '5') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[1], CommonData.SettingTemplate.Tone_CALL.Gen_F[1], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[5], CommonData.SettingTemplate.Tone_CALL.Gen_F[5], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));
                    
                    if (partNumer[n] == '6') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[1], CommonData.SettingTemplate.Tone_CALL.Gen_F[1], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[6], CommonData.SettingTemplate.Tone_CALL.Gen_F[6], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == 'B') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[1], CommonData.SettingTemplate.Tone_CALL.Gen_F[1], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[7], CommonData.SettingTemplate.Tone_CALL.Gen_F[7], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));
                    
                    if (partNumer[n] == '7') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[2], CommonData.SettingTemplate.Tone_CALL.Gen_F[2], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[4], CommonData.SettingTemplate.Tone_CALL.Gen_F[4], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '8') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[2], CommonData.SettingTemplate.Tone_CALL.Gen_F[2], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[5], CommonData.SettingTemplate.Tone_CALL.Gen_F[5], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '9') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[2], CommonData.SettingTemplate.Tone_CALL.Gen_F[2], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[6], CommonData.SettingTemplate.Tone_CALL.Gen_F[6], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == 'C') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[2], CommonData.SettingTemplate.Tone_CALL.Gen_F[2], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[7], CommonData.SettingTemplate.Tone_CALL.Gen_F[7], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '*') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[3], CommonData.SettingTemplate.Tone_CALL.Gen_F[3], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[4], CommonData.SettingTemplate.Tone_CALL.Gen_F[4], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '0') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[3], CommonData.SettingTemplate.Tone_CALL.Gen_F[3], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[5], CommonData.SettingTemplate.Tone_CALL.Gen_F[5], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == '#') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[3], CommonData.SettingTemplate.Tone_CALL.Gen_F[3], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[6], CommonData.SettingTemplate.Tone_CALL.Gen_F[6], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));

                    if (partNumer[n] == 'D') p.GenParam.Add(new TGenParam(CommonData.SettingTemplate.Tone_CALL.Gen_L[3], CommonData.SettingTemplate.Tone_CALL.Gen_F[3], 
                                                            CommonData.SettingTemplate.Tone_CALL.Gen_L[7], CommonData.SettingTemplate.Tone_CALL.Gen_F[7], CommonData.SettingTemplate.Tone_CALL.Pulse_ms));
                }

                // All eight levels are copied into the phase, including those of tones the chunk
                // never uses.
                for (int n = 0; n < 8; n++)
                    p.Gen_L[n] = CommonData.SettingTemplate.Tone_CALL.Gen_L[n];

                // The timer covers the leading 200 ms of silence plus one pause-and-pulse slot per
                // character. With 144 characters of 100 + 100 ms it is 28800 + 200 = 29000 ms.
                // Characters that add only a pause are still counted as a full slot.
                p.Timer_ms = partNumer.Length * (CommonData.SettingTemplate.Tone_CALL.Pause_ms + CommonData.SettingTemplate.Tone_CALL.Pulse_ms) + 200;

                sg.StepPhase.Add(p);
                
                sg.OrderPhase[p.numPhase] = p.NextPhase;

            }            
        }
        #endregion
        #region Обработка DTMF
        /// <summary>
        /// Recomputes the maximum-duration parameter (61) of a DTMF group from its sibling items:
        /// message text (703), symbol length (715), pause length (716) and comma length (717). When
        /// fixed symbol length (202 equal to 1) is on and the total reaches 30000 ms, it warns and
        /// shrinks the value id_param says was just edited. It then repeats the calculation until
        /// the total fits or no correction is possible.
        /// </summary>
        private void CalculateDTMFTimer(TreeListViewItem Item, int id_param)
        {
            // Characters counted as symbols. Any other character except ',' is left out of the
            // duration.
            string set_symbol = "0123456789ABCD#*";
            // Budget used when solving for a corrected value. It sits below the 30000 ms limit, so
            // a solved value passes the check on the next pass.
            const float DTMF_VALUE_32768ms = 29500;
            const float DTMF_VALUE_65535ms = 30000;

            TreeListViewItem ItemGroupDTMF = treeListView1.GetItem(Item.Parent, 202);
            // Stays false when item 202 is absent, and then the limit below is never enforced.
            bool SymbolFixedLength = false; //фиксированная длина представления символа
            if (ItemGroupDTMF != null)
            {
                TDataEx _Param = (TDataEx)ItemGroupDTMF.Tag;
                SymbolFixedLength = (Convert.ToInt32(_Param.curVal, CommonData.Setting.cultureRus) == 1);
            }

            TreeListViewItem ItemParam = treeListView1.GetItem (Item.Parent, 61);//max duration of phase DTMF

            TreeListViewItem ItemLenPause = treeListView1.GetItem(Item.Parent, 716);
            // If any of the four inputs is missing, the method ends without touching the duration.
            if (ItemLenPause == null) 
                return;

            TDataEx _Param2 = (TDataEx)ItemLenPause.Tag;
            int LenPause = Convert.ToInt32(_Param2.curVal, CommonData.Setting.cultureRus);
            
            TreeListViewItem ItemLenSym = treeListView1.GetItem(Item.Parent, 715);
            if (ItemLenSym == null) 
                return;

            TDataEx _Param3 = (TDataEx)ItemLenSym.Tag;
            int LenSym = Convert.ToInt32(_Param3.curVal, CommonData.Setting.cultureRus);
            
            TreeListViewItem ItemLenChar = treeListView1.GetItem(Item.Parent, 717);
            if (ItemLenChar == null) 
                return;

            TDataEx _Param4 = (TDataEx)ItemLenChar.Tag;
            int LenChar = Convert.ToInt32(_Param4.curVal, CommonData.Setting.cultureRus);
            
            TreeListViewItem ItemEditPhases = treeListView1.GetItem(Item.Parent, 703);
            if (ItemEditPhases == null)
                return;
            
            TDataEx _Param5 = (TDataEx)ItemEditPhases.Tag;
            // Upper-cased so that lower-case a to d match set_symbol.
            string Msg = _Param5.curVal.ToString().ToUpper ();

            bool b = true;
            // Each pass either breaks or changes one of LenPause, LenSym, LenChar or Msg, so the
            // next pass recomputes with the corrected value.
            while (b == true)
            {
                int LenMaxAll = 0;
                int countSymbols = 0;
                string msg_du = "";
                string msg_du2 = "";
                // For "2,4A" this gives countSymbols 3 and LenMaxAll 1. msg_du becomes "1;2;3;",
                // the running indexes, and msg_du2 becomes "2;4;10;", the symbol codes, with A to
                // D, * and # mapped to 10 to 15.
                for (int i = 0; i < Msg.Length; i++)
                {
                    int pos = set_symbol.IndexOf(Msg[i]);
                    if (pos > -1)
                    {
                        countSymbols++;
                        msg_du += countSymbols.ToString() + ";";
                        if (Msg[i] == 'A') msg_du2 += "10;";
                        else if (Msg[i] == 'B') msg_du2 += "11;";
                        else if (Msg[i] == 'C') msg_du2 += "12;";
                        else if (Msg[i] == 'D') msg_du2 += "13;";
                        else if (Msg[i] == '*') msg_du2 += "14;";
                        else if (Msg[i] == '#') msg_du2 += "15;";
                        else msg_du2 += Msg[i] + ";";
                    }
                    //если введена пауза, то... только для слитного режима.
                    if (Msg[i] == ',') LenMaxAll++; //{2;4;,;3;A;7;7;7;#}
                }

                // Example: 3 symbols of 100 ms with 50 ms pauses, plus one comma of 500 ms, give 3
                // * 150 + 500 = 950 ms.
                int MaxDurM = (countSymbols) * (LenSym + LenPause) + LenMaxAll * LenChar;
                
                // Without fixed symbol length the limit is not enforced, so this branch is always
                // taken.
                if (MaxDurM < DTMF_VALUE_65535ms || !SymbolFixedLength)
                {
                    // The duration is floored at one second and stored in whole seconds, rounded
                    // to nearest: 950 becomes 1000 and is stored as (int)(1.0 + .5) = 1, while
                    // 2600 ms gives (int)(3.1) = 3.
                    if (MaxDurM < 1000)
                        MaxDurM = 1000;

                    TDataEx _Param = (TDataEx)ItemParam.Tag;
                    _Param.curVal = (int)(MaxDurM / 1000f + .5);
                    ItemParam.Tag = _Param;
                    ItemParam.Text =  _Param.Name + _Param.Str_Delimiter + NewPocketControls.ConvertTime.ConvertValue(_Param.Format_Param, System.Convert.ToInt64(_Param.curVal));
                    
                    // Masks 84 and 85 are refreshed only after an edit of the message (703), of
                    // 704 or of the fixed-length switch (202). An empty symbol list sends "0;"
                    // with true instead of "1;" with false.
                    if (id_param == 703 || id_param == 704 || id_param == 202)
                    {
                        if (countSymbols > 0)
                        {
                            UpdateMaskToParam("1;", "DTMF_Sym_Npp", 84, false, "Ген_Символы", countSymbols, msg_du, msg_du2);                            
                            UpdateMaskToParam("1;", "DTMF_Sym_Npp", 85, false, "Ген_Символы", countSymbols, msg_du, msg_du2);
                        }
                        else
                        {
                            UpdateMaskToParam("0;", "DTMF_Sym_Npp", 84, true, "Ген_Символы", countSymbols, msg_du, msg_du2);
                            UpdateMaskToParam("0;", "DTMF_Sym_Npp", 85, true, "Ген_Символы", countSymbols, msg_du, msg_du2);
                        }
                    }
                    // Leaves the retry loop once the duration is accepted.
                    break;
                }
                else
                {
                    // Shown on every pass that exceeds the limit, before any correction is tried.
                    MessageBox.Show("Длительность фазы не должна превышать 30сек!");
                    if (id_param == 716)
                    {
                        // Solves count * (LenSym + LenPause) + commas * LenChar = 29500 for the
                        // pause. Example: 10 symbols of 100 ms and no commas give 29500 / 10 - 100
                        // = 2850, and the next pass computes 10 * 2950 = 29500, under the limit.
                        // Truncation keeps the total at or below 29500. A negative result means
                        // even a zero pause cannot fit, so the loop stops and leaves the pause
                        // unchanged.
                        LenPause = (int)((DTMF_VALUE_32768ms - LenChar * LenMaxAll) / (float)countSymbols - LenSym);
                        if (LenPause < 0) break;
                        _Param2 = (TDataEx)ItemLenPause.Tag;
                        _Param2.curVal = LenPause;
                        ItemLenPause.Tag = _Param2;
                        ItemLenPause.Text = _Param2.Name + _Param2.Str_Delimiter + _Param2.curVal.ToString();
                    }
                    else if (id_param == 715)
                    {
                        // The same equation, solved for the symbol length instead, with the same
                        // stop on a negative result.
                        LenSym = (int)((DTMF_VALUE_32768ms - LenChar * LenMaxAll) / (float)countSymbols - LenPause);
                        if (LenSym < 0) break;
                        _Param3 = (TDataEx)ItemLenSym.Tag;
                        _Param3.curVal = LenSym;
                        ItemLenSym.Tag = _Param3;
                        ItemLenSym.Text = _Param3.Name + _Param3.Str_Delimiter + _Param3.curVal.ToString();
                    }
                    else if (id_param == 717 && LenMaxAll > 0)
                    {
                        // Reached only when the message has commas, since this divides by their
                        // count. With no commas, an edit of 717 falls to the final else and the
                        // loop stops with nothing changed.
                        LenChar = (int)((DTMF_VALUE_32768ms - (LenPause + LenSym) * countSymbols) / (float)(LenMaxAll));
                        if (LenChar < 0) break;
                        _Param4 = (TDataEx)ItemLenChar.Tag;
                        _Param4.curVal = LenChar;
                        ItemLenChar.Tag = _Param4;
                        ItemLenChar.Text = _Param4.Name + _Param4.Str_Delimiter + _Param4.curVal.ToString();
                    }
                    else if (id_param == 703 || id_param == 202)
                    { 
                        // Drops characters from the end until the total is below 30000, lowering
                        // the symbol or comma count for each one removed. Other removed characters
                        // only shorten the string. This compares against 30000 directly rather
                        // than solving against 29500.
                        while (MaxDurM >= DTMF_VALUE_65535ms)
                        {
                            if (set_symbol.IndexOf(Msg[Msg.Length - 1]) > -1) 
                                countSymbols--;

                            if (Msg[Msg.Length - 1] == ',') 
                                LenMaxAll--;

                            Msg = Msg.Remove(Msg.Length - 1, 1);
                            MaxDurM = (countSymbols) * (LenSym + LenPause) + LenMaxAll * LenChar;
                        }
                        // The shortened message is written back. The next pass recomputes from it,
                        // accepts it and refreshes the masks, since id_param is 703 or 202.
                        _Param5 = (TDataEx)ItemEditPhases.Tag;
                        _Param5.curVal = Msg;
                        ItemEditPhases.Tag = _Param5;
                        ItemEditPhases.Text = _Param5.Name + _Param5.Str_Delimiter + _Param5.curVal.ToString();
                    }
                    else
                        break;
                }
            }
        }
        #endregion
        #region Создание строки по умолчанию для тестового сигнала
        /// <summary>
        /// Resets each sibling of Item to its default, except the one just edited (id_param), the
        /// duration (61) and the message (703). Each reset item's display text is rebuilt from the
        /// default in the form its editor shows.
        /// </summary>
        private void SetGenDefault(TreeListViewItem Item, int id_param)
        {
            TDataEx _Param3;
            TreeListViewItem ItemParam;
            for (int i = 0; Item.Parent.Items.Count > i; i++)
            {
                ItemParam = Item.Parent.Items[i];
                _Param3 = (TDataEx)ItemParam.Tag;
                if (_Param3.id_Param != id_param && _Param3.id_Param != 61 && _Param3.id_Param != 703)
                {
                    _Param3.curVal = _Param3.defVal;
                    string s_memo = "";
                    switch (_Param3.TypeEditor)
                    {
                        // For a combo box the text is the name of the list entry whose i_ID equals
                        // the value as a string. With no match, the text after the delimiter is
                        // empty.
                        case EditorsTypes.CB_CBBITEM:
                            for (int j = 0; j < _Param3.ListValues.Count; j++)
                            {
                                List_id _kn = null;
                                _kn = (List_id)_Param3.ListValues[j];
                                if (_kn.i_ID == _Param3.curVal.ToString())
                                {
                                    s_memo = _kn.s_NAME;
                                    break;
                                }
                            }
                            break;

                        // Time values are formatted by ConvertTime using the parameter's own
                        // format, and day-of-week values go through a byte conversion.
                        case EditorsTypes.TIME_:
                            s_memo = ConvertTime.ConvertValue(_Param3.Format_Param, System.Convert.ToInt64(_Param3.curVal));
                            break;
                        case EditorsTypes.DAYS_WEEK:
                            s_memo = ConvertDayWeeks.UpdateText(System.Convert.ToByte(_Param3.curVal));
                            break;

                        default:
                            s_memo = _Param3.curVal.ToString();
                            if (s_memo.Length > 0) s_memo = s_memo.ToString(CommonData.Setting.cultureRus);
                            break;
                    }
                    // Tag and Text are both reassigned, so the stored value and the visible text
                    // stay in step.
                    ItemParam.Tag = _Param3;
                    ItemParam.Text = _Param3.Name + _Param3.Str_Delimiter + s_memo;
                }
            }
        }
        #endregion
        #region Упаковка DTMF по стадии
        /// <summary>
        /// Builds the message for one stage and, when it is not empty, lets
        /// DTMF_Modem.GetCountBlock add it to arr_msg. Stages 10, 12 and any unlisted stage produce
        /// an empty string, as does stage 11 with no masks, so nothing is added for them.
        /// </summary>
        private void GetMsgDTMF(ArrayList arr_msg, byte Stage, int type_obj)
        {
            string str_in = "";//помещаем данные в str_in

            CreateMsgDTMF(ref str_in, Stage, type_obj);
            if (str_in != "")
                CommonData.DTMF_Modem.GetCountBlock(ref arr_msg, str_in);
        }

        /// <summary>
        /// Appends the fields of the given stage to str_msg; every case that writes anything starts
        /// with the stage number. GetMsgDTMF passes in an empty string, so each case builds a whole
        /// message.
        /// </summary>
        private void CreateMsgDTMF(ref string str_msg, byte Stage, int type_obj)
        {
            switch(Stage)
            {
                case 0:
                    {
                        CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                        // The constant 2 is written right after the stage number, before the
                        // session index.
                        CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, (byte)2);
                        //ID_SESSION (int 'SS')
                        Random rand = new Random(DateTime.Now.Second);
                        int count = 0;
                        // Picks a session index from 1 to 98: Random.Next(99) returns 0 to 98 and
                        // the loop draws again on 0. The value is kept in Setting.curr_session,
                        // which other code shares, as well as being written to the message.
                        do
                        {
                            CommonData.Setting.curr_session = (byte)rand.Next(99);
                            count++;
                        }
                        while (CommonData.Setting.curr_session == 0);
                        CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, CommonData.Setting.curr_session);//INDEX_SESSION (int 'SS')

                        string val_guid = "";
                        DataSet dd = new DataSet();
                        // The template row is read from dd only when FindRowInTable returns true.
                        // Otherwise val_guid stays empty.
                        if (CommonData.Setting.FindRowInTable (dd, "Table_TEMPLATE", "ID_TEMPLATE", CommonData.Setting.curID_Template))
                        { val_guid = dd.Tables["Table_TEMPLATE"].Rows[0]["S_GUID"].ToString().ToUpper(); }
                        // Without a 32-character GUID the method returns early, so the message
                        // holds only the stage, the 2 and the session index. GetMsgDTMF still
                        // passes that on, because it is not empty.
                        if (val_guid.Length != 32) return;
                        CommonData.DTMF_Modem.Add_s_guidToMsg(ref str_msg, val_guid);

                        // The cycle start text is appended with '.', ':' and spaces removed, so
                        // only its remaining characters are sent.
                        string val = CommonData.Setting.DateStartCurrCycle;
                        val = val.Replace(".", "");
                        val = val.Replace(":", "");
                        val = val.Replace(" ", "");
                        str_msg = str_msg + val;
                        
                        // type_obj 2 sends four running parameters with codes 1 to 4, and every
                        // other value sends fourteen with codes 10 to 16 and 20 to 26. AddStrToMsg
                        // skips a parameter with no running value, so that code is then absent.
                        if (type_obj == 2)
                        {
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_169, 1);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_170, 2);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_172, 3);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_173, 4);
                        }
                        else
                        {
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_174, 10);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_175, 11);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_176, 12);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_177, 13);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_178, 14);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_179, 15);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_180, 16);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_181, 20);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_182, 21);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_183, 22);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_184, 23);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_185, 24);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_186, 25);
                            AddStrToMsg(ref str_msg, Setting.SettParamEnum.param_187, 26);
                        }
                    }
                    break;

                //*****9****** Параметры маски шаблона
                case 9:
                    CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);

                    // GetMaskInTemplate runs for the current template id before TemplateMask is
                    // counted and walked below.
                    GetMaskInTemplate (CommonData.Setting.curID_Template);
                    // The mask count is cast to Byte before it is written.
                    CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, (Byte)CommonData.DTMF_Modem.TemplateMask.Count);

                    foreach (DictionaryEntry item in CommonData.DTMF_Modem.TemplateMask)
                    {
                        CommonData.DTMF_Modem.SendMask _mask = (CommonData.DTMF_Modem.SendMask)item.Value;
                        
                        DataRow r = _mask.row;
                        short unit_MASK = Int16.Parse (r["ID_MASK"].ToString());
                        CommonData.DTMF_Modem.AddVal4ToMsg(ref str_msg, (int)unit_MASK);//ID маски

                        // A mask whose GUID is not 32 characters still sends its ID, but no GUID
                        // follows it.
                        string val_guid = r["S_GUID"].ToString().ToUpper();
                        if (val_guid.Length == 32)
                            CommonData.DTMF_Modem.Add_s_guidToMsg(ref str_msg, val_guid);                        
                    }

                    {
                        // The cycle counter is -1 when item 836 is absent under
                        // MeasSignalItemEdit.
                        short val = -1;//сквозной счетчик цикла
                        TreeListViewItem ItemParam = treeListView1.GetItem(MeasSignalItemEdit, 836);
                        if (ItemParam != null)
                        {
                            TDataEx _Param = (TDataEx)ItemParam.Tag;
                            val = Convert.ToInt16(_Param.curVal, CommonData.Setting.cultureRus);
                        }
                        CommonData.DTMF_Modem.AddVal4ToMsg(ref str_msg, (int)val);
                    }
                    break;
                //*****11******
                case 11://ответ того что подключились
                    CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    // The count is written before the empty check, but an empty mask table then
                    // clears the whole string, so stage 11 with no masks yields nothing.
                    CommonData.DTMF_Modem.AddVal3ToMsg(ref str_msg, (int)(byte)CommonData.DTMF_Modem.TemplateMask.Count);
                    
                    if (CommonData.DTMF_Modem.TemplateMask.Count == 0)
                    {
                        str_msg = "";
                        break;
                    }

                    // Each mask is packed by DTMF_Modem.PackMask in the table's enumeration order.
                    foreach (DictionaryEntry item in CommonData.DTMF_Modem.TemplateMask)
                    {
                        CommonData.DTMF_Modem.PackMask(ref str_msg, (CommonData.DTMF_Modem.SendMask)item.Value);
                    }
                    break;
                //*****13******
                case 13://упаковка шаблона, который используется на данный момент.
                    // The stage number comes first, then the modem packs the current template.
                    CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    CommonData.DTMF_Modem.PackTemplate(ref str_msg);
                    break;
                //****16*******
                case 16://упаковка результата
                    // The stage number comes first, then the modem packs the result.
                    CommonData.DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    CommonData.DTMF_Modem.PackResult(ref str_msg);
                    break;
                //****10*******
                case 10:
                    break;
                //****12*******
                case 12:
                    break;
            }
        }

        /// <summary>
        /// Appends the running value of one parameter under the given code. An empty slot in
        /// ParamValuesRunning adds nothing. Being static, it reads only CommonData state.
        /// </summary>
        public static void AddStrToMsg(ref string str_msg, Setting.SettParamEnum idx, int code)
        {
            if (CommonData.Setting.ParamValuesRunning[(int)idx] != null)
            {
                // The stored value goes to the modem as its ToString text.
                string val = ((TDataEx)CommonData.Setting.ParamValuesRunning[(int)idx]).curVal.ToString();
                CommonData.DTMF_Modem.AddStrToMsg(ref str_msg, val, code);                
            }
        }
        #endregion
    }
}
