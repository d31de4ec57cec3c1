/*
 * Turns a dialled number string into chained signal phases and handles the DTMF side of the
 * tree-list editor. PhasePartNumer sends a non-empty string either to CreatePulse, which packs the
 * digits into register writes, or to CreateTone, which builds a timed list of tone pairs. Both
 * methods append TStepPhase objects to the Signal and link each phase to the next through the
 * shared numPhase counter. CalculateDTMFTimer and SetGenDefault read and rewrite sibling items
 * under one parent by parameter id. CreateMsgDTMF builds a stage-specific message string for
 * DTMF_Modem, and GetMsgDTMF then splits it into blocks.
 */
using System;
using System.Collections.Generic;
using CommonData;
using FT_Device;
using API;
using System.Windows.Forms;
using NewPocketControls;
using System.Collections;
using System.Data;
using DataStruct;
using FileBrowser;

namespace TreeListControl_PDA
{
    public partial class Form1
    {
        /// <summary>
        /// Does nothing when partNumer is empty. Otherwise the callee advances numPhase by one for
        /// every phase it creates, so the caller's counter already points at the next free phase
        /// number when this returns.
        /// </summary>
        private void PhasePartNumer(Signal sg, bool PulseNumer, ref string partNumer, ref int numPhase, int Met_Max_L)
        {
            if (partNumer.Length > 0)
            {
                if (PulseNumer)
                    CreatePulse(sg, partNumer, ref numPhase);
                else
                    CreateTone(sg, partNumer, ref numPhase, Met_Max_L);
                // The string is cleared through the ref parameter, so the same digits are not
                // turned into phases a second time when the caller accumulates the next part.
                partNumer = "";
            }
        }

        /// <summary>
        /// Splits the number into chunks of up to 16 symbols and builds one pulse phase per chunk,
        /// with a fixed 30000 ms timer and exit on timer expiry. For example, 40 symbols give
        /// chunks of 16, 16 and 8. An empty string would still produce one empty chunk, which is
        /// why PhasePartNumer checks the length first.
        /// </summary>
        private void CreatePulse(Signal sg, string partNumer_full, ref int numPhase)
        {
            ArrayList parts = new ArrayList();
            do
            {
                if (partNumer_full.Length > 16)
                {
                    parts.Add(partNumer_full.Substring(0, 16));
                    partNumer_full = partNumer_full.Remove(0, 16);
                }
                else
                {
                    parts.Add(partNumer_full.Substring(0, partNumer_full.Length));
                    break;
                }
            } 
            while (partNumer_full.Length > 0);

            for (int cnt = 0; cnt < parts.Count; cnt++)
            {
                string curr_L = (string)parts[cnt];
                // Object initializers run in order: numPhase takes the current counter value, the
                // post-increment then bumps it, and NextPhase reads the bumped value. With
                // numPhase = 5, the step is phase 5 with NextPhase 6, and the caller's counter
                // ends at 6.
                TStepPhase step = new TStepPhase() 
                { 
                    type_Obj = 1, 
                    bOverloading = false, 
                    Timer_ms = 30000,
                    numPhase = numPhase++,
                    NextPhase = numPhase,
                    bResetCodec = true,
                    Gen_On = false
                };
                // Commands are kept in the order they are added, so the fixed setup writes come
                // first, followed by the timing values, the packed digits and the closing writes.
                TI2C_Cmd I2C_Cmd = new TI2C_Cmd(0x10, 200, 0);
                step.I2C_Cmd.Add(I2C_Cmd);
                I2C_Cmd = new TI2C_Cmd(0x5d, 6, 74);
                step.I2C_Cmd.Add(I2C_Cmd);

                // Splits Imp_CALL.Period_ms into two parts in the ratio Koef:1. Adding 0.5 before
                // the int cast rounds non-negative results to the nearest whole number. With a
                // period of 100 and Koef 3, this register gets 100*3/4 = 75.
                int num = (int)(SettingTemplate.Imp_CALL.Period_ms * SettingTemplate.Imp_CALL.Koef / (SettingTemplate.Imp_CALL.Koef + 1) + 0.5);
                I2C_Cmd = new TI2C_Cmd(0x5f, 43, num);
                step.I2C_Cmd.Add(I2C_Cmd);

                // The remaining share of the period for the same example is 100/4 = 25, so the two
                // registers add up to the period.
                num = (int)(SettingTemplate.Imp_CALL.Period_ms / (1 + SettingTemplate.Imp_CALL.Koef) + 0.5);
                I2C_Cmd = new TI2C_Cmd(0x5f, 44, num);
                step.I2C_Cmd.Add(I2C_Cmd);
                // The pause is written divided by ten. For example, Pause_ms 500 is written as 50.
                num = (int)(SettingTemplate.Imp_CALL.Pause_ms / 10 + 0.5);
                I2C_Cmd = new TI2C_Cmd(0x5f, 45, num);
                step.I2C_Cmd.Add(I2C_Cmd);

                // Packed digit bytes go to consecutive registers starting at 48. A full 16-symbol
                // chunk fills registers 48 to 55.
                int idx = 48, byte_imp = 0, num_first_tone = 0, num_second_tone = 0;
                for (int num_s = 0; num_s < curr_L.Length; num_s++)
                {
                    // Any character not matched below keeps the code 0, the same code as 'D'. '0'
                    // is coded as 0x0a, not 0.
                    int curr_s = 0;
                    if (curr_L[num_s] == '0') curr_s = 0x0a;
                    if (curr_L[num_s] == '1') curr_s = 1;
                    if (curr_L[num_s] == '2') curr_s = 2;
                    if (curr_L[num_s] == '3') curr_s = 3;
                    if (curr_L[num_s] == '4') curr_s = 4;
                    if (curr_L[num_s] == '5') curr_s = 5;
                    if (curr_L[num_s] == '6') curr_s = 6;
                    if (curr_L[num_s] == '7') curr_s = 7;
                    if (curr_L[num_s] == '8') curr_s = 8;
                    if (curr_L[num_s] == '9') curr_s = 9;
                    if (curr_L[num_s] == '*') curr_s = 11;
                    if (curr_L[num_s] == '#') curr_s = 0x0c;
                    if (curr_L[num_s] == 'A') curr_s = 13;
                    if (curr_L[num_s] == 'B') curr_s = 14;
                    if (curr_L[num_s] == 'C') curr_s = 15;
                    if (curr_L[num_s] == 'D') curr_s = 0;

                    // Two symbols share one byte, with the first in the low nibble and the second
                    // in the high nibble. For "123", '1' and '2' become 0x21 in register 48, and
                    // the leftover '3' is handled after the loop.
                    byte_imp++;
                    if (byte_imp == 1) num_first_tone = curr_s;
                    if (byte_imp == 2)
                    {
                        num_second_tone = curr_s;
                        I2C_Cmd = new TI2C_Cmd(0x5f, idx, (num_second_tone << 4) | (num_first_tone));
                        step.I2C_Cmd.Add(I2C_Cmd);
                        byte_imp = 0; num_second_tone = 0; num_first_tone = 0; idx++;
                    }
                }
                // An odd-length chunk leaves one unpaired symbol. It is written alone, with the
                // high nibble 0, to the next register, so "123" puts 0x03 in register 49.
                if (byte_imp == 1)
                {
                    I2C_Cmd = new TI2C_Cmd(0x5f, idx, num_first_tone);
                    step.I2C_Cmd.Add(I2C_Cmd);
                }

                I2C_Cmd = new TI2C_Cmd(0x5f, 40, 0x11);
                step.I2C_Cmd.Add(I2C_Cmd);
                I2C_Cmd = new TI2C_Cmd(0x5e, 40, 0x22);
                step.I2C_Cmd.Add(I2C_Cmd);
                // Register 46 receives the symbol count of this chunk, not the byte count, so the
                // device can ignore the unused high nibble of an odd tail.
                I2C_Cmd = new TI2C_Cmd(0x5f, 46, curr_L.Length);
                step.I2C_Cmd.Add(I2C_Cmd);
                step.CodeForExit = Constants.CODE_FOR_EXIT.TIMER_EXPITED;
                sg.StepPhase.Add(step);
                // OrderPhase maps each phase number to its successor, which chains the chunks in
                // sequence. Later keys overwrite earlier ones for the same number.
                sg.OrderPhase[(object)step.numPhase] = step.NextPhase;
            } //конец цикла создания этапов ИМПУЛЬСНЫЙ
        }


        /// <summary>
        /// Builds tone phases, one per chunk, and sizes the chunks so that each phase's symbols fit
        /// in 28.8 s. Each phase starts the generator, stops it after sending, and lists tone/pause
        /// segments in GenParam. Its timer equals the total length of those segments.
        /// </summary>
        private void CreateTone(Signal sg, string partNumer_full, ref int numPhase, int Met_Max_L)
        {
            int one_symbol_ms = SettingTemplate.Tone_CALL.Pause_ms + SettingTemplate.Tone_CALL.Pulse_ms; 
            // For example, with Pause_ms 100 and Pulse_ms 100 one symbol takes 200 ms, so
            // 28800/200 = 144 symbols go into each chunk. A 300-symbol number then becomes phases
            // of 144, 144 and 12.
            int symbol_in_oper = (int)(28800f / one_symbol_ms); //количество символов в 28.8секундах
            ArrayList parts = new ArrayList();
            do
            {
                if (partNumer_full.Length > symbol_in_oper)
                {
                    parts.Add(partNumer_full.Substring(0, symbol_in_oper));
                    partNumer_full = partNumer_full.Remove(0, symbol_in_oper);
                }
                else
                {
                    parts.Add(partNumer_full.Substring(0, partNumer_full.Length));
                    break;
                }
            }
            while (partNumer_full.Length > 0);

            for (int cnt = 0; cnt < parts.Count; cnt++)
            {
                string curr_L = (string)parts[cnt];

                // Unlike the pulse phase, this step sets no timer or phase numbers in the
                // initializer. They are set further down, once the chunk length is known.
                TStepPhase step = new TStepPhase()
                {
                    type_Obj = 1,
                    bOverloading = false,
                    bStopGenAfterSend = true,
                    bResetCodec = true,
                    Gen_On = true
                };
                TI2C_Cmd I2C_Cmd = new TI2C_Cmd(0x10, 200, 1);
                step.I2C_Cmd.Add(I2C_Cmd);
                I2C_Cmd = new TI2C_Cmd(0x5d, 6, 222);
                step.I2C_Cmd.Add(I2C_Cmd);
                I2C_Cmd = new TI2C_Cmd(0x5f, 40, 0x19);
                step.I2C_Cmd.Add(I2C_Cmd);
                I2C_Cmd = new TI2C_Cmd(0x5e, 40, 0x22);
                step.I2C_Cmd.Add(I2C_Cmd);
                step.Met_Max_L = Met_Max_L;

                // Same chaining as in the pulse phases: this phase takes the current number, and
                // NextPhase takes the incremented one.
                step.numPhase = numPhase++;
                step.NextPhase = numPhase;

                // Every phase opens with a 200 ms segment whose levels and frequencies are all
                // zero. That 200 ms is added to the timer below.
                step.GenParam.Add(new TGenParam(0, 0, 0, 0, 200));
                // Each symbol adds a silent pause segment and then one tone pair. The first tone
                // comes from row index 0 to 3 of Gen_L/Gen_F and the second from column index 4 to
                // 7, following the keypad layout 1 2 3 A / 4 5 6 B / 7 8 9 C / * 0 # D. A
                // character outside that set gets only the pause.
                for (int num_s = 0; num_s < curr_L.Length; num_s++)
                {
                    step.GenParam.Add(new TGenParam(0, 0, 0, 0, SettingTemplate.Tone_CALL.Pause_ms));
                    //1-й уровень
                    if (curr_L[num_s] == '1')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[0], SettingTemplate.Tone_CALL.Gen_F[0], SettingTemplate.Tone_CALL.Gen_L[4], SettingTemplate.Tone_CALL.Gen_F[4], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '2')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[0], SettingTemplate.Tone_CALL.Gen_F[0], SettingTemplate.Tone_CALL.Gen_L[5], SettingTemplate.Tone_CALL.Gen_F[5], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '3')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[0], SettingTemplate.Tone_CALL.Gen_F[0], SettingTemplate.Tone_CALL.Gen_L[6], SettingTemplate.Tone_CALL.Gen_F[6], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == 'A')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[0], SettingTemplate.Tone_CALL.Gen_F[0], SettingTemplate.Tone_CALL.Gen_L[7], SettingTemplate.Tone_CALL.Gen_F[7], SettingTemplate.Tone_CALL.Pulse_ms));

                    //2-й уровень
                    if (curr_L[num_s] == '4')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[1], SettingTemplate.Tone_CALL.Gen_F[1], SettingTemplate.Tone_CALL.Gen_L[4], SettingTemplate.Tone_CALL.Gen_F[4], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '5')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[1], SettingTemplate.Tone_CALL.Gen_F[1], SettingTemplate.Tone_CALL.Gen_L[5], SettingTemplate.Tone_CALL.Gen_F[5], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '6')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[1], SettingTemplate.Tone_CALL.Gen_F[1], SettingTemplate.Tone_CALL.Gen_L[6], SettingTemplate.Tone_CALL.Gen_F[6], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == 'B')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[1], SettingTemplate.Tone_CALL.Gen_F[1], SettingTemplate.Tone_CALL.Gen_L[7], SettingTemplate.Tone_CALL.Gen_F[7], SettingTemplate.Tone_CALL.Pulse_ms));

                    //3-й системный уровень
                    if (curr_L[num_s] == '7')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[2], SettingTemplate.Tone_CALL.Gen_F[2], SettingTemplate.Tone_CALL.Gen_L[4], SettingTemplate.Tone_CALL.Gen_F[4], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '8')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[2], SettingTemplate.Tone_CALL.Gen_F[2], SettingTemplate.Tone_CALL.Gen_L[5], SettingTemplate.Tone_CALL.Gen_F[5], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '9')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[2], SettingTemplate.Tone_CALL.Gen_F[2], SettingTemplate.Tone_CALL.Gen_L[6], SettingTemplate.Tone_CALL.Gen_F[6], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == 'C')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[2], SettingTemplate.Tone_CALL.Gen_F[2], SettingTemplate.Tone_CALL.Gen_L[7], SettingTemplate.Tone_CALL.Gen_F[7], SettingTemplate.Tone_CALL.Pulse_ms));

                    //4-й системный уровень
                    if (curr_L[num_s] == '*')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[3], SettingTemplate.Tone_CALL.Gen_F[3], SettingTemplate.Tone_CALL.Gen_L[4], SettingTemplate.Tone_CALL.Gen_F[4], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '0')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[3], SettingTemplate.Tone_CALL.Gen_F[3], SettingTemplate.Tone_CALL.Gen_L[5], SettingTemplate.Tone_CALL.Gen_F[5], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == '#')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[3], SettingTemplate.Tone_CALL.Gen_F[3], SettingTemplate.Tone_CALL.Gen_L[6], SettingTemplate.Tone_CALL.Gen_F[6], SettingTemplate.Tone_CALL.Pulse_ms));
                    if (curr_L[num_s] == 'D')
                        step.GenParam.Add(new TGenParam(SettingTemplate.Tone_CALL.Gen_L[3], SettingTemplate.Tone_CALL.Gen_F[3], SettingTemplate.Tone_CALL.Gen_L[7], SettingTemplate.Tone_CALL.Gen_F[7], SettingTemplate.Tone_CALL.Pulse_ms));
                } //конец цикла по каждому тональному символу

                // The phase keeps its own copy of all eight configured levels, so later changes to
                // Tone_CALL do not touch phases already built.
                for (int num_L = 0; num_L < 8; num_L ++)
                    step.Gen_L[num_L] = SettingTemplate.Tone_CALL.Gen_L[num_L];

                // Matches the segment durations: with 144 symbols at 100+100 ms, the timer is
                // 144*200 + 200 = 29000 ms.
                step.Timer_ms = curr_L.Length * (SettingTemplate.Tone_CALL.Pause_ms + SettingTemplate.Tone_CALL.Pulse_ms) + 200;
                sg.StepPhase.Add(step);
                sg.OrderPhase[(object)step.numPhase] = step.NextPhase;
            }//конец цикла создания этапов ТОНАЛЬНЫЙ
        }

        /// <summary>
        /// Recomputes the DTMF frame length (item 61) from the symbol string (703), signal duration
        /// (716), pause (715) and fixed pause per comma (717), all siblings of Item. If addressing
        /// logic (202) is on and the total reaches 30 s, it shrinks whichever value id_param says
        /// was just edited and repeats until the total fits.
        /// </summary>
        private void CalculateDTMFTimer(TreeListViewItem Item, int id_param)
        {
            string DTMF_System = "0123456789ABCD#*";
            float max_len_DTMF_tone_ms = 29500;
            float max_len_DTMF_tone_max_ms = 30000;
            DataStruct.TDataEx curData;
            // Logic stays false when item 202 is absent, which disables the 30 s limit below.
            TreeListViewItem LogicItem = treeListView1.GetItem(Item.Parent, 202);
            bool Logic = false;
            if (LogicItem != null)
            {
                curData = (TDataEx)LogicItem.Tag;
                Logic = Convert.ToInt32(curData.curVal, CommonData.Setting.cultureRus) == 1;
            }
            TreeListViewItem GenFrame2Item = treeListView1.GetItem(Item.Parent, 61);
            TreeListViewItem DTMF_Dur_Signal_ms_Item = treeListView1.GetItem(Item.Parent, 716);
            // Missing any of the four timing or symbol items ends the method without changing
            // anything.
            if (DTMF_Dur_Signal_ms_Item == null) return;
            curData = (TDataEx)DTMF_Dur_Signal_ms_Item.Tag;
            int DTMF_Dur_Signal_ms = Convert.ToInt32(curData.curVal, CommonData.Setting.cultureRus);
            TreeListViewItem DTMF_Dur_Pause_ms_Item = treeListView1.GetItem(Item.Parent, 715);
            if (DTMF_Dur_Pause_ms_Item == null) return;
            curData = (TDataEx)DTMF_Dur_Pause_ms_Item.Tag;
            int DTMF_Dur_Pause_ms = Convert.ToInt32(curData.curVal, CommonData.Setting.cultureRus);
            TreeListViewItem DTMF_Dur_Fix_Pause_ms_Item = treeListView1.GetItem(Item.Parent, 717);
            if (DTMF_Dur_Fix_Pause_ms_Item == null) return;
            curData = (TDataEx)DTMF_Dur_Fix_Pause_ms_Item.Tag;
            int DTMF_Dur_Fix_Pause_ms = Convert.ToInt32(curData.curVal, CommonData.Setting.cultureRus);
            TreeListViewItem DTMF_Sym_NppItem = treeListView1.GetItem(Item.Parent, 703);
            if (DTMF_Sym_NppItem == null) return;
            curData = (TDataEx)DTMF_Sym_NppItem.Tag;
            // Upper-casing lets lower-case a to d match the DTMF alphabet.
            string DTMF_Sym_Npp = curData.curVal.ToString().ToUpper();

            // Runs again after every correction, so the counts and duration are always taken from
            // the values just written back. It leaves only through a break.
            do //циклически делаем пересчеты, пока не выйдет нужное значение
            {
                int count_spec_sym = 0;
                int count_sym = 0;
                string sym_num = "";
                string sym_code = "";
                for (int indx = 0; indx < DTMF_Sym_Npp.Length; indx++)
                {
                    // Only characters from DTMF_System count as symbols, and commas count as fixed
                    // pauses. Any other character is ignored in both the duration and the mask
                    // lists.
                    if (DTMF_System.IndexOf(DTMF_Sym_Npp[indx]) > -1)
                    {
                        count_sym++;
                        sym_num += count_sym.ToString() + ";";
                        // The codes used here are A=10, B=11, C=12, D=13, *=14 and #=15, which
                        // differ from the nibble codes in CreatePulse. The list "1;2;…" numbers
                        // the symbols in order.
                        if (DTMF_Sym_Npp[indx] == 'A') sym_code += "10;";
                        else if (DTMF_Sym_Npp[indx] == 'B') sym_code += "11;";
                        else if (DTMF_Sym_Npp[indx] == 'C') sym_code += "12;";
                        else if (DTMF_Sym_Npp[indx] == 'D') sym_code += "13;";
                        else if (DTMF_Sym_Npp[indx] == '*') sym_code += "14;";
                        else if (DTMF_Sym_Npp[indx] == '#') sym_code += "15;";
                        else sym_code += DTMF_Sym_Npp[indx] + ";";
                    }
                    if (DTMF_Sym_Npp[indx] == ',')
                        count_spec_sym++;
                }
                // For example, "12,3" with signal 70, pause 70 and fixed pause 1000 gives
                // 3*(70+70) + 1*1000 = 1420 ms.
                int curr_duradtion = count_sym * (DTMF_Dur_Signal_ms + DTMF_Dur_Pause_ms) + count_spec_sym * DTMF_Dur_Fix_Pause_ms;
                // The total must be strictly below 30000 ms. It is accepted at any length when
                // Logic is false.
                if ((curr_duradtion < max_len_DTMF_tone_max_ms) || (!Logic)) //длительность не превышает 30 сек или нет расстановки признаков адресности
                {
                    // The frame item stores whole seconds. 1420 ms becomes (int)(1.42 + 0.5) = 1,
                    // and anything under 1 s is first raised to 1000 ms, so the stored value is
                    // never below 1.
                    if (curr_duradtion < 1000) curr_duradtion = 1000; //граница снизу
                    curData = (TDataEx)GenFrame2Item.Tag;
                    curData.curVal = (int)((float)curr_duradtion / 1000 + 0.5);
                    GenFrame2Item.Tag = curData;
                    GenFrame2Item.Text = curData.Name + curData.Str_Delimiter + ConvertTime.ConvertValue(curData.Format_Param, Convert.ToInt64(curData.curVal));
                    // Only edits to the symbol string, item 704 or the logic flag rewrite
                    // parameters 84 and 85. They get "1;" with the symbol lists when there is at
                    // least one symbol, and "0;" otherwise.
                    if ((id_param == 703) || (id_param == 704) || (id_param == 202))
                        if (count_sym > 0)
                        { UpdateMaskToParam("1;", "DTMF_Sym_Npp", 84, false, "Ген_Символы", count_sym, sym_num, sym_code);
                          UpdateMaskToParam("1;", "DTMF_Sym_Npp", 85, false, "Ген_Символы", count_sym, sym_num, sym_code);
                        }
                        else
                        {
                            UpdateMaskToParam("0;", "DTMF_Sym_Npp", 84, true, "Ген_Символы", count_sym, sym_num, sym_code);
                            UpdateMaskToParam("0;", "DTMF_Sym_Npp", 85, true, "Ген_Символы", count_sym, sym_num, sym_code);
                        }
                    break; //выходим из цикла
                }
                else //длина сигнала больше максимальной - отправляем диагностику
                {
                    // The message appears on every pass through this branch. The branch chosen
                    // below depends on which parameter was edited.
                    MessageBox.Show("Длительность фазы не должна превышать 30сек!");
                    if (id_param == 716)
                    {
                        // Solves for the signal length that makes the total 29500 ms. With 20
                        // symbols, pause 100 and no commas: 29500/20 - 100 = 1375, and the next
                        // pass gives 20*1475 = 29500, which is below the limit.
                        DTMF_Dur_Signal_ms = (int)((max_len_DTMF_tone_ms - DTMF_Dur_Fix_Pause_ms * count_spec_sym) / count_sym - DTMF_Dur_Pause_ms);
                        // A negative result means no signal length can fit, so the loop ends and
                        // nothing is written back.
                        if (DTMF_Dur_Signal_ms < 0) break;
                        curData = (TDataEx)DTMF_Dur_Signal_ms_Item.Tag;
                        curData.curVal = (int)DTMF_Dur_Signal_ms;
                        DTMF_Dur_Signal_ms_Item.Tag = curData;
                        DTMF_Dur_Signal_ms_Item.Text = curData.Name + curData.Str_Delimiter + curData.curVal.ToString();
                    }
                    else if (id_param == 715)
                    {
                        DTMF_Dur_Pause_ms = (int)((max_len_DTMF_tone_ms - DTMF_Dur_Fix_Pause_ms * count_spec_sym) / count_sym - DTMF_Dur_Signal_ms);
                        if (DTMF_Dur_Pause_ms < 0) break;
                        curData = (TDataEx)DTMF_Dur_Pause_ms_Item.Tag;
                        curData.curVal = DTMF_Dur_Pause_ms;
                        DTMF_Dur_Pause_ms_Item.Tag = curData;
                        DTMF_Dur_Pause_ms_Item.Text = curData.Name + curData.Str_Delimiter + curData.curVal.ToString();
                    }
                    else if (id_param == 717)
                    {
                        // Without commas the fixed pause does not affect the total, so changing it
                        // cannot help and the loop ends.
                        if (count_spec_sym == 0) break;
                        DTMF_Dur_Fix_Pause_ms = (int)((max_len_DTMF_tone_ms - (DTMF_Dur_Pause_ms + DTMF_Dur_Signal_ms) * count_sym) / count_spec_sym);
                        if (DTMF_Dur_Fix_Pause_ms < 0) break;
                        curData = (TDataEx)DTMF_Dur_Fix_Pause_ms_Item.Tag;
                        curData.curVal = DTMF_Dur_Fix_Pause_ms;
                        DTMF_Dur_Fix_Pause_ms_Item.Tag = curData;
                        DTMF_Dur_Fix_Pause_ms_Item.Text = curData.Name + curData.Str_Delimiter + curData.curVal.ToString();
                    }
                    else if ((id_param == 703) || (id_param == 202))
                    {
                        // Removes characters from the end one at a time, updating the counts,
                        // until the total drops below 30000 ms. The shortened string is then
                        // written back and checked again on the next pass.
                        do
                        {
                            if (DTMF_System.IndexOf(DTMF_Sym_Npp[DTMF_Sym_Npp.Length - 1]) > -1)
                                count_sym--;
                            if (DTMF_Sym_Npp[DTMF_Sym_Npp.Length - 1] == ',')
                                count_spec_sym--;
                            DTMF_Sym_Npp = DTMF_Sym_Npp.Remove(DTMF_Sym_Npp.Length - 1, 1);
                            curr_duradtion = count_sym * (DTMF_Dur_Signal_ms + DTMF_Dur_Pause_ms) + count_spec_sym * DTMF_Dur_Fix_Pause_ms;
                        }
                        while (curr_duradtion >= max_len_DTMF_tone_max_ms);
                        // The trimmed string replaces the item's value and text, so the user sees
                        // the shortened number.
                        curData = (TDataEx)DTMF_Sym_NppItem.Tag;
                        curData.curVal = DTMF_Sym_Npp;
                        DTMF_Sym_NppItem.Tag = curData;
                        DTMF_Sym_NppItem.Text = curData.Name + curData.Str_Delimiter + curData.curVal.ToString();
                    }
                    else
                        break;
                }
            }
            while (true);
        }

        /// <summary>
        /// Resets every sibling of Item to its default value and rebuilds its display text, except
        /// the item being edited (id_param), the frame item 61 and the symbol string 703.
        /// </summary>
        private void SetGenDefault(TreeListViewItem Item, int id_param)
        {
            DataStruct.TDataEx curData;
            foreach (TreeListViewItem gen in Item.Parent.Items)
            {
                curData = (TDataEx)gen.Tag;
                // Because these three are excluded, a reset keeps the value the user just entered
                // and also the symbol string and frame length.
                if ((curData.id_Param != id_param) && (curData.id_Param != 61) 
                    && (curData.id_Param != 703))
                {
                    curData.curVal = curData.defVal;
                    string Str_curr = "";
                    switch (curData.TypeEditor)
                    {
                        // Shows the name of the list entry whose id matches the default value. If
                        // none matches, the text after the delimiter stays empty.
                        case EditorsTypes.CmbStrEditor:
                            for (int k = 0; k < curData.ListValues.Count; k++)
                            {
                                DataStruct.List_id curNewList = null;
                                curNewList = (DataStruct.List_id)curData.ListValues[k];
                                if (curNewList.i_ID == curData.curVal.ToString())
                                {
                                    Str_curr = curNewList.s_NAME;
                                    break;
                                }
                            }
                            break;
                        case EditorsTypes.FormatedEditBox:
                            Str_curr = ConvertTime.ConvertValue(curData.Format_Param, Convert.ToInt64(curData.curVal));
                            break;
                        // The default must fit in a byte. Convert.ToByte throws on larger values.
                        case EditorsTypes.ListBoxMask:
                            Str_curr = ConvertDayWeeks.UpdateText(Convert.ToByte(curData.curVal));
                            break;
                        default:
                            Str_curr = curData.curVal.ToString();
                            if (Str_curr.Length > 0)
                            {
                                Str_curr = Str_curr.ToString(CommonData.Setting.cultureRus);
                            }
                            break;
                    }
                    gen.Tag = curData;
                    gen.Text = curData.Name + curData.Str_Delimiter + Str_curr;
                }
            }
        }

        /// <summary>
        /// Callers pass the list that GetCountBlock fills by ref. An unknown stage, or any case
        /// that leaves the message empty, adds nothing to it.
        /// </summary>
        private void GetMsgDTMF(ArrayList arr_msg, byte Stage, int type_obj)
        {
            string str_msg = "";
            CreateMsgDTMF(ref str_msg, Stage, type_obj);
            // An empty string is the signal that there is nothing to send for this stage.
            if (str_msg != "")
                DTMF_Modem.GetCountBlock(ref arr_msg, str_msg);
        }

        /// <summary>
        /// Appends the stage code first, then the stage's own fields. Unknown stage values leave
        /// str_msg unchanged.
        /// </summary>
        private void CreateMsgDTMF(ref string str_msg, byte Stage, int type_obj)
        {
            switch (Stage)
            {
                case (byte)REQUEST_DTMF.REQUEST_START:
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, (byte)2);
                    // The session number is drawn from 0 to 98, and 0 is rejected, so it is always
                    // 1 to 98. It is kept in Setting.curr_session for code outside this method.
                    // The generator is seeded only with the current second.
                    Random rnd = new Random(DateTime.Now.Second);
                    int cnt = 0;
                    do
                    {
                        Setting.curr_session = (byte)rnd.Next(99);
                        cnt++;
                    } while (Setting.curr_session == 0);
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Setting.curr_session);
                    string s_guid = "";
                    DataSet DS = new DataSet();
                    // The template GUID is needed in its 32-character form. If the row is missing
                    // or the length differs, the method stops here.
                    if (Setting.FindRowInTable(DS, "Table_TEMPLATE", "ID_TEMPLATE", Setting.curID_Template))
                        s_guid = DS.Tables["Table_TEMPLATE"].Rows[0]["S_GUID"].ToString().ToUpper();
                    if (s_guid.Length != 32)
                        return;
                    else
                        DTMF_Modem.Add_s_guidToMsg(ref str_msg, s_guid);
                    // The start date of the current cycle is appended with '.', ':' and spaces
                    // removed, unlike the other fields, which go through DTMF_Modem helpers.
                    string st_in_msg = Setting.DateStartCurrCycle;
                    st_in_msg = st_in_msg.Replace(".", "");
                    st_in_msg = st_in_msg.Replace(":", "");
                    st_in_msg = st_in_msg.Replace(" ", "");
                    str_msg += st_in_msg;
                    // Object type 2 sends four parameters with codes 1 to 4. Every other type
                    // sends the fourteen parameters with codes 10 to 16 and 20 to 26.
                    if (type_obj == 2)
                    {
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_Сигнал, 1);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_Мин_Сообщ_По_Питанию, 2);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_Контроль_наличия_питания, 3);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_Таймаут, 4);
                        return;
                    }
                    else
                    {
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_день_сутки, 10);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_b_Равно_a, 11);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_мин_сообщ_по_питанию, 12);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_контроль_наличия_питания, 13);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_мин_сообщ_по_раз_открытия, 14);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_время_сутки, 15);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_кол_во_дней, 16);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_тай_ф1, 20);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_тай_ф2, 21);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_дни_ф1, 22);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_дни_ф2, 23);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_объект_ExtParse1, 24);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_объект_ExtParse2, 25);
                        AddStrToMsg(ref str_msg, Setting.SettParamEnum.Объект_объект_ExtParse3, 26);
                    }

                    break;
                case (byte)REQUEST_DTMF.REQUEST_GET_INFO:
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    // GetMaskInTemplate is called before TemplateMask is read, so the count and
                    // list below reflect the current template.
                    GetMaskInTemplate(Setting.curID_Template);
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, (byte)DTMF_Modem.TemplateMask.Count);
                    foreach (DictionaryEntry d in DTMF_Modem.TemplateMask)
                    {
                        DataRow curRow = ((DTMF_Modem.SendMask)d.Value).row;
                        short cur_ID_MASK = Int16.Parse(curRow["ID_MASK"].ToString());
                        DTMF_Modem.AddVal4ToMsg(ref str_msg, cur_ID_MASK);
                        string mask_guid = curRow["S_GUID"].ToString().ToUpper();
                        // A mask whose GUID is not 32 characters long contributes only its id.
                        if (mask_guid.Length == 32) DTMF_Modem.Add_s_guidToMsg(ref str_msg, mask_guid);
                    }
                    // -1 is sent when item 836 is missing under MeasSignalItemEdit.
                    short LinearMass = -1;
                    TreeListViewItem LinearMassItem = treeListView1.GetItem(MeasSignalItemEdit, 836);
                    if (LinearMassItem != null)
                    {
                        DataStruct.TDataEx curData = (TDataEx)LinearMassItem.Tag;
                        LinearMass = Convert.ToInt16(curData.curVal, CommonData.Setting.cultureRus);
                    }
                    DTMF_Modem.AddVal4ToMsg(ref str_msg, LinearMass);
                    break;
                case (byte)REQUEST_DTMF.REQUEST_WRITE_MASK_ALL:
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    DTMF_Modem.AddVal3ToMsg(ref str_msg, (byte)DTMF_Modem.TemplateMask.Count);
                    // With no masks the whole message is discarded, so GetMsgDTMF sends nothing.
                    // This stage does not refresh TemplateMask and uses whatever it already holds.
                    if (DTMF_Modem.TemplateMask.Count == 0)
                    {
                        str_msg = "";
                        return;
                    }
                    foreach (DictionaryEntry d in DTMF_Modem.TemplateMask)
                    {
                        DTMF_Modem.PackMask(ref str_msg, (DTMF_Modem.SendMask)d.Value);
                    }
                    break;
                case (byte)REQUEST_DTMF.REQUEST_WRITE_TEMPLATE_INFO:
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    DTMF_Modem.PackTemplate(ref str_msg);
                    break;
                case (byte)REQUEST_DTMF.REQUEST_EXIT:
                    DTMF_Modem.AddVal2ToMsg(ref str_msg, Stage);
                    DTMF_Modem.PackResult(ref str_msg);
                    break;
            }
        }

        /// <summary>
        /// Appends a running parameter value under its code. Entries that are null in
        /// ParamValuesRunning are skipped silently, so the receiver may get fewer fields than
        /// listed.
        /// </summary>
        public static void AddStrToMsg(ref string str_msg, Setting.SettParamEnum idx, int code)
        {
            if (CommonData.Setting.ParamValuesRunning[(int)idx] != null)
            {
                string VALUE = ((DataStruct.TDataEx)CommonData.Setting.ParamValuesRunning[(int)idx]).curVal.ToString().ToString();
                CommonData.DTMF_Modem.AddStrToMsg(ref str_msg, VALUE, code);
            }
        }
    }
}
