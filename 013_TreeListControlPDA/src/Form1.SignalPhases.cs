/*
 * Builds the list of Signal objects in Setting.SignalsRunning for the measurement cycle chosen by
 * Setting.CurrentCycle. Each Signal holds a chain of TStepPhase steps with timers, generator
 * settings and TI2C_Cmd register writes. UpdateSettingSignals first points the shared Setting
 * tables at the stored tables of that cycle and reads two parameter groups of the template into
 * SettingTemplate. It then walks each selected signal's tree nodes to fill a base phase from its
 * parameters, and a switch on the signal id expands that base phase into one or more phases. The
 * static helpers at the end append register commands, DTMF tones and ADC setup, record each
 * phase's successor in Signal.OrderPhase, and add phase time to Signal.Timer_s. Many phases take
 * their number from how many phases the signal already holds, so the order of helper calls sets
 * the numbering.
 */
using System;
using System.IO.Ports;
using System.Collections;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;

using DataStruct;

using CommonData;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Rebuilds Setting.SignalsRunning for the current cycle and returns true. It returns false
        /// as soon as a file branch (ids 837, 827, 876) cannot resolve its generator file; a
        /// message is then shown and the list keeps only the signals built before the failure.
        /// Besides filling the list, it writes the parsed Imp_CALL and Tone_CALL values into
        /// SettingTemplate, copies three current ids into Setting, and can write a replacement
        /// value back into a tree node.
        /// </summary>
        public bool UpdateSettingSignals()
        {
            // Scratch command for the generator switch of each base phase; every assignment
            // creates a new TI2C_Cmd, so no two base phases share this object.
            TI2C_Cmd i2c_cmd;
            // Id of the signal being built; it selects both the template node that is read and the
            // switch branch that shapes its phases.
            int idxBase;
   
            // The cycle row is taken by index from ScnItem.Items, so Setting.CurrentCycle must be
            // a valid row index. The four child lookups use fixed ids, and their Tags are cast to
            // TDataEx at once, so each child must exist and carry a TDataEx.
            CycleItemRunning = ScnItem.Items[Setting.CurrentCycle];
            TemplateItemRunning = treeListView1.GetItem(CycleItemRunning, 3);
            ResultItemRunning = treeListView1.GetItem(CycleItemRunning, 6);
            AddressInItemRunning = treeListView1.GetItem(CycleItemRunning, 5);
            AddressOutItemRunning = treeListView1.GetItem(CycleItemRunning, 4);
            // The current ids of the two address nodes and the template node are copied from
            // id_curVal into Setting, where other code can read them without walking the tree.
            Setting.curID_Address_out = (int)((TDataEx)AddressOutItemRunning.Tag).id_curVal;
            Setting.curID_Address_in = (int)((TDataEx)AddressInItemRunning.Tag).id_curVal;
            Setting.curID_Template = (int)((TDataEx)TemplateItemRunning.Tag).id_curVal;
            // The per-cycle update flag gates a one-time refresh. When it is set, the cycle's
            // stored tables are loaded into Setting's working fields, UpdateArrays and
            // UpdateListView rebuild the derived data and the result node, and the flag is
            // cleared. Later calls skip this work until the flag is raised again.
            if(((UpdateState)Setting.arrbUpdateResult[Setting.CurrentCycle]).State)
            {
                Setting.MeasParamValues = (Hashtable)Setting.arrMeasParamValues[Setting.CurrentCycle];
                Setting.SignalValues = (ArrayList)Setting.arrSignalValues[Setting.CurrentCycle];
                Setting.VisibleMeasParam = (ArrayList)Setting.arrVisibleMeasParam[Setting.CurrentCycle];
                Setting.ParamValues = (Hashtable)Setting.arrParamValues[Setting.CurrentCycle];
                UpdateArrays();

                UpdateListView(ResultItemRunning);
            
                ((UpdateState)Setting.arrbUpdateResult[Setting.CurrentCycle]).State = false;
            }
            // ResultCycleParamItemRunning is cleared and refilled on every call. Afterwards it
            // holds exactly the result node's children whose bMeasList is 4, in tree order, and a
            // result node with no such child leaves it empty.
            ResultCycleParamItemRunning.Clear();
            for(int i=0;i<ResultItemRunning.Items.Count;i++)
            {
                // Only direct children of the result node are tested; deeper nodes are not
                // visited.
                if(((TDataEx)ResultItemRunning.Items[i].Tag).bMeasList==4)
                {
                    ResultCycleParamItemRunning.Add(ResultItemRunning.Items[i]);
                }
            }

            // The Running fields and the plain working fields are set to the same objects taken
            // from the per-cycle arrays. These are reference types, so nothing is copied. Reads
            // through either name see the same table, as the 405 branch does when it reads
            // Setting.ParamValues.
            Setting.MeasParamValuesRunning = (Hashtable)Setting.arrMeasParamValues[Setting.CurrentCycle];
            Setting.SignalValuesRunning = (ArrayList)Setting.arrSignalValues[Setting.CurrentCycle];
            Setting.SignalsRunning = (ArrayList)Setting.arrSignals[Setting.CurrentCycle];
            Setting.VisibleMeasParamRunning = (ArrayList)Setting.arrVisibleMeasParam[Setting.CurrentCycle];
            Setting.ParamValuesRunning = (Hashtable)Setting.arrParamValues[Setting.CurrentCycle];
            Setting.MeasParamValues = Setting.MeasParamValuesRunning;
            Setting.SignalValues = Setting.SignalValuesRunning;
            Setting.VisibleMeasParam = Setting.VisibleMeasParamRunning;
            Setting.ParamValues = Setting.ParamValuesRunning;
            // SignalsRunning is the list object stored in Setting.arrSignals for this cycle, so
            // clearing it empties that stored entry as well before it is refilled below.
            Setting.SignalsRunning.Clear();

            // Group 750 of the template fills SettingTemplate.Imp_CALL. Each child's id_Param
            // picks the field to set, the value is parsed with Setting.cultureRus, and unknown ids
            // are ignored. When the group is missing, Imp_CALL keeps whatever values it held
            // before this call.
            TreeListViewItem itemParam = treeListView1.GetItem(TemplateItemRunning, 750);

            if (itemParam != null)
            {
                for (int i = 0; i < ((CollectionBase)itemParam.Items).Count; i++)
                {
                    // Only the direct children of the group are read, and every child's Tag must
                    // be a TDataEx for the cast to succeed.
                    TDataEx TDexItem = (TDataEx)((ListViewItem)itemParam.Items[i]).Tag;
                    switch (TDexItem.id_Param)
                    {
                        case 754:
                            SettingTemplate.Imp_CALL.Pause_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 752:
                            SettingTemplate.Imp_CALL.Period_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 755:
                            SettingTemplate.Imp_CALL.Delay_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 753:
                            SettingTemplate.Imp_CALL.Koef = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                    }
                }

            }
            // Group 770 fills SettingTemplate.Tone_CALL the same way. Id 772 sets Gen_L[0] and
            // copies it into Gen_L[1] to Gen_L[3], and id 773 does the same for Gen_L[4] to
            // Gen_L[7]. Ids 774 to 781 each set one Gen_F slot. The 272 branch later copies all
            // eight Gen_L slots into its leading phase, and the comma pauses of that branch read
            // both Delay_ms values set here.
            itemParam = treeListView1.GetItem(TemplateItemRunning, 770);
            if (itemParam != null)
            {
                for (int i = 0; i < ((CollectionBase)itemParam.Items).Count; i++)
                {
                    TDataEx TDexItem = (TDataEx)((ListViewItem)itemParam.Items[i]).Tag;
                    switch (TDexItem.id_Param)
                    {
                        case 772:
                            SettingTemplate.Tone_CALL.Gen_L[0] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            SettingTemplate.Tone_CALL.Gen_L[1] = SettingTemplate.Tone_CALL.Gen_L[0];
                            SettingTemplate.Tone_CALL.Gen_L[2] = SettingTemplate.Tone_CALL.Gen_L[0];
                            SettingTemplate.Tone_CALL.Gen_L[3] = SettingTemplate.Tone_CALL.Gen_L[0];
                            break;
                        case 773:
                            SettingTemplate.Tone_CALL.Gen_L[4] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            SettingTemplate.Tone_CALL.Gen_L[5] = SettingTemplate.Tone_CALL.Gen_L[4];
                            SettingTemplate.Tone_CALL.Gen_L[6] = SettingTemplate.Tone_CALL.Gen_L[4];
                            SettingTemplate.Tone_CALL.Gen_L[7] = SettingTemplate.Tone_CALL.Gen_L[4];
                            break;
                        case 774:
                            SettingTemplate.Tone_CALL.Gen_F[0] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 775:
                            SettingTemplate.Tone_CALL.Gen_F[1] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 776:
                            SettingTemplate.Tone_CALL.Gen_F[2] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 777:
                            SettingTemplate.Tone_CALL.Gen_F[3] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 778:
                            SettingTemplate.Tone_CALL.Gen_F[4] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 779:
                            SettingTemplate.Tone_CALL.Gen_F[5] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 780:
                            SettingTemplate.Tone_CALL.Gen_F[6] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 781:
                            SettingTemplate.Tone_CALL.Gen_F[7] = (float)Convert.ToSingle(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 783:
                            SettingTemplate.Tone_CALL.Pause_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 782:
                            SettingTemplate.Tone_CALL.Pulse_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                        case 784:
                            SettingTemplate.Tone_CALL.Delay_ms = (int)Convert.ToInt32(TDexItem.curVal, Setting.cultureRus);
                            break;
                    }
                }
            }
        
            // Each entry of SignalValuesRunning is a signal id. One Signal is built and appended
            // per id, in list order. Id 13 is skipped entirely and gets no Signal.
            for (int i = 0; i < Setting.SignalValuesRunning.Count; i++)
            {
                // The (int) cast unboxes the list entry, so SignalValuesRunning must hold boxed
                // int values; any other numeric type makes the cast throw.
                idxBase = (int)Setting.SignalValuesRunning[i];
                if (idxBase == 13)
                {
                    continue;
                }
                
                // The template node for the signal id supplies the name and the parameter subtree.
                // GetItem must find it, since its Tag is read at once.
                TreeListViewItem itemParminUse, item01 = treeListView1.GetItem(TemplateItemRunning, idxBase);
                // The Signal is created from its id and the current value of entry 17 of
                // ParamValuesRunning, converted without a culture argument. That entry must exist
                // for every signal that is built.
                Signal Sig = new Signal(idxBase, Convert.ToInt32((((TDataEx)Setting.ParamValuesRunning[17])).curVal));
                Sig.Name = ((TDataEx)item01.Tag).Name;
                // Children with bMeasList 1 or 4 set id_ResSignal, so the last such child wins.
                // Each child with bMeasList 2 builds its own base phase and adds its phases to the
                // same Signal. Children with any other bMeasList value are ignored.
                for (int j = 0; j < ((CollectionBase)item01.Items).Count; j++)
                {
                    itemParminUse = (TreeListViewItem)item01.Items[j];
                    if ((((TDataEx)itemParminUse.Tag).bMeasList == 1) ||
                         ((TDataEx)itemParminUse.Tag).bMeasList == 4)
                    {
                        Sig.id_ResSignal = ((TDataEx)itemParminUse.Tag).id_Param;
                    }
                    else
                        if (((TDataEx)itemParminUse.Tag).bMeasList == 2)
                        {
                            // These locals hold settings that are not stored on the base phase, or
                            // that branches need after they replace the base phase with a new one.
                            // Their defaults apply when the matching id is absent: passiveCode 2,
                            // dtmfLevel -23, genFileId -1, and zero or false for the rest.
                            TStepPhase StepPhase_item = new TStepPhase();
                            int passiveCode = 2;
                            int metMaxLevel = 0;
                            float metAfcHz = 0f;
                            float genFileLevel = 0f;
                            float dtmfLevel = -23f;
                            int genFileId = -1;
                            bool isAnswerDet = false;

                            // Each grandchild's id_Param selects the field it fills. Several ids
                            // write the same field, so the one met later in tree order wins: 62
                            // and 705 both set Gen_L[0], 63 and 707 both set Gen_F[0], 219 and 715
                            // both set Gen_Pulse_ms, and 220 and 716 both set Gen_Pause_ms.
                            for (int k = 0; k < ((CollectionBase)itemParminUse.Items).Count; k++)
                            {
                                TreeListViewItem TmpItem = (TreeListViewItem)itemParminUse.Items[k];
                                TDataEx TmpDatEx = (TDataEx)TmpItem.Tag;
                                switch (TmpDatEx.id_Param)
                                {
                                    case 25:
                                        // Direct is read only by the branches that hand two
                                        // alternative phase groups to OrderPhaseTDA9_A_B.
                                        StepPhase_item.Direct = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 61:
                                        // Id 61 is the only source of the signal's own length. It
                                        // sets Sig.Timer_s in whole seconds and the base phase
                                        // timer in milliseconds, so 30 gives 30 and 30000.
                                        // Branches below that read Sig.Timer_s see this value only
                                        // if id 61 is among the children.
                                        Sig.Timer_s = Convert.ToInt32(TmpDatEx.curVal);
                                        StepPhase_item.Timer_ms = Sig.Timer_s * 1000L;
                                        break;
                                    case 62:
                                        StepPhase_item.Gen_L[0] = Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 63:
                                        StepPhase_item.Gen_F[0] = Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 64:
                                        // metMaxLevel mirrors Met_Max_L so that branches creating
                                        // fresh phases can copy it. Several branches override it
                                        // before use: 0 for 400 and 933, and 1 for 269, 272, 275,
                                        // 895, 405 and 278.
                                        StepPhase_item.Met_Max_L = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        metMaxLevel = StepPhase_item.Met_Max_L;
                                        break;
                                    case 80:
                                        // metAfcHz is also kept in a local so that the fresh
                                        // phases of the 58 group, the 800 group and the file
                                        // branches can carry it.
                                        metAfcHz = Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        StepPhase_item.Met_AFC_Hz = metAfcHz;
                                        break;
                                    case 81:
                                        StepPhase_item.Met_GD_Hz = Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 202:
                                        // Gen_On is true only for the exact value 1; 0, 2 or any
                                        // other number leave the generator off.
                                        StepPhase_item.Gen_On = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus) == 1;
                                        break;
                                    case 219:
                                        // Ids 219 and 220 hold seconds as decimals. They are
                                        // scaled to whole milliseconds by truncation, so 0.25
                                        // becomes 250 and 0.0005 becomes 0. Ids 715 and 716
                                        // already hold milliseconds.
                                        StepPhase_item.Gen_Pulse_ms = (int)(Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus) * 1000f);
                                        break;
                                    case 220:
                                        StepPhase_item.Gen_Pause_ms = (int)(Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus) * 1000f);
                                        break;
                                    case 899:
                                        StepPhase_item.Gen_File_L_dBm = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        genFileLevel = StepPhase_item.Gen_File_L_dBm;
                                        break;
                                    case 785:
                                        // Id 785 keeps the raw text of a level list. The
                                        // level-stepping branches split it with
                                        // Setting.GetArraysValFromStr, and an empty string makes
                                        // them fall back to the single Gen_L[0] level.
                                        Sig.Gen_Levels_dBm = TmpDatEx.curVal.ToString();
                                        break;
                                    case 403:
                                        Sig.Use_Phase = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 894:
                                        // passiveCode is used only by the 400 branch, as the value
                                        // it writes when Setting.bPassiveStart is on.
                                        passiveCode = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 705:
                                        // Ids 705 and 706 fill the two level groups the same way
                                        // as template ids 772 and 773: each value fills four Gen_L
                                        // slots.
                                        StepPhase_item.Gen_L[0] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        StepPhase_item.Gen_L[1] = StepPhase_item.Gen_L[0];
                                        StepPhase_item.Gen_L[2] = StepPhase_item.Gen_L[0];
                                        StepPhase_item.Gen_L[3] = StepPhase_item.Gen_L[0];
                                        break;
                                    case 706:
                                        StepPhase_item.Gen_L[4] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        StepPhase_item.Gen_L[5] = StepPhase_item.Gen_L[4];
                                        StepPhase_item.Gen_L[6] = StepPhase_item.Gen_L[4];
                                        StepPhase_item.Gen_L[7] = StepPhase_item.Gen_L[4];
                                        break;
                                    case 707:
                                        StepPhase_item.Gen_F[0] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 708:
                                        StepPhase_item.Gen_F[1] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 709:
                                        StepPhase_item.Gen_F[2] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 710:
                                        StepPhase_item.Gen_F[3] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 711:
                                        StepPhase_item.Gen_F[4] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 712:
                                        StepPhase_item.Gen_F[5] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 713:
                                        StepPhase_item.Gen_F[6] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 714:
                                        StepPhase_item.Gen_F[7] = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 716:
                                        StepPhase_item.Gen_Pause_ms = (int)Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 715:
                                        StepPhase_item.Gen_Pulse_ms = (int)Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 717:
                                        StepPhase_item.Gen_Delay_ms = (int)Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 703:
                                        // Gen_Symbol keeps the raw text. Branches 700, 818 and 867
                                        // keep it, while the other DTMF branches overwrite it with
                                        // fixed or message strings.
                                        StepPhase_item.Gen_Symbol = TmpDatEx.curVal.ToString();
                                        break;
                                    case 836:
                                        // genFileId is resolved only by the file branches 837, 827
                                        // and 876; its default of -1 is what they pass when id 836
                                        // is absent.
                                        genFileId = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 898:
                                        // dtmfLevel, which defaults to -23, sets the tone levels
                                        // of the file branches 837, 827 and 876.
                                        dtmfLevel = Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    // These ids are stored in EEPROM_Prg exactly as given, keyed
                                    // by id_Param; 905 and 910 below differ only in how the value
                                    // is parsed.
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
                                        StepPhase_item.EEPROM_Prg.Add(TmpDatEx.id_Param, TmpDatEx.curVal);
                                        break;
                                    case 905:
                                    case 910:
                                        // For 905 and 910 the text is read as hexadecimal without
                                        // a prefix, so "1F" is stored as 31 and "FF" as 255. An
                                        // empty value is first replaced by "0" in the node's own
                                        // TDataEx, which changes the tree itself, and is then
                                        // stored as 0.
                                        if (TmpDatEx.curVal.ToString() =="")
                                        {
                                            TmpDatEx.curVal="0";
                                        }
                                        StepPhase_item.EEPROM_Prg.Add(TmpDatEx.id_Param, int.Parse(TmpDatEx.curVal.ToString(), System.Globalization.NumberStyles.HexNumber));
                                        break;
                                    case 927:
                                        // isAnswerDet picks the value of the (94, 40) command in
                                        // several type 2 branches: 132 when the item equals 1,
                                        // otherwise 196.
                                        isAnswerDet = Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus)==1;
                                        break;
                                    case 930:
                                        // Ids 930 to 932 go straight to the Signal rather than the
                                        // phase, so they apply to the whole signal whichever
                                        // phase-definition child sets them.
                                        Sig.cnt_calls_AO = (Int32)Convert.ToInt32(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 931:
                                        Sig.pause_before_AO = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    case 932:
                                        Sig.pause_after_AO = (float)Convert.ToSingle(TmpDatEx.curVal, Setting.cultureRus);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Every base phase starts with a (16, 200) command that matches its
                            // parsed Gen_On: 1 for on, 0 for off. Branches that later change
                            // Gen_On or append another (16, 200) command leave this first one in
                            // place. The list can then hold both values, with the branch's own
                            // command last.
                            if (StepPhase_item.Gen_On)
                            {
                                i2c_cmd = new TI2C_Cmd(16, 200, 1);
                                StepPhase_item.I2C_Cmd.Add(i2c_cmd);
                            }
                            else
                            {
                                i2c_cmd = new TI2C_Cmd(16, 200, 0);
                                StepPhase_item.I2C_Cmd.Add(i2c_cmd);
                            }
                            // The signal id picks how the base phase is expanded. In the branches
                            // with explicit on and off values, type_Obj 2 uses idxWindow with 206
                            // for on and 252 for off, while type_Obj 1 uses window 6 with 222 and
                            // 74. Ids without a case add no phases from this child.
                            switch (idxBase)
                            {
                                case 58:
                                case 59:
                                case 245:
                                case 248:
                                    {
                                        // A single phase with the common type 2 setup: (94, 40)
                                        // chosen by isAnswerDet, then (93, 3) 64, idxWindow 206 or
                                        // 252 by Gen_On, and (93, 6) and (93, 13) set to 0.
                                        StepPhase_item.type_Obj = 2;
                                        AddI2CToPhases(94, 40, isAnswerDet ? 132 : 196, StepPhase_item);
                                        AddI2CToPhases(93, 3, 64, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, StepPhase_item.Gen_On ? 206 : 252, StepPhase_item);
                                        AddI2CToPhases(93, 6, 0, StepPhase_item);
                                        AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        bool genOn = StepPhase_item.Gen_On;
                                        // With the generator off and curTask 7 or 20, the signal
                                        // is split into a wait phase and a measuring phase. The
                                        // wait phase lasts the signal time plus 5000 ms, so
                                        // Timer_s 30 gives 35000 ms. AddPhaseTimeToSignal then
                                        // raises Timer_s to 65. The wait phase sets bSync and
                                        // links to phase 1.
                                        if (!genOn && (Setting.curTask == 7 || Setting.curTask == 20))
                                        {
                                            float level = StepPhase_item.Gen_L[0];
                                            float freq = StepPhase_item.Gen_F[0];
                                            long phaseTime_ms = StepPhase_item.Timer_ms;
                                            float gdHz = StepPhase_item.Met_GD_Hz;
                                            // 86400000 ms is one day. A signal time of 86400 s or
                                            // more keeps the wait at exactly one day instead of
                                            // adding the margin.
                                            long waitTime_ms = 86400000L;
                                            if (Sig.Timer_s < 86400L)
                                            {
                                                waitTime_ms = Sig.Timer_s * 1000L + 5000L;
                                            }
                                            StepPhase_item.Timer_ms = waitTime_ms;
                                            AddPhaseTimeToSignal(Sig, StepPhase_item);
                                            StepPhase_item.bSync = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.NextPhase = 1;
                                            AddPhaseToSignal(Sig, StepPhase_item);

                                            // The measuring phase is a fresh TStepPhase. It
                                            // carries the saved level, frequency, original timer
                                            // and meter settings but no register commands. Its
                                            // number is the signal's phase count, so it is 1 only
                                            // when the wait phase was the signal's first phase,
                                            // and it ends the chain.
                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_L[0] = level;
                                            StepPhase_item.Gen_F[0] = freq;
                                            StepPhase_item.Timer_ms = phaseTime_ms;
                                            StepPhase_item.type_Obj = 2;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Met_AFC_Hz = metAfcHz;
                                            StepPhase_item.Met_GD_Hz = gdHz;
                                            StepPhase_item.Gen_On = genOn;
                                            StepPhase_item.bSync = false;
                                            StepPhase_item.numPhase = Sig.StepPhase.Count;
                                            StepPhase_item.NextPhase = -1;
                                            StepPhase_item.bResetCodec = true;
                                        }
                                        // Both paths set bResetCodec before appending, so the
                                        // single phase of the plain path and the measuring phase
                                        // of the split path both reset the codec.
                                        StepPhase_item.bResetCodec = true;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                    }
                                    break;
                                case 60:
                                case 206:
                                case 223:
                                case 786:
                                case 789:
                                case 792:
                                    {
                                        // Level stepping: levels and times come from the
                                        // Gen_Levels_dBm text. When that text is empty they come
                                        // from the single Gen_L[0] with the base timer in seconds,
                                        // so a 30000 ms base becomes one entry of 30 s.
                                        ArrayList levels = null, times = null;
                                        int count;
                                        if (Sig.Gen_Levels_dBm != "")
                                        {
                                            // GetArraysValFromStr fills both lists through ref.
                                            // count follows the level list, so the time list must
                                            // be at least as long.
                                            Setting.GetArraysValFromStr(Sig.Gen_Levels_dBm, ref levels, ref times);
                                            count = levels.Count;
                                        }
                                        else
                                        {
                                            levels = new ArrayList();
                                            times = new ArrayList();
                                            levels.Add(StepPhase_item.Gen_L[0]);
                                            times.Add(StepPhase_item.Timer_ms / 1000f);
                                            count = 1;
                                        }
                                        float freq = StepPhase_item.Gen_F[0];
                                        bool genOn = StepPhase_item.Gen_On;
                                        StepPhase_item.type_Obj = 2;
                                        AddI2CToPhases(94, 40, isAnswerDet ? 132 : 196, StepPhase_item);
                                        AddI2CToPhases(93, 3, 64, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                        AddI2CToPhases(93, 6, 0, StepPhase_item);
                                        AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        // The base phase becomes a lead phase with the generator
                                        // forced off. When the generator is configured off, the
                                        // lead waits the signal time plus 5000 ms, so 20 s gives
                                        // 25000 ms. When it is on, the lead is a fixed 2000 ms and
                                        // the steps below carry the tone. The lead's time is added
                                        // to Sig.Timer_s before it is appended.
                                        if (!genOn)
                                        {
                                            StepPhase_item.Timer_ms = Sig.Timer_s * 1000L + 5000L;
                                        }
                                        else
                                        {
                                            StepPhase_item.Timer_ms = 2000L;
                                            StepPhase_item.Gen_On = false;
                                        }
                                        AddPhaseTimeToSignal(Sig, StepPhase_item);
                                        StepPhase_item.bSync = true;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.NextPhase = 1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                        // One phase is built per level. Each time entry goes
                                        // through Convert.ToInt32, which rounds a float to the
                                        // nearest whole second, and is then scaled to
                                        // milliseconds, so a float of 2.4 gives 2000. curTask 22,
                                        // 23 and 26 lengthen each step by 7 ms, and curTask 24 and
                                        // 25 by 194 ms.
                                        for (int idx = 0; idx < count; idx++)
                                        {
                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_L[0] = Convert.ToSingle(levels[idx], Setting.cultureRus);
                                            StepPhase_item.Gen_F[0] = freq;
                                            StepPhase_item.Timer_ms = Convert.ToInt32(times[idx], Setting.cultureRus) * 1000;
                                            if (Setting.curTask == 22 || Setting.curTask == 23 || Setting.curTask == 26)
                                            {
                                                StepPhase_item.Timer_ms += 7L;
                                            }
                                            if (Setting.curTask == 24 || Setting.curTask == 25)
                                            {
                                                StepPhase_item.Timer_ms += 194L;
                                            }
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_On = genOn;
                                            StepPhase_item.bSync = false;
                                            // Steps with the generator on write 1 and 206, and
                                            // only the first of them sets bSync. Steps with it off
                                            // write 0 and 252. Each step is numbered by the phase
                                            // count before it is added and points at the next
                                            // count.
                                            if (StepPhase_item.Gen_On)
                                            {
                                                AddI2CToPhases(16, 200, 1, StepPhase_item);
                                                AddI2CToPhases(93, idxWindow, 206, StepPhase_item);
                                                if (idx == 0)
                                                {
                                                    StepPhase_item.bSync = true;
                                                }
                                            }
                                            else
                                            {
                                                AddI2CToPhases(16, 200, 0, StepPhase_item);
                                                AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                            }
                                            StepPhase_item.type_Obj = 2;
                                            StepPhase_item.numPhase = Sig.StepPhase.Count;
                                            StepPhase_item.NextPhase = Sig.StepPhase.Count + 1;
                                            StepPhase_item.bResetCodec = true;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }
                                        // The last appended phase is closed: its NextPhase and the
                                        // OrderPhase slot at the last list index are set to -1.
                                        // That slot matches the last step's number because the
                                        // steps are numbered by list count.
                                        if (Sig.StepPhase.Count > 0)
                                        {
                                            ((TStepPhase)Sig.StepPhase[Sig.StepPhase.Count - 1]).NextPhase = -1;
                                            Sig.OrderPhase[Sig.StepPhase.Count - 1] = -1;
                                        }
                                    }
                                    break;
                                case 203:
                                case 260:
                                case 806:
                                    // A single type 2 phase whose generator window is held at 252
                                    // whatever Gen_On says. curTask 21 shortens its timer by 2000
                                    // ms, so 10000 becomes 8000.
                                    StepPhase_item.type_Obj = 2;
                                    AddI2CToPhases(94, 40, isAnswerDet ? 132 : 196, StepPhase_item);
                                    AddI2CToPhases(93, 3, 64, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                    AddI2CToPhases(93, 6, 0, StepPhase_item);
                                    AddI2CToPhases(93, 13, 0, StepPhase_item);
                                    if (Setting.curTask == 21)
                                    {
                                        StepPhase_item.Timer_ms -= 2000L;
                                    }
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 251:
                                    // Forces the generator on with its own register values. The
                                    // base phase may already hold a (16, 200, 0) command from the
                                    // prelude, which stays ahead of the (16, 200, 1) added here.
                                    StepPhase_item.type_Obj = 2;
                                    StepPhase_item.Gen_On = true;
                                    AddI2CToPhases(94, 40, 153, StepPhase_item);
                                    AddI2CToPhases(16, 200, 1, StepPhase_item);
                                    AddI2CToPhases(93, 3, 222, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 0, StepPhase_item);
                                    AddI2CToPhases(93, 13, 0, StepPhase_item);
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 257:
                                    // Like the common type 2 setup, but with (94, 40) 130, a (93,
                                    // 3) value chosen by Gen_On (222 on, 74 off), and the
                                    // idxWindow register cleared.
                                    StepPhase_item.type_Obj = 2;
                                    AddI2CToPhases(94, 40, 130, StepPhase_item);
                                    AddI2CToPhases(93, 3, StepPhase_item.Gen_On ? 222 : 74, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 0, StepPhase_item);
                                    AddI2CToPhases(93, 13, 0, StepPhase_item);
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 254:
                                case 302:
                                    {
                                        // Splits the signal into a 5000 ms start phase and a rest
                                        // phase holding the remaining time, never shorter than
                                        // 5000 ms. A 12000 ms signal gives 5000 plus 7000; an 8000
                                        // ms signal gives 5000 plus 5000. The start phase links to
                                        // phase 1 and exits with CODE_FOR_EXIT_LEVEL, and the rest
                                        // phase is number 1 and ends the chain.
                                        int typeObj = 2;
                                        StepPhase_item.NextPhase = 1;
                                        StepPhase_item.Gen_On = true;
                                        StepPhase_item.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_LEVEL;
                                        TStepPhase cur_StepPhase = new TStepPhase();
                                        cur_StepPhase.bResetCodec = true;
                                        cur_StepPhase.Gen_On = true;
                                        cur_StepPhase.numPhase = 1;
                                        cur_StepPhase.NextPhase = -1;
                                        cur_StepPhase.Gen_L[0] = StepPhase_item.Gen_L[0];
                                        cur_StepPhase.Met_Max_L = metMaxLevel;
                                        long signalTime_ms = StepPhase_item.Timer_ms;
                                        long startTime_ms = 5000L;
                                        StepPhase_item.Timer_ms = startTime_ms;
                                        long restTime_ms = signalTime_ms - startTime_ms;
                                        if (restTime_ms < startTime_ms)
                                        {
                                            restTime_ms = startTime_ms;
                                        }
                                        cur_StepPhase.Timer_ms = restTime_ms;
                                        // One shared (16, 200, 1) command goes into both phases.
                                        // Id 302 switches to type_Obj 1 and gives the phases (95,
                                        // 40) values of 24 and 25. Id 254 stays type 2 and writes
                                        // (94, 40) 2 and 130. Only the start phase gets the (93,
                                        // …) window setup.
                                        AddI2CToPhases(16, 200, 1, StepPhase_item, cur_StepPhase);
                                        if (idxBase == 302)
                                        {
                                            typeObj = 1;
                                            AddI2CToPhases(95, 40, 24, StepPhase_item);
                                            AddI2CToPhases(94, 40, 2, StepPhase_item);
                                            AddI2CToPhases(95, 40, 25, cur_StepPhase);
                                            AddI2CToPhases(94, 40, 2, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                            AddI2CToPhases(93, 6, 222, StepPhase_item);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 2, StepPhase_item);
                                            AddI2CToPhases(94, 40, 130, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 222, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                            AddI2CToPhases(93, 6, 0, StepPhase_item);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        }
                                        StepPhase_item.type_Obj = typeObj;
                                        StepPhase_item.NextPhase = 1;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                        cur_StepPhase.type_Obj = typeObj;
                                        cur_StepPhase.NextPhase = -1;
                                        AddPhaseToSignal(Sig, cur_StepPhase);
                                        // The signal time is recomputed from both phases and
                                        // rounded up to whole seconds: 5000 plus 7000 gives 12,
                                        // and 5000 plus 5000 gives 10.
                                        Sig.Timer_s = (long)Math.Ceiling((double)((cur_StepPhase.Timer_ms + StepPhase_item.Timer_ms) / 1000f));
                                    }
                                    break;
                                case 700:
                                    // A single type 2 phase with bStopGenAfterSend set in every
                                    // case. When the generator is on, CreateDTMF is run on the
                                    // phase, 500 ms are added to its timer, and Sig.Timer_s is
                                    // replaced by that timer rounded up to seconds.
                                    StepPhase_item.type_Obj = 2;
                                    AddI2CToPhases(94, 40, isAnswerDet ? 132 : 196, StepPhase_item);
                                    AddI2CToPhases(93, 3, 64, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, StepPhase_item.Gen_On ? 206 : 252, StepPhase_item);
                                    AddI2CToPhases(93, 6, 0, StepPhase_item);
                                    AddI2CToPhases(93, 13, 0, StepPhase_item);
                                    StepPhase_item.bStopGenAfterSend = true;
                                    StepPhase_item.bResetCodec = true;
                                    StepPhase_item.numPhase = 0;
                                    StepPhase_item.NextPhase = -1;
                                    if (StepPhase_item.Gen_On)
                                    {
                                        CommonData.DTMF_Modem.CreateDTMF(StepPhase_item);
                                        StepPhase_item.Timer_ms += 500L;
                                        Sig.Timer_s = (long)Math.Ceiling((double)(StepPhase_item.Timer_ms / 1000f));
                                    }
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 263:
                                    {
                                        // Builds three type 1 phases of equal length: a third of
                                        // the signal time in integer milliseconds, with a 2000 ms
                                        // floor. 9 s gives 3000 each, 10 s gives 3333 each, and 3
                                        // s gives 2000 each. The phases differ in the (95, 40)
                                        // value: 67, 69 and 65. Only phase 0 carries the window
                                        // setup and the 12.8 kHz ADC writes.
                                        long phaseTime_ms = Sig.Timer_s * 1000L / 3L;
                                        if (phaseTime_ms < 2000L)
                                        {
                                            phaseTime_ms = 2000L;
                                        }
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 67, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = 1;
                                        AddI2CToPhases(93, 3, 0, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                        AddI2CToPhases(93, 6, 64, StepPhase_item);
                                        AddI2CToPhases(93, 13, 252, StepPhase_item);
                                        AddAdc12k8HzCmds(StepPhase_item);
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 69, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 1;
                                        StepPhase_item.NextPhase = 2;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 65, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 2;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        // Timer_s is rebuilt from all phase times and rounded up:
                                        // 3 × 3333 = 9999 ms gives 10 s, and 3 × 2000 gives 6 s.
                                        // Hook_On_Phase runs only after the signal time is final.
                                        Sig.Timer_s = (long)Math.Ceiling((double)(GetPhasesTime_ms(Sig) / 1000f));
                                        Hook_On_Phase(Sig);
                                    }
                                    break;
                                case 308:
                                    {
                                        // Uses the same three-way split as 263, but the first
                                        // phase is a fresh TStepPhase, so the parsed base phase
                                        // and its prelude command are not used. The (95, 40)
                                        // values are 83, 85 and 25, the last phase also writes
                                        // (94, 40) 96, and no Hook_On_Phase follows.
                                        long phaseTime_ms = Sig.Timer_s * 1000L / 3L;
                                        if (phaseTime_ms < 2000L)
                                        {
                                            phaseTime_ms = 2000L;
                                        }
                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 83, StepPhase_item);
                                        AddI2CToPhases(93, 3, 0, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                        AddI2CToPhases(93, 6, 64, StepPhase_item);
                                        AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        AddAdc12k8HzCmds(StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = 1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 85, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 1;
                                        StepPhase_item.NextPhase = 2;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(95, 40, 25, StepPhase_item);
                                        AddI2CToPhases(94, 40, 96, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 2;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        Sig.Timer_s = (long)Math.Ceiling((double)(GetPhasesTime_ms(Sig) / 1000f));
                                    }
                                    break;
                                case 400:
                                    // Sets metMaxLevel to 0. The (95, 42) command carries
                                    // passiveCode (2 unless id 894 set it) when
                                    // Setting.bPassiveStart is on, and 0 otherwise. Without
                                    // passive start the signal is this single type 1 phase.
                                    metMaxLevel = 0;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(95, 42, Setting.bPassiveStart ? passiveCode : 0, StepPhase_item);
                                    AddI2CToPhases(94, 40, 0, StepPhase_item);
                                    AddI2CToPhases(95, 40, 65, StepPhase_item);
                                    AddAdc12k8HzCmds(StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 64, StepPhase_item);
                                    AddI2CToPhases(93, 13, 252, StepPhase_item);
                                    StepPhase_item.Gen_On = false;
                                    StepPhase_item.numPhase = 0;
                                    StepPhase_item.NextPhase = -1;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    // With passive start a second phase follows that sends a fixed
                                    // symbol string. GenParam is reset to a single 2000 ms silent
                                    // entry before CreateDTMF, and 2000 ms are added to the timer
                                    // afterwards. This phase is numbered 1, while phase 0 above
                                    // keeps NextPhase -1.
                                    if (Setting.bPassiveStart)
                                    {
                                        float lowLevel_dBm, highLevel_dBm;
                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 2, StepPhase_item);
                                        AddI2CToPhases(95, 40, 25, StepPhase_item);
                                        AddI2CToPhases(93, 6, 222, StepPhase_item);
                                        AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        StepPhase_item.bStopGenAfterSend = true;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.Gen_On = true;
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        // GetModemLFHF returns two tone levels through out
                                        // parameters. SetDtmfTones gives the first to Gen_L[0] to
                                        // [3] and the second to Gen_L[4] to [7].
                                        GetModemLFHF(out lowLevel_dBm, out highLevel_dBm, 870);
                                        StepPhase_item.Gen_Symbol = "232425262728292";
                                        SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                        StepPhase_item.Timer_ms = 0L;
                                        StepPhase_item.GenParam.Clear();
                                        StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, 2000));
                                        CommonData.DTMF_Modem.CreateDTMF(StepPhase_item, StepPhase_item.Gen_Symbol, StepPhase_item.GenParam);
                                        StepPhase_item.Timer_ms += 2000L;
                                        StepPhase_item.numPhase = 1;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                    }
                                    break;
                                case 269:
                                    // Sets metMaxLevel to 1 for both phases. A signal time under 5
                                    // s is raised to 10 s, so 3 becomes 10 while 5 stays 5. Phase
                                    // 0 lasts 1 ms with the 12.8 kHz ADC writes, and phase 1 runs
                                    // for the full signal time with the generator off.
                                    metMaxLevel = 1;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    if (Sig.Timer_s * 1000L < 5000L)
                                    {
                                        Sig.Timer_s = 10L;
                                    }
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(94, 40, 0, StepPhase_item);
                                    AddI2CToPhases(95, 40, 65, StepPhase_item);
                                    AddAdc12k8HzCmds(StepPhase_item);
                                    StepPhase_item.bOverloading = false;
                                    StepPhase_item.Timer_ms = 1L;
                                    StepPhase_item.numPhase = 0;
                                    StepPhase_item.NextPhase = 1;
                                    AddPhaseToSignal(Sig, StepPhase_item);

                                    StepPhase_item = new TStepPhase();
                                    StepPhase_item.type_Obj = 1;
                                    StepPhase_item.bOverloading = false;
                                    StepPhase_item.bResetCodec = false;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    StepPhase_item.Gen_On = false;
                                    AddI2CToPhases(16, 200, 0, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 9, 0, StepPhase_item);
                                    AddI2CToPhases(93, 16, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 74, StepPhase_item);
                                    AddI2CToPhases(93, 13, 64, StepPhase_item);
                                    StepPhase_item.Timer_ms = Sig.Timer_s * 1000L;
                                    StepPhase_item.numPhase = 1;
                                    StepPhase_item.NextPhase = -1;
                                    AddI2CToPhases(94, 40, 34, StepPhase_item);
                                    AddI2CToPhases(95, 40, 25, StepPhase_item);
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    Hook_On_Phase(Sig);
                                    // With passive start, Sig.Timer_s is set to -1 only after
                                    // phase 1 has taken its timer from it, so the phase keeps the
                                    // real length while the signal carries -1.
                                    if (Setting.bPassiveStart)
                                    {
                                        Sig.Timer_s = -1L;
                                    }
                                    break;
                                case 272:
                                    {
                                        // Builds the phases from a dial string. A 1000 ms type 1
                                        // phase with the Tone_CALL levels leads the chain unless
                                        // the cycle's signal list also holds id 269. phaseCount
                                        // numbers the phases and always holds the next free
                                        // number.
                                        int phaseCount = 0;
                                        metMaxLevel = 1;
                                        bool hasSeizure = false;
                                        for (int n = 0; n < Setting.SignalValuesRunning.Count; n++)
                                        {
                                            // The check scans every signal id of the cycle, not
                                            // only earlier ones, so a 269 listed after 272 still
                                            // removes the leading phase.
                                            if ((int)Setting.SignalValuesRunning[n] == 269)
                                            {
                                                hasSeizure = true;
                                                break;
                                            }
                                        }
                                        if (!hasSeizure)
                                        {
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.bOverloading = false;
                                            StepPhase_item.type_Obj = 1;
                                            StepPhase_item.Gen_On = false;
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            AddI2CToPhases(94, 40, 34, StepPhase_item);
                                            AddI2CToPhases(95, 40, 25, StepPhase_item);
                                            StepPhase_item.Timer_ms = 1000L;
                                            // numPhase takes the current phaseCount, which is then
                                            // incremented, so NextPhase is always the following
                                            // number.
                                            StepPhase_item.numPhase = phaseCount++;
                                            StepPhase_item.NextPhase = phaseCount;
                                            for (int n = 0; n < 8; n++)
                                            {
                                                // The leading phase takes all eight Gen_L values
                                                // from Tone_CALL as read from template group 770,
                                                // not from this signal's own children.
                                                StepPhase_item.Gen_L[n] = SettingTemplate.Tone_CALL.Gen_L[n];
                                            }
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }
                                        // The string is entry 5 of ParamValuesRunning in upper
                                        // case. Outside brackets, T and P call PhasePartNumer with
                                        // the current mode, after which T clears bImpulse and P
                                        // sets it. W calls it and then adds a 2500 ms pause, and a
                                        // comma calls it and then adds a delay phase. Text inside
                                        // [ ] or ( ) is skipped, and the first closing bracket of
                                        // either kind ends the skip.
                                        string number = ((TDataEx)Setting.ParamValuesRunning[5]).curVal.ToString().ToUpper();
                                        bool bImpulse = true;
                                        string digits = "";
                                        bool inBrackets = false;
                                        for (int n = 0; n < number.Length; n++)
                                        {
                                            char ch = number[n];
                                            if (ch == '[' || ch == '(')
                                            {
                                                inBrackets = true;
                                            }
                                            if (ch == ']' || ch == ')')
                                            {
                                                inBrackets = false;
                                            }
                                            // For "P12T34", the P call runs in impulse mode. The T
                                            // call, made after 1 and 2 were appended, also runs in
                                            // impulse mode. The call after the loop, made after 3
                                            // and 4, runs with bImpulse false. digits and
                                            // phaseCount are passed by ref, so PhasePartNumer can
                                            // change both.
                                            if (ch == 'T' && !inBrackets)
                                            {
                                                PhasePartNumer(Sig, bImpulse, ref digits, ref phaseCount, metMaxLevel);
                                                bImpulse = false;
                                            }
                                            if (ch == 'P' && !inBrackets)
                                            {
                                                PhasePartNumer(Sig, bImpulse, ref digits, ref phaseCount, metMaxLevel);
                                                bImpulse = true;
                                            }
                                            if (ch == 'W' && !inBrackets)
                                            {
                                                PhasePartNumer(Sig, bImpulse, ref digits, ref phaseCount, metMaxLevel);
                                                // A W inserts a 2500 ms silent type 1 phase with the
                                                // generator switched off and no codec reset. It is
                                                // numbered from phaseCount and linked to the next
                                                // number.
                                                StepPhase_item = new TStepPhase();
                                                StepPhase_item.type_Obj = 1;
                                                StepPhase_item.bOverloading = false;
                                                StepPhase_item.Gen_On = false;
                                                AddI2CToPhases(16, 200, 0, StepPhase_item);
                                                StepPhase_item.bResetCodec = false;
                                                AddI2CToPhases(95, 40, 25, StepPhase_item);
                                                AddI2CToPhases(94, 40, 34, StepPhase_item);
                                                StepPhase_item.Timer_ms = 2500L;
                                                StepPhase_item.numPhase = phaseCount++;
                                                StepPhase_item.NextPhase = phaseCount;
                                                StepPhase_item.Met_Max_L = metMaxLevel;
                                                AddPhaseToSignal(Sig, StepPhase_item);
                                            }
                                            // A comma inserts a pause without register commands.
                                            // Its length follows the current mode:
                                            // Imp_CALL.Delay_ms when bImpulse is set, otherwise
                                            // Tone_CALL.Delay_ms, both read from the template
                                            // groups at the top of the method.
                                            if (ch == ',' && !inBrackets)
                                            {
                                                PhasePartNumer(Sig, bImpulse, ref digits, ref phaseCount, metMaxLevel);
                                                StepPhase_item = new TStepPhase();
                                                StepPhase_item.type_Obj = 1;
                                                StepPhase_item.bOverloading = false;
                                                if (bImpulse)
                                                {
                                                    StepPhase_item.Timer_ms = SettingTemplate.Imp_CALL.Delay_ms;
                                                }
                                                else
                                                {
                                                    StepPhase_item.Timer_ms = SettingTemplate.Tone_CALL.Delay_ms;
                                                }
                                                StepPhase_item.numPhase = phaseCount++;
                                                StepPhase_item.NextPhase = phaseCount;
                                                StepPhase_item.bResetCodec = false;
                                                StepPhase_item.Met_Max_L = metMaxLevel;
                                                AddPhaseToSignal(Sig, StepPhase_item);
                                            }
                                            // Only these sixteen characters are collected as
                                            // digits. Other characters that are not separators,
                                            // such as a space or E, are ignored.
                                            if ("0123456789ABCD#*".IndexOf(ch) >= 0 && !inBrackets)
                                            {
                                                digits = digits + ch;
                                            }
                                        }
                                        // The digits left after the last separator are handled
                                        // here. The phase at list index phaseCount - 1 is then
                                        // closed with NextPhase -1, so phaseCount must match the
                                        // list positions of this signal's phases. When phaseCount
                                        // is 0, nothing is closed.
                                        PhasePartNumer(Sig, bImpulse, ref digits, ref phaseCount, metMaxLevel);
                                        if (phaseCount > 0)
                                        {
                                            TStepPhase lastPhase = (TStepPhase)Sig.StepPhase[phaseCount - 1];
                                            lastPhase.NextPhase = -1;
                                            Sig.OrderPhase[lastPhase.numPhase] = -1;
                                        }
                                        Hook_On_Phase(Sig);
                                        if (Setting.bPassiveStart)
                                        {
                                            Sig.Timer_s = -1L;
                                        }
                                    }
                                    break;
                                case 275:
                                case 895:
                                case 405:
                                    // Single type 1 phases with metMaxLevel 1 and the same raise
                                    // of a signal time under 5 s to 10 s as 269. Id 405 also takes
                                    // frequency, level and pulse length from ParamValues entries
                                    // 409, 408 and 410; the pulse is given in seconds, so 0.2
                                    // becomes 200 ms. Only 275 and 895 switch Timer_s to -1 on
                                    // passive start.
                                    metMaxLevel = 1;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    if (Sig.Timer_s * 1000L < 5000L)
                                    {
                                        Sig.Timer_s = 10L;
                                    }
                                    StepPhase_item.type_Obj = 1;
                                    StepPhase_item.Gen_On = false;
                                    AddI2CToPhases(16, 200, 0, StepPhase_item);
                                    AddI2CToPhases(95, 40, 25, StepPhase_item);
                                    AddI2CToPhases(94, 40, 34, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 74, StepPhase_item);
                                    AddI2CToPhases(93, 13, 64, StepPhase_item);
                                    StepPhase_item.NextPhase = -1;
                                    StepPhase_item.bResetCodec = false;
                                    if (idxBase == 405)
                                    {
                                        StepPhase_item.Gen_F[0] = Convert.ToSingle(((TDataEx)Setting.ParamValues[409]).curVal, Setting.cultureRus);
                                        StepPhase_item.Gen_L[0] = Convert.ToSingle(((TDataEx)Setting.ParamValues[408]).curVal, Setting.cultureRus);
                                        StepPhase_item.Gen_Pulse_ms = (int)(Convert.ToSingle(((TDataEx)Setting.ParamValues[410]).curVal, Setting.cultureRus) * 1000f);
                                    }
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    Hook_On_Phase(Sig);
                                    if (idxBase != 405 && Setting.bPassiveStart)
                                    {
                                        Sig.Timer_s = -1L;
                                    }
                                    break;
                                case 287:
                                case 293:
                                case 305:
                                case 858:
                                    // A single type 1 phase with a fixed setup and no change to
                                    // the parsed timer or generator fields.
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(95, 40, 25, StepPhase_item);
                                    AddI2CToPhases(94, 40, 2, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 64, StepPhase_item);
                                    AddI2CToPhases(93, 13, 64, StepPhase_item);
                                    StepPhase_item.NextPhase = -1;
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 290:
                                    {
                                        // Level stepping for type 1 without a lead phase. With an
                                        // empty Gen_Levels_dBm, the single entry keeps the base
                                        // level and timer unchanged, so its time entry is never
                                        // read.
                                        bool singleLevel = false;
                                        ArrayList levels = null, times = null;
                                        if (Sig.Gen_Levels_dBm == "")
                                        {
                                            singleLevel = true;
                                            levels = new ArrayList();
                                            times = new ArrayList();
                                            levels.Add(StepPhase_item.Gen_L[0]);
                                            times.Add(StepPhase_item.Timer_ms);
                                        }
                                        else
                                        {
                                            Setting.GetArraysValFromStr(Sig.Gen_Levels_dBm, ref levels, ref times);
                                        }
                                        float freq = StepPhase_item.Gen_F[0];
                                        bool genOn = StepPhase_item.Gen_On;
                                        int idx;
                                        // Phase 0 is the base phase with the setup commands and
                                        // codec reset, and takes its level and time from the list
                                        // when the list came from text. Later steps are new phases
                                        // numbered by their index. Their (16, 200) and (93, 6)
                                        // values are chosen by Gen_On: 1 and 222 when on, 0 and 64
                                        // when off.
                                        for (idx = 0; idx < levels.Count; idx++)
                                        {
                                            if (idx == 0)
                                            {
                                                StepPhase_item.type_Obj = 1;
                                                AddI2CToPhases(95, 40, 25, StepPhase_item);
                                                AddI2CToPhases(94, 40, 2, StepPhase_item);
                                                AddI2CToPhases(93, 3, 0, StepPhase_item);
                                                AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                                AddI2CToPhases(93, 6, 64, StepPhase_item);
                                                AddI2CToPhases(93, 13, 64, StepPhase_item);
                                                if (!singleLevel)
                                                {
                                                    StepPhase_item.Gen_L[0] = Convert.ToSingle(levels[idx], Setting.cultureRus);
                                                    StepPhase_item.Timer_ms = Convert.ToInt32(times[idx], Setting.cultureRus) * 1000;
                                                }
                                                StepPhase_item.bResetCodec = true;
                                                // Phase 0 keeps whatever numPhase the base phase
                                                // holds and points at 1; each later step takes its
                                                // index as its number.
                                                StepPhase_item.NextPhase = idx + 1;
                                                StepPhase_item.Met_Max_L = metMaxLevel;
                                                AddPhaseToSignal(Sig, StepPhase_item);
                                            }
                                            else
                                            {
                                                StepPhase_item = new TStepPhase();
                                                StepPhase_item.type_Obj = 1;
                                                StepPhase_item.bResetCodec = false;
                                                StepPhase_item.numPhase = idx;
                                                StepPhase_item.NextPhase = idx + 1;
                                                StepPhase_item.Gen_L[0] = Convert.ToSingle(levels[idx], Setting.cultureRus);
                                                StepPhase_item.Gen_F[0] = freq;
                                                StepPhase_item.Timer_ms = Convert.ToInt32(times[idx], Setting.cultureRus) * 1000;
                                                StepPhase_item.Met_Max_L = metMaxLevel;
                                                StepPhase_item.Gen_On = genOn;
                                                if (StepPhase_item.Gen_On)
                                                {
                                                    AddI2CToPhases(16, 200, 1, StepPhase_item);
                                                    AddI2CToPhases(93, 6, 222, StepPhase_item);
                                                }
                                                else
                                                {
                                                    AddI2CToPhases(16, 200, 0, StepPhase_item);
                                                    AddI2CToPhases(93, 6, 64, StepPhase_item);
                                                }
                                                AddPhaseToSignal(Sig, StepPhase_item);
                                            }
                                        }
                                        ((TStepPhase)Sig.StepPhase[idx - 1]).NextPhase = -1;
                                        // After the loop, idx equals the number of steps, so the
                                        // last step's NextPhase and OrderPhase slot become -1.
                                        // Sig.Timer_s then grows by one second per step, so three
                                        // levels add 3 s on top of the parsed signal time.
                                        Sig.OrderPhase[idx - 1] = -1;
                                        Sig.Timer_s += idx;
                                    }
                                    break;
                                case 296:
                                case 299:
                                    // A single type 1 phase whose GenParam holds a pulse at the
                                    // parsed level and frequency, followed by a silent pause. Id
                                    // 299 writes 222 to (93, 6), where 296 writes 64.
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(95, 40, 25, StepPhase_item);
                                    AddI2CToPhases(94, 40, 2, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, idxBase == 299 ? 222 : 64, StepPhase_item);
                                    AddI2CToPhases(93, 13, 64, StepPhase_item);
                                    StepPhase_item.NextPhase = -1;
                                    StepPhase_item.GenParam.Add(new TGenParam(StepPhase_item.Gen_L[0], StepPhase_item.Gen_F[0], 0f, 0f, StepPhase_item.Gen_Pulse_ms));
                                    StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, StepPhase_item.Gen_Pause_ms));
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    // Both chart updates pass the pause length: one with 0 for
                                    // Echo_Rate_dB and one with the negated pulse length for
                                    // Echo_dB.
                                    UpdateChartMaxValue(Sig, 0f, StepPhase_item.Gen_Pause_ms, "Echo_Rate_dB");
                                    UpdateChartMaxValue(Sig, -1 * StepPhase_item.Gen_Pulse_ms, StepPhase_item.Gen_Pause_ms, "Echo_dB");
                                    break;
                                case 281:
                                    // A single type 1 phase that writes 0 to every setup register.
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(95, 40, 0, StepPhase_item);
                                    AddI2CToPhases(94, 40, 0, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 0, StepPhase_item);
                                    AddI2CToPhases(93, 13, 0, StepPhase_item);
                                    StepPhase_item.NextPhase = -1;
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 278:
                                    // A single type 1 phase with metMaxLevel 1. curTask 2 clears
                                    // bResetCodec, and passive start sets Timer_s to -1 after the
                                    // phase is built.
                                    metMaxLevel = 1;
                                    StepPhase_item.Met_Max_L = metMaxLevel;
                                    StepPhase_item.type_Obj = 1;
                                    AddI2CToPhases(95, 40, 25, StepPhase_item);
                                    AddI2CToPhases(94, 40, 34, StepPhase_item);
                                    AddI2CToPhases(93, 3, 0, StepPhase_item);
                                    AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                    AddI2CToPhases(93, 6, 64, StepPhase_item);
                                    AddI2CToPhases(93, 13, 64, StepPhase_item);
                                    StepPhase_item.numPhase = 0;
                                    StepPhase_item.NextPhase = -1;
                                    if (Setting.curTask == 2)
                                    {
                                        StepPhase_item.bResetCodec = false;
                                    }
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    if (Setting.bPassiveStart)
                                    {
                                        Sig.Timer_s = -1L;
                                    }
                                    break;
                                case 900:
                                case 923:
                                    // A fixed 5000 ms silent phase. The signal time is set to 5 s
                                    // whatever id 61 gave, and no setup beyond the prelude command
                                    // is written.
                                    StepPhase_item.type_Obj = 1;
                                    StepPhase_item.Gen_On = false;
                                    StepPhase_item.Timer_ms = 5000L;
                                    Sig.Timer_s = 5L;
                                    StepPhase_item.bSync = false;
                                    StepPhase_item.bResetCodec = true;
                                    StepPhase_item.NextPhase = -1;
                                    AddPhaseToSignal(Sig, StepPhase_item);
                                    break;
                                case 800:
                                case 803:
                                case 830:
                                case 840:
                                case 846:
                                case 879:
                                    {
                                        // Builds two alternative phases, one with the generator on
                                        // and one with it off, both numbered 0 with NextPhase -1,
                                        // and passes them with the Direct value to
                                        // OrderPhaseTDA9_A_B. Each setup command is added once to
                                        // both phases, so each shared TI2C_Cmd object sits in both
                                        // lists. 840, 846 and 879 use type_Obj 1 with window 6,
                                        // and 879 writes 153 instead of 2 to (94, 40).
                                        int direct = StepPhase_item.Direct;
                                        float level = StepPhase_item.Gen_L[0];
                                        float freq = StepPhase_item.Gen_F[0];
                                        long phaseTime_ms = StepPhase_item.Timer_ms;
                                        float gdHz = StepPhase_item.Met_GD_Hz;
                                        TStepPhase cur_StepPhase = new TStepPhase();
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        if (idxBase == 846 || idxBase == 840 || idxBase == 879)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            onValue = 222;
                                            offValue = 74;
                                            AddI2CToPhases(95, 40, 25, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(94, 40, idxBase == 879 ? 153 : 2, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 6, 74, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item, cur_StepPhase);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 64, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, idxWindow, 252, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 6, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item, cur_StepPhase);
                                        }
                                        StepPhase_item.type_Obj = typeObj;
                                        cur_StepPhase.type_Obj = typeObj;
                                        StepPhase_item.Gen_On = true;
                                        AddI2CToPhases(93, window, onValue, StepPhase_item);
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.bSync = false;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = -1;

                                        // The off phase copies the level, frequency, timer and
                                        // meter values saved before the setup, then gets the off
                                        // window value and a (16, 200, 0) command.
                                        cur_StepPhase.Gen_L[0] = level;
                                        cur_StepPhase.Gen_F[0] = freq;
                                        cur_StepPhase.Timer_ms = phaseTime_ms;
                                        cur_StepPhase.Met_Max_L = metMaxLevel;
                                        cur_StepPhase.Met_AFC_Hz = metAfcHz;
                                        cur_StepPhase.Met_GD_Hz = gdHz;
                                        cur_StepPhase.Gen_On = false;
                                        AddI2CToPhases(93, window, offValue, cur_StepPhase);
                                        AddI2CToPhases(16, 200, 0, cur_StepPhase);
                                        cur_StepPhase.bSync = false;
                                        cur_StepPhase.numPhase = 0;
                                        cur_StepPhase.NextPhase = -1;
                                        cur_StepPhase.bResetCodec = true;
                                        OrderPhaseTDA9_A_B(direct, Sig, StepPhase_item, cur_StepPhase);
                                    }
                                    break;
                                case 882:
                                case 885:
                                case 888:
                                case 891:
                                    {
                                        // Only 891 keeps the generator: it writes 196, window 206
                                        // and (16, 200, 1). 882, 885 and 888 write 192 and window
                                        // 0 and force Gen_On off. The same wait-then-measure split
                                        // as the 58 group follows, with a 60000 ms margin, so
                                        // Timer_s 20 gives a wait of 80000 ms and raises Timer_s
                                        // to 100.
                                        bool isToneOn = idxBase == 891;
                                        StepPhase_item.type_Obj = 2;
                                        AddI2CToPhases(94, 40, isToneOn ? 196 : 192, StepPhase_item);
                                        AddI2CToPhases(93, 3, 64, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, isToneOn ? 206 : 0, StepPhase_item);
                                        AddI2CToPhases(93, 6, 0, StepPhase_item);
                                        AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        if (isToneOn)
                                        {
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        }
                                        else
                                        {
                                            StepPhase_item.Gen_On = false;
                                        }
                                        bool genOn = StepPhase_item.Gen_On;
                                        float level = StepPhase_item.Gen_L[0];
                                        float freq = StepPhase_item.Gen_F[0];
                                        long phaseTime_ms = StepPhase_item.Timer_ms;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        long waitTime_ms = 86400000L;
                                        if (Sig.Timer_s < 86400L)
                                        {
                                            waitTime_ms = Sig.Timer_s * 1000L + 60000L;
                                        }
                                        StepPhase_item.Timer_ms = waitTime_ms;
                                        AddPhaseTimeToSignal(Sig, StepPhase_item);
                                        StepPhase_item.bSync = true;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.NextPhase = 1;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.Gen_L[0] = level;
                                        StepPhase_item.Gen_F[0] = freq;
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.type_Obj = 2;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        StepPhase_item.Gen_On = genOn;
                                        StepPhase_item.bSync = false;
                                        StepPhase_item.numPhase = Sig.StepPhase.Count;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.bResetCodec = true;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                    }
                                    break;
                                case 913:
                                case 916:
                                    {
                                        // Builds a long wait chain. Phase 0 and one (913) or three
                                        // (916) further wait phases each last the signal time plus
                                        // 300000 ms, capped at a day. A 5000 ms end phase then
                                        // closes the chain, which is numbered 0, 1, 2 or 0 to 4.
                                        // For 913 with Timer_s 10, the phases total 2 × 310000 +
                                        // 5000 = 625000 ms, so Timer_s becomes 625.
                                        bool isLong = idxBase == 916;
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(93, 3, 0, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, isLong ? 25 : 65, StepPhase_item);
                                        AddI2CToPhases(94, 40, isLong ? 96 : 0, StepPhase_item);
                                        AddI2CToPhases(93, 6, 64, StepPhase_item);
                                        AddI2CToPhases(93, 13, isLong ? 64 : 252, StepPhase_item);
                                        long waitTime_ms = 86400000L;
                                        if (Sig.Timer_s < 86400L)
                                        {
                                            waitTime_ms = Sig.Timer_s * 1000L + 300000L;
                                        }
                                        StepPhase_item.Timer_ms = waitTime_ms;
                                        StepPhase_item.bSync = true;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = 1;
                                        AddPhaseToSignal(Sig, StepPhase_item);

                                        int waitPhases = isLong ? 3 : 1;
                                        for (int ph = 1; ph <= waitPhases; ph++)
                                        {
                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.type_Obj = 1;
                                            StepPhase_item.Gen_On = false;
                                            StepPhase_item.bSync = true;
                                            StepPhase_item.numPhase = ph;
                                            StepPhase_item.NextPhase = ph + 1;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Timer_ms = waitTime_ms;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }

                                        StepPhase_item = new TStepPhase();
                                        StepPhase_item.type_Obj = 1;
                                        StepPhase_item.Gen_On = false;
                                        StepPhase_item.bSync = false;
                                        StepPhase_item.numPhase = waitPhases + 1;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.Timer_ms = 5000L;
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                        Sig.Timer_s = (long)Math.Ceiling((double)(GetPhasesTime_ms(Sig) / 1000f));
                                    }
                                    break;
                                case 818:
                                case 867:
                                    {
                                        // The base values are copied before CreateDTMF runs on the
                                        // base phase, so the second phase is built from the same
                                        // level, frequency, pulse, pause, symbol and delay inputs.
                                        // Each phase gets a 1500 ms silent GenParam entry in front
                                        // and 5000 ms more on its timer.
                                        int direct = StepPhase_item.Direct;
                                        float lowLevel_dBm = StepPhase_item.Gen_L[0];
                                        float highLevel_dBm = StepPhase_item.Gen_L[4];
                                        float[] freqs = new float[8];
                                        for (int n = 0; n < 8; n++)
                                        {
                                            freqs[n] = StepPhase_item.Gen_F[n];
                                        }
                                        int pause_ms = StepPhase_item.Gen_Pause_ms;
                                        int pulse_ms = StepPhase_item.Gen_Pulse_ms;
                                        string symbol = StepPhase_item.Gen_Symbol;
                                        int delay_ms = StepPhase_item.Gen_Delay_ms;
                                        CommonData.DTMF_Modem.CreateDTMF(StepPhase_item);
                                        StepPhase_item.GenParam.Insert(0, new TGenParam(0f, 0f, 0f, 0f, 1500));
                                        StepPhase_item.Timer_ms += 5000L;
                                        TStepPhase cur_StepPhase = new TStepPhase();
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        if (idxBase == 867)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            offValue = 74;
                                            onValue = 222;
                                            AddI2CToPhases(95, 40, 25, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(94, 40, 2, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 6, 74, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item, cur_StepPhase);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 3, 64, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, idxWindow, 252, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 6, 0, StepPhase_item, cur_StepPhase);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item, cur_StepPhase);
                                        }
                                        // As in the 800 group, the on phase gets the on window
                                        // value and (16, 200, 1) and sets bStopGenAfterSend. The
                                        // off phase also gets DTMF data from CreateDTMF but
                                        // switches the window off. 867 uses type_Obj 1 and window
                                        // 6.
                                        StepPhase_item.type_Obj = typeObj;
                                        cur_StepPhase.type_Obj = typeObj;
                                        StepPhase_item.Gen_On = true;
                                        AddI2CToPhases(93, window, onValue, StepPhase_item);
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        StepPhase_item.bSync = false;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.bStopGenAfterSend = true;

                                        // Gen_L[0] to [3] get the first saved level and [4] to [7]
                                        // the second, matching how ids 705 and 706 fill them.
                                        for (int n = 0; n < 4; n++)
                                        {
                                            cur_StepPhase.Gen_L[n] = lowLevel_dBm;
                                            cur_StepPhase.Gen_L[n + 4] = highLevel_dBm;
                                        }
                                        for (int n = 0; n < 8; n++)
                                        {
                                            cur_StepPhase.Gen_F[n] = freqs[n];
                                        }
                                        cur_StepPhase.Met_Max_L = metMaxLevel;
                                        cur_StepPhase.Gen_Pause_ms = pause_ms;
                                        cur_StepPhase.Gen_Pulse_ms = pulse_ms;
                                        cur_StepPhase.Gen_Symbol = symbol;
                                        cur_StepPhase.Gen_Delay_ms = delay_ms;
                                        CommonData.DTMF_Modem.CreateDTMF(cur_StepPhase);
                                        cur_StepPhase.GenParam.Insert(0, new TGenParam(0f, 0f, 0f, 0f, 1500));
                                        cur_StepPhase.Timer_ms += 5000L;
                                        cur_StepPhase.Gen_On = false;
                                        AddI2CToPhases(93, window, offValue, cur_StepPhase);
                                        AddI2CToPhases(16, 200, 0, cur_StepPhase);
                                        cur_StepPhase.bSync = false;
                                        cur_StepPhase.numPhase = 0;
                                        cur_StepPhase.NextPhase = -1;
                                        cur_StepPhase.bResetCodec = true;
                                        cur_StepPhase.bStopGenAfterSend = false;
                                        OrderPhaseTDA9_A_B(direct, Sig, StepPhase_item, cur_StepPhase);
                                    }
                                    break;
                                case 855:
                                    {
                                        ArrayList phasesA = new ArrayList();
                                        ArrayList phasesB = new ArrayList();
                                        // Group A is a 5000 ms start phase that exits with
                                        // CODE_FOR_EXIT_LEVEL, followed by a tone phase. Group B
                                        // is one silent phase lasting the tone time plus 5000 ms.
                                        // The tone time is raised so that it exceeds the start by
                                        // at least 5000 ms: 30000 stays and gives 35000 for the
                                        // silent phase, while 8000 becomes 10000 and gives 15000.
                                        int direct = StepPhase_item.Direct;
                                        float level = StepPhase_item.Gen_L[0];
                                        long phaseTime_ms = StepPhase_item.Timer_ms;
                                        long startTime_ms = 5000L;
                                        int typeObj = 1;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = 1;
                                        StepPhase_item.Timer_ms = startTime_ms;
                                        StepPhase_item.type_Obj = typeObj;
                                        StepPhase_item.Gen_On = true;
                                        AddI2CToPhases(95, 40, 24, StepPhase_item);
                                        AddI2CToPhases(94, 40, 2, StepPhase_item);
                                        StepPhase_item.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_LEVEL;
                                        AddI2CToPhases(93, 6, 222, StepPhase_item);
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);

                                        TStepPhase tonePhase = new TStepPhase();
                                        tonePhase.bResetCodec = true;
                                        tonePhase.Gen_On = true;
                                        tonePhase.numPhase = 1;
                                        tonePhase.NextPhase = -1;
                                        tonePhase.type_Obj = typeObj;
                                        tonePhase.Gen_L[0] = level;
                                        tonePhase.Met_Max_L = metMaxLevel;
                                        if (phaseTime_ms - startTime_ms < 5000L)
                                        {
                                            phaseTime_ms = startTime_ms + 5000L;
                                        }
                                        tonePhase.Timer_ms = phaseTime_ms;
                                        AddI2CToPhases(93, 6, 222, tonePhase);
                                        AddI2CToPhases(16, 200, 1, tonePhase);
                                        AddI2CToPhases(95, 40, 25, tonePhase);
                                        AddI2CToPhases(94, 40, 2, tonePhase);

                                        TStepPhase silentPhase = new TStepPhase();
                                        silentPhase.bResetCodec = true;
                                        silentPhase.Gen_On = false;
                                        silentPhase.numPhase = 0;
                                        silentPhase.NextPhase = -1;
                                        silentPhase.type_Obj = typeObj;
                                        silentPhase.Gen_L[0] = level;
                                        silentPhase.Met_Max_L = metMaxLevel;
                                        silentPhase.Timer_ms = phaseTime_ms + startTime_ms;
                                        AddI2CToPhases(93, 6, 252, silentPhase);
                                        AddI2CToPhases(16, 200, 0, silentPhase);
                                        AddI2CToPhases(95, 40, 25, silentPhase);
                                        AddI2CToPhases(94, 40, 2, silentPhase);

                                        // These three setup commands are shared by all three
                                        // phases and come after each phase's own commands.
                                        AddI2CToPhases(93, 3, 0, StepPhase_item, tonePhase, silentPhase);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item, tonePhase, silentPhase);
                                        AddI2CToPhases(93, 13, 64, StepPhase_item, tonePhase, silentPhase);
                                        phasesA.Add(StepPhase_item);
                                        phasesA.Add(tonePhase);
                                        phasesB.Add(silentPhase);
                                        OrderPhaseTDA9_A_B(direct, Sig, phasesA, phasesB);
                                    }
                                    break;
                                case 837:
                                    {
                                        // Plays a generator file. If Setting.Get_GenFileName
                                        // cannot resolve genFileId, the text in Setting.strMessage
                                        // is shown, bShowMessage is cleared, and the whole method
                                        // returns false.
                                        StepPhase_item.type_Obj = 2;
                                        AddI2CToPhases(94, 40, isAnswerDet ? 132 : 196, StepPhase_item);
                                        AddI2CToPhases(93, 3, 64, StepPhase_item);
                                        AddI2CToPhases(93, 6, 0, StepPhase_item);
                                        AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        StepPhase_item.Fs_Hz = 8000f;
                                        AddAdc8kHzCmds(StepPhase_item);
                                        // The file phases sample at 8000 Hz with M_ADC_sz 512 and
                                        // the matching 8 kHz ADC writes; only the final phase
                                        // switches to 12800 Hz.
                                        StepPhase_item.M_ADC_sz = 512;
                                        bool genOn = StepPhase_item.Gen_On;
                                        int fileLength = 0;
                                        string fileName = "";
                                        if (!Setting.Get_GenFileName(genFileId, ref fileName, ref fileLength))
                                        {
                                            ShowMessage(Setting.strMessage, Setting.strCapt);
                                            Setting.bShowMessage = false;
                                            return false;
                                        }
                                        int phaseNum = 0;
                                        // With the generator on, the phase holds a 2000 ms silent
                                        // lead, the DTMF sequence of Gen_Symbol and a 500 ms gap.
                                        // GenParam1 then holds another 500 ms gap and the
                                        // Gen_Symbol1 sequence. The tones are dtmfLevel minus 4.77
                                        // for the first four slots and minus 1.76 for the last
                                        // four, so the default -23 gives -27.77 and -24.76.
                                        if (genOn)
                                        {
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 206, StepPhase_item);
                                            StepPhase_item.bStopGenAfterSend = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Gen_Symbol = "121314151617181";
                                            StepPhase_item.Gen_Symbol1 = "232425262728292";
                                            SetDtmfTones(StepPhase_item, dtmfLevel - 4.77f, dtmfLevel - 1.76f);
                                            StepPhase_item.Timer_ms = 0L;
                                            StepPhase_item.GenParam.Clear();
                                            StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, 2000));
                                            StepPhase_item.Timer_ms += 2000L;
                                            CommonData.DTMF_Modem.CreateDTMF(StepPhase_item, StepPhase_item.Gen_Symbol, StepPhase_item.GenParam);
                                            StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, 500));
                                            StepPhase_item.Timer_ms += 500L;
                                            StepPhase_item.GenParam1 = new ArrayList();
                                            StepPhase_item.GenParam1.Add(new TGenParam(0f, 0f, 0f, 0f, 500));
                                            StepPhase_item.Timer_ms += 500L;
                                            CommonData.DTMF_Modem.CreateDTMF(StepPhase_item, StepPhase_item.Gen_Symbol1, StepPhase_item.GenParam1);
                                            StepPhase_item.numPhase = phaseNum;
                                            StepPhase_item.NextPhase = ++phaseNum;
                                            StepPhase_item.Gen_File = fileName;
                                            // Play time is 1000 × fileLength / Fs_Hz. The product
                                            // is taken in int before the float division. For
                                            // example, 80000 samples at 8000 Hz add 10000 ms, plus
                                            // a 2000 ms margin.
                                            StepPhase_item.Timer_ms += (int)(1000 * fileLength / StepPhase_item.Fs_Hz) + 2000;
                                            StepPhase_item.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_GEN_FILE;
                                            StepPhase_item.Met_AFC_Hz = metAfcHz;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_File_L_dBm = genFileLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            StepPhase_item.Fs_Hz = 8000f;
                                            // With the generator off, the phase only waits: file
                                            // time plus 1000, plus 15 × (pulse + pause) × 2, plus
                                            // 24000 ms. With 80000 samples and 50 ms pulse and
                                            // pause, that is 10000 + 1000 + 3000 + 24000 = 38000
                                            // ms.
                                            StepPhase_item.Timer_ms = (int)(1000 * fileLength / StepPhase_item.Fs_Hz) + 1000 + 15 * (CommonData.DTMF_Modem.Gen_Pulse_ms + CommonData.DTMF_Modem.Gen_Pause_ms) * 2 + 4000 + 20000;
                                            StepPhase_item.Gen_File = fileName;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.numPhase = phaseNum;
                                            StepPhase_item.NextPhase = ++phaseNum;
                                            StepPhase_item.Met_AFC_Hz = metAfcHz;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_File_L_dBm = genFileLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }

                                        // Every 837 signal ends with a 300000 ms wait without
                                        // codec reset and a 100 ms end phase. The end phase
                                        // switches the generator and window off and returns the
                                        // ADC to 12800 Hz with M_ADC_sz 4096. phaseNum numbers the
                                        // phases in order, so the chain runs 0, 1, 2.
                                        TStepPhase waitPhase = new TStepPhase();
                                        waitPhase.type_Obj = 2;
                                        waitPhase.Gen_On = false;
                                        waitPhase.Timer_ms = 300000L;
                                        waitPhase.Gen_File = fileName;
                                        waitPhase.Fs_Hz = 8000f;
                                        waitPhase.numPhase = phaseNum;
                                        waitPhase.NextPhase = ++phaseNum;
                                        waitPhase.Met_Max_L = metMaxLevel;
                                        waitPhase.M_ADC_sz = 512;
                                        waitPhase.bResetCodec = false;
                                        waitPhase.Met_AFC_Hz = metAfcHz;
                                        waitPhase.Gen_File_L_dBm = genFileLevel;
                                        AddPhaseToSignal(Sig, waitPhase);

                                        TStepPhase endPhase = new TStepPhase();
                                        endPhase.type_Obj = 2;
                                        endPhase.Gen_On = false;
                                        endPhase.bResetCodec = true;
                                        endPhase.Timer_ms = 100L;
                                        endPhase.Fs_Hz = 12800f;
                                        endPhase.Met_Max_L = metMaxLevel;
                                        endPhase.Met_AFC_Hz = metAfcHz;
                                        endPhase.Gen_File_L_dBm = genFileLevel;
                                        AddI2CToPhases(93, idxWindow, 252, endPhase);
                                        AddI2CToPhases(16, 200, 0, endPhase);
                                        AddAdc12k8HzCmds(endPhase);
                                        endPhase.numPhase = phaseNum;
                                        endPhase.NextPhase = -1;
                                        endPhase.M_ADC_sz = 4096;
                                        AddPhaseToSignal(Sig, endPhase);

                                        // Timer_s is only ever raised to cover all phases, never
                                        // lowered. It is rounded up after adding half a second, so
                                        // 312100 ms gives ceil(312.6) = 313.
                                        long totalTime_ms = GetPhasesTime_ms(Sig);
                                        if (Sig.Timer_s * 1000L < totalTime_ms)
                                        {
                                            Sig.Timer_s = (long)Math.Ceiling((double)(totalTime_ms / 1000f + 0.5f));
                                        }
                                    }
                                    break;
                                case 827:
                                case 876:
                                    {
                                        // Two groups of phases are passed with the Direct value to
                                        // OrderPhaseTDA9_A_B. Group A exits in turn with
                                        // CODE_FOR_EXIT_GEN_FILE and CODE_FOR_EXIT_WAIT_FILE and
                                        // then ends with a 100 ms phase. Group B exits with
                                        // CODE_FOR_EXIT_RECEIVE_FILE, CODE_FOR_EXIT_WAIT_ANSWER
                                        // and CODE_FOR_EXIT_SEND_ANSWER before its own end phase.
                                        // 876 uses type_Obj 1 with window 6, and 827 uses type 2
                                        // with idxWindow.
                                        ArrayList phasesA = new ArrayList();
                                        ArrayList phasesB = new ArrayList();
                                        int fileLength = 0;
                                        string fileName = "";
                                        // An unresolved file stops the whole build the same way as
                                        // in 837, before any phase of this signal is added.
                                        if (!Setting.Get_GenFileName(genFileId, ref fileName, ref fileLength))
                                        {
                                            ShowMessage(Setting.strMessage, Setting.strCapt);
                                            Setting.bShowMessage = false;
                                            return false;
                                        }
                                        int direct = StepPhase_item.Direct;
                                        bool isChannelB = idxBase == 876;
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        if (isChannelB)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            offValue = 74;
                                            onValue = 222;
                                        }
                                        StepPhase_item.type_Obj = typeObj;
                                        if (isChannelB)
                                        {
                                            AddI2CToPhases(95, 40, 25, StepPhase_item);
                                            AddI2CToPhases(94, 40, 2, StepPhase_item);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, StepPhase_item);
                                            AddI2CToPhases(93, 3, 64, StepPhase_item);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        }
                                        StepPhase_item.Fs_Hz = 8000f;
                                        StepPhase_item.M_ADC_sz = 512;
                                        AddAdc8kHzCmds(StepPhase_item);
                                        StepPhase_item.bStopGenAfterSend = true;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.Gen_On = true;
                                        StepPhase_item.bOverloading = false;
                                        AddI2CToPhases(93, window, onValue, StepPhase_item);
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        StepPhase_item.Gen_Symbol = "121314151617181";
                                        StepPhase_item.Gen_Symbol1 = "232425262728292";
                                        // These are the same tone levels as in 837: dtmfLevel
                                        // minus 4.77 for the first four slots and minus 1.76 for
                                        // the last four. answerPhaseB reuses them.
                                        float lowLevel_dBm = dtmfLevel - 4.77f;
                                        float highLevel_dBm = dtmfLevel - 1.76f;
                                        SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                        StepPhase_item.Timer_ms = 0L;
                                        StepPhase_item.GenParam.Clear();
                                        StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, 2000));
                                        StepPhase_item.Timer_ms += 2000L;
                                        CommonData.DTMF_Modem.CreateDTMF(StepPhase_item, StepPhase_item.Gen_Symbol, StepPhase_item.GenParam);
                                        StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, 500));
                                        StepPhase_item.Timer_ms += 500L;
                                        StepPhase_item.GenParam1 = new ArrayList();
                                        StepPhase_item.GenParam1.Add(new TGenParam(0f, 0f, 0f, 0f, 500));
                                        StepPhase_item.Timer_ms += 500L;
                                        CommonData.DTMF_Modem.CreateDTMF(StepPhase_item, StepPhase_item.Gen_Symbol1, StepPhase_item.GenParam1);
                                        StepPhase_item.Gen_File = fileName;
                                        // The fixed additions of 2000 + 500 + 500 + 10000 ms come
                                        // on top of the file's play time, so 80000 samples at 8000
                                        // Hz add 10000 ms to them.
                                        StepPhase_item.Timer_ms += (int)(1000 * fileLength / StepPhase_item.Fs_Hz) + 10000;
                                        StepPhase_item.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_GEN_FILE;
                                        StepPhase_item.Met_AFC_Hz = metAfcHz;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        StepPhase_item.Gen_File_L_dBm = genFileLevel;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = 1;

                                        TStepPhase waitPhaseA = new TStepPhase();
                                        waitPhaseA.type_Obj = typeObj;
                                        waitPhaseA.Gen_On = false;
                                        waitPhaseA.Timer_ms = 300000L;
                                        waitPhaseA.Gen_File = fileName;
                                        waitPhaseA.Fs_Hz = 8000f;
                                        waitPhaseA.M_ADC_sz = 512;
                                        waitPhaseA.numPhase = 1;
                                        waitPhaseA.NextPhase = 2;
                                        waitPhaseA.Met_Max_L = metMaxLevel;
                                        waitPhaseA.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_WAIT_FILE;
                                        waitPhaseA.bResetCodec = true;
                                        waitPhaseA.Met_AFC_Hz = metAfcHz;
                                        waitPhaseA.Gen_File_L_dBm = genFileLevel;

                                        TStepPhase endPhaseA = new TStepPhase();
                                        endPhaseA.type_Obj = typeObj;
                                        endPhaseA.Gen_On = false;
                                        AddI2CToPhases(93, window, offValue, endPhaseA);
                                        AddI2CToPhases(16, 200, 0, endPhaseA);
                                        endPhaseA.bResetCodec = true;
                                        endPhaseA.Timer_ms = 100L;
                                        endPhaseA.Fs_Hz = 12800f;
                                        endPhaseA.M_ADC_sz = 4096;
                                        endPhaseA.Met_Max_L = metMaxLevel;
                                        endPhaseA.Met_AFC_Hz = metAfcHz;
                                        endPhaseA.Gen_File_L_dBm = genFileLevel;
                                        AddI2CToPhases(93, window, offValue, endPhaseA);
                                        AddI2CToPhases(16, 200, 0, endPhaseA);
                                        endPhaseA.Gen_File = fileName;
                                        AddAdc12k8HzCmds(endPhaseA);
                                        endPhaseA.numPhase = 2;
                                        endPhaseA.NextPhase = -1;

                                        // receivePhaseB is the first phase of group B, so it gets
                                        // its own copy of the channel setup commands.
                                        TStepPhase receivePhaseB = new TStepPhase();
                                        receivePhaseB.type_Obj = typeObj;
                                        if (isChannelB)
                                        {
                                            AddI2CToPhases(95, 40, 25, receivePhaseB);
                                            AddI2CToPhases(94, 40, 2, receivePhaseB);
                                            AddI2CToPhases(93, 3, 0, receivePhaseB);
                                            AddI2CToPhases(93, 13, 64, receivePhaseB);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, receivePhaseB);
                                            AddI2CToPhases(93, 3, 64, receivePhaseB);
                                            AddI2CToPhases(93, 13, 0, receivePhaseB);
                                        }
                                        receivePhaseB.Fs_Hz = 8000f;
                                        receivePhaseB.M_ADC_sz = 512;
                                        AddAdc8kHzCmds(receivePhaseB);
                                        // The receive phase waits for the file time plus (500 + 15
                                        // × (pause + pulse)) × 2 plus 24000 ms. With 80000 samples
                                        // and 50 ms pulse and pause, that is 10000 + 4000 + 24000
                                        // = 38000 ms.
                                        receivePhaseB.Timer_ms = (int)(1000 * fileLength / receivePhaseB.Fs_Hz) + (500 + 15 * (CommonData.DTMF_Modem.Gen_Pause_ms + CommonData.DTMF_Modem.Gen_Pulse_ms)) * 2 + 4000 + 20000;
                                        receivePhaseB.Gen_File = fileName;
                                        receivePhaseB.bResetCodec = true;
                                        receivePhaseB.numPhase = 0;
                                        receivePhaseB.NextPhase = 1;
                                        receivePhaseB.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_RECEIVE_FILE;
                                        receivePhaseB.Met_Max_L = metMaxLevel;
                                        receivePhaseB.Met_AFC_Hz = metAfcHz;
                                        receivePhaseB.Gen_File_L_dBm = genFileLevel;
                                        AddI2CToPhases(93, window, offValue, receivePhaseB);
                                        AddI2CToPhases(16, 200, 0, receivePhaseB);

                                        TStepPhase waitPhaseB = new TStepPhase();
                                        waitPhaseB.type_Obj = typeObj;
                                        waitPhaseB.Gen_On = false;
                                        waitPhaseB.bResetCodec = false;
                                        // waitPhaseB waits up to 300000 ms without codec reset
                                        // before the answer phase.
                                        waitPhaseB.Timer_ms = 300000L;
                                        waitPhaseB.Gen_File = fileName;
                                        waitPhaseB.Fs_Hz = 8000f;
                                        waitPhaseB.M_ADC_sz = 512;
                                        waitPhaseB.numPhase = 1;
                                        waitPhaseB.NextPhase = 2;
                                        waitPhaseB.Met_Max_L = metMaxLevel;
                                        waitPhaseB.Met_AFC_Hz = metAfcHz;
                                        waitPhaseB.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_WAIT_ANSWER;
                                        waitPhaseB.Gen_File_L_dBm = genFileLevel;

                                        // answerPhaseB turns the generator on, sends a fixed
                                        // symbol string with the group A tone levels, and stops
                                        // the generator after sending. It is numbered 2 and leads
                                        // to end phase 3.
                                        TStepPhase answerPhaseB = new TStepPhase();
                                        answerPhaseB.type_Obj = typeObj;
                                        answerPhaseB.Gen_On = true;
                                        AddI2CToPhases(93, window, onValue, answerPhaseB);
                                        AddI2CToPhases(16, 200, 1, answerPhaseB);
                                        answerPhaseB.Fs_Hz = 8000f;
                                        answerPhaseB.M_ADC_sz = 512;
                                        answerPhaseB.bStopGenAfterSend = true;
                                        answerPhaseB.bResetCodec = true;
                                        answerPhaseB.Gen_Symbol = "232425262728292";
                                        SetDtmfTones(answerPhaseB, lowLevel_dBm, highLevel_dBm);
                                        CommonData.DTMF_Modem.CreateDTMF(answerPhaseB);
                                        answerPhaseB.CodeForExit = CommonData.Constants.CODE_FOR_EXIT.CODE_FOR_EXIT_SEND_ANSWER;
                                        answerPhaseB.Met_Max_L = metMaxLevel;
                                        answerPhaseB.Met_AFC_Hz = metAfcHz;
                                        answerPhaseB.Gen_File_L_dBm = genFileLevel;
                                        answerPhaseB.numPhase = 2;
                                        answerPhaseB.NextPhase = 3;

                                        TStepPhase endPhaseB = new TStepPhase();
                                        endPhaseB.type_Obj = typeObj;
                                        endPhaseB.Gen_On = false;
                                        endPhaseB.bResetCodec = true;
                                        endPhaseB.Timer_ms = 100L;
                                        endPhaseB.Fs_Hz = 12800f;
                                        endPhaseB.M_ADC_sz = 4096;
                                        endPhaseB.Met_Max_L = metMaxLevel;
                                        endPhaseB.Met_AFC_Hz = metAfcHz;
                                        endPhaseB.Gen_File_L_dBm = genFileLevel;
                                        AddI2CToPhases(93, window, offValue, endPhaseB);
                                        AddI2CToPhases(16, 200, 0, endPhaseB);
                                        AddAdc12k8HzCmds(endPhaseB);
                                        endPhaseB.numPhase = 3;
                                        endPhaseB.NextPhase = -1;

                                        phasesA.Add(StepPhase_item);
                                        phasesA.Add(waitPhaseA);
                                        phasesA.Add(endPhaseA);
                                        phasesB.Add(receivePhaseB);
                                        phasesB.Add(waitPhaseB);
                                        phasesB.Add(answerPhaseB);
                                        phasesB.Add(endPhaseB);
                                        OrderPhaseTDA9_A_B(direct, Sig, phasesA, phasesB);
                                    }
                                    break;
                                case 933:
                                    {
                                        // A single listening phase: metMaxLevel forced to 0, a
                                        // timer equal to the signal time with a 2000 ms floor, and
                                        // the 8 kHz ADC writes with M_ADC_sz 1024 after the
                                        // register setup.
                                        metMaxLevel = 0;
                                        long phaseTime_ms = Sig.Timer_s * 1000L;
                                        if (phaseTime_ms < 2000L)
                                        {
                                            phaseTime_ms = 2000L;
                                        }
                                        StepPhase_item.type_Obj = 1;
                                        AddI2CToPhases(94, 40, 0, StepPhase_item);
                                        AddI2CToPhases(95, 40, 65, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = -1;
                                        StepPhase_item.Met_Max_L = metMaxLevel;
                                        StepPhase_item.bResetCodec = true;
                                        AddI2CToPhases(93, 3, 0, StepPhase_item);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                        AddI2CToPhases(93, 6, 64, StepPhase_item);
                                        AddI2CToPhases(93, 13, 252, StepPhase_item);
                                        StepPhase_item.Fs_Hz = 8000f;
                                        StepPhase_item.M_ADC_sz = 1024;
                                        AddAdc8kHzCmds(StepPhase_item);
                                        AddPhaseToSignal(Sig, StepPhase_item);
                                        Hook_On_Phase(Sig);
                                    }
                                    break;
                                case 809:
                                case 812:
                                case 815:
                                case 843:
                                case 861:
                                case 864:
                                    {
                                        // Level stepping on two alternative lists for
                                        // OrderPhaseTDA9_A_B. For each level, one off step goes to
                                        // phasesOff and one on step to phasesOn, with the same
                                        // level, frequency and time. The parsed base phase is
                                        // replaced and not kept.
                                        ArrayList phasesOn = new ArrayList();
                                        ArrayList phasesOff = new ArrayList();
                                        ArrayList levels = null, times = null;
                                        int count;
                                        if (Sig.Gen_Levels_dBm != "")
                                        {
                                            Setting.GetArraysValFromStr(Sig.Gen_Levels_dBm, ref levels, ref times);
                                            count = levels.Count;
                                        }
                                        else
                                        {
                                            levels = new ArrayList();
                                            times = new ArrayList();
                                            levels.Add(StepPhase_item.Gen_L[0]);
                                            times.Add(StepPhase_item.Timer_ms / 1000f);
                                            count = 1;
                                        }
                                        int direct = StepPhase_item.Direct;
                                        float freq = StepPhase_item.Gen_F[0];
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        ArrayList setupCmds = new ArrayList();
                                        // 843, 861 and 864 use type_Obj 1 with window 6 and also
                                        // clear (93, 9) and (93, 16). The other ids use type 2
                                        // with idxWindow.
                                        if (idxBase == 843 || idxBase == 861 || idxBase == 864)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            offValue = 74;
                                            onValue = 222;
                                            setupCmds.Add(new TI2C_Cmd(95, 40, 25));
                                            setupCmds.Add(new TI2C_Cmd(94, 40, 2));
                                            setupCmds.Add(new TI2C_Cmd(93, 3, 0));
                                            setupCmds.Add(new TI2C_Cmd(93, idxWindow, 0));
                                            setupCmds.Add(new TI2C_Cmd(93, 6, 74));
                                            setupCmds.Add(new TI2C_Cmd(93, 13, 64));
                                            setupCmds.Add(new TI2C_Cmd(93, 9, 0));
                                            setupCmds.Add(new TI2C_Cmd(93, 16, 0));
                                        }
                                        else
                                        {
                                            setupCmds.Add(new TI2C_Cmd(94, 40, 196));
                                            setupCmds.Add(new TI2C_Cmd(93, 3, 64));
                                            setupCmds.Add(new TI2C_Cmd(93, idxWindow, 252));
                                            setupCmds.Add(new TI2C_Cmd(93, 6, 0));
                                            setupCmds.Add(new TI2C_Cmd(93, 13, 0));
                                        }
                                        for (int idx = 0; idx < count; idx++)
                                        {
                                            StepPhase_item = new TStepPhase();
                                            // Only the first step of each list gets the setup
                                            // commands. AddRange copies the references, so both
                                            // first steps share the same TI2C_Cmd objects.
                                            if (idx == 0)
                                            {
                                                StepPhase_item.I2C_Cmd.AddRange(setupCmds);
                                            }
                                            StepPhase_item.Gen_L[0] = Convert.ToSingle(levels[idx], Setting.cultureRus);
                                            StepPhase_item.Gen_F[0] = freq;
                                            StepPhase_item.Timer_ms = Convert.ToInt32(times[idx], Setting.cultureRus) * 1000;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_On = false;
                                            StepPhase_item.bSync = false;
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            AddI2CToPhases(93, window, offValue, StepPhase_item);
                                            StepPhase_item.type_Obj = typeObj;
                                            // Off steps are numbered 0, 1, 2 and so on by the size
                                            // of phasesOff before each add, and each points at the
                                            // next number.
                                            StepPhase_item.numPhase = phasesOff.Count;
                                            StepPhase_item.NextPhase = phasesOff.Count + 1;
                                            StepPhase_item.bResetCodec = true;
                                            phasesOff.Add(StepPhase_item);
                                        }
                                        for (int idx = 0; idx < count; idx++)
                                        {
                                            StepPhase_item = new TStepPhase();
                                            if (idx == 0)
                                            {
                                                StepPhase_item.I2C_Cmd.AddRange(setupCmds);
                                            }
                                            StepPhase_item.Gen_L[0] = Convert.ToSingle(levels[idx], Setting.cultureRus);
                                            StepPhase_item.Gen_F[0] = freq;
                                            StepPhase_item.Timer_ms = Convert.ToInt32(times[idx], Setting.cultureRus) * 1000;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_On = true;
                                            StepPhase_item.bSync = false;
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, window, onValue, StepPhase_item);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = Sig.StepPhase.Count;
                                            StepPhase_item.NextPhase = Sig.StepPhase.Count + 1;
                                            StepPhase_item.bResetCodec = true;
                                            phasesOn.Add(StepPhase_item);
                                        }
                                        OrderPhaseTDA9_A_B(direct, Sig, phasesOn, phasesOff);
                                    }
                                    break;
                                case 849:
                                case 852:
                                    {
                                        // Two alternative type 1 phases with window 6, each
                                        // carrying the same pulse-then-pause GenParam pattern as
                                        // 296. The chart maxima are set from the pulse and pause
                                        // lengths before the phases go to OrderPhaseTDA9_A_B.
                                        int direct = StepPhase_item.Direct;
                                        float level = StepPhase_item.Gen_L[0];
                                        float freq = StepPhase_item.Gen_F[0];
                                        int pause_ms = StepPhase_item.Gen_Pause_ms;
                                        int pulse_ms = StepPhase_item.Gen_Pulse_ms;
                                        long phaseTime_ms = StepPhase_item.Timer_ms;
                                        TStepPhase cur_StepPhase = new TStepPhase();
                                        int typeObj = 1;
                                        int window = 6;
                                        int offValue = 74;
                                        int onValue = 222;
                                        AddI2CToPhases(95, 40, 25, StepPhase_item, cur_StepPhase);
                                        AddI2CToPhases(94, 40, 2, StepPhase_item, cur_StepPhase);
                                        AddI2CToPhases(93, 3, 0, StepPhase_item, cur_StepPhase);
                                        AddI2CToPhases(93, idxWindow, 0, StepPhase_item, cur_StepPhase);
                                        AddI2CToPhases(93, 6, 74, StepPhase_item, cur_StepPhase);
                                        AddI2CToPhases(93, 13, 64, StepPhase_item, cur_StepPhase);
                                        StepPhase_item.GenParam.Add(new TGenParam(level, freq, 0f, 0f, pulse_ms));
                                        StepPhase_item.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, pause_ms));
                                        cur_StepPhase.GenParam.Add(new TGenParam(level, freq, 0f, 0f, pulse_ms));
                                        cur_StepPhase.GenParam.Add(new TGenParam(0f, 0f, 0f, 0f, pause_ms));
                                        StepPhase_item.type_Obj = typeObj;
                                        cur_StepPhase.type_Obj = typeObj;
                                        UpdateChartMaxValue(Sig, 0f, pause_ms, "Echo_Rate_dB");
                                        UpdateChartMaxValue(Sig, -1 * pulse_ms, pause_ms, "Echo_dB");
                                        StepPhase_item.Gen_On = true;
                                        AddI2CToPhases(93, window, onValue, StepPhase_item);
                                        AddI2CToPhases(16, 200, 1, StepPhase_item);
                                        StepPhase_item.Timer_ms = phaseTime_ms;
                                        StepPhase_item.bSync = false;
                                        StepPhase_item.bResetCodec = true;
                                        StepPhase_item.numPhase = 0;
                                        StepPhase_item.NextPhase = -1;

                                        cur_StepPhase.Gen_L[0] = level;
                                        cur_StepPhase.Gen_F[0] = freq;
                                        cur_StepPhase.Gen_Pause_ms = pause_ms;
                                        cur_StepPhase.Gen_Pulse_ms = pulse_ms;
                                        cur_StepPhase.Timer_ms = phaseTime_ms;
                                        cur_StepPhase.Met_Max_L = metMaxLevel;
                                        cur_StepPhase.Gen_On = false;
                                        AddI2CToPhases(93, window, offValue, cur_StepPhase);
                                        AddI2CToPhases(16, 200, 0, cur_StepPhase);
                                        cur_StepPhase.bSync = false;
                                        cur_StepPhase.numPhase = 0;
                                        cur_StepPhase.NextPhase = -1;
                                        cur_StepPhase.bResetCodec = true;
                                        OrderPhaseTDA9_A_B(direct, Sig, StepPhase_item, cur_StepPhase);
                                    }
                                    break;
                                case 821:
                                case 870:
                                    {
                                        float lowLevel_dBm = StepPhase_item.Gen_L[0];
                                        float highLevel_dBm = StepPhase_item.Gen_L[4];
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        if (idxBase == 870)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            offValue = 74;
                                            onValue = 222;
                                            AddI2CToPhases(95, 40, 25, StepPhase_item);
                                            AddI2CToPhases(94, 40, 2, StepPhase_item);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                            AddI2CToPhases(93, 6, 74, StepPhase_item);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, StepPhase_item);
                                            AddI2CToPhases(93, 3, 64, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                            AddI2CToPhases(93, 6, 0, StepPhase_item);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        }
                                        // Without passive start, GetMsgDTMF fills type 0 messages.
                                        // A first phase sends the last of them and jumps past the
                                        // symbol phases to the wait phase. Each message then gets
                                        // its own symbol phase, and a 20000 ms wait phase points
                                        // back to 0. With two messages and no earlier phases, the
                                        // numbers are 0 (next 3), 1, 2, and wait 3 (prev 1, next
                                        // 0).
                                        ArrayList dtmfMessages = new ArrayList();
                                        if (!Setting.bPassiveStart)
                                        {
                                            GetMsgDTMF(dtmfMessages, 0, typeObj);
                                            int prevPhase = 1;
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.Gen_On = true;
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, window, onValue, StepPhase_item);
                                            StepPhase_item.Gen_Symbol = dtmfMessages[dtmfMessages.Count - 1].ToString();
                                            SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                            CommonData.DTMF_Modem.CreateDTMF(StepPhase_item);
                                            StepPhase_item.Timer_ms += 500L;
                                            StepPhase_item.numPhase = Sig.StepPhase.Count;
                                            StepPhase_item.NextPhase = dtmfMessages.Count + 1;
                                            StepPhase_item.bStopGenAfterSend = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                            AddPhaseTimeToSignal(Sig, StepPhase_item);
                                            foreach (object message in dtmfMessages)
                                            {
                                                AddDtmfSymbolPhase(Sig, typeObj, window, onValue, message.ToString(), lowLevel_dBm, highLevel_dBm, metMaxLevel);
                                            }
                                            AddDtmfWaitPhase(Sig, typeObj, window, offValue, prevPhase, 0, true, metMaxLevel);

                                            // Message types 9, 11 and 13 each add a block only
                                            // when GetMsgDTMF returns messages. A block is its
                                            // symbol phases plus a wait phase whose PrevPhase is
                                            // the block's first number. For type 13 the wait
                                            // points back to the block's last symbol phase; for 9
                                            // and 11 it ends with -1. A final wait phase with
                                            // PrevPhase 0 closes the signal.
                                            foreach (int messageType in new int[] { 9, 11, 13 })
                                            {
                                                dtmfMessages.Clear();
                                                GetMsgDTMF(dtmfMessages, messageType, typeObj);
                                                if (dtmfMessages.Count > 0)
                                                {
                                                    prevPhase = Sig.StepPhase.Count;
                                                    foreach (object message in dtmfMessages)
                                                    {
                                                        AddDtmfSymbolPhase(Sig, typeObj, window, onValue, message.ToString(), lowLevel_dBm, highLevel_dBm, metMaxLevel);
                                                    }
                                                    int nextPhase = (messageType == 13) ? Sig.StepPhase.Count - 1 : -1;
                                                    AddDtmfWaitPhase(Sig, typeObj, window, offValue, prevPhase, nextPhase, false, metMaxLevel);
                                                }
                                            }
                                            AddDtmfWaitPhase(Sig, typeObj, window, offValue, 0, -1, true, metMaxLevel);
                                        }
                                        else
                                        {
                                            // With passive start, the address values are rebuilt
                                            // by Get_curAddress and a fixed loop of four phases is
                                            // used. Phase 0 is silent, and phase 1 turns the
                                            // generator on with an empty symbol and returns to 0.
                                            // A 20000 ms silent phase, numbered by the phase
                                            // count, also returns to 0, and phase 3 sends a fixed
                                            // symbol string and ends the chain.
                                            CommonData.DTMF_Modem.cur_AddressValues.Clear();
                                            Get_curAddress(typeObj);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = 0;
                                            StepPhase_item.NextPhase = -1;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Gen_On = false;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddI2CToPhases(93, window, offValue, StepPhase_item);
                                            AddPhaseToSignal(Sig, StepPhase_item);

                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_On = true;
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, window, onValue, StepPhase_item);
                                            StepPhase_item.Gen_Symbol = "";
                                            SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = 1;
                                            StepPhase_item.NextPhase = 0;
                                            StepPhase_item.bStopGenAfterSend = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);

                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_On = false;
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            AddI2CToPhases(93, window, offValue, StepPhase_item);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = Sig.StepPhase.Count;
                                            StepPhase_item.NextPhase = 0;
                                            StepPhase_item.bStopGenAfterSend = false;
                                            StepPhase_item.Timer_ms = 20000L;
                                            StepPhase_item.bResetCodec = false;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);

                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_On = true;
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, window, onValue, StepPhase_item);
                                            StepPhase_item.Gen_Symbol = "232425262728292";
                                            SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                            CommonData.DTMF_Modem.CreateDTMF(StepPhase_item);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = 3;
                                            StepPhase_item.NextPhase = -1;
                                            StepPhase_item.bStopGenAfterSend = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }
                                        Hook_On_Phase(Sig);
                                    }
                                    break;
                                case 824:
                                case 873:
                                    {
                                        float lowLevel_dBm = StepPhase_item.Gen_L[0];
                                        float highLevel_dBm = StepPhase_item.Gen_L[4];
                                        int typeObj = 2;
                                        int window = idxWindow;
                                        int offValue = 252;
                                        int onValue = 206;
                                        if (idxBase == 873)
                                        {
                                            typeObj = 1;
                                            window = 6;
                                            offValue = 74;
                                            onValue = 222;
                                            AddI2CToPhases(95, 40, 25, StepPhase_item);
                                            AddI2CToPhases(94, 40, 2, StepPhase_item);
                                            AddI2CToPhases(93, 3, 0, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 0, StepPhase_item);
                                            AddI2CToPhases(93, 6, 74, StepPhase_item);
                                            AddI2CToPhases(93, 13, 64, StepPhase_item);
                                        }
                                        else
                                        {
                                            AddI2CToPhases(94, 40, 196, StepPhase_item);
                                            AddI2CToPhases(93, 3, 64, StepPhase_item);
                                            AddI2CToPhases(93, idxWindow, 252, StepPhase_item);
                                            AddI2CToPhases(93, 6, 0, StepPhase_item);
                                            AddI2CToPhases(93, 13, 0, StepPhase_item);
                                        }
                                        ArrayList dtmfMessages = new ArrayList();
                                        // With passive start: a 60000 ms silent phase 0 leading to
                                        // 1, one symbol phase per type 16 message, and a wait
                                        // phase that ends the chain without codec reset. Without
                                        // passive start: a silent phase 0 and an on phase 1 with
                                        // an empty symbol that returns to 0. Unlike 821 and 870,
                                        // no Hook_On_Phase follows.
                                        if (Setting.bPassiveStart)
                                        {
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.Timer_ms = 60000L;
                                            StepPhase_item.numPhase = 0;
                                            StepPhase_item.NextPhase = 1;
                                            StepPhase_item.Gen_On = false;
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            AddI2CToPhases(93, window, offValue, StepPhase_item);
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.bStopGenAfterSend = false;
                                            StepPhase_item.bResetCodec = true;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                            GetMsgDTMF(dtmfMessages, 16, typeObj);
                                            int prevPhase = Sig.StepPhase.Count;
                                            foreach (object message in dtmfMessages)
                                            {
                                                AddDtmfSymbolPhase(Sig, typeObj, window, onValue, message.ToString(), lowLevel_dBm, highLevel_dBm, metMaxLevel);
                                            }
                                            AddDtmfWaitPhase(Sig, typeObj, window, offValue, prevPhase, -1, false, metMaxLevel);
                                        }
                                        else
                                        {
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = 0;
                                            StepPhase_item.NextPhase = -1;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            StepPhase_item.Gen_On = false;
                                            AddI2CToPhases(16, 200, 0, StepPhase_item);
                                            AddI2CToPhases(93, window, offValue, StepPhase_item);
                                            AddPhaseToSignal(Sig, StepPhase_item);

                                            StepPhase_item = new TStepPhase();
                                            StepPhase_item.Gen_On = true;
                                            AddI2CToPhases(16, 200, 1, StepPhase_item);
                                            AddI2CToPhases(93, window, onValue, StepPhase_item);
                                            StepPhase_item.Gen_Symbol = "";
                                            SetDtmfTones(StepPhase_item, lowLevel_dBm, highLevel_dBm);
                                            StepPhase_item.type_Obj = typeObj;
                                            StepPhase_item.numPhase = 1;
                                            StepPhase_item.NextPhase = 0;
                                            StepPhase_item.bStopGenAfterSend = true;
                                            StepPhase_item.bResetCodec = true;
                                            StepPhase_item.Met_Max_L = metMaxLevel;
                                            AddPhaseToSignal(Sig, StepPhase_item);
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                }
                // The Signal is appended even when its children produced no phases, so
                // SignalsRunning holds one entry for each id that was processed.
                Setting.SignalsRunning.Add(Sig);
            }

            return true;
        }

        /// <summary>
        /// Creates one TI2C_Cmd and appends that same object to each given phase, so a later change
        /// to it shows in all of them. With no phases nothing is added. Commands are appended, so
        /// each phase keeps them in call order.
        /// </summary>
        private static void AddI2CToPhases(int register, int address, int value, params TStepPhase[] phases)
        {
            TI2C_Cmd i2c_cmd = new TI2C_Cmd(register, address, value);
            foreach (TStepPhase phase in phases)
            {
                phase.I2C_Cmd.Add(i2c_cmd);
            }
        }

        /// <summary>
        /// Six fixed writes to register 42: address 5 gets 0 first and 1 last, with addresses 1 to
        /// 4 written in between. Callers pair it with Fs_Hz 8000.
        /// </summary>
        private static void AddAdc8kHzCmds(TStepPhase phase)
        {
            AddI2CToPhases(42, 5, 0, phase);
            AddI2CToPhases(42, 1, 205, phase);
            AddI2CToPhases(42, 2, 204, phase);
            AddI2CToPhases(42, 3, 204, phase);
            AddI2CToPhases(42, 4, 0, phase);
            AddI2CToPhases(42, 5, 1, phase);
        }

        /// <summary>
        /// Uses the same six-write frame as the 8 kHz setup, with other values for addresses 1 to
        /// 4. The file end phases pair it with Fs_Hz 12800 and M_ADC_sz 4096.
        /// </summary>
        private static void AddAdc12k8HzCmds(TStepPhase phase)
        {
            AddI2CToPhases(42, 5, 0, phase);
            AddI2CToPhases(42, 1, 20, phase);
            AddI2CToPhases(42, 2, 174, phase);
            AddI2CToPhases(42, 3, 71, phase);
            AddI2CToPhases(42, 4, 1, phase);
            AddI2CToPhases(42, 5, 1, phase);
        }

        /// <summary>
        /// Loads the eight standard DTMF frequencies, four of the low group and four of the high
        /// group, into Gen_F. The low group gets lowLevel_dBm and the high group gets
        /// highLevel_dBm. Pulse and pause lengths are copied as values from DTMF_Modem at the time
        /// of the call, so later changes there do not reach this phase.
        /// </summary>
        private static void SetDtmfTones(TStepPhase phase, float lowLevel_dBm, float highLevel_dBm)
        {
            float[] frequencies = { 697f, 770f, 852f, 941f, 1209f, 1336f, 1477f, 1633f };
            phase.Gen_Pulse_ms = CommonData.DTMF_Modem.Gen_Pulse_ms;
            phase.Gen_Pause_ms = CommonData.DTMF_Modem.Gen_Pause_ms;
            for (int n = 0; n < 8; n++)
            {
                phase.Gen_F[n] = frequencies[n];
                phase.Gen_L[n] = (n < 4) ? lowLevel_dBm : highLevel_dBm;
            }
        }

        /// <summary>
        /// Appends the phase and records its link as OrderPhase[numPhase] = NextPhase. numPhase
        /// must be set before the call and be a valid OrderPhase index. A phase appended with a
        /// number already in use overwrites that slot.
        /// </summary>
        private static void AddPhaseToSignal(Signal sig, TStepPhase phase)
        {
            sig.StepPhase.Add(phase);
            sig.OrderPhase[phase.numPhase] = phase.NextPhase;
        }

        /// <summary>
        /// Adds the phase time to Sig.Timer_s, rounded up to whole seconds: 2500 ms adds 3, 20000
        /// ms adds 20, and 1 ms adds 1.
        /// </summary>
        private static void AddPhaseTimeToSignal(Signal sig, TStepPhase phase)
        {
            sig.Timer_s += (long)Math.Ceiling((double)(phase.Timer_ms / 1000f));
        }

        /// <summary>
        /// Sums Timer_ms over every phase the signal holds, including phases added by earlier
        /// phase-definition children of the same signal; an empty signal gives 0.
        /// </summary>
        private static long GetPhasesTime_ms(Signal sig)
        {
            long total_ms = 0L;
            for (int n = 0; n < sig.StepPhase.Count; n++)
            {
                total_ms += ((TStepPhase)sig.StepPhase[n]).Timer_ms;
            }
            return total_ms;
        }

        /// <summary>
        /// Appends an on phase that sends one symbol string with the given tone levels. It is
        /// numbered by the current phase count and points at the next number, so successive calls
        /// chain. 500 ms are added after CreateDTMF, and the phase time is also added to
        /// Sig.Timer_s.
        /// </summary>
        private static void AddDtmfSymbolPhase(Signal sig, int typeObj, int window, int onValue, string symbol,
                                               float lowLevel_dBm, float highLevel_dBm, int maxLevel)
        {
            TStepPhase phase = new TStepPhase();
            phase.type_Obj = typeObj;
            phase.Gen_On = true;
            AddI2CToPhases(16, 200, 1, phase);
            AddI2CToPhases(93, window, onValue, phase);
            phase.Gen_Symbol = symbol;
            SetDtmfTones(phase, lowLevel_dBm, highLevel_dBm);
            CommonData.DTMF_Modem.CreateDTMF(phase);
            phase.Timer_ms += 500L;
            phase.numPhase = sig.StepPhase.Count;
            phase.NextPhase = phase.numPhase + 1;
            phase.bStopGenAfterSend = true;
            phase.bResetCodec = true;
            phase.Met_Max_L = maxLevel;
            AddPhaseToSignal(sig, phase);
            AddPhaseTimeToSignal(sig, phase);
        }

        /// <summary>
        /// Appends a silent 20000 ms phase numbered by the current count. PrevPhase and NextPhase
        /// come from the caller, so the DTMF branches can loop back or end. The phase adds 20 s to
        /// Sig.Timer_s.
        /// </summary>
        private static void AddDtmfWaitPhase(Signal sig, int typeObj, int window, int offValue,
                                             int prevPhase, int nextPhase, bool resetCodec, int maxLevel)
        {
            TStepPhase phase = new TStepPhase();
            phase.Gen_On = false;
            AddI2CToPhases(16, 200, 0, phase);
            AddI2CToPhases(93, window, offValue, phase);
            phase.Timer_ms = 20000L;
            phase.type_Obj = typeObj;
            phase.numPhase = sig.StepPhase.Count;
            phase.PrevPhase = prevPhase;
            phase.NextPhase = nextPhase;
            phase.bResetCodec = resetCodec;
            phase.Met_Max_L = maxLevel;
            AddPhaseToSignal(sig, phase);
            AddPhaseTimeToSignal(sig, phase);
        }

	}
}
