/*
 * Rebuilds the runtime setup for the measurement cycle at Setting.CurrentCycle and turns each
 * signal id of that cycle into a Signal object with a chain of TStepPhase steps.
 * UpdateSettingSignals first finds the cycle's template, result and address nodes in
 * treeListView1, refreshes the per-cycle tables when the cycle's update flag is set, and points
 * the Setting "running" collections at this cycle's entries. It then copies the pulse and tone
 * dialing settings from template nodes 750 and 770 into SettingTemplate, because later signal
 * cases read them. For every signal id it reads the child parameter items into one TStepPhase, and
 * a large switch on the id expands that phase into concrete phases, I2C command lists, timers and
 * NextPhase links. Those phases are either added to the Signal directly or handed as one or two
 * queues to OrderPhaseTDA9_A_B. The method returns false only when a generator file lookup fails,
 * and true otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using UpDownSpinEdit;
using Generator;
using CommonData;
using SQLiteEngine;
using DataStruct;


namespace TreeListControl_PDA
{
	/// <summary>
	/// Form1 Description.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Форма update result
        /// </summary>
        /// <returns></returns>
        public bool UpdateSettingSignals()
        {
            //Остальные параметры измерений
            CycleItemRunning = ScnItem.Items[Setting.CurrentCycle];
            // Each child of the cycle node is fetched by a fixed key: 3 gives the template node, 6
            // the result node, 5 and 4 the incoming and outgoing address nodes. The four
            // ...ItemRunning fields keep these nodes after the call. Their Tag properties are read
            // below without a null check, so all four children must exist under the cycle row.
            TemplateItemRunning = (TreeListViewItem)treeListView1.GetItem(CycleItemRunning, 3);
            // The result node found here is both refreshed by UpdateListView when the cycle is
            // flagged and scanned below for rows with bMeasList 4.
            ResultItemRunning = (TreeListViewItem)treeListView1.GetItem(CycleItemRunning, 6);
            // The address nodes are only used here to read their current value ids; the phase
            // builder below works from the template node alone.
            AddressInItemRunning = (TreeListViewItem)treeListView1.GetItem(CycleItemRunning, 5);
            AddressOutItemRunning = (TreeListViewItem)treeListView1.GetItem(CycleItemRunning, 4);


            // Stores the id_curVal of each node's TDataEx tag in Setting. The explicit casts throw
            // InvalidCastException if a Tag holds any other type, so every one of these nodes must
            // carry a TDataEx.
            Setting.curID_Address_out = ((TDataEx)AddressOutItemRunning.Tag).id_curVal;
            Setting.curID_Address_in = ((TDataEx)AddressInItemRunning.Tag).id_curVal;
            Setting.curID_Template = ((TDataEx)TemplateItemRunning.Tag).id_curVal;


            // Per-cycle change flag. When it is set, this cycle's tables are made current in
            // Setting, the derived arrays and the result list view are refreshed, and the flag is
            // cleared, so later calls for the same cycle skip the refresh until something sets the
            // flag again.
            if (((UpdateState)Setting.arrbUpdateResult[Setting.CurrentCycle]).State)
            {
                // These assignments run before UpdateArrays and UpdateListView, and neither call
                // receives the cycle index, so the Setting collections are the only cycle-specific
                // input they get from this method.
                Setting.MeasParamValues = ((System.Collections.Hashtable)Setting.arrMeasParamValues[Setting.CurrentCycle]);
                // The entries in the per-cycle arrays are stored as object and cast back here; a
                // cycle whose slot holds a different collection type makes the cast throw.
                Setting.SignalValues = (System.Collections.ArrayList)Setting.arrSignalValues[Setting.CurrentCycle];
                Setting.VisibleMeasParam = ((System.Collections.ArrayList)Setting.arrVisibleMeasParam[Setting.CurrentCycle]);
                Setting.ParamValues = ((System.Collections.Hashtable)Setting.arrParamValues[Setting.CurrentCycle]);

                UpdateArrays();
                UpdateListView(ResultItemRunning);

                ((UpdateState)Setting.arrbUpdateResult[Setting.CurrentCycle]).State = false;
            }

            // Rebuilds ResultCycleParamItemRunning from scratch: after Clear it holds exactly the
            // direct children of the result node whose TDataEx.bMeasList is 4, in tree order.
            // Deeper descendants are not visited, and a result node without children leaves the
            // list empty.
            ResultCycleParamItemRunning.Clear();
            for (int i = 0; i < ResultItemRunning.Items.Count; i++)
            {
                // Every direct child of the result node must carry a TDataEx Tag, because each one
                // is cast before its bMeasList is tested.
                if (((TDataEx)ResultItemRunning.Items[i].Tag).bMeasList == 4)
                {
                    ResultCycleParamItemRunning.Add(ResultItemRunning.Items[i]);
                }
            }

            // Binds the running collections to this cycle's entries; the phase builder below reads
            // ParamValuesRunning and SignalValuesRunning and appends to SignalsRunning rather than
            // indexing the per-cycle arrays itself.
            Setting.MeasParamValuesRunning = ((System.Collections.Hashtable)Setting.arrMeasParamValues[Setting.CurrentCycle]);
            Setting.SignalValuesRunning = (System.Collections.ArrayList)Setting.arrSignalValues[Setting.CurrentCycle];
            // SignalsRunning is bound to this cycle's signal list before it is cleared further
            // down, so the Signals built in this call go to this cycle's entry.
            Setting.SignalsRunning = (System.Collections.ArrayList)Setting.arrSignals[Setting.CurrentCycle];
            Setting.VisibleMeasParamRunning = (System.Collections.ArrayList)Setting.arrVisibleMeasParam[Setting.CurrentCycle];
            Setting.ParamValuesRunning = ((System.Collections.Hashtable)Setting.arrParamValues[Setting.CurrentCycle]);
            //Текущие значения при измереннии - способ предотвращения аварии
            Setting.MeasParamValues = Setting.MeasParamValuesRunning;
            // With the neighbouring lines, the plain Setting collections now refer to the same
            // entries as the running ones, so code that reads Setting.ParamValues, such as case
            // 405 below, sees this cycle's values.
            Setting.SignalValues = Setting.SignalValuesRunning;
            Setting.VisibleMeasParam = Setting.VisibleMeasParamRunning;
            Setting.ParamValues = Setting.ParamValuesRunning;

            // Emptied before the loop; each Signal is appended at the end of its iteration, so
            // after a successful return the list holds one Signal per id in SignalValuesRunning,
            // in the same order, with id 13 left out.
            Setting.SignalsRunning.Clear();

            // A single variable is reused for every TI2C_Cmd created below; each command is
            // assigned to it and then added to one or more phase lists, so its value only matters
            // between those two steps.
            TI2C_Cmd I2C;
            //Настройки шаблона

            TreeListViewItem TextParam = (TreeListViewItem)treeListView1.GetItem(TemplateItemRunning, 750);
            // Template node 750 is optional. When present, each child's id_Param chooses which
            // Imp_CALL field receives the child's value; children with other ids are skipped. All
            // values are parsed with Setting.cultureRus, so numeric text must follow that
            // culture's format.
            if (TextParam != null)
            {
                // Children are applied in tree order, so if two children carry the same id the
                // later one wins.
                for (int i = 0; i < TextParam.Items.Count; i++)
                {
                    TDataEx d = ((TDataEx)TextParam.Items[i].Tag);
                    switch (d.id_Param)
                    {
                        case 754:
                            // Imp_CALL.Pause_ms, Period_ms and Delay_ms take whole milliseconds
                            // from ids 754, 752 and 755.
                            SettingTemplate.Imp_CALL.Pause_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                        case 752:
                            SettingTemplate.Imp_CALL.Period_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                        case 755:
                            // Imp_CALL.Delay_ms is read again in case 272, where it becomes the
                            // length of the hold phase added for a comma while pulse mode is
                            // active.
                            SettingTemplate.Imp_CALL.Delay_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                        case 753:
                            // Koef is the only pulse setting parsed as a floating value; the three
                            // timing fields are integers.
                            SettingTemplate.Imp_CALL.Koef = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                    }
                }
            }
            //Настройки сигналов и уровней шаблона
            TreeListViewItem ToneParam = (TreeListViewItem)treeListView1.GetItem(TemplateItemRunning, 770);
            // Template node 770 holds the tone dialing settings. Id 772 gives one level that fills
            // Gen_L[0..3], id 773 one level that fills Gen_L[4..7], and ids 774 to 781 set the
            // eight Gen_F entries one by one, in the same low-four and high-four split.
            if (ToneParam != null)
            {
                for (int i = 0; i < ToneParam.Items.Count; i++)
                {
                    TDataEx d = ((TDataEx)ToneParam.Items[i].Tag);
                    switch (d.id_Param)
                    {
                        case 772:
                            SettingTemplate.Tone_CALL.Gen_L[0] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            // The first level is copied into slots 1 to 3 so that all four entries
                            // of the first group stay equal; case 272 later copies all eight
                            // Tone_CALL.Gen_L entries into its opening phase.
                            SettingTemplate.Tone_CALL.Gen_L[1] = SettingTemplate.Tone_CALL.Gen_L[0];
                            SettingTemplate.Tone_CALL.Gen_L[2] = SettingTemplate.Tone_CALL.Gen_L[0];
                            SettingTemplate.Tone_CALL.Gen_L[3] = SettingTemplate.Tone_CALL.Gen_L[0];
                            break;
                        case 773:
                            // Id 773 does the same for the second group, slots 4 to 7, from the
                            // value stored in slot 4.
                            SettingTemplate.Tone_CALL.Gen_L[4] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            SettingTemplate.Tone_CALL.Gen_L[5] = SettingTemplate.Tone_CALL.Gen_L[4];
                            SettingTemplate.Tone_CALL.Gen_L[6] = SettingTemplate.Tone_CALL.Gen_L[4];
                            SettingTemplate.Tone_CALL.Gen_L[7] = SettingTemplate.Tone_CALL.Gen_L[4];
                            break;
                        case 774:
                            SettingTemplate.Tone_CALL.Gen_F[0] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 775:
                            SettingTemplate.Tone_CALL.Gen_F[1] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 776:
                            SettingTemplate.Tone_CALL.Gen_F[2] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 777:
                            SettingTemplate.Tone_CALL.Gen_F[3] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 778:
                            SettingTemplate.Tone_CALL.Gen_F[4] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 779:
                            SettingTemplate.Tone_CALL.Gen_F[5] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 780:
                            SettingTemplate.Tone_CALL.Gen_F[6] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 781:
                            SettingTemplate.Tone_CALL.Gen_F[7] = Convert.ToSingle(d.curVal, Setting.cultureRus);
                            break;
                        case 783:
                            // Tone_CALL.Pause_ms, Pulse_ms and Delay_ms are whole milliseconds;
                            // Delay_ms is the hold phase length used by case 272 for a comma in
                            // tone mode.
                            SettingTemplate.Tone_CALL.Pause_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                        case 782:
                            SettingTemplate.Tone_CALL.Pulse_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                        case 784:
                            SettingTemplate.Tone_CALL.Delay_ms = Convert.ToInt32(d.curVal, Setting.cultureRus);
                            break;
                    }
                }
            }
            // Outer loop: one Signal per id in SignalValuesRunning. Each entry is unboxed with
            // (int), so the list must hold boxed Int32 values; a boxed long or short would throw
            // InvalidCastException.
            for (int i = 0; i < Setting.SignalValuesRunning.Count; i++)
            {
                int t = (int)Setting.SignalValuesRunning[i];
                // Id 13 is skipped entirely: no Signal is built and nothing is appended to
                // SignalsRunning for it.
                if (t == 13)
                    continue;

                //3.1.1.1.Выделение динамического пространства
                TreeListViewItem SignalItem = (TreeListViewItem)treeListView1.GetItem(TemplateItemRunning, t);
                // SignalItem is the template child whose key equals the signal id; it must exist
                // because its Tag is read without a check. The Signal is created with the id and
                // the integer value of parameter 17 of this cycle. That conversion is the only one
                // in this method made without Setting.cultureRus.
                Signal S = new Signal(t, Convert.ToInt32(((TDataEx)Setting.ParamValuesRunning[17]).curVal));
                // The Signal takes its display name from the template node, not from the signal
                // list.
                S.Name = ((TDataEx)SignalItem.Tag).Name;
                // Each child of the signal node is one parameter item. bMeasList 1 or 4 marks the
                // signal's own result id, and 2 marks a phase description whose own children carry
                // the generator and meter settings; other values are ignored. Several phase
                // children in one signal each run the whole builder and append to the same S.
                for (int j = 0; j < SignalItem.Items.Count; j++)
                {
                    //3.1.1.2.Получение list параметров сигнала (.Items в виде массива)
                    TDataEx d = ((TDataEx)SignalItem.Items[j].Tag);
                    // When several children qualify, the last one in tree order sets id_ResSignal.
                    if ((d.bMeasList == 1) || (d.bMeasList == 4))
                    {
                        //3.1.1.3.Собственный сигнал измерителя
                        S.id_ResSignal = d.id_Param;
                    }
                    else
                        if (d.bMeasList == 2)
                        {
                            //3.1.1.7.Фаза
                            TStepPhase PH = new TStepPhase();
                            // Defaults for values the parameter switch may override. They are kept
                            // as locals because several cases copy them into phases created later:
                            // Direct starts at 2, Met_Max_L at 0, the noise level at -23, and
                            // Gen_File_Idx at -1 when no id 836 child is present.
                            Int32 Direct = 2;//Прямой,
                            Int32 Met_Max_L = 0;
                            Single Met_AFC = 0;
                            Single StartLevel = 0;
                            Single Met_Noise_Level = -23;
                            Int32 Gen_File_Idx = -1;//Серверный
                            Boolean FSK_V23 = false;
                            // Reads every grandchild of this phase item. Children are applied in
                            // tree order, so when two ids write the same field the later child
                            // wins; for example 705 fills Gen_L[0..3] and 62 writes only Gen_L[0],
                            // and whichever comes last decides Gen_L[0].
                            for (int i0 = 0; i0 < SignalItem.Items[j].Items.Count; i0++)
                            {

                                // Each grandchild must carry a TDataEx Tag; its id_Param picks the
                                // target field and ids without a case are ignored.
                                TDataEx c = ((TDataEx)SignalItem.Items[j].Items[i0].Tag);
                                switch (c.id_Param)
                                {
                                    case 899:
                                        // Id 899 is stored on PH and also in StartLevel, because
                                        // cases 837, 827 and 876 create fresh TStepPhase objects
                                        // and copy StartLevel into their Gen_File_L_dBm.
                                        PH.Gen_File_L_dBm = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        StartLevel = PH.Gen_File_L_dBm;
                                        break;
                                    case 785:
                                        // The level list stays as text on the Signal. Cases 290,
                                        // the 809 group and the 60 group later split it with
                                        // Setting.GetArraysValFromStr into levels and durations,
                                        // and an empty string makes them fall back to the single
                                        // parsed level.
                                        S.Gen_Levels_dBm = c.curVal.ToString();
                                        break;
                                    case 403:
                                        // Use_Phase is stored on the Signal; nothing in this
                                        // method reads it again.
                                        S.Use_Phase = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 894:
                                        // This local Direct, from id 894, is read only by case 400
                                        // in passive start, where it becomes the value of one (95,
                                        // 42) command. PH.Direct comes from id 25 instead and is
                                        // what the OrderPhaseTDA9_A_B cases pass on.
                                        Direct = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 705:
                                        // One value fills the first four Gen_L entries and id 706
                                        // the last four, the same low-four and high-four split
                                        // used by the tone template settings.
                                        PH.Gen_L[0] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        PH.Gen_L[1] = PH.Gen_L[0];
                                        PH.Gen_L[2] = PH.Gen_L[0];
                                        PH.Gen_L[3] = PH.Gen_L[0];
                                        break;
                                    case 706:
                                        PH.Gen_L[4] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        PH.Gen_L[5] = PH.Gen_L[4];
                                        PH.Gen_L[6] = PH.Gen_L[4];
                                        PH.Gen_L[7] = PH.Gen_L[4];
                                        break;
                                    case 707:
                                        // Ids 707 to 714 set the eight frequencies one by one,
                                        // without the group copying used for levels.
                                        PH.Gen_F[0] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 708:
                                        PH.Gen_F[1] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 709:
                                        PH.Gen_F[2] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 710:
                                        PH.Gen_F[3] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 711:
                                        PH.Gen_F[4] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 712:
                                        PH.Gen_F[5] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 713:
                                        PH.Gen_F[6] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 714:
                                        PH.Gen_F[7] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 716:
                                        // Ids 716, 715 and 717 write pause, pulse and delay
                                        // directly in milliseconds; ids 220 and 219 below write
                                        // the same pause and pulse fields from seconds.
                                        PH.Gen_Pause_ms = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 715:
                                        PH.Gen_Pulse_ms = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 717:
                                        PH.Gen_Delay_ms = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 703:
                                        // The symbol text is kept as given; several cases later
                                        // pass PH to DTMF_Modem.CreateDTMF with it still set.
                                        PH.Gen_Symbol = c.curVal.ToString();
                                        break;
                                    case 836:
                                        // Gen_File_Idx is passed to Setting.Get_GenFileName in
                                        // cases 837, 827 and 876; without an id 836 child it stays
                                        // -1.
                                        Gen_File_Idx = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 898:
                                        // Met_Noise_Level is read only by cases 837, 827 and 876,
                                        // where the two DTMF level groups are set to this value
                                        // minus 4.77 and minus 1.76.
                                        Met_Noise_Level = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 903:
                                    case 904:
                                    case 906:
                                    case 907:
                                    case 908:
                                    case 909:
                                    case 911:
                                    case 919:
                                    case 920:
                                    case 921:
                                    case 922:
                                    case 926:
                                    case 928:
                                    case 929:
                                        // These ids are stored in PH.EEPROM_Prg unchanged, keyed
                                        // by their id_Param.
                                        PH.EEPROM_Prg.Add(c.id_Param, c.curVal);
                                        break;
                                    case 905:
                                    case 910:
                                        // Ids 905 and 910 hold hexadecimal text: "1A" is stored as
                                        // 26. Empty text is first replaced by "0", which also
                                        // changes the curVal of that tree item's TDataEx. Text
                                        // with a 0x prefix or non-hex characters makes Int32.Parse
                                        // throw FormatException.
                                        if (c.curVal.ToString() == "")
                                        {
                                            c.curVal = "0";
                                        }
                                        PH.EEPROM_Prg.Add(c.id_Param, Int32.Parse(c.curVal.ToString(), System.Globalization.NumberStyles.HexNumber));
                                        break;
                                    case 927:
                                        // The flag is true only for the value 1. It chooses
                                        // between two values of the first (94, 40) command in
                                        // cases 837, the 58 group, the 203 group, 700 and the 60
                                        // group.
                                        FSK_V23 = Convert.ToInt32(c.curVal, Setting.cultureRus) == 1;
                                        break;
                                    case 930:
                                        // Ids 930 to 932 are stored on the Signal, not on the
                                        // phase, so the last phase item that carries them decides
                                        // the values.
                                        S.cnt_calls_AO = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 931:
                                        S.pause_before_AO = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 932:
                                        S.pause_after_AO = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    //Измеритель глобальный
                                    case 61:
                                        // Id 61 gives seconds, converted without a culture. They
                                        // go to S.Timer_s and, multiplied by 1000, to PH.Timer_ms;
                                        // for 30 this sets 30 and 30,000. Many cases below derive
                                        // their timers from S.Timer_s, so this value is their
                                        // base.
                                        S.Timer_s = Convert.ToInt32(c.curVal);
                                        PH.Timer_ms = S.Timer_s * 1000;
                                        break;
                                    //Генератор глобальный
                                    case 202:
                                        // Gen_On becomes true only for the value 1; any other
                                        // number leaves it false.
                                        PH.Gen_On = Convert.ToInt32(c.curVal, Setting.cultureRus) == 1;
                                        break;
                                    //Направление
                                    case 25:
                                        // PH.Direct is the value handed to OrderPhaseTDA9_A_B as
                                        // Gen_Direct by the two-queue cases.
                                        PH.Direct = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        break;
                                    case 62:
                                        // Id 62 writes only the first level slot and id 63 only
                                        // the first frequency slot, unlike 705 and 707 which are
                                        // part of the eight-slot sets.
                                        PH.Gen_L[0] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    case 63:
                                        PH.Gen_F[0] = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                    //Пауза
                                    case 220:
                                        // Ids 220 and 219 give seconds, multiplied by 1000 and
                                        // truncated to whole milliseconds: 0.25 becomes 250 and
                                        // 0.0005 becomes 0.
                                        PH.Gen_Pause_ms = (int)(Convert.ToSingle(c.curVal, Setting.cultureRus) * 1000);//*1000
                                        break;
                                    //Импульс
                                    case 219:
                                        PH.Gen_Pulse_ms = (int)(Convert.ToSingle(c.curVal, Setting.cultureRus) * 1000);//*1000
                                        break;
                                    //Измеритель
                                    case 64:
                                        // Met_Max_L is also kept in the local, because later cases
                                        // create new phases and copy the local into them. Cases
                                        // 933 and 400 reset the local to 0, and 269, 272, 275,
                                        // 895, 405 and 278 set it to 1 before use.
                                        PH.Met_Max_L = Convert.ToInt32(c.curVal, Setting.cultureRus);
                                        Met_Max_L = PH.Met_Max_L;
                                        break;
                                    case 80:
                                        // Met_AFC is copied into the new phases of cases 837,
                                        // 827/876, the 58 group and the 800 group.
                                        Met_AFC = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        PH.Met_AFC_Hz = Met_AFC;
                                        break;
                                    case 81:
                                        // Met_GD_Hz is saved by the 58 group and the 800 group
                                        // before they create the phases that get it back.
                                        PH.Met_GD_Hz = Convert.ToSingle(c.curVal, Setting.cultureRus);
                                        break;
                                }
                            }

                            // The parsed PH always starts its command list with (16, 200) carrying
                            // 1 when Gen_On was parsed as true and 0 otherwise. Cases that assign
                            // a new TStepPhase to PH before adding it, such as 308 or the level
                            // loops, do not carry this first command into those phases.
                            if (PH.Gen_On)
                                I2C = new TI2C_Cmd(16, 200, 0x1);
                            else
                                I2C = new TI2C_Cmd(16, 200, 0x0);
                            PH.I2C_Cmd.Add(I2C);
                            // The signal id decides how the parsed phase is expanded. Each case
                            // sets type_Obj, appends its I2C commands, sets numPhase and
                            // NextPhase, and either adds phases to S.StepPhase while recording
                            // S.OrderPhase[numPhase] = NextPhase, or passes them to
                            // OrderPhaseTDA9_A_B. An id with no case adds no phase, and every case
                            // gives its last phase NextPhase -1.
                            switch (t)
                            {
                                case 882:
                                case 885:
                                case 888:
                                    // Two phases on type_Obj 2: a synchronising phase whose timer
                                    // covers the measurement plus one minute, then the measuring
                                    // phase that keeps the parsed timer.
                                    PH.type_Obj = 2;
                                    I2C = new TI2C_Cmd(94, 40, 0xC0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    // idxWindow is a field of the form, so the target of this
                                    // command follows whatever value it holds when this method
                                    // runs.
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);

                                    // Gen_On is cleared after the first command was already added
                                    // with the parsed state, and before Gen_En is read below, so
                                    // both phases built here get Gen_On false.
                                    PH.Gen_On = false;
                                    {
                                        Boolean Gen_En = PH.Gen_On;
                                        Single Gen_Level = PH.Gen_L[0];
                                        Single Gen_Freq = PH.Gen_F[0];
                                        long timer_ms = PH.Timer_ms;
                                        PH.Met_Max_L = Met_Max_L;
                                        // Timer_ms defaults to one day in milliseconds
                                        // (86,400,000) and is shortened when S.Timer_s is below
                                        // one day: with S.Timer_s 30 the first phase lasts 30*1000
                                        // + 60*1000 = 90,000 ms. S.Timer_s then grows by the
                                        // rounded-up seconds of that phase, 30 + 90 = 120.
                                        long Timer_ms = 24 * 60 * 60 * 1000;
                                        if (S.Timer_s < 24 * 60 * 60)
                                        {
                                            Timer_ms = S.Timer_s * 1000 + 60 * 1000;
                                        }
                                        PH.Timer_ms = Timer_ms;
                                        S.Timer_s = S.Timer_s + (long)System.Math.Ceiling(PH.Timer_ms / 1000f);
                                        // The first phase is marked bSync and linked to phase 1;
                                        // its numPhase is not assigned here, so it keeps the value
                                        // PH already had.
                                        PH.bSync = true;
                                        PH.bResetCodec = true;
                                        PH.NextPhase = 1;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        // The second phase is a new object, so it does not inherit
                                        // the I2C commands added above. It restores the saved
                                        // level, frequency and timer, takes its index from the
                                        // current S.StepPhase.Count, and ends the chain with
                                        // NextPhase -1.
                                        PH = new TStepPhase();
                                        PH.Gen_L[0] = Gen_Level;//Уровень
                                        PH.Gen_F[0] = Gen_Freq;//Частота
                                        PH.Timer_ms = timer_ms;
                                        PH.type_Obj = 2;
                                        PH.Met_Max_L = Met_Max_L;
                                        PH.Gen_On = Gen_En;
                                        PH.bSync = false;
                                        // With an empty S before this case, the second phase gets
                                        // index 1, matching the NextPhase of 1 given to the first.
                                        PH.numPhase = S.StepPhase.Count;
                                        PH.NextPhase = -1;
                                        PH.bResetCodec = true;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    }
                                    break;
                                case 891:
                                    PH.type_Obj = 2;
                                    // Same two-phase layout as the group above, but Gen_On is not
                                    // forced off, and the (94, 40) and window values differ.
                                    I2C = new TI2C_Cmd(94, 40, 0xC4);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0xCE);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    // An extra (16, 200) command with 1 is appended, so the first
                                    // phase's list holds that pair twice: first with the parsed
                                    // state from the common start, then with 1.
                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                    PH.I2C_Cmd.Add(I2C);

                                    {
                                        // The saved Gen_En keeps the parsed generator state here,
                                        // so the second phase generates only when Gen_On was
                                        // parsed as true.
                                        Boolean Gen_En = PH.Gen_On;
                                        Single Gen_Level = PH.Gen_L[0];
                                        Single Gen_Freq = PH.Gen_F[0];
                                        long timer_ms = PH.Timer_ms;
                                        PH.Met_Max_L = Met_Max_L;
                                        long Timer_ms = 24 * 60 * 60 * 1000;
                                        if (S.Timer_s < 24 * 60 * 60)
                                        {
                                            Timer_ms = S.Timer_s * 1000 + 60 * 1000;
                                        }
                                        PH.Timer_ms = Timer_ms;
                                        // Same timing as the group above: S.Timer_s 30 gives a
                                        // 90,000 ms first phase and S.Timer_s 120.
                                        S.Timer_s = S.Timer_s + (long)System.Math.Ceiling(PH.Timer_ms / 1000f);
                                        PH.bSync = true;
                                        PH.bResetCodec = true;
                                        PH.NextPhase = 1;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        PH = new TStepPhase();
                                        PH.Gen_L[0] = Gen_Level;//Уровень
                                        PH.Gen_F[0] = Gen_Freq;//Частота
                                        PH.Timer_ms = timer_ms;
                                        PH.type_Obj = 2;
                                        PH.Met_Max_L = Met_Max_L;
                                        PH.Gen_On = Gen_En;
                                        PH.bSync = false;
                                        PH.numPhase = S.StepPhase.Count;
                                        PH.NextPhase = -1;
                                        PH.bResetCodec = true;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    }
                                    break;
                                case 913:
                                    {
                                        // Three phases on type_Obj 1. Phase 0 carries the setup
                                        // commands with S.Timer_s seconds plus 300 s, capped at
                                        // one day; phase 1 keeps the generator off for the same
                                        // time; phase 2 lasts 5000 ms and ends the chain.
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x41);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0xFC);
                                        PH.I2C_Cmd.Add(I2C);
                                        // With S.Timer_s 60, phases 0 and 1 each last 60*1000 +
                                        // 300*1000 = 360,000 ms.
                                        long Timer_ms = 24 * 60 * 60 * 1000;
                                        if (S.Timer_s < 24 * 60 * 60)
                                        {
                                            Timer_ms = S.Timer_s * 1000 + 300 * 1000;
                                        }
                                        PH.Timer_ms = Timer_ms;
                                        PH.bSync = true;
                                        PH.bResetCodec = true;
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        // Phases 1 and 2 are new objects, so they carry no I2C
                                        // commands of their own and only phase 0 configures the
                                        // hardware.
                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        PH.Gen_On = false;
                                        PH.bSync = true;
                                        PH.numPhase = 1;
                                        PH.NextPhase = 2;
                                        PH.bResetCodec = true;
                                        PH.Timer_ms = Timer_ms;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        PH.Gen_On = false;
                                        PH.bSync = false;
                                        PH.numPhase = 2;
                                        PH.NextPhase = -1;
                                        PH.bResetCodec = true;
                                        PH.Timer_ms = 5000;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        long Sum_ms = 0;
                                        // The sum covers every phase already in S.StepPhase,
                                        // including phases added for earlier phase items of the
                                        // same signal.
                                        for (int k = 0; k < S.StepPhase.Count; k++)
                                        {
                                            Sum_ms += ((TStepPhase)S.StepPhase[k]).Timer_ms;
                                        }
                                        // S.Timer_s is replaced, not increased: for S.Timer_s 60
                                        // the sum is 360,000 + 360,000 + 5000 = 725,000 ms, giving
                                        // 725.
                                        S.Timer_s = (long)System.Math.Ceiling(Sum_ms / 1000f);
                                    }
                                    break;
                                case 916:
                                    {
                                        // Same pattern as 913 with different (95, 40), (94, 40)
                                        // and (93, 13) values, and three long generator-off phases
                                        // instead of one.
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x60);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        long Timer_ms = 24 * 60 * 60 * 1000;
                                        if (S.Timer_s < 24 * 60 * 60)
                                        {
                                            Timer_ms = S.Timer_s * 1000 + 300 * 1000;
                                        }
                                        PH.Timer_ms = Timer_ms;
                                        PH.bSync = true;
                                        PH.bResetCodec = true;
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        // k runs from 1 to 3 and each phase links to k + 1, so
                                        // phase 3 points at the closing phase 4.
                                        for (int k = 1; k < 4; k++)
                                        {
                                            PH = new TStepPhase();
                                            PH.type_Obj = 1;
                                            PH.Gen_On = false;
                                            PH.bSync = true;
                                            PH.numPhase = k;
                                            PH.NextPhase = k + 1;
                                            PH.bResetCodec = true;
                                            PH.Timer_ms = Timer_ms;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }

                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        PH.Gen_On = false;
                                        PH.bSync = false;
                                        PH.numPhase = 4;
                                        PH.NextPhase = -1;
                                        PH.bResetCodec = true;
                                        PH.Timer_ms = 5000;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        long Sum_ms = 0;
                                        for (int k = 0; k < S.StepPhase.Count; k++)
                                        {
                                            Sum_ms += ((TStepPhase)S.StepPhase[k]).Timer_ms;
                                        }
                                        // With S.Timer_s 60 the sum is 4*360,000 + 5000 =
                                        // 1,445,000 ms, so S.Timer_s becomes 1445.
                                        S.Timer_s = (long)System.Math.Ceiling(Sum_ms / 1000f);
                                    }
                                    break;
                                case 818:
                                case 867:
                                    {
                                        // The parsed generator settings are copied into locals
                                        // before DTMF_Modem.CreateDTMF(PH) runs, so PH2 is built
                                        // from the values as read from the tree, whatever that
                                        // call does to PH.
                                        Int32 Gen_Direct = PH.Direct;
                                        float Gen_Level = PH.Gen_L[0];
                                        float Gen_Level2 = PH.Gen_L[4];
                                        // All eight frequencies are copied into a new array rather
                                        // than keeping a reference to PH.Gen_F.
                                        float[] Gen_Freq = new float[8];
                                        for (int i3 = 0; i3 < 8; i3++)
                                        {
                                            Gen_Freq[i3] = PH.Gen_F[i3];
                                        }
                                        Int32 Gen_Pause = PH.Gen_Pause_ms;
                                        Int32 Gen_Pulse = PH.Gen_Pulse_ms;
                                        String Gen_Symbol_Addr = PH.Gen_Symbol;
                                        Int32 Gen_Delay = PH.Gen_Delay_ms;

                                        DTMF_Modem.CreateDTMF(PH);
                                        // An entry with zero level and frequency and 1500 in the
                                        // duration slot, the same shape as the pause entries of
                                        // the echo cases, goes to the front of the generated list,
                                        // and the timer grows by 5000 ms; PH2 gets the same
                                        // treatment below.
                                        PH.GenParam.Insert(0, new TGenParam(0, 0, 0, 0, 1500));
                                        PH.Timer_ms += 5000;

                                        TStepPhase PH2 = new TStepPhase();
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        // Id 867 switches to type_Obj 1 with window 6 and its own
                                        // on and off values; id 818 keeps type_Obj 2 with
                                        // idxWindow. Each setup command is added to both phases,
                                        // so PH and PH2 start with the same command sequence.
                                        if (t == 867)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_Off = 0x4A;
                                            Device_On = 0xDE;
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x4A);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                        }
                                        PH.type_Obj = type_Obj;
                                        PH2.type_Obj = type_Obj;
                                        //Генерация
                                        PH.Gen_On = true;
                                        // After the shared setup, PH is the sending side:
                                        // generator on, Device_On on Obj_Window, (16, 200) with 1,
                                        // and bStopGenAfterSend set. PH2 below is the answering
                                        // side with the same tone settings but generator and
                                        // device off.
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);

                                        PH.bSync = false;
                                        PH.bResetCodec = true;
                                        PH.numPhase = 0;
                                        PH.NextPhase = -1;
                                        PH.bStopGenAfterSend = true;

                                        //Ответный модем
                                        for (int i3 = 0; i3 < 4; i3++)
                                        {
                                            // Gen_L[0..3] get the saved first level and
                                            // Gen_L[4..7] the saved level from Gen_L[4], so PH2
                                            // matches the level grouping of PH as parsed.
                                            PH2.Gen_L[i3] = Gen_Level;
                                            PH2.Gen_L[i3 + 4] = Gen_Level2;
                                        }
                                        for (int i3 = 0; i3 < 8; i3++)
                                        {
                                            PH2.Gen_F[i3] = Gen_Freq[i3];
                                        }
                                        PH2.Met_Max_L = Met_Max_L;
                                        PH2.Gen_Pause_ms = Gen_Pause;
                                        PH2.Gen_Pulse_ms = Gen_Pulse;
                                        PH2.Gen_Symbol = Gen_Symbol_Addr;
                                        PH2.Gen_Delay_ms = Gen_Delay;
                                        // PH2 is generated from the saved values, then gets the
                                        // same 1500 entry at the front and the same 5000 ms
                                        // extension as PH.
                                        DTMF_Modem.CreateDTMF(PH2);
                                        PH2.GenParam.Insert(0, new TGenParam(0, 0, 0, 0, 1500));
                                        PH2.Timer_ms += 5000;
                                        PH2.Gen_On = false;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH2.I2C_Cmd.Add(I2C);

                                        PH2.bSync = false;
                                        PH2.numPhase = 0;
                                        PH2.NextPhase = -1;
                                        PH2.bResetCodec = true;
                                        PH2.bStopGenAfterSend = false;

                                        // Both phases carry numPhase 0 and NextPhase -1, and this
                                        // case adds nothing to S.StepPhase itself; placing them in
                                        // S is left to OrderPhaseTDA9_A_B together with
                                        // Gen_Direct.
                                        OrderPhaseTDA9_A_B(Gen_Direct, S, PH, PH2);
                                    }
                                    break;
                                case 855:
                                    {
                                        // Two queues: Second_PH holds a 5000 ms request phase
                                        // ending on CFE_TICK and a sending phase, Second_PH2 holds
                                        // one closing phase. All three get the same last three
                                        // setup commands, appended after their own.
                                        ArrayList Second_PH = new ArrayList();//Индексы преобразованных фаз для второй очереди
                                        ArrayList Second_PH2 = new ArrayList();//Сигналы второй очереди
                                        Int32 Gen_Direct = PH.Direct;
                                        float Ampl_Max = PH.Gen_L[0];
                                        long timer_ms = PH.Timer_ms;
                                        // The parsed timer is saved before PH's timer is
                                        // overwritten with the 5000 ms request time.
                                        long Req_Timer_ms = 5000;
                                        Int32 type_Obj = 1;
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;
                                        PH.Timer_ms = Req_Timer_ms;
                                        PH.type_Obj = type_Obj;
                                        PH.Gen_On = true;
                                        I2C = new TI2C_Cmd(95, 40, 0x18);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x2);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.CodeForExit = Constants.CODE_FOR_EXIT.CFE_TICK;
                                        I2C = new TI2C_Cmd(93, 6, 0xDE);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);

                                        //Передача в канал
                                        TStepPhase PH2 = new TStepPhase();
                                        PH2.bResetCodec = true;
                                        PH2.Gen_On = true;
                                        PH2.numPhase = 1;
                                        PH2.NextPhase = -1;
                                        PH2.type_Obj = type_Obj;
                                        PH2.Gen_L[0] = Ampl_Max;
                                        PH2.Met_Max_L = Met_Max_L;
                                        // The sending phase lasts the parsed timer but at least
                                        // 10,000 ms: if timer_ms minus 5000 is below 5000,
                                        // timer_ms becomes 10,000. A parsed 8000 ms becomes
                                        // 10,000, while 20,000 stays.
                                        if (timer_ms - Req_Timer_ms < 5000)
                                            timer_ms = Req_Timer_ms + 5000;
                                        PH2.Timer_ms = timer_ms;
                                        I2C = new TI2C_Cmd(93, 6, 0xDE);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x2);
                                        PH2.I2C_Cmd.Add(I2C);

                                        //Последняя фаза
                                        TStepPhase PH3 = new TStepPhase();
                                        PH3.bResetCodec = true;
                                        PH3.Gen_On = false;
                                        PH3.numPhase = 0;
                                        PH3.NextPhase = -1;
                                        PH3.type_Obj = type_Obj;
                                        PH3.Gen_L[0] = Ampl_Max;
                                        PH3.Met_Max_L = Met_Max_L;
                                        // The closing phase lasts timer_ms plus 5000, so 15,000 ms
                                        // or 25,000 ms in the two examples above.
                                        PH3.Timer_ms = timer_ms + Req_Timer_ms;
                                        I2C = new TI2C_Cmd(93, 6, 0xFC);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x2);
                                        PH3.I2C_Cmd.Add(I2C);

                                        // These commands are appended to all three phases, so in
                                        // each list they come after that phase's own commands.
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH3.I2C_Cmd.Add(I2C);

                                        Second_PH.Add(PH);
                                        Second_PH.Add(PH2);
                                        Second_PH2.Add(PH3);

                                        // Both queues go to OrderPhaseTDA9_A_B with PH.Direct; the
                                        // request phase is numbered 0 linking to 1, and the other
                                        // two end their chains.
                                        OrderPhaseTDA9_A_B(Gen_Direct, S, Second_PH, Second_PH2);
                                    }
                                    break;
                                case 837:
                                    {
                                        // Single-queue file playback on type_Obj 2. PH is set to
                                        // Fs_Hz 8000 and M_ADC_sz 512 with six (42, …) writes,
                                        // then becomes either a sending or a passive phase
                                        // depending on Gen_On. A 300,000 ms waiting phase and a
                                        // 100 ms synchronisation phase at 12,800 Hz with a
                                        // different (42, …) set follow.
                                        PH.type_Obj = 2;
                                        if (FSK_V23)
                                            I2C = new TI2C_Cmd(94, 40, 0x84);
                                        else
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 3, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Fs_Hz = 8000;
                                        // The (42, …) writes are bracketed by (42, 5) with 0 first
                                        // and 1 last; every codec setup in this method uses the
                                        // same bracketing.
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0xCD);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.M_ADC_sz = 512;

                                        Boolean Gen_En = PH.Gen_On;
                                        Int32 file_size = 0;
                                        String file_name = "";
                                        //Имя файла для передачи
                                        if (!Setting.Get_GenFileName(Gen_File_Idx, ref file_name, ref file_size))
                                        {
                                            ShowMessage(Setting.strMessage, Setting.strCapt);
                                            Setting.bShowMessage = false;
                                            return false;
                                        }
                                        // Count_phase numbers this case's phases: PH takes 0 and
                                        // links to 1, the waiting phase takes 1 and links to 2,
                                        // and the synchronisation phase takes 2 and ends the
                                        // chain.
                                        Int32 Count_phase = 0;
                                        // With the generator on, PH plays fixed DTMF strings
                                        // around the file. Its timer restarts at 0 and gets
                                        // explicit additions of 2000, 500 and 500 ms, then the
                                        // file time 1000*file_size/Fs_Hz plus 2000; for file_size
                                        // 80,000 at 8000 Hz that is 15,000 ms, plus any time the
                                        // two CreateDTMF calls add.
                                        if (Gen_En)
                                        {
                                            I2C = new TI2C_Cmd(16, 200, 0x1);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xCE);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.bStopGenAfterSend = true;
                                            PH.bResetCodec = true;
                                            PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                            PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                            PH.Gen_Symbol = "121314151617181";
                                            PH.Gen_Symbol1 = "232425262728292";
                                            // Gen_F holds the four low and four high DTMF
                                            // frequencies of the telephone standard; Level goes to
                                            // the low group and Level1 to the high group, both
                                            // derived from Met_Noise_Level.
                                            PH.Gen_F[0] = 697;
                                            PH.Gen_F[1] = 770;
                                            PH.Gen_F[2] = 852;
                                            PH.Gen_F[3] = 941;
                                            PH.Gen_F[4] = 1209;
                                            PH.Gen_F[5] = 1336;
                                            PH.Gen_F[6] = 1477;
                                            PH.Gen_F[7] = 1633;
                                            Single Level = Met_Noise_Level - 4.77f;
                                            Single Level1 = Met_Noise_Level - 1.76f;
                                            PH.Gen_L[0] = Level;
                                            PH.Gen_L[1] = Level;
                                            PH.Gen_L[2] = Level;
                                            PH.Gen_L[3] = Level;
                                            PH.Gen_L[4] = Level1;
                                            PH.Gen_L[5] = Level1;
                                            PH.Gen_L[6] = Level1;
                                            PH.Gen_L[7] = Level1;
                                            PH.Timer_ms = 0;
                                            // GenParam is cleared and starts with a 2000 entry,
                                            // Gen_Symbol is generated into it, and a 500 entry
                                            // closes it; Gen_Symbol1 goes into a separate
                                            // GenParam1 that starts with its own 500 entry.
                                            PH.GenParam.Clear();
                                            PH.GenParam.Add(new TGenParam(0, 0, 0, 0, 2000));
                                            PH.Timer_ms += 2000;
                                            DTMF_Modem.CreateDTMF(PH, PH.Gen_Symbol, PH.GenParam);
                                            PH.GenParam.Add(new TGenParam(0, 0, 0, 0, 500));
                                            PH.Timer_ms += 500;
                                            PH.GenParam1 = new ArrayList();
                                            PH.GenParam1.Add(new TGenParam(0, 0, 0, 0, 500));
                                            PH.Timer_ms += 500;
                                            DTMF_Modem.CreateDTMF(PH, PH.Gen_Symbol1, PH.GenParam1);
                                            PH.numPhase = Count_phase;
                                            PH.NextPhase = ++Count_phase;
                                            PH.Gen_File = file_name;
                                            // The file time uses integer arithmetic on
                                            // 1000*file_size, so a very large file_size can
                                            // overflow Int32 before the division.
                                            PH.Timer_ms += (int)((1000 * file_size) / PH.Fs_Hz) + 2000;
                                            PH.CodeForExit = Constants.CODE_FOR_EXIT.CFE_GEN;
                                            PH.Met_AFC_Hz = Met_AFC;
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_File_L_dBm = StartLevel;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Fs_Hz = 8000;
                                            // Passive variant: PH waits for the file time plus
                                            // 1000 ms, fifteen pulse-and-pause pairs counted
                                            // twice, and 24,000 ms. With file_size 80,000, pulse
                                            // 40 and pause 40 ms this is 10,000 + 1000 + 2400 +
                                            // 4000 + 20,000 = 37,400 ms.
                                            PH.Timer_ms = (int)((1000 * file_size) / PH.Fs_Hz) + 1000 + 15 * (DTMF_Modem.Gen_Pulse_ms + DTMF_Modem.Gen_Pause_ms) * 2 + 4000 + 20000;
                                            PH.Gen_File = file_name;
                                            PH.bResetCodec = true;
                                            PH.numPhase = Count_phase;
                                            PH.NextPhase = ++Count_phase;
                                            PH.Met_AFC_Hz = Met_AFC;
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_File_L_dBm = StartLevel;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }

                                        TStepPhase PH2 = new TStepPhase();
                                        PH2.type_Obj = 2;
                                        PH2.Gen_On = false;
                                        // The waiting phase lasts a fixed 300,000 ms and leaves
                                        // bResetCodec false, unlike its neighbours.
                                        PH2.Timer_ms = 300000;
                                        PH2.Gen_File = file_name;
                                        PH2.Fs_Hz = 8000;
                                        PH2.numPhase = Count_phase;
                                        PH2.NextPhase = ++Count_phase;
                                        PH2.Met_Max_L = Met_Max_L;
                                        PH2.M_ADC_sz = 512;
                                        PH2.bResetCodec = false;
                                        PH2.Met_AFC_Hz = Met_AFC;
                                        PH2.Gen_File_L_dBm = StartLevel;
                                        S.StepPhase.Add(PH2);
                                        S.OrderPhase[PH2.numPhase] = PH2.NextPhase;

                                        //Синхронизация
                                        TStepPhase PH3 = new TStepPhase();
                                        // Synchronisation phase: 100 ms at Fs_Hz 12,800 with
                                        // M_ADC_sz 4096, device and generator off, and a second
                                        // six-write (42, …) set.
                                        PH3.type_Obj = 2;
                                        PH3.Gen_On = false;
                                        PH3.bResetCodec = true;
                                        PH3.Timer_ms = 100;
                                        PH3.Fs_Hz = 12800;
                                        PH3.Met_Max_L = Met_Max_L;
                                        PH3.Met_AFC_Hz = Met_AFC;
                                        PH3.Gen_File_L_dBm = StartLevel;
                                        I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH3.I2C_Cmd.Add(I2C);
                                        //Запуск настроек кодека LINE
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0x14);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xAE);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0x47);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x1);
                                        PH3.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH3.I2C_Cmd.Add(I2C);
                                        PH3.numPhase = Count_phase;
                                        PH3.NextPhase = -1;
                                        PH3.M_ADC_sz = 4096;
                                        S.StepPhase.Add(PH3);
                                        S.OrderPhase[PH3.numPhase] = PH3.NextPhase;

                                        // The sum covers every phase in S.StepPhase, including
                                        // those added for earlier phase items of the same signal.
                                        long Sum_ms = 0;
                                        for (int k = 0; k < S.StepPhase.Count; k++)
                                        {
                                            Sum_ms += ((TStepPhase)S.StepPhase[k]).Timer_ms;
                                        }
                                        // S.Timer_s only grows here: if the summed timers exceed
                                        // it, it becomes the rounded-up seconds plus half a
                                        // second, so a sum of 337,400 ms gives ceil(337.4 + 0.5) =
                                        // 338, while a larger S.Timer_s stays unchanged.
                                        if (S.Timer_s * 1000 < Sum_ms)
                                            S.Timer_s = (long)System.Math.Ceiling(Sum_ms / 1000f + 0.5f);
                                    }
                                    break;
                                case 827:
                                case 876:
                                    {
                                        // Two-queue file exchange. Second_PH holds the sending
                                        // side: PH plays DTMF strings and the file, PH2p1 waits up
                                        // to 300,000 ms ending on CFE_OVERLOAD, PH3p1 synchronises
                                        // for 100 ms. Second_PH2 holds the answering side: PH2p2
                                        // ends on CFE_MET, PH3p2 on CFE_SYNC, PH4p2 answers with
                                        // DTMF ending on CFE_HOOK, PH5p2 synchronises.
                                        ArrayList Second_PH = new ArrayList();//Индексы преобразованных фаз для второй очереди
                                        ArrayList Second_PH2 = new ArrayList();//Сигналы второй очереди

                                        Int32 file_size = 0;
                                        String file_name = "";
                                        //Имя файла для передачи
                                        if (!Setting.Get_GenFileName(Gen_File_Idx, ref file_name, ref file_size))
                                        {
                                            ShowMessage(Setting.strMessage, Setting.strCapt);
                                            Setting.bShowMessage = false;
                                            return false;
                                        }
                                        Int32 Gen_Direct = PH.Direct;
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        // Id 876 uses type_Obj 1, window 6 and the 0x4A and 0xDE
                                        // pair; 827 keeps type_Obj 2, idxWindow and the 0xFC and
                                        // 0xCE pair.
                                        if (t == 876)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_Off = 0x4A;
                                            Device_On = 0xDE;
                                        }
                                        PH.type_Obj = type_Obj;
                                        if (t == 876)
                                        {
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        PH.Fs_Hz = 8000;
                                        PH.M_ADC_sz = 512;
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0xCD);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        //Start
                                        PH.bStopGenAfterSend = true;
                                        // PH starts the generator, marks bStopGenAfterSend, and
                                        // clears bOverloading.
                                        PH.bResetCodec = true;
                                        PH.Gen_On = true;
                                        PH.bOverloading = false;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);

                                        PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                        PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                        PH.Gen_Symbol = "121314151617181";
                                        PH.Gen_Symbol1 = "232425262728292";
                                        PH.Gen_F[0] = 697;
                                        PH.Gen_F[1] = 770;
                                        PH.Gen_F[2] = 852;
                                        PH.Gen_F[3] = 941;
                                        PH.Gen_F[4] = 1209;
                                        PH.Gen_F[5] = 1336;
                                        PH.Gen_F[6] = 1477;
                                        PH.Gen_F[7] = 1633;
                                        // The two DTMF level groups are taken from Met_Noise_Level
                                        // as in case 837, and PH4p2 below reuses the same two
                                        // values.
                                        Single Level = Met_Noise_Level - 4.77f;
                                        Single Level1 = Met_Noise_Level - 1.76f;
                                        PH.Gen_L[0] = Level;
                                        PH.Gen_L[1] = Level;
                                        PH.Gen_L[2] = Level;
                                        PH.Gen_L[3] = Level;

                                        PH.Gen_L[4] = Level1;
                                        PH.Gen_L[5] = Level1;
                                        PH.Gen_L[6] = Level1;
                                        PH.Gen_L[7] = Level1;
                                        // The DTMF framing matches case 837: 2000, 500 and 500 ms
                                        // of explicit additions around the two CreateDTMF calls.
                                        PH.Timer_ms = 0;
                                        PH.GenParam.Clear();
                                        PH.GenParam.Add(new TGenParam(0, 0, 0, 0, 2000));
                                        PH.Timer_ms += 2000;
                                        DTMF_Modem.CreateDTMF(PH, PH.Gen_Symbol, PH.GenParam);
                                        PH.GenParam.Add(new TGenParam(0, 0, 0, 0, 500));
                                        PH.Timer_ms += 500;
                                        PH.GenParam1 = new ArrayList();
                                        PH.GenParam1.Add(new TGenParam(0, 0, 0, 0, 500));
                                        PH.Timer_ms += 500;
                                        DTMF_Modem.CreateDTMF(PH, PH.Gen_Symbol1, PH.GenParam1);
                                        PH.Gen_File = file_name;
                                        // After the framing and any time the CreateDTMF calls add,
                                        // PH's timer gets the file time plus 10,000 ms: for
                                        // file_size 80,000 at 8000 Hz that part is 20,000 ms.
                                        PH.Timer_ms += (int)((1000 * file_size) / PH.Fs_Hz) + 10 * 1000;
                                        PH.CodeForExit = Constants.CODE_FOR_EXIT.CFE_GEN;
                                        PH.Met_AFC_Hz = Met_AFC;
                                        PH.Met_Max_L = Met_Max_L;
                                        PH.Gen_File_L_dBm = StartLevel;
                                        // Sending-side numbering is 0, 1, 2, with PH3p1 ending the
                                        // chain.
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;

                                        TStepPhase PH2p1 = new TStepPhase();
                                        PH2p1.type_Obj = type_Obj;
                                        PH2p1.Gen_On = false;
                                        PH2p1.Timer_ms = 300000;
                                        PH2p1.Gen_File = file_name;
                                        PH2p1.Fs_Hz = 8000;
                                        PH2p1.M_ADC_sz = 512;
                                        PH2p1.numPhase = 1;
                                        PH2p1.NextPhase = 2;
                                        PH2p1.Met_Max_L = Met_Max_L;
                                        // The sending-side waiting phase ends on CFE_OVERLOAD and,
                                        // unlike the answering-side one, resets the codec.
                                        PH2p1.CodeForExit = Constants.CODE_FOR_EXIT.CFE_OVERLOAD;
                                        PH2p1.bResetCodec = true;
                                        PH2p1.Met_AFC_Hz = Met_AFC;
                                        PH2p1.Gen_File_L_dBm = StartLevel;

                                        //Синхронизация
                                        TStepPhase PH3p1 = new TStepPhase();
                                        // PH3p1 receives the Device_Off and (16, 200) pair twice,
                                        // once before and once after its timing fields; both
                                        // copies remain in its command list.
                                        PH3p1.type_Obj = type_Obj;
                                        PH3p1.Gen_On = false;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        PH3p1.bResetCodec = true;
                                        PH3p1.Timer_ms = 100;
                                        PH3p1.Fs_Hz = 12800;
                                        PH3p1.M_ADC_sz = 4096;
                                        PH3p1.Met_Max_L = Met_Max_L;
                                        PH3p1.Met_AFC_Hz = Met_AFC;
                                        PH3p1.Gen_File_L_dBm = StartLevel;
                                        //Синхронизация настроек кодека
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        PH3p1.Gen_File = file_name;
                                        //Запуск настроек кодека LINE
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0x14);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xAE);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0x47);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x1);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH3p1.I2C_Cmd.Add(I2C);
                                        PH3p1.numPhase = 2;
                                        PH3p1.NextPhase = -1;

                                        // PH2p2 repeats the setup commands of PH, because it is
                                        // the first phase of the second queue and starts from a
                                        // new object.
                                        TStepPhase PH2p2 = new TStepPhase();
                                        PH2p2.type_Obj = type_Obj;
                                        if (t == 876)
                                        {
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH2p2.I2C_Cmd.Add(I2C);
                                        }
                                        PH2p2.Fs_Hz = 8000;
                                        PH2p2.M_ADC_sz = 512;
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0xCD);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xCC);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0xCC);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x0);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH2p2.I2C_Cmd.Add(I2C);

                                        // PH2p2 waits for the file time plus twice (500 + fifteen
                                        // pause-and-pulse pairs) plus 24,000 ms: with file_size
                                        // 80,000, pause 40 and pulse 40 this is 10,000 + 2*(500 +
                                        // 1200) + 4000 + 20,000 = 37,400 ms.
                                        PH2p2.Timer_ms = (int)((1000 * file_size) / PH2p2.Fs_Hz) + (500 + 15 * (DTMF_Modem.Gen_Pause_ms + DTMF_Modem.Gen_Pulse_ms)) * 2 + 4000 + 20000;
                                        PH2p2.Gen_File = file_name;
                                        PH2p2.bResetCodec = true;
                                        // Answering-side numbering is 0 to 3, with PH5p2 ending
                                        // the chain.
                                        PH2p2.numPhase = 0;
                                        PH2p2.NextPhase = 1;
                                        PH2p2.CodeForExit = Constants.CODE_FOR_EXIT.CFE_MET;
                                        PH2p2.Met_Max_L = Met_Max_L;
                                        PH2p2.Met_AFC_Hz = Met_AFC;
                                        PH2p2.Gen_File_L_dBm = StartLevel;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH2p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH2p2.I2C_Cmd.Add(I2C);

                                        TStepPhase PH3p2 = new TStepPhase();
                                        PH3p2.type_Obj = type_Obj;
                                        PH3p2.Gen_On = false;
                                        // PH3p2 leaves bResetCodec false and lasts a fixed 300,000
                                        // ms.
                                        PH3p2.bResetCodec = false;
                                        PH3p2.Timer_ms = 300000;
                                        PH3p2.Gen_File = file_name;
                                        PH3p2.Fs_Hz = 8000;
                                        PH3p2.M_ADC_sz = 512;
                                        PH3p2.numPhase = 1;
                                        PH3p2.NextPhase = 2;
                                        PH3p2.Met_Max_L = Met_Max_L;
                                        PH3p2.Met_AFC_Hz = Met_AFC;
                                        PH3p2.CodeForExit = Constants.CODE_FOR_EXIT.CFE_SYNC;
                                        PH3p2.Gen_File_L_dBm = StartLevel;

                                        //Концовка
                                        TStepPhase PH4p2 = new TStepPhase();
                                        // PH4p2 sends only the second symbol string through
                                        // CreateDTMF(PH4p2), without the framing entries used for
                                        // PH; its Timer_ms is not assigned in this method.
                                        PH4p2.type_Obj = type_Obj;
                                        PH4p2.Gen_On = true;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                        PH4p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH4p2.I2C_Cmd.Add(I2C);
                                        PH4p2.Fs_Hz = 8000;
                                        PH4p2.M_ADC_sz = 512;
                                        PH4p2.bStopGenAfterSend = true;
                                        PH4p2.bResetCodec = true;
                                        PH4p2.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                        PH4p2.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                        PH4p2.Gen_Symbol = "232425262728292";
                                        PH4p2.Gen_F[0] = 697;
                                        PH4p2.Gen_F[1] = 770;
                                        PH4p2.Gen_F[2] = 852;
                                        PH4p2.Gen_F[3] = 941;
                                        PH4p2.Gen_F[4] = 1209;
                                        PH4p2.Gen_F[5] = 1336;
                                        PH4p2.Gen_F[6] = 1477;
                                        PH4p2.Gen_F[7] = 1633;
                                        PH4p2.Gen_L[0] = Level;
                                        PH4p2.Gen_L[1] = Level;
                                        PH4p2.Gen_L[2] = Level;
                                        PH4p2.Gen_L[3] = Level;

                                        PH4p2.Gen_L[4] = Level1;
                                        PH4p2.Gen_L[5] = Level1;
                                        PH4p2.Gen_L[6] = Level1;
                                        PH4p2.Gen_L[7] = Level1;
                                        DTMF_Modem.CreateDTMF(PH4p2);
                                        PH4p2.CodeForExit = Constants.CODE_FOR_EXIT.CFE_HOOK;
                                        PH4p2.Met_Max_L = Met_Max_L;
                                        PH4p2.Met_AFC_Hz = Met_AFC;
                                        PH4p2.Gen_File_L_dBm = StartLevel;
                                        PH4p2.numPhase = 2;
                                        PH4p2.NextPhase = 3;
                                        //Синхронизация
                                        TStepPhase PH5p2 = new TStepPhase();
                                        // PH5p2 mirrors PH3p1: 100 ms at 12,800 Hz with M_ADC_sz
                                        // 4096, device and generator off, and the same second
                                        // six-write (42, …) set.
                                        PH5p2.type_Obj = type_Obj;
                                        PH5p2.Gen_On = false;
                                        PH5p2.bResetCodec = true;
                                        PH5p2.Timer_ms = 100;
                                        PH5p2.Fs_Hz = 12800;
                                        PH5p2.M_ADC_sz = 4096;
                                        PH5p2.Met_Max_L = Met_Max_L;
                                        PH5p2.Met_AFC_Hz = Met_AFC;
                                        PH5p2.Gen_File_L_dBm = StartLevel;
                                        //Синхронизация настроек кодека
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        //Запуск настроек кодека LINE
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0x14);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xAE);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0x47);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x1);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH5p2.I2C_Cmd.Add(I2C);
                                        PH5p2.numPhase = 3;
                                        PH5p2.NextPhase = -1;

                                        // The queue order follows the numbering above: three
                                        // phases for the sending side and four for the answering
                                        // side.
                                        Second_PH.Add(PH);
                                        Second_PH.Add(PH2p1);
                                        Second_PH.Add(PH3p1);

                                        Second_PH2.Add(PH2p2);
                                        Second_PH2.Add(PH3p2);
                                        Second_PH2.Add(PH4p2);
                                        Second_PH2.Add(PH5p2);

                                        OrderPhaseTDA9_A_B(Gen_Direct, S, Second_PH, Second_PH2);
                                    }
                                    break;

                                case 933:
                                    {
                                        // Met_Max_L is a local of this phase item, so forcing it
                                        // to 0 affects only the phases created for this item.
                                        Met_Max_L = 0;
                                        // The single phase lasts S.Timer_s in milliseconds but at
                                        // least 2000: S.Timer_s 1 gives 2000 ms and 45 gives
                                        // 45,000 ms.
                                        long Timer_dur = S.Timer_s * 1000;
                                        if (Timer_dur < 2000)
                                            Timer_dur = 2000;
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x41);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 0;
                                        PH.NextPhase = -1;
                                        PH.Met_Max_L = Met_Max_L;
                                        PH.bResetCodec = true;
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0xFC);
                                        PH.I2C_Cmd.Add(I2C);
                                        // This case uses M_ADC_sz 1024, unlike the 512 and 4096
                                        // used elsewhere, with the same six-write (42, …) set as
                                        // the 8000 Hz file cases.
                                        PH.Fs_Hz = 8000;
                                        PH.M_ADC_sz = 1024;
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0xCD);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0xCC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH.I2C_Cmd.Add(I2C);

                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        // Hook_On_Phase(S) runs only after the phase is in
                                        // S.StepPhase and OrderPhase.
                                        Hook_On_Phase(S);
                                    }
                                    break;

                                case 809:
                                case 812:
                                case 815:
                                case 843:
                                case 861:
                                case 864:
                                    {
                                        // Level sweep on two queues. Second_PH2 gets one
                                        // generator-off phase per level and Second_PH one
                                        // generator-on phase per level; only the first phase of
                                        // each queue carries the setup commands in Init_Cmd. The
                                        // parsed PH is replaced, so its own command list is not
                                        // used.
                                        ArrayList Second_PH = new ArrayList();
                                        ArrayList Second_PH2 = new ArrayList();
                                        ArrayList Mass_Level;
                                        ArrayList Mass_Duration;
                                        Int32 Count_Freq = 0;
                                        // Count_Freq is the number of levels; an empty level
                                        // string gives exactly one phase per queue.
                                        if (S.Gen_Levels_dBm != "")
                                        {
                                            Setting.GetArraysValFromStr(S.Gen_Levels_dBm, out Mass_Level, out Mass_Duration);
                                            Count_Freq = Mass_Level.Count;
                                        }
                                        else
                                        {
                                            Mass_Level = new ArrayList();
                                            Mass_Duration = new ArrayList();
                                            Mass_Level.Add(PH.Gen_L[0]);
                                            // The default duration is stored as float seconds; for
                                            // a parsed 10,500 ms this is 10.5, and Convert.ToInt32
                                            // below rounds half to even, so that phase lasts
                                            // 10,000 ms.
                                            Mass_Duration.Add(PH.Timer_ms / 1000f);
                                            Count_Freq = 1;
                                        }
                                        Int32 Gen_Direct = PH.Direct;
                                        Single Freq = PH.Gen_F[0];
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        ArrayList Init_Cmd = new ArrayList();
                                        // Ids 843, 861 and 864 target type_Obj 1 through window 6,
                                        // with two extra zero writes to (93, 9) and (93, 16); the
                                        // other three ids target type_Obj 2 through idxWindow.
                                        if (t == 843 || t == 861 || t == 864)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_Off = 0x4A;
                                            Device_On = 0xDE;
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x4A);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 9, 0x0);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 16, 0x0);
                                            Init_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            Init_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            Init_Cmd.Add(I2C);
                                        }
                                        for (int cur_Freq = 0; cur_Freq < Count_Freq; cur_Freq++)
                                        {
                                            PH = new TStepPhase();
                                            if (cur_Freq == 0)
                                            {
                                                // The same objects from Init_Cmd are added to the
                                                // first phase of both queues, ahead of the generator
                                                // and device commands.
                                                for (int k = 0; k < Init_Cmd.Count; k++)
                                                {
                                                    PH.I2C_Cmd.Add(Init_Cmd[k]);
                                                }
                                            }
                                            // Every phase in both loops gets the frequency saved
                                            // from the parsed PH, so only level and duration vary
                                            // along the sweep.
                                            PH.Gen_L[0] = Convert.ToSingle(Mass_Level[cur_Freq], Setting.cultureRus);
                                            PH.Gen_F[0] = Freq;
                                            PH.Timer_ms = Convert.ToInt32(Mass_Duration[cur_Freq], Setting.cultureRus) * 1000;
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_On = false;
                                            PH.bSync = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.type_Obj = type_Obj;
                                            // Off-queue phases are numbered 0, 1, 2 and so on from
                                            // Second_PH2.Count, and each links to the next index.
                                            PH.numPhase = Second_PH2.Count;
                                            PH.NextPhase = Second_PH2.Count + 1;
                                            PH.bResetCodec = true;
                                            Second_PH2.Add(PH);
                                        }
                                        for (int cur_Freq = 0; cur_Freq < Count_Freq; cur_Freq++)
                                        {
                                            PH = new TStepPhase();
                                            if (cur_Freq == 0)
                                            {
                                                for (int k = 0; k < Init_Cmd.Count; k++)
                                                {
                                                    PH.I2C_Cmd.Add(Init_Cmd[k]);
                                                }
                                            }
                                            PH.Gen_L[0] = Convert.ToSingle(Mass_Level[cur_Freq], Setting.cultureRus);
                                            PH.Gen_F[0] = Freq;
                                            PH.Timer_ms = Convert.ToInt32(Mass_Duration[cur_Freq], Setting.cultureRus) * 1000;
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_On = true;
                                            PH.bSync = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x1);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.type_Obj = type_Obj;
                                            // On-queue phases take numPhase and NextPhase from
                                            // S.StepPhase.Count rather than from the queue length.
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.NextPhase = S.StepPhase.Count + 1;
                                            PH.bResetCodec = true;
                                            Second_PH.Add(PH);
                                        }
                                        // The sweep is placed into S by OrderPhaseTDA9_A_B with
                                        // the parsed PH.Direct.
                                        OrderPhaseTDA9_A_B(Gen_Direct, S, Second_PH, Second_PH2);
                                    }
                                    break;
                                case 849:
                                case 852:
                                    {
                                        // Echo pair on type_Obj 1: both phases get the same setup
                                        // and a two-entry GenParam list, a pulse at the parsed
                                        // level and frequency followed by a zero-level pause. PH
                                        // sends with device and generator on, PH2 listens with
                                        // both off, and both keep the parsed timer.
                                        Int32 Gen_Direct = PH.Direct;
                                        float Gen_Level = PH.Gen_L[0];
                                        float Gen_Freq = PH.Gen_F[0];
                                        Int32 Gen_Pause = PH.Gen_Pause_ms;
                                        Int32 Gen_Pulse = PH.Gen_Pulse_ms;
                                        long Gen_Timer = PH.Timer_ms;
                                        TStepPhase PH2 = new TStepPhase();
                                        Int32 type_Obj = 1;
                                        Int32 Obj_Window = 6;
                                        Int32 Device_Off = 0x4A;
                                        Int32 Device_On = 0xDE;
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x2);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x4A);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH.GenParam.Add(new TGenParam(Gen_Level, Gen_Freq, 0f, 0f, Gen_Pulse));
                                        PH.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, Gen_Pause));
                                        PH2.GenParam.Add(new TGenParam(Gen_Level, Gen_Freq, 0f, 0f, Gen_Pulse));
                                        PH2.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, Gen_Pause));
                                        PH.type_Obj = type_Obj;
                                        PH2.type_Obj = type_Obj;
                                        // The chart limits are set from the pause length and the
                                        // negated pulse length: for pulse 50 and pause 450 ms the
                                        // Echo_dB call gets -50 and 450.
                                        UpdateChartMaxValue(S, 0f, Gen_Pause, "Echo_Rate_dB");
                                        UpdateChartMaxValue(S, (-1) * Gen_Pulse, Gen_Pause, "Echo_dB");
                                        //Генерация
                                        PH.Gen_On = true;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Gen_Timer;
                                        PH.bSync = false;
                                        PH.bResetCodec = true;
                                        PH.numPhase = 0;
                                        PH.NextPhase = -1;

                                        PH2.Gen_L[0] = Gen_Level;
                                        PH2.Gen_F[0] = Gen_Freq;
                                        PH2.Gen_Pause_ms = Gen_Pause;
                                        PH2.Gen_Pulse_ms = Gen_Pulse;
                                        PH2.Timer_ms = Gen_Timer;
                                        PH2.Met_Max_L = Met_Max_L;
                                        PH2.Gen_On = false;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH2.bSync = false;
                                        PH2.numPhase = 0;
                                        PH2.NextPhase = -1;
                                        PH2.bResetCodec = true;

                                        // Both phases are numbered 0 with NextPhase -1 and are
                                        // placed by OrderPhaseTDA9_A_B.
                                        OrderPhaseTDA9_A_B(Gen_Direct, S, PH, PH2);
                                    }
                                    break;
                                case 821:
                                case 870:
                                    {
                                        //Уровни
                                        float Level1Ampl = PH.Gen_L[0];
                                        // Level1Ampl comes from Gen_L[0] and Level2Ampl from
                                        // Gen_L[4], the first slots of the two level groups; every
                                        // DTMF phase in this case uses them.
                                        float Level2Ampl = PH.Gen_L[4];
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        if (t == 870)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_Off = 0x4A;
                                            Device_On = 0xDE;
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x4A);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        //Генерация вызывающе
                                        ArrayList GenParam = new ArrayList();
                                        // DTMF message exchange. In active start, messages from
                                        // GetMsgDTMF group 0 are sent one per phase and followed
                                        // by a 20 s off phase; groups 9, 11 and 13 add further
                                        // runs with their own off phases when they return entries,
                                        // and a final 20 s off phase ends the chain. Passive start
                                        // uses a fixed four-phase layout instead.
                                        if (!Setting.bPassiveStart)
                                        {
                                            GetMsgDTMF(GenParam, 0, type_Obj);

                                            // The first phase sends the last message of group 0
                                            // and links to GenParam.Count + 1, which is the index
                                            // the following loop gives to its closing off phase
                                            // when S.StepPhase was empty before this case.
                                            // GenParam must hold at least one entry here, since
                                            // its last element is read.
                                            Int32 number_first_ph = 1;
                                            {
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.Gen_On = true;//Генерация, вкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x1);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                PH.I2C_Cmd.Add(I2C);

                                                PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;//dur_syn_d
                                                PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;//dur_pause_disy_d
                                                //Символы
                                                PH.Gen_Symbol = GenParam[GenParam.Count - 1].ToString();

                                                PH.Gen_F[0] = 697;//частота 1 Гц
                                                PH.Gen_F[1] = 770;//частота 2 Гц
                                                PH.Gen_F[2] = 852;//частота 3 Гц
                                                PH.Gen_F[3] = 941;//частота 4 Гц

                                                PH.Gen_F[4] = 1209;//частота 1 Гц
                                                PH.Gen_F[5] = 1336;//частота 2 Гц
                                                PH.Gen_F[6] = 1477;//частота 3 Гц
                                                PH.Gen_F[7] = 1633;//частота 4 Гц

                                                PH.Gen_L[0] = Level1Ampl;//уровень 1
                                                PH.Gen_L[1] = Level1Ampl;//уровень 1
                                                PH.Gen_L[2] = Level1Ampl;//уровень 1
                                                PH.Gen_L[3] = Level1Ampl;//уровень 1

                                                PH.Gen_L[4] = Level2Ampl;//уровень 2
                                                PH.Gen_L[5] = Level2Ampl;//уровень 2
                                                PH.Gen_L[6] = Level2Ampl;//уровень 2
                                                PH.Gen_L[7] = Level2Ampl;//уровень 2

                                                //Создаём гармоники
                                                DTMF_Modem.CreateDTMF(PH);

                                                // Each send phase adds 500 ms to whatever Timer_ms
                                                // holds after CreateDTMF, and S.Timer_s grows by
                                                // that phase's rounded-up seconds.
                                                PH.Timer_ms += 500;
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.NextPhase = GenParam.Count + 1;
                                                PH.bStopGenAfterSend = true;
                                                PH.bResetCodec = true;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            }
                                            // Example with three messages and an empty S: the
                                            // first phase is 0 and jumps to 4, the loop adds
                                            // phases 1, 2 and 3 linked 1 to 2 to 3 to 4, and the
                                            // off phase is 4 with NextPhase 0 and PrevPhase 1.
                                            for (int modif = 0; modif < GenParam.Count; modif++)
                                            {
                                                PH = new TStepPhase();
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.Gen_On = true;//Генерация, вкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x1);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                PH.I2C_Cmd.Add(I2C);

                                                PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;//dur_syn_d
                                                PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;//dur_pause_disy_d
                                                //Символы
                                                PH.Gen_Symbol = GenParam[modif].ToString();

                                                PH.Gen_F[0] = 697;
                                                PH.Gen_F[1] = 770;
                                                PH.Gen_F[2] = 852;
                                                PH.Gen_F[3] = 941;

                                                PH.Gen_F[4] = 1209;
                                                PH.Gen_F[5] = 1336;
                                                PH.Gen_F[6] = 1477;
                                                PH.Gen_F[7] = 1633;

                                                PH.Gen_L[0] = Level1Ampl;//уровень 1
                                                PH.Gen_L[1] = Level1Ampl;
                                                PH.Gen_L[2] = Level1Ampl;
                                                PH.Gen_L[3] = Level1Ampl;

                                                PH.Gen_L[4] = Level2Ampl;//уровень 2
                                                PH.Gen_L[5] = Level2Ampl;
                                                PH.Gen_L[6] = Level2Ampl;
                                                PH.Gen_L[7] = Level2Ampl;

                                                //Создаём гармоники
                                                DTMF_Modem.CreateDTMF(PH);

                                                PH.Timer_ms += 500;
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.NextPhase = PH.numPhase + 1;
                                                PH.bStopGenAfterSend = true;
                                                PH.bResetCodec = true;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);

                                            }
                                            //Генератор-Выкл
                                            PH = new TStepPhase();
                                            // The off phase lasts 20,000 ms, records the first
                                            // send index in PrevPhase, and links back to phase 0.
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Timer_ms = 20000;
                                            PH.type_Obj = type_Obj;//Объект
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.PrevPhase = number_first_ph;
                                            PH.NextPhase = 0;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            GenParam.Clear();
                                            // The off phase's type_Obj equals type_Obj, so passing
                                            // PH.type_Obj here has the same effect as the other
                                            // group calls.
                                            GetMsgDTMF(GenParam, 9, PH.type_Obj);
                                            if (GenParam.Count > 0)
                                            {
                                                // A non-empty group 9 starts a new run at the
                                                // current end of S.StepPhase; its closing off phase
                                                // records that start in PrevPhase.
                                                number_first_ph = S.StepPhase.Count;
                                                for (int modif = 0; modif < GenParam.Count; modif++)
                                                {
                                                    PH = new TStepPhase();
                                                    PH.type_Obj = type_Obj;//Объект
                                                    PH.Gen_On = true;//Генерация, вкл.
                                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                                    PH.I2C_Cmd.Add(I2C);
                                                    I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                    PH.I2C_Cmd.Add(I2C);

                                                    PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                                    PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                                    //Символы
                                                    PH.Gen_Symbol = GenParam[modif].ToString();

                                                    PH.Gen_F[0] = 697;
                                                    PH.Gen_F[1] = 770;
                                                    PH.Gen_F[2] = 852;
                                                    PH.Gen_F[3] = 941;

                                                    PH.Gen_F[4] = 1209;
                                                    PH.Gen_F[5] = 1336;
                                                    PH.Gen_F[6] = 1477;
                                                    PH.Gen_F[7] = 1633;

                                                    PH.Gen_L[0] = Level1Ampl;
                                                    PH.Gen_L[1] = Level1Ampl;
                                                    PH.Gen_L[2] = Level1Ampl;
                                                    PH.Gen_L[3] = Level1Ampl;

                                                    PH.Gen_L[4] = Level2Ampl;
                                                    PH.Gen_L[5] = Level2Ampl;
                                                    PH.Gen_L[6] = Level2Ampl;
                                                    PH.Gen_L[7] = Level2Ampl;

                                                    //Создаём гармоники
                                                    DTMF_Modem.CreateDTMF(PH);

                                                    PH.Timer_ms += 500;
                                                    PH.numPhase = S.StepPhase.Count;
                                                    PH.NextPhase = PH.numPhase + 1;
                                                    PH.bStopGenAfterSend = true;
                                                    PH.bResetCodec = true;
                                                    PH.Met_Max_L = Met_Max_L;
                                                    S.StepPhase.Add(PH);
                                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                    S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);

                                                }

                                                //Генератор-Выкл
                                                PH = new TStepPhase();
                                                PH.Gen_On = false;//Генерация, выкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                                PH.I2C_Cmd.Add(I2C);
                                                PH.Timer_ms = 20000;
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.PrevPhase = number_first_ph;
                                                PH.NextPhase = -1;
                                                // Group off phases keep bResetCodec false and end
                                                // with NextPhase -1.
                                                PH.bResetCodec = false;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            }
                                            // number_first_ph moves to the current end before each
                                            // optional group, and again inside when the group is
                                            // not empty.
                                            number_first_ph = S.StepPhase.Count;

                                            GenParam.Clear();
                                            // Group 11 is built the same way as group 9 and also
                                            // closes with a 20 s off phase that ends the chain.
                                            GetMsgDTMF(GenParam, 11, type_Obj);
                                            if (GenParam.Count > 0)
                                            {
                                                number_first_ph = S.StepPhase.Count;
                                                for (int modif = 0; modif < GenParam.Count; modif++)
                                                {
                                                    PH = new TStepPhase();
                                                    PH.type_Obj = type_Obj;//Объект
                                                    PH.Gen_On = true;//Генерация, вкл.
                                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                                    PH.I2C_Cmd.Add(I2C);
                                                    I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                    PH.I2C_Cmd.Add(I2C);

                                                    PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                                    PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                                    //Символы
                                                    PH.Gen_Symbol = GenParam[modif].ToString();

                                                    PH.Gen_F[0] = 697;
                                                    PH.Gen_F[1] = 770;
                                                    PH.Gen_F[2] = 852;
                                                    PH.Gen_F[3] = 941;

                                                    PH.Gen_F[4] = 1209;
                                                    PH.Gen_F[5] = 1336;
                                                    PH.Gen_F[6] = 1477;
                                                    PH.Gen_F[7] = 1633;

                                                    PH.Gen_L[0] = Level1Ampl;
                                                    PH.Gen_L[1] = Level1Ampl;
                                                    PH.Gen_L[2] = Level1Ampl;
                                                    PH.Gen_L[3] = Level1Ampl;

                                                    PH.Gen_L[4] = Level2Ampl;
                                                    PH.Gen_L[5] = Level2Ampl;
                                                    PH.Gen_L[6] = Level2Ampl;
                                                    PH.Gen_L[7] = Level2Ampl;

                                                    //Создаём гармоники
                                                    DTMF_Modem.CreateDTMF(PH);

                                                    PH.Timer_ms += 500;
                                                    PH.numPhase = S.StepPhase.Count;
                                                    PH.NextPhase = PH.numPhase + 1;
                                                    PH.bStopGenAfterSend = true;
                                                    PH.bResetCodec = true;
                                                    PH.Met_Max_L = Met_Max_L;
                                                    S.StepPhase.Add(PH);
                                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                    S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);

                                                }

                                                //Генератор-Выкл
                                                PH = new TStepPhase();
                                                PH.Gen_On = false;//Генерация, выкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                                PH.I2C_Cmd.Add(I2C);
                                                PH.Timer_ms = 20000;
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.PrevPhase = number_first_ph;
                                                PH.NextPhase = -1;
                                                PH.bResetCodec = false;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            }
                                            number_first_ph = S.StepPhase.Count;

                                            GenParam.Clear();
                                            // Group 13 runs are built the same way, but its off
                                            // phase links to its own index minus 1, the last send
                                            // phase of that run.
                                            GetMsgDTMF(GenParam, 13, type_Obj);
                                            if (GenParam.Count > 0)
                                            {
                                                number_first_ph = S.StepPhase.Count;
                                                for (int modif = 0; modif < GenParam.Count; modif++)
                                                {
                                                    PH = new TStepPhase();
                                                    PH.type_Obj = type_Obj;//Объект
                                                    PH.Gen_On = true;//Генерация, вкл.
                                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                                    PH.I2C_Cmd.Add(I2C);
                                                    I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                    PH.I2C_Cmd.Add(I2C);

                                                    PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                                    PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                                    //Символы
                                                    PH.Gen_Symbol = GenParam[modif].ToString();

                                                    PH.Gen_F[0] = 697;
                                                    PH.Gen_F[1] = 770;
                                                    PH.Gen_F[2] = 852;
                                                    PH.Gen_F[3] = 941;

                                                    PH.Gen_F[4] = 1209;
                                                    PH.Gen_F[5] = 1336;
                                                    PH.Gen_F[6] = 1477;
                                                    PH.Gen_F[7] = 1633;

                                                    PH.Gen_L[0] = Level1Ampl;
                                                    PH.Gen_L[1] = Level1Ampl;
                                                    PH.Gen_L[2] = Level1Ampl;
                                                    PH.Gen_L[3] = Level1Ampl;

                                                    PH.Gen_L[4] = Level2Ampl;
                                                    PH.Gen_L[5] = Level2Ampl;
                                                    PH.Gen_L[6] = Level2Ampl;
                                                    PH.Gen_L[7] = Level2Ampl;

                                                    //Создаём гармоники
                                                    DTMF_Modem.CreateDTMF(PH);

                                                    PH.Timer_ms += 500;
                                                    PH.numPhase = S.StepPhase.Count;
                                                    PH.NextPhase = PH.numPhase + 1;
                                                    PH.bStopGenAfterSend = true;
                                                    PH.bResetCodec = true;
                                                    PH.Met_Max_L = Met_Max_L;
                                                    S.StepPhase.Add(PH);
                                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                    S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);

                                                }

                                                //Генератор-Выкл
                                                PH = new TStepPhase();
                                                PH.Gen_On = false;//Генерация, выкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                                PH.I2C_Cmd.Add(I2C);
                                                PH.Timer_ms = 20000;
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.PrevPhase = number_first_ph;
                                                PH.NextPhase = PH.numPhase - 1;
                                                PH.bResetCodec = false;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            }
                                            //Генератор-Выкл
                                            PH = new TStepPhase();
                                            // The final 20 s off phase is always added in active
                                            // start, with PrevPhase 0 and NextPhase -1, and keeps
                                            // bResetCodec true unlike the group off phases.
                                            PH.Gen_On = false;//Генерация, выкл.
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Timer_ms = 20000;
                                            PH.type_Obj = type_Obj;//Объект
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.PrevPhase = 0;
                                            PH.NextPhase = -1;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                        }
                                        else
                                        {
                                            // Passive start clears DTMF_Modem.cur_AddressValues
                                            // and calls Get_curAddress(type_Obj) before building
                                            // four phases: 0 turns the device off and ends the
                                            // chain, 1 generates with an empty symbol string and
                                            // links to 0, 2 waits 20 s and links to 0, and 3 sends
                                            // a fixed symbol string and ends the chain.
                                            DTMF_Modem.cur_AddressValues.Clear();
                                            Get_curAddress(type_Obj);
                                            //Устройство на "линию"
                                            PH.type_Obj = type_Obj;

                                            // Phase 0 keeps the parsed timer and the setup
                                            // commands added above.
                                            PH.numPhase = 0;
                                            PH.NextPhase = -1;
                                            PH.bResetCodec = true;
                                            PH.Gen_On = false;
                                            PH.Met_Max_L = Met_Max_L;

                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            PH = new TStepPhase();
                                            //Генератор-Вкл
                                            PH.Gen_On = true;
                                            // Phase 1 sets up the DTMF tones but is not passed to
                                            // CreateDTMF, and its Timer_ms is not assigned here.
                                            I2C = new TI2C_Cmd(16, 200, 0x1);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                            PH.I2C_Cmd.Add(I2C);

                                            PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;//dur_syn_d
                                            PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;//dur_pause_disy_d
                                            PH.Gen_Symbol = "";

                                            PH.Gen_F[0] = 697;
                                            PH.Gen_F[1] = 770;
                                            PH.Gen_F[2] = 852;
                                            PH.Gen_F[3] = 941;

                                            PH.Gen_F[4] = 1209;
                                            PH.Gen_F[5] = 1336;
                                            PH.Gen_F[6] = 1477;
                                            PH.Gen_F[7] = 1633;

                                            PH.Gen_L[0] = Level1Ampl;//уровень
                                            PH.Gen_L[1] = Level1Ampl;
                                            PH.Gen_L[2] = Level1Ampl;
                                            PH.Gen_L[3] = Level1Ampl;

                                            PH.Gen_L[4] = Level2Ampl;//уровень
                                            PH.Gen_L[5] = Level2Ampl;
                                            PH.Gen_L[6] = Level2Ampl;
                                            PH.Gen_L[7] = Level2Ampl;

                                            PH.type_Obj = type_Obj;
                                            PH.numPhase = 1;
                                            PH.NextPhase = 0;
                                            PH.bStopGenAfterSend = true;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            PH = new TStepPhase();
                                            //Генератор выкл
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.type_Obj = type_Obj;

                                            // Phase 2 takes its index from S.StepPhase.Count,
                                            // which is 2 when S was empty before this case.
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.NextPhase = 0;
                                            PH.bStopGenAfterSend = false;

                                            PH.Timer_ms = 20000;
                                            PH.bResetCodec = false;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            PH = new TStepPhase();
                                            //Генератор-Вкл
                                            PH.Gen_On = true;
                                            I2C = new TI2C_Cmd(16, 200, 0x1);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                            PH.I2C_Cmd.Add(I2C);

                                            PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;//dur_syn_d
                                            PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;//dur_pause_disy_d
                                            PH.Gen_Symbol = "232425262728292";

                                            PH.Gen_F[0] = 697;
                                            PH.Gen_F[1] = 770;
                                            PH.Gen_F[2] = 852;
                                            PH.Gen_F[3] = 941;

                                            PH.Gen_F[4] = 1209;
                                            PH.Gen_F[5] = 1336;
                                            PH.Gen_F[6] = 1477;
                                            PH.Gen_F[7] = 1633;

                                            PH.Gen_L[0] = Level1Ampl;//уровень
                                            PH.Gen_L[1] = Level1Ampl;
                                            PH.Gen_L[2] = Level1Ampl;
                                            PH.Gen_L[3] = Level1Ampl;

                                            PH.Gen_L[4] = Level2Ampl;//уровень
                                            PH.Gen_L[5] = Level2Ampl;
                                            PH.Gen_L[6] = Level2Ampl;
                                            PH.Gen_L[7] = Level2Ampl;

                                            // Only phase 3 runs CreateDTMF, with the same fixed
                                            // second string used by cases 827/876 and 400.
                                            DTMF_Modem.CreateDTMF(PH);
                                            PH.type_Obj = type_Obj;
                                            PH.numPhase = 3;
                                            PH.NextPhase = -1;
                                            PH.bStopGenAfterSend = true;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }

                                        // Hook_On_Phase(S) runs for both modes once all phases of
                                        // this case are in S.
                                        Hook_On_Phase(S);
                                    }
                                    break;
                                case 824:
                                case 873:
                                    {
                                        //Уровни
                                        float Level1Ampl = PH.Gen_L[0];
                                        // Same level sources as 821/870; 873 switches to type_Obj
                                        // 1 on window 6 with the same setup as 870.
                                        float Level2Ampl = PH.Gen_L[4];
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        if (t == 873)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_Off = 0x4A;
                                            Device_On = 0xDE;
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x4A);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        ArrayList GenParam = new ArrayList();
                                        // Passive start: phase 0 waits 60,000 ms with generator
                                        // and device off and links to 1, group 16 messages are
                                        // sent one per phase, and a 20 s off phase ends the chain.
                                        // If group 16 is empty, index 1 is the closing off phase.
                                        if (Setting.bPassiveStart)
                                        {
                                            PH.type_Obj = type_Obj;
                                            PH.Timer_ms = 60000;
                                            PH.numPhase = 0;
                                            PH.NextPhase = 1;
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.bStopGenAfterSend = false;
                                            PH.bResetCodec = true;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            GetMsgDTMF(GenParam, 16, type_Obj);
                                            Int32 number_first_ph = S.StepPhase.Count;
                                            for (int modif = 0; modif < GenParam.Count; modif++)
                                            {
                                                PH = new TStepPhase();
                                                PH.type_Obj = type_Obj;//Объект
                                                PH.Gen_On = true;//Генерация, вкл.
                                                I2C = new TI2C_Cmd(16, 200, 0x1);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                                PH.I2C_Cmd.Add(I2C);

                                                PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                                PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                                //Символы
                                                PH.Gen_Symbol = GenParam[modif].ToString();

                                                PH.Gen_F[0] = 697;
                                                PH.Gen_F[1] = 770;
                                                PH.Gen_F[2] = 852;
                                                PH.Gen_F[3] = 941;

                                                PH.Gen_F[4] = 1209;
                                                PH.Gen_F[5] = 1336;
                                                PH.Gen_F[6] = 1477;
                                                PH.Gen_F[7] = 1633;

                                                PH.Gen_L[0] = Level1Ampl;
                                                PH.Gen_L[1] = Level1Ampl;
                                                PH.Gen_L[2] = Level1Ampl;
                                                PH.Gen_L[3] = Level1Ampl;

                                                PH.Gen_L[4] = Level2Ampl;
                                                PH.Gen_L[5] = Level2Ampl;
                                                PH.Gen_L[6] = Level2Ampl;
                                                PH.Gen_L[7] = Level2Ampl;

                                                //Создаём гармоники
                                                DTMF_Modem.CreateDTMF(PH);

                                                PH.Timer_ms += 500;
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.NextPhase = PH.numPhase + 1;
                                                PH.bStopGenAfterSend = true;
                                                PH.bResetCodec = true;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                // S.Timer_s grows by the rounded-up seconds of each
                                                // send phase and of the closing off phase.
                                                S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                            }
                                            //Генератор-Выкл
                                            PH = new TStepPhase();
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Timer_ms = 20000;
                                            PH.type_Obj = type_Obj;
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.PrevPhase = number_first_ph;
                                            PH.NextPhase = -1;
                                            PH.bResetCodec = false;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            S.Timer_s += (long)Math.Ceiling(PH.Timer_ms / 1000.0f);
                                        }
                                        else
                                        {
                                            // Active start: phase 0 turns everything off and ends
                                            // the chain, and phase 1 sets up DTMF with an empty
                                            // symbol string and links back to 0. Hook_On_Phase is
                                            // not called in this case.
                                            PH.type_Obj = type_Obj;
                                            PH.numPhase = 0;
                                            PH.NextPhase = -1;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                            PH.I2C_Cmd.Add(I2C);
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                            PH = new TStepPhase();
                                            //Генератор-Вкл
                                            PH.Gen_On = true;
                                            I2C = new TI2C_Cmd(16, 200, 0x1);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                            PH.I2C_Cmd.Add(I2C);

                                            PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                            PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                            PH.Gen_Symbol = "";

                                            PH.Gen_F[0] = 697;
                                            PH.Gen_F[1] = 770;
                                            PH.Gen_F[2] = 852;
                                            PH.Gen_F[3] = 941;

                                            PH.Gen_F[4] = 1209;
                                            PH.Gen_F[5] = 1336;
                                            PH.Gen_F[6] = 1477;
                                            PH.Gen_F[7] = 1633;

                                            PH.Gen_L[0] = Level1Ampl;
                                            PH.Gen_L[1] = Level1Ampl;
                                            PH.Gen_L[2] = Level1Ampl;
                                            PH.Gen_L[3] = Level1Ampl;

                                            PH.Gen_L[4] = Level2Ampl;
                                            PH.Gen_L[5] = Level2Ampl;
                                            PH.Gen_L[6] = Level2Ampl;
                                            PH.Gen_L[7] = Level2Ampl;

                                            PH.type_Obj = type_Obj;
                                            PH.numPhase = 1;
                                            PH.NextPhase = 0;
                                            PH.bStopGenAfterSend = true;
                                            PH.bResetCodec = true;
                                            PH.Met_Max_L = Met_Max_L;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }
                                    }
                                    break;
                                case 900:
                                case 923:
                                    // A single 5000 ms phase with the generator off; S.Timer_s is
                                    // set to exactly 5, replacing any earlier value.
                                    PH.type_Obj = 1;
                                    PH.Gen_On = false;
                                    PH.Timer_ms = 5000;
                                    S.Timer_s = 5;
                                    PH.bSync = false;
                                    PH.bResetCodec = true;
                                    PH.NextPhase = -1;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 58:
                                case 59:
                                case 245:
                                case 248:
                                    {
                                        // Single phase on type_Obj 2. When the generator is off
                                        // and Setting.curTask is 7 or 20, a synchronising phase is
                                        // added first and PH is replaced by a fresh measuring
                                        // phase that the common lines after the if add; otherwise
                                        // the parsed PH itself is added.
                                        PH.type_Obj = 2;
                                        if (FSK_V23)
                                            I2C = new TI2C_Cmd(94, 40, 0x84);
                                        else
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 3, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        // The idxWindow value follows the parsed Gen_On: 0xCE with
                                        // the generator on and 0xFC with it off.
                                        if (PH.Gen_On)
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xCE);
                                        else
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        Boolean Gen_En = PH.Gen_On;
                                        if (!Gen_En)
                                        {
                                            if (Setting.curTask == 7 || Setting.curTask == 20)
                                            {
                                                Single Gen_Level = PH.Gen_L[0];
                                                Single Gen_Freq = PH.Gen_F[0];
                                                long timer_ms = PH.Timer_ms;
                                                Single Met_GD = PH.Met_GD_Hz;
                                                long Timer_ms = 24 * 60 * 60 * 1000;
                                                if (S.Timer_s < 24 * 60 * 60)
                                                {
                                                    // The sync phase lasts S.Timer_s seconds plus 5000
                                                    // ms, capped at one day: with S.Timer_s 20 it lasts
                                                    // 25,000 ms and S.Timer_s becomes 20 + 25 = 45.
                                                    Timer_ms = S.Timer_s * 1000 + 5000;
                                                }
                                                PH.Timer_ms = Timer_ms;
                                                S.Timer_s = S.Timer_s + (long)System.Math.Ceiling(PH.Timer_ms / 1000f);
                                                PH.bSync = true;
                                                PH.bResetCodec = true;
                                                PH.NextPhase = 1;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                                // The fresh phase carries the saved level,
                                                // frequency, timer and meter settings but no I2C
                                                // commands, and its index comes from
                                                // S.StepPhase.Count.
                                                PH = new TStepPhase();
                                                PH.Gen_L[0] = Gen_Level;//Уровень
                                                PH.Gen_F[0] = Gen_Freq;//Частота
                                                PH.Timer_ms = timer_ms;
                                                PH.type_Obj = 2;
                                                PH.Met_Max_L = Met_Max_L;
                                                PH.Met_AFC_Hz = Met_AFC;
                                                PH.Met_GD_Hz = Met_GD;
                                                PH.Gen_On = Gen_En;
                                                PH.bSync = false;
                                                PH.numPhase = S.StepPhase.Count;
                                                PH.NextPhase = -1;
                                                PH.bResetCodec = true;
                                            }
                                        }
                                        // bResetCodec is set again here so that either phase
                                        // reaching this point resets the codec.
                                        PH.bResetCodec = true;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    }
                                    break;
                                case 800:
                                case 803:
                                case 830:
                                case 840:
                                case 846:
                                case 879:
                                    {
                                        // Pair of phases for OrderPhaseTDA9_A_B: PH generates at
                                        // the parsed level and frequency for the parsed timer, and
                                        // PH2 listens with the same timer and meter settings.
                                        Int32 Gen_Direct = PH.Direct;
                                        Single Gen_Level = PH.Gen_L[0];
                                        Single Gen_Freq = PH.Gen_F[0];
                                        long Gen_Timer = PH.Timer_ms;
                                        Single Met_GD = PH.Met_GD_Hz;
                                        TStepPhase PH2 = new TStepPhase();
                                        Int32 type_Obj = 2;
                                        Int32 Obj_Window = idxWindow;
                                        Int32 Device_Off = 0xFC;
                                        Int32 Device_On = 0xCE;
                                        // Ids 840, 846 and 879 use type_Obj 1 on window 6, with
                                        // 879 alone using 0x99 for (94, 40); ids 800, 803 and 830
                                        // use type_Obj 2 on idxWindow.
                                        if (t == 846 || t == 840 || t == 879)
                                        {
                                            type_Obj = 1;
                                            Obj_Window = 6;
                                            Device_On = 0xDE;
                                            Device_Off = 0x4A;
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            if (t == 879)
                                                I2C = new TI2C_Cmd(94, 40, 0x99);
                                            else
                                                I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x4A);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH2.I2C_Cmd.Add(I2C);
                                        }
                                        PH.type_Obj = type_Obj;
                                        PH2.type_Obj = type_Obj;
                                        //Генерация
                                        PH.Gen_On = true;
                                        // Only PH turns the device and generator on; PH2 below
                                        // adds the off values, so the pair differs only in these
                                        // trailing commands and their Gen_On flags.
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_On);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Gen_Timer;
                                        PH.bSync = false;
                                        PH.bResetCodec = true;
                                        PH.numPhase = 0;
                                        PH.NextPhase = -1;

                                        //Ответный модем
                                        PH2.Gen_L[0] = Gen_Level;
                                        PH2.Gen_F[0] = Gen_Freq;
                                        PH2.Timer_ms = Gen_Timer;
                                        PH2.Met_Max_L = Met_Max_L;
                                        PH2.Met_AFC_Hz = Met_AFC;
                                        PH2.Met_GD_Hz = Met_GD;
                                        PH2.Gen_On = false;
                                        I2C = new TI2C_Cmd(93, Obj_Window, Device_Off);
                                        PH2.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(16, 200, 0x0);
                                        PH2.I2C_Cmd.Add(I2C);
                                        PH2.bSync = false;
                                        PH2.numPhase = 0;
                                        PH2.NextPhase = -1;
                                        PH2.bResetCodec = true;

                                        // Both phases carry numPhase 0 and NextPhase -1 and are
                                        // placed by OrderPhaseTDA9_A_B with the parsed PH.Direct.
                                        OrderPhaseTDA9_A_B(Gen_Direct, S, PH, PH2);
                                    }
                                    break;
                                case 251:
                                    // Single generating phase with a fixed command list; its
                                    // numPhase and NextPhase are not set here, so the values
                                    // parsed into PH are used.
                                    PH.type_Obj = 2;
                                    PH.Gen_On = true;
                                    I2C = new TI2C_Cmd(94, 40, 0x99);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0xDE);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 257:
                                    PH.type_Obj = 2;
                                    I2C = new TI2C_Cmd(94, 40, 0x82);
                                    PH.I2C_Cmd.Add(I2C);
                                    // The parsed Gen_On is the only input that changes this
                                    // phase's command list.
                                    if (PH.Gen_On)
                                        I2C = new TI2C_Cmd(93, 3, 0xDE);
                                    else
                                        I2C = new TI2C_Cmd(93, 3, 0x4A);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 254:
                                case 302:
                                    {
                                        // Two chained phases: the first lasts 5000 ms and ends on
                                        // CFE_TICK, and the second lasts the rest of the parsed
                                        // timer but at least 5000 ms. A parsed 12,000 ms gives a
                                        // 7000 ms second phase and S.Timer_s 12; a parsed 6000 ms
                                        // gives 5000 ms and S.Timer_s 10.
                                        Int32 type_Obj = 2;
                                        PH.NextPhase = 1;
                                        PH.Gen_On = true;
                                        PH.CodeForExit = Constants.CODE_FOR_EXIT.CFE_TICK;
                                        TStepPhase PH2 = new TStepPhase();
                                        PH2.bResetCodec = true;
                                        PH2.Gen_On = true;
                                        PH2.numPhase = 1;
                                        PH2.NextPhase = -1;
                                        PH2.Gen_L[0] = PH.Gen_L[0];
                                        PH2.Met_Max_L = Met_Max_L;
                                        long Gen_Timer = PH.Timer_ms;
                                        long Req_Timer_ms = 5000;
                                        PH.Timer_ms = Req_Timer_ms;
                                        long Timer_Call = Gen_Timer - Req_Timer_ms;
                                        if (Timer_Call < Req_Timer_ms)
                                            Timer_Call = Req_Timer_ms;
                                        PH2.Timer_ms = Timer_Call;
                                        // The generator-on command is added first to both lists;
                                        // for 302 the remaining setup goes mostly to the first
                                        // phase, and PH2 gets only its own two commands.
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH2.I2C_Cmd.Add(I2C);
                                        if (t == 302)
                                        {
                                            type_Obj = 1;
                                            I2C = new TI2C_Cmd(95, 40, 0x18);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0xDE);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x40);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        else
                                        {
                                            I2C = new TI2C_Cmd(94, 40, 0x2);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x82);
                                            PH2.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 3, 0xDE);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 6, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(93, 13, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                        }
                                        PH.type_Obj = type_Obj;
                                        PH.NextPhase = 1;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        PH2.type_Obj = type_Obj;
                                        PH2.NextPhase = -1;
                                        S.StepPhase.Add(PH2);
                                        S.OrderPhase[PH2.numPhase] = PH2.NextPhase;
                                        S.Timer_s = (long)System.Math.Ceiling((PH2.Timer_ms + PH.Timer_ms) / 1000f);
                                    }
                                    break;
                                case 203:
                                case 260:
                                case 806:
                                    // Single phase on type_Obj 2 with Device_Off on idxWindow.
                                    // When Setting.curTask is 21 the parsed timer is shortened by
                                    // 2000 ms, so 10,000 becomes 8000, and a timer of 2000 or less
                                    // becomes zero or negative.
                                    PH.type_Obj = 2;
                                    if (FSK_V23)
                                        I2C = new TI2C_Cmd(94, 40, 0x84);
                                    else
                                        I2C = new TI2C_Cmd(94, 40, 0xC4);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    if (Setting.curTask == 21)
                                        PH.Timer_ms -= 2000;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 700:
                                    // Single DTMF phase as phase 0 ending the chain. Only with the
                                    // generator on are the tones built by CreateDTMF, 500 ms
                                    // added, and S.Timer_s set to the phase's rounded-up seconds;
                                    // with it off, the parsed timer stays and S.Timer_s is
                                    // unchanged.
                                    PH.type_Obj = 2;
                                    if (FSK_V23)
                                        I2C = new TI2C_Cmd(94, 40, 0x84);
                                    else
                                        I2C = new TI2C_Cmd(94, 40, 0xC4);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    if (PH.Gen_On)
                                        I2C = new TI2C_Cmd(93, idxWindow, 0xCE);
                                    else
                                        I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.bStopGenAfterSend = true;
                                    PH.bResetCodec = true;
                                    PH.numPhase = 0;
                                    PH.NextPhase = -1;
                                    if (PH.Gen_On)
                                    {
                                        DTMF_Modem.CreateDTMF(PH);
                                        PH.Timer_ms += 500;
                                        S.Timer_s = (long)System.Math.Ceiling(PH.Timer_ms / 1000f);
                                    }
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 263:
                                    {
                                        // Three chained phases 0 to 2, each lasting a third of
                                        // S.Timer_s in milliseconds but at least 2000. With
                                        // S.Timer_s 30 each lasts 10,000 ms; with S.Timer_s 3 a
                                        // third is 1000, raised to 2000.
                                        long Timer_dur = S.Timer_s * 1000 / 3;
                                        if (Timer_dur < 2000)
                                            Timer_dur = 2000;
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x43);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0xFC);
                                        PH.I2C_Cmd.Add(I2C);
                                        // Синхронизация настроек кодека
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0x14);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xAE);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0x47);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        // Phases 1 and 2 are new objects, so they carry only their
                                        // own two commands; only phase 0 gets the full setup and
                                        // the (42, …) set.
                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x45);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 1;
                                        PH.NextPhase = 2;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x41);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 2;
                                        PH.NextPhase = -1;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        long Sum_ms = 0;
                                        for (int k = 0; k < S.StepPhase.Count; k++)
                                        {
                                            Sum_ms += ((TStepPhase)S.StepPhase[k]).Timer_ms;
                                        }
                                        // S.Timer_s is recomputed from all phase timers in S: 30
                                        // stays 30 when S had no earlier phases, and 3 becomes 6.
                                        S.Timer_s = (long)System.Math.Ceiling(Sum_ms / 1000f);
                                        Hook_On_Phase(S);
                                    }
                                    break;
                                case 308:
                                    {
                                        // Same three-phase timing as 263, but the parsed PH is
                                        // discarded and replaced, so none of its parsed fields or
                                        // its first generator command are used; Hook_On_Phase is
                                        // not called here.
                                        long Timer_dur = S.Timer_s * 1000 / 3;
                                        if (Timer_dur < 2000)
                                            Timer_dur = 2000;
                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x53);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 3, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 1, 0x14);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 2, 0xAE);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 3, 0x47);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 4, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(42, 5, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 0;
                                        PH.NextPhase = 1;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x55);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 1;
                                        PH.NextPhase = 2;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(94, 40, 0x60);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.Timer_ms = Timer_dur;
                                        PH.numPhase = 2;
                                        PH.NextPhase = -1;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                        long Sum_ms = 0;
                                        for (int k = 0; k < S.StepPhase.Count; k++)
                                        {
                                            Sum_ms += ((TStepPhase)S.StepPhase[k]).Timer_ms;
                                        }
                                        S.Timer_s = (long)System.Math.Ceiling(Sum_ms / 1000f);
                                    }
                                    break;
                                case 400:
                                    // Met_Max_L is forced to 0. The (95, 42) command takes 0 in
                                    // active start and the parsed Direct, default 2, in passive
                                    // start.
                                    Met_Max_L = 0;
                                    PH.Met_Max_L = Met_Max_L;
                                    PH.type_Obj = 1;
                                    if (!Setting.bPassiveStart)
                                        I2C = new TI2C_Cmd(95, 42, 0x0);
                                    else
                                        I2C = new TI2C_Cmd(95, 42, Direct);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(95, 40, 0x41);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 5, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 1, 0x14);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 2, 0xAE);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 3, 0x47);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 4, 0x1);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 5, 0x1);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0xFC);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.Gen_On = false;
                                    PH.numPhase = 0;
                                    // Phase 0 ends the chain in both modes; passive start only
                                    // appends a second phase after it.
                                    PH.NextPhase = -1;
                                    PH.Met_Max_L = Met_Max_L;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    // Passive start adds phase 1, which sends the fixed second
                                    // DTMF string with levels from GetModemLFHF for id 870. Its
                                    // Timer_ms starts at 0, the 2000 entry is added before the
                                    // symbols, and 2000 ms is added after CreateDTMF.
                                    if (Setting.bPassiveStart)
                                    {
                                        PH = new TStepPhase();
                                        PH.type_Obj = 1;
                                        I2C = new TI2C_Cmd(94, 40, 0x2);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(95, 40, 0x19);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0xDE);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        PH.bStopGenAfterSend = true;
                                        PH.bResetCodec = true;
                                        PH.Gen_On = true;
                                        I2C = new TI2C_Cmd(16, 200, 0x1);
                                        PH.I2C_Cmd.Add(I2C);
                                        float LevelLF;
                                        float LevelHF;
                                        GetModemLFHF(out LevelLF, out LevelHF, 870);
                                        PH.Gen_Pulse_ms = DTMF_Modem.Gen_Pulse_ms;
                                        PH.Gen_Pause_ms = DTMF_Modem.Gen_Pause_ms;
                                        PH.Gen_Symbol = "232425262728292";
                                        PH.Gen_F[0] = 697;
                                        PH.Gen_F[1] = 770;
                                        PH.Gen_F[2] = 852;
                                        PH.Gen_F[3] = 941;
                                        PH.Gen_F[4] = 1209;
                                        PH.Gen_F[5] = 1336;
                                        PH.Gen_F[6] = 1477;
                                        PH.Gen_F[7] = 1633;
                                        PH.Gen_L[0] = LevelLF;
                                        PH.Gen_L[1] = LevelLF;
                                        PH.Gen_L[2] = LevelLF;
                                        PH.Gen_L[3] = LevelLF;
                                        PH.Gen_L[4] = LevelHF;
                                        PH.Gen_L[5] = LevelHF;
                                        PH.Gen_L[6] = LevelHF;
                                        PH.Gen_L[7] = LevelHF;
                                        PH.Timer_ms = 0;
                                        PH.GenParam.Clear();
                                        PH.GenParam.Add(new TGenParam(0, 0, 0, 0, 2000));
                                        DTMF_Modem.CreateDTMF(PH, PH.Gen_Symbol, PH.GenParam);
                                        PH.Timer_ms += 2000;
                                        PH.numPhase = 1;
                                        PH.NextPhase = -1;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    }
                                    break;

                                case 269:
                                    // Met_Max_L is set to 1, and S.Timer_s is raised to 10 when
                                    // below 5 s, so 4 becomes 10 while 5 stays 5.
                                    Met_Max_L = 1;
                                    PH.Met_Max_L = Met_Max_L;
                                    if (S.Timer_s * 1000 < 5000)
                                        S.Timer_s = 10;
                                    PH.type_Obj = 1;
                                    I2C = new TI2C_Cmd(94, 40, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(95, 40, 0x41);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 5, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 1, 0x14);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 2, 0xAE);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 3, 0x47);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 4, 0x1);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(42, 5, 0x1);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.bOverloading = false;
                                    // Phase 0 lasts 1 ms and only configures; phase 1 then waits
                                    // S.Timer_s seconds with the generator off.
                                    PH.Timer_ms = 1;
                                    PH.numPhase = 0;
                                    PH.NextPhase = 1;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                    PH = new TStepPhase();
                                    PH.type_Obj = 1;
                                    PH.bOverloading = false;
                                    PH.bResetCodec = false;
                                    PH.Met_Max_L = Met_Max_L;
                                    PH.Gen_On = false;
                                    I2C = new TI2C_Cmd(16, 200, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 9, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 16, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x4A);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.Timer_ms = S.Timer_s * 1000;
                                    PH.numPhase = 1;
                                    PH.NextPhase = -1;
                                    I2C = new TI2C_Cmd(94, 40, 0x22);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                    Hook_On_Phase(S);
                                    // Passive start sets S.Timer_s to -1, after Hook_On_Phase(S)
                                    // has already run with the positive value.
                                    if (Setting.bPassiveStart)
                                        S.Timer_s = -1;
                                    break;

                                case 272:
                                    {
                                        // Dial-string sequence. Unless signal 269 is also in this
                                        // cycle, a 1000 ms off phase with the tone template levels
                                        // opens the chain. The text of parameter 5 is then scanned
                                        // in upper case, and the letters T, P, W and the comma
                                        // each hand the collected digits to PhasePartNumer before
                                        // acting.
                                        Int32 Count_phase1 = 0;
                                        Met_Max_L = 1;
                                        Boolean w26 = false;
                                        // w26 becomes true when 269 appears anywhere in
                                        // SignalValuesRunning, before or after this signal.
                                        for (int i0 = 0; i0 < Setting.SignalValuesRunning.Count; i0++)
                                        {
                                            if ((int)Setting.SignalValuesRunning[i0] == 269)
                                            {
                                                w26 = true;
                                                break;
                                            }
                                        }
                                        if (!w26)
                                        {
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.bOverloading = false;
                                            PH.type_Obj = 1;
                                            PH.Gen_On = false;
                                            I2C = new TI2C_Cmd(16, 200, 0x0);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(94, 40, 0x22);
                                            PH.I2C_Cmd.Add(I2C);
                                            I2C = new TI2C_Cmd(95, 40, 0x19);
                                            PH.I2C_Cmd.Add(I2C);
                                            PH.Timer_ms = 1000;
                                            PH.numPhase = Count_phase1++;
                                            PH.NextPhase = PH.numPhase + 1;
                                            // The opening phase copies all eight template tone
                                            // levels, so it depends on node 770 having been read
                                            // above.
                                            for (int i0 = 0; i0 < 8; i0++)
                                            {
                                                PH.Gen_L[i0] = SettingTemplate.Tone_CALL.Gen_L[i0];
                                            }
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }
                                        //Удержание линии (Повторы, пауза)
                                        String Hold_Line = ((TDataEx)Setting.ParamValuesRunning[5]).curVal.ToString();
                                        // Upper-casing lets lower-case letters and a to d count as
                                        // their upper-case forms.
                                        String Hold_Line_Upper = Hold_Line.ToUpper();
                                        // Pulse mode is the starting mode. T and P switch mode
                                        // only after the pending digits are handed over, so that
                                        // call still uses the previous mode.
                                        Boolean isImpTypeLine = true;
                                        String Sequence = "";

                                        Boolean isSkob = false;
                                        // Bracket tracking is a single flag: a closing bracket
                                        // ends skipping even after nested openings, and ( may be
                                        // closed by ].
                                        for (int t2 = 0; t2 < Hold_Line_Upper.Length; t2++)
                                        {
                                            if (Hold_Line_Upper[t2] == '[' || Hold_Line_Upper[t2] == '(')
                                                isSkob = true;
                                            if (Hold_Line_Upper[t2] == ']' || Hold_Line_Upper[t2] == ')')
                                                isSkob = false;

                                            if (Hold_Line_Upper[t2] == 'T' && !isSkob)
                                            {
                                                PhasePartNumer(S, isImpTypeLine, ref Sequence, ref Count_phase1, Met_Max_L);
                                                isImpTypeLine = false;
                                            }
                                            if (Hold_Line_Upper[t2] == 'P' && !isSkob)
                                            {
                                                PhasePartNumer(S, isImpTypeLine, ref Sequence, ref Count_phase1, Met_Max_L);
                                                isImpTypeLine = true;
                                            }
                                            // W adds a fixed 2500 ms off phase after handing over
                                            // the pending digits.
                                            if (Hold_Line_Upper[t2] == 'W' && !isSkob)
                                            {
                                                PhasePartNumer(S, isImpTypeLine, ref Sequence, ref Count_phase1, Met_Max_L);
                                                PH = new TStepPhase();
                                                PH.type_Obj = 1;
                                                PH.bOverloading = false;
                                                PH.Gen_On = false;
                                                I2C = new TI2C_Cmd(16, 200, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                PH.bResetCodec = false;
                                                I2C = new TI2C_Cmd(95, 40, 0x19);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(94, 40, 0x22);
                                                PH.I2C_Cmd.Add(I2C);
                                                PH.Timer_ms = 2500;
                                                PH.numPhase = Count_phase1++;
                                                PH.NextPhase = PH.numPhase + 1;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            }
                                            // A comma adds a hold phase whose length is
                                            // Imp_CALL.Delay_ms in pulse mode or
                                            // Tone_CALL.Delay_ms in tone mode.
                                            if (Hold_Line_Upper[t2] == ',' && !isSkob)
                                            {
                                                PhasePartNumer(S, isImpTypeLine, ref Sequence, ref Count_phase1, Met_Max_L);
                                                //Удержание линии
                                                PH = new TStepPhase();
                                                PH.type_Obj = 1;
                                                PH.bOverloading = false;
                                                if (isImpTypeLine)
                                                    PH.Timer_ms = SettingTemplate.Imp_CALL.Delay_ms;
                                                else
                                                    PH.Timer_ms = SettingTemplate.Tone_CALL.Delay_ms;
                                                PH.numPhase = Count_phase1++;
                                                PH.NextPhase = PH.numPhase + 1;
                                                PH.bResetCodec = false;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            }
                                            // Only these characters are collected; anything else
                                            // outside brackets, such as spaces, is ignored. For
                                            // "P12(9),T3" the digits 1 and 2 are collected, the
                                            // comma calls PhasePartNumer and adds a pulse-mode
                                            // hold phase, T calls it again and switches to tone, 3
                                            // is appended, and the 9 inside brackets is skipped.
                                            if (Hold_Line_Upper[t2] == '0' || Hold_Line_Upper[t2] == '1' || Hold_Line_Upper[t2] == '2' ||
                                                    Hold_Line_Upper[t2] == '3' || Hold_Line_Upper[t2] == '4' || Hold_Line_Upper[t2] == '5' ||
                                                    Hold_Line_Upper[t2] == '6' || Hold_Line_Upper[t2] == '7' || Hold_Line_Upper[t2] == '8' ||
                                                    Hold_Line_Upper[t2] == '9' || Hold_Line_Upper[t2] == 'A' || Hold_Line_Upper[t2] == 'B' ||
                                                    Hold_Line_Upper[t2] == 'C' || Hold_Line_Upper[t2] == 'D' || Hold_Line_Upper[t2] == '#' || Hold_Line_Upper[t2] == '*')
                                            {
                                                if (!isSkob)
                                                    Sequence += Hold_Line_Upper[t2];
                                            }
                                        }

                                        // The final call handles digits left after the last
                                        // separator. The phase at index Count_phase1 - 1 then ends
                                        // the chain, which assumes every phase of this case sits
                                        // at the index given by Count_phase1, true when
                                        // S.StepPhase was empty at the start of the case.
                                        PhasePartNumer(S, isImpTypeLine, ref Sequence, ref Count_phase1, Met_Max_L);
                                        if (Count_phase1 > 0)
                                        {
                                            ((TStepPhase)S.StepPhase[Count_phase1 - 1]).NextPhase = -1;
                                            S.OrderPhase[((TStepPhase)S.StepPhase[Count_phase1 - 1]).numPhase] = -1;
                                        }
                                        Hook_On_Phase(S);
                                        if (Setting.bPassiveStart)
                                            S.Timer_s = -1;
                                    }
                                    break;

                                case 275:
                                case 895:
                                    // Single open-ended phase with Met_Max_L 1 and S.Timer_s
                                    // raised to 10 when below 5; it keeps the parsed timer, and
                                    // passive start sets S.Timer_s to -1 after Hook_On_Phase.
                                    Met_Max_L = 1;
                                    PH.Met_Max_L = Met_Max_L;
                                    if (S.Timer_s * 1000 < 5000)
                                        S.Timer_s = 10;
                                    PH.type_Obj = 1;
                                    PH.Gen_On = false;
                                    I2C = new TI2C_Cmd(16, 200, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x22);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x4A);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.NextPhase = -1;
                                    PH.bResetCodec = false;
                                    PH.Met_Max_L = Met_Max_L;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    Hook_On_Phase(S);
                                    if (Setting.bPassiveStart)
                                        S.Timer_s = -1;
                                    break;

                                case 405:
                                    // Like 275, but passive start does not set S.Timer_s to -1.
                                    Met_Max_L = 1;
                                    PH.Met_Max_L = Met_Max_L;
                                    if (S.Timer_s * 1000 < 5000)
                                        S.Timer_s = 10;
                                    PH.type_Obj = 1;
                                    PH.Gen_On = false;
                                    I2C = new TI2C_Cmd(16, 200, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x22);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x4A);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.NextPhase = -1;
                                    PH.bResetCodec = false;
                                    // Frequency, level and pulse come from parameters 409, 408 and
                                    // 410 of Setting.ParamValues, bound to this cycle at the start
                                    // of the method; 410 is in seconds, so 0.2 gives 200 ms.
                                    PH.Gen_F[0] = Convert.ToSingle(((TDataEx)Setting.ParamValues[409]).curVal, Setting.cultureRus);
                                    PH.Gen_L[0] = Convert.ToSingle(((TDataEx)Setting.ParamValues[408]).curVal, Setting.cultureRus);
                                    PH.Gen_Pulse_ms = (int)(Convert.ToSingle(((TDataEx)Setting.ParamValues[410]).curVal, Setting.cultureRus) * 1000);
                                    PH.Met_Max_L = Met_Max_L;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;

                                    Hook_On_Phase(S);
                                    break;

                                case 287:
                                case 293:
                                case 305:
                                case 858:
                                    // Single setup phase ending the chain; the parsed level,
                                    // frequency and timer stay as read.
                                    PH.type_Obj = 1;
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x2);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.NextPhase = -1;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 290:
                                    {
                                        // Level steps on type_Obj 1. The first step reuses the
                                        // parsed PH with the setup commands and, when a level
                                        // string exists, its first level and duration; later steps
                                        // are new phases numbered by position and using the
                                        // generator state of the parsed phase.
                                        Boolean bDefault = false;
                                        ArrayList Mass_Level;
                                        ArrayList Mass_Duration;
                                        // With an empty level string the lists hold one entry, and
                                        // bDefault keeps the parsed level and timer on the first
                                        // step instead of reading them back.
                                        if (S.Gen_Levels_dBm == "")
                                        {
                                            bDefault = true;
                                            Mass_Level = new ArrayList();
                                            Mass_Duration = new ArrayList();
                                            Mass_Level.Add(PH.Gen_L[0]);
                                            Mass_Duration.Add(PH.Timer_ms);
                                        }
                                        else
                                        {
                                            Setting.GetArraysValFromStr(S.Gen_Levels_dBm, out Mass_Level, out Mass_Duration);
                                        }
                                        Single Freq = PH.Gen_F[0];
                                        Boolean StartGen = PH.Gen_On;
                                        int cur_Freq;
                                        for (cur_Freq = 0; cur_Freq < Mass_Level.Count; cur_Freq++)
                                        {
                                            if (cur_Freq == 0)
                                            {
                                                PH.type_Obj = 1;
                                                I2C = new TI2C_Cmd(95, 40, 0x19);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(94, 40, 0x2);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, 3, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, 6, 0x40);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, 13, 0x40);
                                                PH.I2C_Cmd.Add(I2C);
                                                if (!bDefault)
                                                {
                                                    PH.Gen_L[0] = Convert.ToSingle(Mass_Level[cur_Freq], Setting.cultureRus);
                                                    // Durations in the level string are seconds and are
                                                    // multiplied by 1000 after conversion.
                                                    PH.Timer_ms = Convert.ToInt32(Mass_Duration[cur_Freq], Setting.cultureRus) * 1000;
                                                }
                                                PH.bResetCodec = true;
                                                PH.NextPhase = cur_Freq + 1;
                                                PH.Met_Max_L = Met_Max_L;
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            }
                                            else
                                            {
                                                PH = new TStepPhase();
                                                PH.type_Obj = 1;
                                                PH.bResetCodec = false;
                                                PH.numPhase = cur_Freq;
                                                PH.NextPhase = cur_Freq + 1;
                                                PH.Gen_L[0] = Convert.ToSingle(Mass_Level[cur_Freq], Setting.cultureRus);
                                                PH.Gen_F[0] = Freq;
                                                PH.Timer_ms = Convert.ToInt32(Mass_Duration[cur_Freq], Setting.cultureRus) * 1000;
                                                PH.Met_Max_L = Met_Max_L;
                                                PH.Gen_On = StartGen;
                                                // Later steps switch the generator and window 6 per
                                                // the parsed Gen_On: (16, 200) with 1 and 0xDE when
                                                // on, 0 and 0x40 when off.
                                                if (PH.Gen_On)
                                                {
                                                    I2C = new TI2C_Cmd(16, 200, 0x1);
                                                    PH.I2C_Cmd.Add(I2C);
                                                    I2C = new TI2C_Cmd(93, 6, 0xDE);
                                                    PH.I2C_Cmd.Add(I2C);
                                                }
                                                else
                                                {
                                                    I2C = new TI2C_Cmd(16, 200, 0x0);
                                                    PH.I2C_Cmd.Add(I2C);
                                                    I2C = new TI2C_Cmd(93, 6, 0x40);
                                                    PH.I2C_Cmd.Add(I2C);
                                                }
                                                S.StepPhase.Add(PH);
                                                S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                            }
                                        }
                                        ((TStepPhase)S.StepPhase[cur_Freq - 1]).NextPhase = -1;
                                        // After the loop cur_Freq equals the number of steps; the
                                        // last step ends the chain, and S.Timer_s grows by one
                                        // second per step, so three steps add 3.
                                        S.OrderPhase[cur_Freq - 1] = -1;
                                        S.Timer_s += cur_Freq;
                                    }
                                    break;
                                case 60:
                                case 206:
                                case 223:
                                case 786:
                                case 789:
                                case 792:
                                    {
                                        ArrayList Mass_Level;
                                        ArrayList Mass_Duration;
                                        Int32 Count_Freq = 0;
                                        if (S.Gen_Levels_dBm != "")
                                        {
                                            Setting.GetArraysValFromStr(S.Gen_Levels_dBm, out Mass_Level, out Mass_Duration);
                                            Count_Freq = Mass_Level.Count;
                                        }
                                        else
                                        {
                                            Mass_Level = new ArrayList();
                                            Mass_Duration = new ArrayList();
                                            Mass_Level.Add(PH.Gen_L[0]);
                                            // With an empty level string the single duration is
                                            // PH.Timer_ms in float seconds; 10,500 ms gives 10.5,
                                            // which Convert.ToInt32 rounds half to even to 10, so
                                            // that level phase lasts 10,000 ms.
                                            Mass_Duration.Add(PH.Timer_ms / 1000f);
                                            Count_Freq = 1;
                                        }
                                        // Sync phase followed by one phase per level on type_Obj
                                        // 2; the level phases reuse the parsed frequency and
                                        // generator state.
                                        Single Freq = PH.Gen_F[0];
                                        Boolean StartGen = PH.Gen_On;
                                        PH.type_Obj = 2;
                                        if (FSK_V23)
                                            I2C = new TI2C_Cmd(94, 40, 0x84);
                                        else
                                            I2C = new TI2C_Cmd(94, 40, 0xC4);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 3, 0x40);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 6, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        I2C = new TI2C_Cmd(93, 13, 0x0);
                                        PH.I2C_Cmd.Add(I2C);
                                        // With the parsed generator off, the sync phase lasts
                                        // S.Timer_s seconds plus 5000 ms; with it on, the sync
                                        // phase lasts 2000 ms and itself turns the generator off.
                                        // S.Timer_s 20 becomes 45 in the first case and 22 in the
                                        // second.
                                        if (StartGen == false)
                                            PH.Timer_ms = S.Timer_s * 1000 + 5000;
                                        else
                                        {
                                            PH.Timer_ms = 2000;
                                            PH.Gen_On = false;
                                        }
                                        S.Timer_s = S.Timer_s + (long)System.Math.Ceiling(PH.Timer_ms / 1000f);
                                        PH.bSync = true;
                                        PH.bResetCodec = true;
                                        PH.NextPhase = 1;
                                        PH.Met_Max_L = Met_Max_L;
                                        S.StepPhase.Add(PH);
                                        S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        for (int cur_Freq = 0; cur_Freq < Count_Freq; cur_Freq++)
                                        {
                                            PH = new TStepPhase();
                                            PH.Gen_L[0] = Convert.ToSingle(Mass_Level[cur_Freq], Setting.cultureRus);
                                            PH.Gen_F[0] = Freq;
                                            PH.Timer_ms = Convert.ToInt32(Mass_Duration[cur_Freq], Setting.cultureRus) * 1000;
                                            // Task-specific padding: tasks 22, 23 and 26 add 7 ms
                                            // and tasks 24 and 25 add 194 ms to every level phase.
                                            if (Setting.curTask == 22 || Setting.curTask == 23 || Setting.curTask == 26)
                                            {
                                                PH.Timer_ms += 7;
                                            }
                                            if (Setting.curTask == 24 || Setting.curTask == 25)
                                            {
                                                PH.Timer_ms += 194;
                                            }
                                            PH.Met_Max_L = Met_Max_L;
                                            PH.Gen_On = StartGen;
                                            PH.bSync = false;
                                            if (PH.Gen_On)
                                            {
                                                I2C = new TI2C_Cmd(16, 200, 0x1);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, idxWindow, 0xCE);
                                                PH.I2C_Cmd.Add(I2C);
                                                // Only the first level phase is marked bSync, and
                                                // only when the generator is on.
                                                if (cur_Freq == 0)
                                                    PH.bSync = true;
                                            }
                                            else
                                            {
                                                I2C = new TI2C_Cmd(16, 200, 0x0);
                                                PH.I2C_Cmd.Add(I2C);
                                                I2C = new TI2C_Cmd(93, idxWindow, 0xFC);
                                                PH.I2C_Cmd.Add(I2C);
                                            }
                                            PH.type_Obj = 2;
                                            // Level phases are numbered from the current end of
                                            // S.StepPhase, so they follow the sync phase directly
                                            // when it sits at index 0.
                                            PH.numPhase = S.StepPhase.Count;
                                            PH.NextPhase = S.StepPhase.Count + 1;
                                            PH.bResetCodec = true;
                                            S.StepPhase.Add(PH);
                                            S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                        }
                                        if (S.StepPhase.Count > 0)
                                        {
                                            ((TStepPhase)S.StepPhase[S.StepPhase.Count - 1]).NextPhase = -1;
                                            // The last phase in S, a level phase or the sync phase
                                            // when Count_Freq is 0, becomes the end of the chain.
                                            S.OrderPhase[S.StepPhase.Count - 1] = -1;
                                        }
                                    }
                                    break;
                                case 296:
                                case 299:
                                    // Echo phase on type_Obj 1, added directly to S: GenParam
                                    // holds a pulse at the parsed level and frequency followed by
                                    // a zero-level pause, and only 299 writes 0xDE to window 6.
                                    PH.type_Obj = 1;
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x2);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    if (t == 299)
                                        I2C = new TI2C_Cmd(93, 6, 0xDE);
                                    else
                                        I2C = new TI2C_Cmd(93, 6, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.NextPhase = -1;
                                    PH.GenParam.Add(new TGenParam(PH.Gen_L[0],
                                                                    PH.Gen_F[0],
                                                                    0f,
                                                                    0f,
                                                                    PH.Gen_Pulse_ms
                                                                 )
                                                    );

                                    PH.GenParam.Add(new TGenParam(0f,
                                                                    0f,
                                                                    0f,
                                                                    0f,
                                                                    PH.Gen_Pause_ms
                                                                 )
                                    );
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    // Chart limits are set as in 849/852: for pulse 50 and pause
                                    // 450 ms the Echo_dB call gets -50 and 450.
                                    UpdateChartMaxValue(S, 0f, PH.Gen_Pause_ms, "Echo_Rate_dB");
                                    UpdateChartMaxValue(S, (-1) * PH.Gen_Pulse_ms, PH.Gen_Pause_ms, "Echo_dB");
                                    break;
                                case 281:
                                    // Single phase that writes 0 to each of its six command
                                    // targets and ends the chain.
                                    PH.type_Obj = 1;
                                    I2C = new TI2C_Cmd(95, 40, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.NextPhase = -1;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    break;
                                case 278:
                                    // Single phase 0 with Met_Max_L 1 ending the chain. Task 2
                                    // clears bResetCodec, and passive start sets S.Timer_s to -1.
                                    Met_Max_L = 1;
                                    PH.Met_Max_L = Met_Max_L;
                                    PH.type_Obj = 1;
                                    I2C = new TI2C_Cmd(95, 40, 0x19);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(94, 40, 0x22);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 3, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, idxWindow, 0x0);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 6, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    I2C = new TI2C_Cmd(93, 13, 0x40);
                                    PH.I2C_Cmd.Add(I2C);
                                    PH.numPhase = 0;
                                    PH.NextPhase = -1;
                                    if (Setting.curTask == 2)
                                        PH.bResetCodec = false;
                                    S.StepPhase.Add(PH);
                                    S.OrderPhase[PH.numPhase] = PH.NextPhase;
                                    if (Setting.bPassiveStart)
                                        S.Timer_s = -1;
                                    break;
                            }
                        }
                }
                // Reached for every signal whose phase items all finished their cases; S is added
                // even when no child matched a case, and then it has no phases.
                Setting.SignalsRunning.Add(S);
            }
            // True means every signal id other than 13 was built; the only false return is a
            // failed generator file lookup in cases 837, 827 or 876.
            return true;
        }
	}
}
