/*
 * Manages the cycle nodes under the tree's first root item and the editing of their parameter
 * values. AddCycleToScn and RemoveCycle add or remove a per-cycle slot in the parallel
 * CommonData.Setting arr* lists. AddCycleToScn then points the shared "current" references
 * (ParamValues, MeasParamValues, the update flags and the signal lists) at that slot, so later
 * edits only touch that cycle. treeListView1_SubItemEndEditing is the main edit handler. It runs
 * derived recalculations by parameter id, stores norms and states into MeasParamValues or values
 * into ParamValues, and raises the bUpdateTemplate, bUpdateResult and bUpdateScn flags. Raised
 * flags lead to UpdateListView, which refreshes dependent items through GetListValues or
 * OpenDataset. CorrectTimer, Calculate_Mask_Channel and UpdateMaskToParam write computed values
 * into other tree items and repaint any open ChartForm keyed by slot, signal and measurement
 * parameter.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using Microsoft.WindowsCE.Forms;

using NewPocketControls;
using Generator;
using Meter;
using SQLiteEngine;
using System.Runtime.InteropServices;
using DataStruct;

namespace TreeListControl_PDA
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        private void AddCycleToScn(int InsIdx, bool cycSelected)
        {
            // The new cycle becomes the current one, e.g. going from 2 to 3 cycles makes
            // CurrentCycle 2, the last zero-based index.
            CommonData.Setting.CountCycle++;
            CommonData.Setting.CurrentCycle = CommonData.Setting.CountCycle - 1;
            string cycleText = "Цикл = ";
            // The item text is rebuilt elsewhere as Name + Str_Delimiter + value, so Name and the
            // "=" delimiter here must match this initial text.
            TreeListViewItem treeListViewItem = new TreeListViewItem(cycleText);            
            TDataEx tDataEx = new TDataEx();
            tDataEx.TypeEditor = EditorsTypes.TextBox;
            tDataEx.Str_Delimiter = "=";
            tDataEx.id_Param = 2;
            tDataEx.Name = "Цикл";
            tDataEx.QRY = "";
            tDataEx.bMeasList = 0;
            


            treeListViewItem.Tag = tDataEx;
            treeListViewItem.Visual = true;

            // Append case: the new slot index equals the current slot count, e.g. with 3 existing
            // slots the new one is index 3. For an insert, curParamValues must already hold the
            // wanted slot index.
            if (InsIdx < 0)
                CommonData.Setting.curParamValues = CommonData.Setting.arrParamValues.Count;

            // AddParamValues creates the slot at curParamValues, and each arr* list below is then
            // read at that same index, so all these lists must stay aligned index for index.
            CommonData.Setting.AddParamValues(CommonData.Setting.curParamValues);
            
            // Switch the shared current references to the new cycle's slot; every edit handler
            // below reads and writes through them.
            CommonData.Setting.ParamValues = (Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
            CommonData.Setting.MeasParamValues = (Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];
            CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
            // A freshly created cycle starts with its template not marked as changed.
            CommonData.Setting.bUpdateTemplate.State = false;
            CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];
            CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
            CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];
            CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
            CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];

            // Item insertion and child loading happen between BeginUpdate and EndUpdate so the
            // tree is redrawn once.
            treeListView1.BeginUpdate();
            // Insert case passes the slot index along with the position; append case adds at the
            // end of the root's children.
            if (InsIdx > -1)
                treeListView1.Items[0].Items.Add(treeListViewItem, InsIdx, CommonData.Setting.curParamValues);            
            else            
                treeListView1.Items[0].Items.Add(treeListViewItem);

            // Reset before loading this cycle's children; UpdateListView does the same reset when
            // parameter 17 changes.
            ds_Table_SetResMeasParam = null;

            OpenDataset(2, 101, treeListViewItem);
            // The background colour is chosen by tree level from ColorItem, and the font colour is
            // read from the tag after OpenDataset has run.
            treeListViewItem.BackColor = (Color)ColorItem[treeListViewItem.Level];
            treeListViewItem.ForeColor = ((TDataEx)treeListViewItem.Tag).FontColor;           

            treeListView1.EndUpdate();
            CommonData.Setting.bUpdateScn = true;

            // Called only after OpenDataset has filled the children of the new node.
            GetAllEditItems(treeListViewItem);

            // A template item with a negative id_curVal has no id yet and takes curID_Template.
            if (TemplateItemEdit != null && ((TDataEx)TemplateItemEdit.Tag).id_curVal < 0)
            {
                ((TDataEx)TemplateItemEdit.Tag).id_curVal = CommonData.Setting.curID_Template;
            }

            treeListViewItem.Expand();
            treeListViewItem.Selected = cycSelected;
            TemplateItemEdit.Expand();
        }

        /// <summary>
        /// Removes a cycle node together with its parameter slot, and reselects the first remaining
        /// cycle if there is one.
        /// </summary>
        public void RemoveCycle(TreeListViewItem item)
        {
            treeListView1.Items[0].EnsureVisible();
            // The slot index is looked up while the item is still in the tree; a negative index
            // skips slot removal but the node is still removed.
            int IdxCurrCycle = GetIdxCurrCycle(item);
            //Удаление из CommonData.Setting.ParamValues элемента,  соответствующего удаляемому циклу
            if (IdxCurrCycle > -1)
                CommonData.Setting.RemoveParamValues(IdxCurrCycle);
            item.Remove();

            // CountCycle never drops below zero, and CurrentCycle is always reset to the first
            // cycle rather than a neighbour of the removed one.
            if (CommonData.Setting.CountCycle > 0)
            {
                CommonData.Setting.CountCycle--;
                CommonData.Setting.CurrentCycle = 0;
            }

            // When cycles remain, the first one is selected and ChangeParamValue is run on it;
            // with none left, nothing is selected.
            if (treeListView1.Items[0].Items.Count > 0)
            {
                treeListView1.Items[0].Items[0].Selected = true;
                ChangeParamValue(treeListView1.Items[0].Items[0]);
            }
            CommonData.Setting.bUpdateScn = true;
        }

        #region Формирование списков значений параметров для редактирования

        //Формирование значений для список параметров по SQL запрсоу
        private void GetListValues(ref TDataEx dataEx, string Table_Name)
        {
            // GetQRY says whether the query must run. The "GetOnOff" list is cached in
            // ListValue_OnOff: the first call creates the cache and queries, and later calls reuse
            // the cached list without querying.
            bool GetQRY = true;
            if (Table_Name == "GetOnOff")
            {
                if (ListValue_OnOff == null)
                    ListValue_OnOff = new ArrayList();
                else
                {
                    dataEx.ListValues = ListValue_OnOff;
                    GetQRY = false;
                }
            }

            // This check comes after the cache step, so a cached on/off list is still attached
            // even when QRY is "NULL"; other "NULL" queries leave ListValues as is.
            if (dataEx.QRY == "NULL")
                return;

            if (GetQRY)
            {
                DataSet Table_TempArr = new DataSet();
                string strQRY = dataEx.QRY;
                ArrayList ArrParams = new ArrayList();

                // Builds the positional query arguments from Param_QRY. An entry of 0 means this
                // parameter's own value; any other entry is a parameter id whose curVal in the
                // current cycle's ParamValues is used, so that id must already be present there.
                for (int i = 0; i < dataEx.Param_QRY.Count; i++)
                {
                    if ((int)dataEx.Param_QRY[i] == 0)
                    {
                        // Ids of 10000 and above pass their value as a comma list: "3;5;" becomes
                        // "3,5," and then loses the trailing comma to give "3,5". Lower ids pass
                        // id_Param itself.
                        if (dataEx.id_Param >= 10000)
                        {
                            string res = dataEx.curVal.ToString();
                            res = res.Replace(";", ",");
                            if (res.Length > 0 && res[res.Length - 1] == ',')
                                res = res.Remove(res.Length - 1, 1);
                            ArrParams.Add(res);
                        }
                        else
                            ArrParams.Add(dataEx.id_Param);
                    }
                    else
                    {
                        ArrParams.Add(((TDataEx)CommonData.Setting.ParamValues[(int)dataEx.Param_QRY[i]]).curVal);
                    }
                }

                // The results are loaded under Table_Name, and Fill_ListValues reads them from
                // that same table name into dataEx.ListValues.
                StatementParser.ReturnResults(strQRY, ref Table_TempArr, Table_Name, ArrParams);
                dataEx.Fill_ListValues(Table_TempArr, Table_Name);
                // Fills the on/off cache that was created empty on the first call.
                if (Table_Name == "GetOnOff")
                    ListValue_OnOff = dataEx.ListValues;
            }
        }

        #endregion

        /// <summary>
        /// Обновление зависимых параметров
        /// </summary>
        /// <param name="ChangeItem">Измененный элемент, значения зависимых параметров которого необходимо обновить</param>
        public void UpdateListView(TreeListViewItem ChangeItem)
        {            
            // Processes pending window messages before the tree is hidden and reloaded.
            Application.DoEvents();
            // Climbs to the ancestor at Level 1, or keeps the item if its Level is 1 or less, so
            // dependents are searched only inside that subtree.
            TreeListViewItem root = ChangeItem;
            while (root.Level > 1)
                root = root.Parent;
            TDataEx dataEx = (TDataEx)ChangeItem.Tag;
            // A change of parameter 17 clears template parameter values for 2 and drops the cached
            // result dataset before dependents are reloaded.
            if (dataEx.id_Param == 17)
            {
                ClearTemplateParamValues(2);
                ds_Table_SetResMeasParam = null;
            }

            // The message and wait cursor appear only when there are dependents; the message panel
            // is hidden at the end under the same condition.
            if (dataEx.Depend_Param.Count > 0)
            {
                ShowMessage("Идет обновление интерфейса...", "Внимание!");
                Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                Application.DoEvents();
            }

            treeListView1.Visible = false;                        
            for (int k = 0; k < dataEx.Depend_Param.Count; k++)
            {
                // Each dependent id is looked up under root; ids with no item there are skipped.
                TreeListViewItem Item = treeListView1.GetItem(root, (int)dataEx.Depend_Param[k]);
                if (Item != null)
                {
                    TDataEx dataEx2 = (TDataEx)Item.Tag;
                    // Dependents with a query only get their list values refreshed. Dependents
                    // without one have their children rebuilt by OpenDataset, using parameter 17's
                    // value, which must parse as an integer.
                    if (dataEx2.QRY != "NULL")
                    {
                        GetListValues(ref dataEx2, "tmp_table");
                        Item.Tag = dataEx2;
                    }
                    else
                    {                        
                        // Counts visible rows in the whole tree and inside Item. If the rows
                        // outside Item fit in the form height, it scrolls to the root first, e.g.
                        // (30 - 10) rows × 20 px = 400 px, which is below a 480 px form.
                        int numOfVisualItems = 0;
                        int num = 0;
                        treeListView1.Items[0].GetCountItemVisual(ref numOfVisualItems, treeListView1.Items[0]);
                        Item.GetCountItemVisual(ref num, Item);
                        if ((numOfVisualItems-num)* Item.rcItem.Height < this.Height)
                            treeListView1.Items[0].EnsureVisible();                        
                        OpenDataset((int)dataEx.Depend_Param[k], Int32.Parse(((TDataEx)CommonData.Setting.ParamValues[17]).curVal.ToString()), Item);
                    }
                }
            }
            treeListView1.EndUpdate();
            treeListView1.Visible = true;
            Cursor.Current = System.Windows.Forms.Cursors.Default;

            if (dataEx.Depend_Param.Count > 0)            
                panel_Msg.Visible = false;
        }

        #region Функции работы с таблицами

        /// <summary>
        /// Stores GetMaxIdx results for the result-cycle and result-scenario tables in ID_Result
        /// and ID_Result_Scn.
        /// </summary>
        private void GetID_Result()
        {
            CommonData.Setting.ID_Result = CommonData.Setting.GetMaxIdx("Table_RES_CYCLE", "ID_RESULT");
            CommonData.Setting.ID_Result_Scn = CommonData.Setting.GetMaxIdx("Table_RES_SCN", "ID_RES_SCN");
        }

        //установка параметра сценария PROTECTED = '0' | '2' для активного
        private void SetActiveScn()
        {
            // Returns without any change when StatementParser.State is false.
            if (!SQLiteEngine.StatementParser.State)
                return;
            DataSet ds_Table_SCN = new DataSet();

            string SQL = " SELECT * FROM Table_SCN ORDER BY Table_SCN.ID_SCN";
            StatementParser.ReturnResults(SQL, ref ds_Table_SCN, "Table_SCN");
            // The active scenario is the one whose ID_SCN equals id_curVal of the first root
            // item's tag.
            TDataEx dataEx = (TDataEx)treeListView1.Items[0].Tag;

            try
            {
                StatementParser.BeginTransaction("SetActive");
                int prot = 0;
                // Sets bit 2 of PROTECT on the active row and clears it on every other row,
                // keeping the other bits: 1 becomes 3 when active, and 3 becomes 1 when inactive.
                foreach (DataRow row in ds_Table_SCN.Tables["TABLE_SCN"].Rows)
                {
                    if (Convert.ToInt32(row["ID_SCN"]) == dataEx.id_curVal)
                        prot = Convert.ToInt32(row["PROTECT"]) | 2;
                    else
                        prot = Convert.ToInt32(row["PROTECT"]) & ~2;
                    CommonData.Setting.UpdateFields("TABLE_SCN", "PROTECT=" + prot.ToString(), "ID_SCN=" + row["ID_SCN"]);
                }
                StatementParser.CommitTransaction("SetActive");
            }
            catch
            {
                // Any exception during the updates rolls back the transaction opened for
                // "SetActive".
                StatementParser.RollBackTransaction("SetActive");
            }
        }
        #endregion

        /// <summary>
        /// End-of-edit handler. It returns early when the edit is cancelled, the item is null, no
        /// cycle slot is current, or the item has no parent. It also returns when the parent's
        /// id_Parent, or the grandparent's id_Parent, is 6. Otherwise it runs id-specific
        /// recalculations, stores the value, then updates the result marker, dependents, distance
        /// and template state in that order.
        /// </summary>
        private void treeListView1_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {            
            if (e.Cancel)
                return;
            if (e.Item == null)
                return;
            if (CommonData.Setting.bUpdateTemplate == null)
                return;
            TDataEx dataEx = (TDataEx)e.Item.Tag;            
            bool bNormMask = false;
            if (e.Item.Parent == null)
                return;

            if (((TDataEx)e.Item.Parent.Tag).id_Parent == 6)
                return;

            //for bookmarks
            if(e.Item.Parent.Parent != null && ((TDataEx)e.Item.Parent.Parent.Tag).id_Parent == 6)
                return;

            // Id-specific side effects. 17 sets the current task and runs CheckTask. 202, 703 and
            // 715–717 recompute the DTMF timer. 704 applies generator defaults before that
            // recomputation, and 751 and 771 apply only the defaults. 605 rebuilds channel masks,
            // 785 corrects the timer and 836 checks the generator file name. All of these mark the
            // template changed except 17 and 836, and 785 only when the timer value changed.
            switch (dataEx.id_Param)
            {
                case 17:
                    CommonData.Setting.curTask = Convert.ToInt32(dataEx.curVal);
                    CheckTask();
                    break;
                case 202:
                case 703:
                case 715:
                case 716:
                case 717:
                    {
                        CalculateDTMFTimer(e.Item, dataEx.id_Param);
                        CommonData.Setting.bUpdateTemplate.State = true;
                    }
                    break;
                case 605:
                    Calculate_Mask_Channel();                    
                    CommonData.Setting.bUpdateTemplate.State = true;
                    break;
                case 704:
                    SetGenDefault(e.Item, dataEx.id_Param);
                    CalculateDTMFTimer(e.Item, dataEx.id_Param);
                    CommonData.Setting.bUpdateTemplate.State = true;
                    break;
                case 751:
                case 771:
                    SetGenDefault(e.Item, dataEx.id_Param);                    
                    CommonData.Setting.bUpdateTemplate.State = true;
                    break;
                case 785:                    
                    {
                        ArrayList fields;
                        ArrayList values;
                        // The 785 value is split into field and value lists and the values are
                        // summed as integers, e.g. 100, 250 and 50 give 400. The result is ORed
                        // in, so a false return never clears an earlier true.
                        CommonData.Setting.GetArraysValFromStr(dataEx.curVal.ToString(), out fields, out values);
                        int summTime = 0;
                        for (int k = 0; k < values.Count; k++)                            
                                summTime += Int32.Parse(values[k].ToString());
                        
                        CommonData.Setting.bUpdateTemplate.State |= CorrectTimer(e.Item, summTime);
                        break;                        
                    }
                case 836:
                    Check_GenFileName(e.Item);
                    break;
            }


            // Measurement branch, taken when the parent or grandparent has bMeasList 1 or 4. The
            // MeasParam for this id is changed and then written back into MeasParamValues.
            if (((TDataEx)e.Item.Parent.Tag).bMeasList == 1 || ((TDataEx)e.Item.Parent.Tag).bMeasList == 4 ||
                e.Item.Parent.Parent != null && (((TDataEx)e.Item.Parent.Parent.Tag).bMeasList == 1 ||
                ((TDataEx)e.Item.Parent.Parent.Tag).bMeasList == 4))
            {
                CommonData.MeasParam measParam = (CommonData.MeasParam)CommonData.Setting.MeasParamValues[dataEx.id_Param];                
                // For numeric types 0 and 2, curVal is parsed with cultureRus. id_Norm 84 sets
                // Norm_H, 85 sets Norm_L and -1 sets State, truncated to int. The flags are raised
                // only when the new value differs.
                switch (dataEx.typeParam)
                {
                    //double - state, h, l
                    case 0:
                    case 2:
                        double dvalue = Convert.ToDouble(dataEx.curVal, CommonData.Setting.cultureRus);
                        int val = (int)dvalue;
                        switch (dataEx.id_Norm)
                        {
                            case 84:
                                bool different = Convert.ToDouble(measParam.Norm_H, CommonData.Setting.cultureRus) != dvalue;
                                CommonData.Setting.bUpdateTemplate.State |= different;
                                CommonData.Setting.bUpdateResult.State |= different;
                                measParam.Norm_H = dvalue;
                                break;
                            case 85:
                                different = Convert.ToDouble(measParam.Norm_L, CommonData.Setting.cultureRus) != dvalue;
                                CommonData.Setting.bUpdateTemplate.State |= different;
                                CommonData.Setting.bUpdateResult.State |= different;
                                measParam.Norm_L = dvalue;
                                break;
                            case -1:
                                CommonData.Setting.bUpdateTemplate.State |= measParam.State != val;
                                // A result update is flagged only when the state crosses between 1
                                // and a value above 1. 1→3 and 2→1 set it, while 2→3 and 0→1 do
                                // not.
                                bool Result_Check = (measParam.State == 1 &&  val> 1 || measParam.State > 1 && val == 1);
                                CommonData.Setting.bUpdateResult.State |= Result_Check;
                                measParam.State = val;
                                break;
                        }
                        break;
                    //mask - state, h, l                    
                    case 1:
                    case 3:
                    case 4:
                    case 5:
                        // Mask types take the mask object and id list from the first ListValues
                        // entry when id_Norm > -1; otherwise they use null and "0;".
                        object ObjMask = null;
                        string list_IDMask = "0;";
                        if (dataEx.id_Norm > -1)
                        {
                            ObjMask = ((List_id)dataEx.ListValues[0]).ObjMask;
                            list_IDMask = ((List_id)dataEx.ListValues[0]).i_ID;
                        }

                        switch (dataEx.id_Norm)
                        {
                            case 84:
                                // The operands are typed object, so this is a reference
                                // comparison: any different mask instance counts as a change.
                                bNormMask = (measParam.Norm_H != ObjMask);
                                CommonData.Setting.bUpdateTemplate.State |= bNormMask;
                                CommonData.Setting.bUpdateResult.State |= bNormMask;
                                measParam.Norm_H = ObjMask;
                                measParam.list_Norm_H = list_IDMask;
                                // The upper mask is drawn LightBlue with Up_Mask true; the lower
                                // mask below is LightPink with Up_Mask false.
                                if (measParam.Norm_H != null)
                                    ((TMASK)measParam.Norm_H).Color_Mask = Color.LightBlue;
                                if (measParam.Norm_H != null)
                                    ((TMASK)measParam.Norm_H).Up_Mask = true;

                                break;
                            case 85:
                                bNormMask = (measParam.Norm_L != ObjMask);
                                CommonData.Setting.bUpdateTemplate.State |= bNormMask;
                                CommonData.Setting.bUpdateResult.State |= bNormMask;
                                measParam.Norm_L = ObjMask;
                                measParam.list_Norm_L = list_IDMask;
                                if (measParam.Norm_L != null)
                                    ((TMASK)measParam.Norm_L).Color_Mask = Color.LightPink;
                                if (measParam.Norm_L != null)
                                    ((TMASK)measParam.Norm_L).Up_Mask = false;
                                break;
                            case -1:
                                dvalue = Convert.ToDouble(dataEx.curVal, CommonData.Setting.cultureRus);
                                val = (int)dvalue;
                                CommonData.Setting.bUpdateTemplate.State |= measParam.State != val;
                                CommonData.Setting.bUpdateResult.State |= (measParam.State == 1 && val > 1 || measParam.State > 1 && val == 1); ;
                                measParam.State = val;
                                break;
                        }
                        break;                    
                }
                
                // The changed MeasParam is written back, and the item is recoloured by its State.
                CommonData.Setting.MeasParamValues[dataEx.id_Param] = measParam;
                GetColorMeasParam(e.Item, measParam.State);
                if (dataEx.typeParam == 1 || dataEx.typeParam == 3 || dataEx.typeParam == 4 || dataEx.typeParam == 5)
                {
                    if (dataEx.id_Norm == 85 || dataEx.id_Norm == 84)
                    {
                        if (bNormMask)
                        {
                            // The chart key is slot_signal_measParam, e.g. "0_5_12" for slot 0,
                            // signal 5 and measurement parameter 12. Only an already open chart is
                            // refreshed.
                            string str_key = CommonData.Setting.curParamValues + "_" + dataEx.id_Signal + "_" + dataEx.id_measParam;
                            if (CommonData.Setting.ChartForms.ContainsKey(str_key))
                            {
                                ChartForm chartForm = (ChartForm)CommonData.Setting.ChartForms[str_key];
                                chartForm.UpdateMaskOnChart();
                                chartForm.fastChart1.RepaintDrawRegion();
                            }
                        }
                    }
                }                    
            }
            else if (dataEx.id_Parent == 14)
            {
                // For id_Parent 14, both flags follow e.IsChanged and the item is coloured by the
                // value truncated to int.
                CommonData.Setting.bUpdateTemplate.State |= e.IsChanged;
                CommonData.Setting.bUpdateResult.State |= e.IsChanged;
                int val = (int)Convert.ToDouble(dataEx.curVal, CommonData.Setting.cultureRus);
                CommonData.Setting.ParamValues[dataEx.id_Param] = dataEx;
                GetColorMeasParam(e.Item, val);
            }
            else
            {
                // Values under id_Parent 5 or 4 mark the scenario changed; all other values mark
                // the template. The value is stored and UpdateAdress runs only while a current
                // ParamValues exists.
                if (dataEx.id_Parent == 5 || dataEx.id_Parent == 4)
                {
                    CommonData.Setting.bUpdateScn |= e.IsChanged;

                }
                else if (CommonData.Setting.bUpdateTemplate != null)
                    CommonData.Setting.bUpdateTemplate.State |= e.IsChanged;

                if (CommonData.Setting.ParamValues != null)
                {
                    CommonData.Setting.ParamValues[dataEx.id_Param] = dataEx;
                    UpdateAdress(e.Item.Parent, e.Item, dataEx);
                }
            }

            // The result item shows "ОБНОВИТЬ" after its name and delimiter while a result update
            // is pending, and an empty value otherwise.
            TDataEx resultEx = (TDataEx)ResultItemEdit.Tag;
            if (CommonData.Setting.bUpdateResult.State)
            {
                resultEx.curVal = "ОБНОВИТЬ";
            }
            else
                resultEx.curVal = "";
            ResultItemEdit.Tag = resultEx;
            ResultItemEdit.Text = resultEx.Name + resultEx.Str_Delimiter+ resultEx.curVal.ToString();


            // Dependents are refreshed only when the template or the result is marked changed.
            if (CommonData.Setting.bUpdateTemplate.State || CommonData.Setting.bUpdateResult.State)
                UpdateListView(e.Item);
            // For parameter 6 the result flag is cleared after the marker text was set, so the
            // marker stays visible until the next edit.
            if (dataEx.id_Param == 6)
            {
                CommonData.Setting.bUpdateResult.State = false;
            }


            // Parameter 47 and any id in Distance trigger a recalculation of item 54. For 47 it is
            // looked up under the same parent; for Distance ids it is looked up three levels up.
            bool bTransitSip = (dataEx.id_Param == 47);
            bool bDistance = (CommonData.Setting.Distance.Contains(dataEx.id_Param));
            if (bTransitSip || bDistance)
            {
                TreeListViewItem item;
                if (bTransitSip)
                    item = treeListView1.GetItem(e.Item.Parent, 54);
                else
                    item = treeListView1.GetItem(e.Item.Parent.Parent.Parent, 54);
                if (item != null)
                {
                    {
                        TDataEx tmpEx = (TDataEx)item.Tag;                        
                        CalculateDistance(item, tmpEx);
                        item.Tag = tmpEx;
                    }
                }
            }
            // On a parameter 17 change, the template item takes the ListValues name whose i_ID
            // equals the new value, or "" if there is none. Its id_curVal is reset to -1, the
            // template flag is cleared, and the scenario and task update flags are set.
            if (dataEx.id_Param == 17)
            {
                CommonData.Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
                TDataEx dataEx2 = (TDataEx)TemplateItemEdit.Tag;
                string _name = "";
                for (int k = 0; k < dataEx.ListValues.Count; k++)
                {
                    List_id li = null;
                    li = (List_id)dataEx.ListValues[k];
                    if (li.i_ID == dataEx.curVal.ToString())
                    {
                        _name = li.s_NAME;
                        break;
                    }
                }
                dataEx2.curVal = _name;
                dataEx2.id_curVal = -1;
                TemplateItemEdit.Text = dataEx2.Name + dataEx2.Str_Delimiter + dataEx2.curVal.ToString();
                CommonData.Setting.bUpdateTemplate.State = false;
                CommonData.Setting.bUpdateScn = true;
                bUpdateTask = true;
            }
            else if (CommonData.Setting.bUpdateTemplate.State)
                CommonData.Setting.bUpdateScn = true;
        }

        /// <summary>
        /// Writes val into the item with id 61 under Item's parent and re-renders its text with
        /// ConvertTime and Format_Param. It returns true only when the old value, parsed as an int,
        /// differed, and false when there is no such item.
        /// </summary>
        private bool CorrectTimer(System.Windows.Forms.TreeListViewItem Item, int val)
        {
            bool Res = false;
            TreeListViewItem ControlItem = treeListView1.GetItem(Item.Parent, 61);
            if (ControlItem == null)
                return Res;
            TDataEx dataEx = (TDataEx)ControlItem.Tag;
            Res = (Int32.Parse(dataEx.curVal.ToString())!= val);
            dataEx.curVal = val;
            ControlItem.Tag = dataEx;
            ControlItem.Text = dataEx.Name + dataEx.Str_Delimiter + ConvertTime.ConvertValue(dataEx.Format_Param, Convert.ToInt64(dataEx.curVal));
            return Res;
        }

        private void Calculate_Mask_Channel()
        {
            // Parameter 47's value gives the number of Transit ids to examine; Transit must have
            // at least that many entries.
            int countProvod = Int32.Parse(((TDataEx)CommonData.Setting.ParamValues[47]).curVal.ToString());

            int SACK = 0;
            int SACO = 0;
            int SIP_60 = 0;
            int SIP_300 = 0;
            for (int i = 0; i < countProvod; i++)
            {
                // Each examined value is counted as 1 → SIP_60, 2 → SIP_300, 3 → SACK or 4 → SACO;
                // any other value is ignored.
                switch (Int32.Parse(((TDataEx)CommonData.Setting.ParamValues[(int)CommonData.Setting.Transit[i]]).curVal.ToString()))
                {
                    case 3:
                        SACK++;
                        break;
                    case 4:
                        SACO++;
                        break;
                    case 2:
                        SIP_300++;
                        break;
                    case 1:
                        SIP_60++;
                        break;
                }
            }                
                string str_max_FD = "";
                string str_min_FD = "";
                string str_max_GD = "";
                string str_min_GD = "";

                // For each non-zero count, the table entry at count-1 is appended with ';', in the
                // order SIP_60, SIP_300, SACO, SACK. For example, two 1s and one 3 give
                // SIP_60_max_FD[1] + ";" + SACK_max_FD[0] + ";". Each count must not exceed its
                // table's length.
                if (SIP_60 > 0)
                {
                    str_max_FD = str_max_FD + CommonData.Setting.SIP_60_max_FD[SIP_60 - 1] + ";";
                    str_min_FD = str_min_FD + CommonData.Setting.SIP_60_min_FD[SIP_60 - 1] + ";";                    
                    str_max_GD = str_max_GD + CommonData.Setting.SIP_60_max_GD[SIP_60 - 1] + ";";                    
                    str_min_GD = str_min_GD + CommonData.Setting.SIP_60_min_GD[SIP_60 - 1] + ";";
                }
                if (SIP_300 > 0)
                {
                    str_max_FD = str_max_FD + CommonData.Setting.SIP_300_max_FD[SIP_300 - 1] + ";";
                    str_min_FD = str_min_FD + CommonData.Setting.SIP_300_min_FD[SIP_300 - 1] + ";";
                    str_max_GD = str_max_GD + CommonData.Setting.SIP_300_max_GD[SIP_300 - 1] + ";";
                    str_min_GD = str_min_GD + CommonData.Setting.SIP_300_min_GD[SIP_300 - 1] + ";";
                }
                if (SACO > 0)
                {
                    str_max_FD = str_max_FD + CommonData.Setting.SACO_max_FD[SACO - 1] + ";";
                    str_min_FD = str_min_FD + CommonData.Setting.SACO_min_FD[SACO - 1] + ";";
                    str_max_GD = str_max_GD + CommonData.Setting.SACO_max_GD[SACO - 1] + ";";
                    str_min_GD = str_min_GD + CommonData.Setting.SACO_min_GD[SACO - 1] + ";";
                }
                if (SACK > 0)
                {
                    str_max_FD = str_max_FD + CommonData.Setting.SACK_max_FD[SACK - 1] + ";";
                    str_min_FD = str_min_FD + CommonData.Setting.SACK_min_FD[SACK - 1] + ";";
                    str_max_GD = str_max_GD + CommonData.Setting.SACK_max_GD[SACK - 1] + ";";
                    str_min_GD = str_min_GD + CommonData.Setting.SACK_min_GD[SACK - 1] + ";";
                }
                // A list with no contribution becomes "0;".
                if (str_max_FD == "")
                    str_max_FD = "0;";
                if (str_min_FD == "")
                    str_min_FD = "0;";
                if (str_max_GD == "")
                    str_max_GD = "0;";
                if (str_min_GD == "")
                    str_min_GD = "0;";

                // Applies the upper (84) and lower (85) norms for the "AFR_dB_Hz" and "GrD_ms_Hz"
                // measurement parameters, loaded from the database.
                UpdateMaskToParam(str_max_FD, "AFR_dB_Hz", 84, true, "", 0, "", "");
                UpdateMaskToParam(str_min_FD, "AFR_dB_Hz", 85, true, "", 0, "", "");
                UpdateMaskToParam(str_max_GD, "GrD_ms_Hz", 84, true, "", 0, "", "");
                UpdateMaskToParam(str_min_GD, "GrD_ms_Hz", 85, true, "", 0, "", "");
            
        }

        /// <summary>
        /// Finds the MeasParam whose Signature equals str_id_param; Hashtable order decides which
        /// one is used if several match. It then locates that parameter's norm item of type_norm
        /// under MeasSignalItemEdit and returns silently if there is none.
        /// </summary>
        private void UpdateMaskToParam(string str_id_mask, string str_id_param, int type_norm, bool FromDB, string name, int cnt_point, string ArrX, string ArrY)
        {
            CommonData.MeasParam measParam = null;
            foreach (DictionaryEntry de in CommonData.Setting.MeasParamValues)
            {
                CommonData.MeasParam _measParam = (CommonData.MeasParam)de.Value;
                if (_measParam.Signature == str_id_param)
                {
                    measParam = _measParam;
                    break;
                }
            }
            if (measParam != null)
            {
                string str_Format = "";
                TDataEx dataEx = (TDataEx)measParam.d;
                TreeListViewItem item = treeListView1.GetItem(MeasSignalItemEdit, dataEx.id_Param, type_norm);
                if (item == null)
                    return;
                TDataEx dataEx2 = (TDataEx)item.Tag;

                // FromDB picks the database or array loader; name, cnt_point, ArrX and ArrY are
                // used only by the array loader, which also fills str_Format.
                if (FromDB)
                    SetMaskToParamFromDB(str_id_mask, dataEx2, measParam, ref str_Format);
                else
                    SetMaskToParamFromArray(str_id_mask, dataEx2, measParam, ref str_Format, name, cnt_point, ArrX, ArrY);

                // The item text is rebuilt from the format string produced by the loader.
                item.Text = dataEx2.Name + dataEx2.Str_Delimiter + str_Format;

                item.Tag = dataEx2;                

                // Same chart key scheme as in the edit handler, so an open chart for this slot,
                // signal and measurement parameter shows the new mask.
                string str_key = CommonData.Setting.curParamValues + "_" + dataEx.id_Signal + "_" + dataEx.id_measParam;
                if (CommonData.Setting.ChartForms.ContainsKey(str_key))
                {
                    ChartForm chartForm = (ChartForm)CommonData.Setting.ChartForms[str_key];
                    chartForm.UpdateMaskOnChart();
                    chartForm.fastChart1.RepaintDrawRegion();
                }

            }
        }
    }
}
