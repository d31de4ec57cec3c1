/*
 * Manages the measurement cycles shown as children of the tree's root node, each backed by its own
 * slot of parameter tables in CommonData.Setting. AddCycleToScn creates a slot and a cycle node,
 * points the shared "current" references (ParamValues, MeasParamValues, update flags, signal
 * lists) at that slot, and only then fills the node with OpenDataset. RemoveCycle drops the slot
 * and the node. Every finished edit goes through treeListView1_SubItemEndEditing, which runs
 * per-parameter recalculations, folds the change into the template and result update flags, and
 * calls UpdateListView to reload dependent nodes through GetListValues or OpenDataset.
 * Calculate_Mask_Channel and UpdateMaskToParam derive norm masks from station counts and push them
 * into tree items and any open chart.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.IO.Ports;
using C1.Win.UltraTreeDemo;
using NewPocketControls.gui;
using SQLiteEngine;
using FTDeviceLib;
using System.Collections.Generic;


namespace TreeListControl_PDA
{
	/// <summary>
	/// Форма с "деревом" параметров циклов измерения
    /// ФОРМА ОПРОСА 
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Reset to null before a new cycle is loaded and whenever the task name parameter is
        /// edited.
        /// </summary>
        public System.Data.DataSet ds_Table_SetResMeasParam;
        public System.Windows.Forms.TreeListView treeListView1;

        /// <summary>
        /// AddCycleToScn calls Expand on this item right after GetAllEditItems. It must therefore
        /// be found under every new cycle.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem TemplateItemEdit;
        /// <summary>
        /// The end-edit handler reads this item's Tag with no null check. It shows the update
        /// marker text whenever the result flag is set.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem ResultItemEdit;
        /// <summary>
        /// Parent node under which UpdateMaskToParam looks up the norm items it rewrites.
        /// </summary>
        private System.Windows.Forms.TreeListViewItem MeasSignalItemEdit;
        /// <summary>
        /// Set to true only when the task name parameter is edited.
        /// </summary>
        private bool bUpdateTask = false;

        /// <summary>
        /// Cached value list for the "GetOnOff" table. The first call creates it empty and runs the
        /// query. Later calls hand out this same list instead of querying again.
        /// </summary>
        private ArrayList ListValue_OnOff = null;
        /// <summary>
        /// Hidden at the end of UpdateListView, but only when the edited parameter has dependents.
        /// </summary>
        private System.Windows.Forms.Form FormMsg;
        /// <summary>
        /// Background colours indexed by tree level. AddCycleToScn casts the entry at the item's
        /// Level to Color, so the list needs an entry for every level used.
        /// </summary>
        private System.Collections.ArrayList ColorItem;
		
		/// <summary>
		/// Add a data cycle on the screen
		/// </summary>
		/// <param name="InsIdx">Index</param>
        private void AddCycleToScn(int InsIdx,bool cycSelected)
        {
            // The cycle count grows by one and the new cycle becomes current. With two cycles, for
            // example, CountCycle becomes 3 and CurrentCycle becomes 2 (zero-based).
            CommonData.Setting.CountCycle++;
            CommonData.Setting.CurrentCycle = CommonData.Setting.CountCycle - 1;
            const string label = "Цикл = ";
            TreeListViewItem item = new TreeListViewItem(label);
            DataStruct.TDataEx DataEx = new DataStruct.TDataEx();
            DataEx.TypeEditor = DataStruct.EditorsTypes.EDIT;
            DataEx.Str_Delimiter = "=";
            DataEx.id_Param = 2;
            DataEx.Name = "Цикл";
            DataEx.QRY = "";
            DataEx.bMeasList = 0;
            item.Tag = DataEx;
            item.Visual = true;
            // A negative InsIdx means append, so the slot index becomes the current slot count.
            // With 3 slots the new slot is index 3. Otherwise curParamValues keeps its value and
            // is passed to the insert below together with InsIdx.
            if (InsIdx < 0)
            {
                CommonData.Setting.curParamValues = CommonData.Setting.arrParamValues.Count;
            }

            // The slot is created first. The shared current references are then switched to its
            // tables, so everything OpenDataset and the edit handlers write lands in the new
            // cycle. The template flag is cleared so a fresh cycle does not start as changed.
            CommonData.Setting.AddParamValues(CommonData.Setting.curParamValues);
            CommonData.Setting.ParamValues = (Hashtable)CommonData.Setting.arrParamValues[CommonData.Setting.curParamValues];
            CommonData.Setting.MeasParamValues = (Hashtable)CommonData.Setting.arrMeasParamValues[CommonData.Setting.curParamValues];
            CommonData.Setting.bUpdateTemplate = (CommonData.UpdateState)CommonData.Setting.arrbUpdateTemplate[CommonData.Setting.curParamValues];
            CommonData.Setting.bUpdateTemplate.State = false;
            CommonData.Setting.bUpdateResult = (CommonData.UpdateState)CommonData.Setting.arrbUpdateResult[CommonData.Setting.curParamValues];
            CommonData.Setting.SignalValues = (ArrayList)CommonData.Setting.arrSignalValues[CommonData.Setting.curParamValues];
            CommonData.Setting.ResultValues = (ArrayList)CommonData.Setting.arrResultValues[CommonData.Setting.curParamValues];
            CommonData.Setting.Signals = (ArrayList)CommonData.Setting.arrSignals[CommonData.Setting.curParamValues];
            CommonData.Setting.VisibleMeasParam = (ArrayList)CommonData.Setting.arrVisibleMeasParam[CommonData.Setting.curParamValues];

            // Insertion and filling are bracketed by BeginUpdate/EndUpdate so the tree is not
            // redrawn for each child node OpenDataset adds.
            treeListView1.BeginUpdate();
            if (InsIdx > -1)
            {
                treeListView1.Items[0].Items.Add(item, InsIdx, CommonData.Setting.curParamValues);
            }
            else
            {
                treeListView1.Items[0].Items.Add(item);
            }
            int StartTime = System.Environment.TickCount;
            // The cycle node is filled with its child parameters. The first argument matches the
            // id_Param given to the cycle's tag above.
            ds_Table_SetResMeasParam = null;

            OpenDataset(2,101,item);

            int EndTime = System.Environment.TickCount;
            // Colours are applied after OpenDataset, because the font colour is read from the tag
            // that OpenDataset may have filled.
            item.BackColor = (Color)this.ColorItem[item.Level];
            item.ForeColor = ((DataStruct.TDataEx)item.Tag).FontColor;
            treeListView1.EndUpdate();
            CommonData.Setting.bUpdateScn = true;
            // Must run after OpenDataset, since the template, result and signal items only exist
            // once the node is filled.
            GetAllEditItems(item);
            // A negative id_curVal means no template is chosen yet. The current template id is
            // used in its place.
            if (TemplateItemEdit != null && ((DataStruct.TDataEx)TemplateItemEdit.Tag).id_curVal < 0)
            {
                ((DataStruct.TDataEx)TemplateItemEdit.Tag).id_curVal = CommonData.Setting.curID_Template;
            }
            item.Expand();
            item.Selected = cycSelected;
            TemplateItemEdit.Expand();
        }

		
		/// <summary>
		/// Remove a data cycle from the scree
		/// </summary>
		/// <param name="item">TreeListViewItem</param>
		public void RemoveCycle(TreeListViewItem item)
		{
            // The tree is scrolled to the root before the node disappears.
            treeListView1.Items[0].EnsureVisible();

            // GetIdxCurrCycle maps the node to its slot index. At -1 no slot tables are removed,
            // but the node itself is still removed.
            int i = GetIdxCurrCycle(item);
            if (i > -1)
            {
                CommonData.Setting.RemoveParamValues(i);
            }
			item.Remove();
            // The count never drops below zero. The current cycle always falls back to the first
            // one.
            if (CommonData.Setting.CountCycle >0)
            {
                CommonData.Setting.CountCycle--;
                CommonData.Setting.CurrentCycle = 0;
            }
            if (treeListView1.Items[0].Items.Count > 0)
            {
                treeListView1.Items[0].Items[0].Selected = true;
            }
            // The first remaining cycle node is handed to ChangeParamValue, matching the selection
            // made just above.
            ChangeParamValue(treeListView1.Items[0].Items[0]);
            CommonData.Setting.bUpdateScn = true;
		}
		
		/// <summary>
		/// Fills the list of values of a parameter from the database
		/// </summary>
		/// <param name="d">Parameter</param>
		/// <param name="Table_Name">Table name</param>
		private void GetListValues (ref DataStruct.TDataEx d, string Table_Name)
		{
            // Stays true unless the OnOff list is already cached.
            bool Calculate = true;

            // For "GetOnOff", the first call creates the cache and still runs the query. Later
            // calls assign the cached list by reference, so every parameter using it shares one
            // list.
            if (Table_Name == "GetOnOff")
            {
                if (ListValue_OnOff == null)
                {
                    ListValue_OnOff = new ArrayList();
                }
                else
                {
                    d.ListValues = ListValue_OnOff;
                    Calculate = false;
                }
            }

            // A query text of "NULL" means the parameter has no value query. Nothing is loaded,
            // though a cached OnOff list may already have been assigned.
            if (d.QRY == "NULL") return;
            if (Calculate)
            {
                DataSet ds = new DataSet();
                string StratementText = d.QRY;
                ArrayList SQLParams = new ArrayList();
                // Positional SQL parameters are built from Param_QRY. An entry of 0 stands for
                // this parameter itself. Any other entry is a parameter id whose curVal is taken
                // from the current cycle's ParamValues.
                for (int i = 0; i < d.Param_QRY.Count; i++)
                {
                    if ((int)d.Param_QRY[i] == 0)
                    {
                        // Here curVal holds a semicolon-separated list. It becomes comma-separated
                        // without a trailing comma, so "1;4;7;" becomes "1,4,7".
                        if (d.id_Param >= 10000) // it's Table_OnOff
                        {
                            string vals = d.curVal.ToString();
                            vals = vals.Replace(";", ",");
                            if (vals.Length > 0 && vals[vals.Length - 1] == ',')
                            {
                                vals = vals.Remove(vals.Length - 1, 1);
                            }
                            SQLParams.Add(vals);
                        }
                        else
                        {
                            SQLParams.Add(d.id_Param);
                        }

                    }
                    else
                    {
                        SQLParams.Add(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)d.Param_QRY[i]]).curVal);
                    }
                }
                // The result rows land in ds under Table_Name, and Fill_ListValues turns them into
                // d.ListValues. Callers write d back into the node's Tag afterwards.
                SQLiteEngine.StatementParser.ReturnResults(StratementText, ref ds, Table_Name, SQLParams);

                d.Fill_ListValues(ds, Table_Name);
                // The freshly loaded list becomes the cache returned by every later "GetOnOff"
                // call.
                if (Table_Name == "GetOnOff")
                {
                    ListValue_OnOff = d.ListValues;
                }
            }
		}

		/// <summary>
		/// обновление списка  - «a list of a date cycle» ( treeListView1)
		/// </summary>
		/// <param name="ChangeItem">TreeListViewItem (The edit item)</param>
		public void UpdateListView(TreeListViewItem ChangeItem)
		{
            // Pending UI messages are processed before the possibly long refresh starts.
            Application.DoEvents();
            //Получаем ParentItem - для хранения указателя на режим (постоянно или 1-раз)
            TreeListViewItem ParentItem = ChangeItem;
            while (ParentItem.Level > 1) ParentItem = ParentItem.Parent;

			// Every dependent listed in Depend_Param is looked up only inside the edited item's
			// level-1 ancestor, found by the loop above, so other cycles are left untouched.
			DataStruct.TDataEx d = (DataStruct.TDataEx)ChangeItem.Tag;
            // Changing the task name clears the cycle's template parameter values and the cached
            // dataset before dependents are reloaded.
            if (d.id_Param == CommonData.Setting.T_TaskNama)
            {
                ClearTemplateParamValues(2);
                ds_Table_SetResMeasParam = null;
            }
			// The wait message and cursor appear only when there are dependents. The same
			// condition hides FormMsg at the end.
			if(d.Depend_Param.Count>0) 
            {            
                ShowMessage("Идет обновление интерфейса...", "Внимание!");
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
            }
            //BeginUpdate по какой-то причине не работает(невозможно дождаться пока grid полностью обновится)
            //Поэтому мы делаем невидимым весь TreeListView. При этом убирается "мелькание" грида, что позволяет
            //работать с ним.
			treeListView1.Visible = false;
			//по всем параметрам которые зависят от изменения данного узла
			for (int i = 0; i < d.Depend_Param.Count; i++)
			{
				// Dependent ids with no matching node in this cycle are skipped.
				TreeListViewItem node=treeListView1.GetItem(ParentItem, (int)d.Depend_Param[i]);
				if(node != null)
				{
					DataStruct.TDataEx data= (DataStruct.TDataEx)node.Tag;
					// A dependent backed by a query only gets its value list reloaded. A dependent
					// without a query is rebuilt by OpenDataset.
					if (data.QRY != "NULL")
					{
						//для этого параметра необходимо искать значения с помощью sql-запроса
						//а так как это зависимый параметр ,то выполняем запрос с новым параметром в таблице temp_table
						GetListValues(ref data, "tmp_table");
						node.Tag = data;
					}
					else
					{
                        //Если добавляется 1 узел, а все остальное уже на экране, то делаем такой трюк..
                        int a = 0;
                        // Here a counts the visible rows under the root and b the rows under the
                        // node. If the rows outside the node fit in the form, the view scrolls to
                        // the top. For example, a=30, b=20 and a row height of 16 give 160, which
                        // is less than a form height of 320.
                        treeListView1.Items[0].GetCountItemVisual(ref a, treeListView1.Items[0]);
                        int b = 0;
                        node.GetCountItemVisual(ref b, node);
                        if ((a - b) * node.rcItem.Height < this.Height)
                        {
                            treeListView1.Items[0].EnsureVisible(); //чтобы не происходило это мигание
                        }
						// The current task name value is the second argument. int.Parse throws if
						// that value is not an integer string.
						OpenDataset((int)d.Depend_Param[i],int.Parse(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.Setting.T_TaskNama]).curVal.ToString()),node);
					}
				}
			}
			// Visibility is restored only after every dependent is processed, and the cursor is
			// reset even when no wait cursor was set.
			treeListView1.EndUpdate();
			treeListView1.Visible = true;
            Cursor.Current = Cursors.Default;
            if (d.Depend_Param.Count > 0)
            {
                FormMsg.Visible = false;
            }
		}

        /// <summary>
        /// Stores the largest existing result and result-scenario ids, as returned by GetMaxIdx for
        /// those tables and columns.
        /// </summary>
        private void GetID_Result()
        {
            CommonData.Setting.ID_Result = CommonData.Setting.GetMaxIdx("Table_RES_CYCLE", "ID_RESULT");
            CommonData.Setting.ID_Result_Scn = CommonData.Setting.GetMaxIdx("Table_RES_SCN", "ID_RES_SCN");
        }

        /// <summary>
        /// Sets bit value 2 of PROTECT on the scenario row whose ID_SCN equals the root node's
        /// id_curVal and clears it on every other row, keeping the other bits. For example, 5 on
        /// the active row becomes 7, and 7 on any other row becomes 5. Returns at once when
        /// StatementParser.State is false.
        /// </summary>
        private void SetActiveScn()
        {
            if (!StatementParser.State) { return; }
            DataSet ds = new DataSet();
            string StratementText = " SELECT * FROM Table_SCN ORDER BY Table_SCN.ID_SCN";
            SQLiteEngine.StatementParser.ReturnResults(StratementText, ref ds, "Table_SCN");
            DataStruct.TDataEx d = (DataStruct.TDataEx)treeListView1.Items[0].Tag;
            int Protext=0;

            // All row updates share one transaction. Any exception rolls them all back and is
            // swallowed, so the caller gets no error.
            try
            {
                SQLiteEngine.StatementParser.BeginTransaction("SetActive");
                // The table was loaded as "Table_SCN". DataSet table lookup ignores case when only
                // one name matches, so this finds it.
                foreach (DataRow row in ds.Tables["TABLE_SCN"].Rows)
                {
                    if (Convert.ToInt32(row["ID_SCN"]) == d.id_curVal)
                    {
                        Protext = Convert.ToInt32(row["PROTECT"]) | 2;
                    }
                    else
                    {
                        Protext = Convert.ToInt32(row["PROTECT"]) & (~2);
                    }
                    CommonData.Setting.UpdateFields("TABLE_SCN", "PROTECT=" + Protext, "ID_SCN=" + row["ID_SCN"].ToString());
                }
                SQLiteEngine.StatementParser.CommitTransaction("SetActive");
            }
            catch
            {
                SQLiteEngine.StatementParser.RollBackTransaction("SetActive");
            }
        }

        private void treeListView1_SubItemEndEditing(object sender, SubItemEndEditingEventArgs e)
        {
            // The handler leaves early when the edit was cancelled, there is no item, no cycle is
            // loaded (the template flag is null), or the item is the root.
            if (e.Cancel) return;
            if (e.Item == null) return;
            if (CommonData.Setting.bUpdateTemplate == null) return;
            DataStruct.TDataEx d = (DataStruct.TDataEx)e.Item.Tag;
            bool Change = false;

            if (e.Item.Parent == null) return;
            if (((DataStruct.TDataEx)e.Item.Parent.Tag).id_Parent == CommonData.Setting.T_ResMeasParam) //пропускаем ветку выходных параметров
            {
                return;
            }
            if (e.Item.Parent.Parent != null && ((DataStruct.TDataEx)e.Item.Parent.Parent.Tag).id_Parent == CommonData.Setting.T_ResMeasParam) //пропускаем ветку выходных параметров
            {
                return;
            }

            // Recalculations keyed by parameter id. Most cases mark the template as changed. Case
            // 17 does not, and 785 does only when the block delay value actually changes.
            switch (d.id_Param)
            {
                case 605:
                    {
                        Calculate_Mask_Channel();
                        CommonData.Setting.bUpdateTemplate.State = true;
                        break;
                    }
                case 202:
                case 703:
                case 715:
                case 716:
                case 717:
                    {
                        CalculateDTMFTimer(e.Item, d.id_Param);
                        CommonData.Setting.bUpdateTemplate.State = true;
                        break;
                    }
                case 704:
                    {
                        SetGenDefault(e.Item, d.id_Param);
                        CalculateDTMFTimer(e.Item, d.id_Param);
                        CommonData.Setting.bUpdateTemplate.State = true;
                        break;
                    }
                case 751:
                case 771:
                    {
                        SetGenDefault(e.Item, d.id_Param);
                        CommonData.Setting.bUpdateTemplate.State = true;
                        break;
                    }
                case 17:
                    {
                        // The edited value becomes the current task before CheckTask runs.
                        CommonData.Setting.curTask = Convert.ToInt32(d.curVal);
                        CheckTask();
                        break;
                    }
                case 785:
                    {
                        ArrayList Vals = null;
                        ArrayList Times = null;
                        // The value string is split into values and times, and the times are
                        // summed. Times 100, 250 and 50 give 400. CorrectTimer writes that total
                        // into the sibling parameter 61.
                        CommonData.Setting.GetArraysValFromStr(d.curVal.ToString(), ref Vals, ref Times);
                        int TotalTime = 0;
                        for (int j = 0; j < Times.Count; j++)
                        {
                            TotalTime += int.Parse(Times[j].ToString());
                        }
                        CommonData.Setting.bUpdateTemplate.State |= CorrectTimer(e.Item, TotalTime);
                        break;
                    }
                case 836:
                    {
                        Check_GenFileName(e.Item);
                        break;
                    }
            }

            // The measurement branch applies when the parent or grandparent is tagged MEAS or
            // PHSCHAR.
            if (((DataStruct.TDataEx)e.Item.Parent.Tag).bMeasList == (int)CommonData.Setting.MeasParams.MEAS ||
                ((DataStruct.TDataEx)e.Item.Parent.Tag).bMeasList == (int)CommonData.Setting.MeasParams.PHSCHAR ||
                (e.Item.Parent.Parent != null && (((DataStruct.TDataEx)e.Item.Parent.Parent.Tag).bMeasList == (int)CommonData.Setting.MeasParams.MEAS || ((DataStruct.TDataEx)e.Item.Parent.Parent.Tag).bMeasList == (int)CommonData.Setting.MeasParams.PHSCHAR)))
            {
                // The measurement parameter is fetched by id from the current cycle's table,
                // updated below, and stored back afterwards.
                CommonData.MeasParam mp = (CommonData.MeasParam)CommonData.Setting.MeasParamValues[d.id_Param];
                switch (d.typeParam)
                {
                    case (int)CommonData.Setting.TypeMaskInt:
                    case (int)CommonData.Setting.TypeRatioInt:
                        {
                            // The value is parsed with cultureRus. For high or low norms, both
                            // flags are set only when the stored norm differs from the new value.
                            double Val = Convert.ToDouble(d.curVal, CommonData.Setting.cultureRus);
                            int IndexOf = (int)Val;
                            switch (d.id_Norm)
                            {
                                case (int)CommonData.Setting.MeasParams.HIGHDIVATION:
                                    {
                                        bool hd = !(Convert.ToDouble(mp.Norm_H, CommonData.Setting.cultureRus) == Val);
                                        CommonData.Setting.bUpdateTemplate.State |= hd;
                                        CommonData.Setting.bUpdateResult.State |= hd;
                                        mp.Norm_H = Val;
                                        break;
                                    }
                                case (int)CommonData.Setting.MeasParams.LOWDIVATION:
                                    {
                                        bool ld = !(Convert.ToDouble(mp.Norm_L, CommonData.Setting.cultureRus) == Val);
                                        CommonData.Setting.bUpdateTemplate.State |= ld;
                                        CommonData.Setting.bUpdateResult.State |= ld;
                                        mp.Norm_L = Val;
                                        break;
                                    }
                                case -1:
                                    {
                                        // For state edits (id_Norm -1), any change marks the
                                        // template. The result is marked only when the state
                                        // crosses between 1 and above 1. So 1→3 or 3→1 set it, but
                                        // 2→3 does not.
                                        CommonData.Setting.bUpdateTemplate.State |= !(mp.State == IndexOf);
                                        bool flag_ud = (mp.State == 1 && IndexOf > 1) || (mp.State > 1 && IndexOf == 1);
                                        CommonData.Setting.bUpdateResult.State |= flag_ud;
                                        mp.State = IndexOf;
                                        break;
                                    }
                            }

                            break;
                        }
                    case (int)CommonData.Setting.TypeMask:
                    case (int)CommonData.Setting.TypeMaskMulti:
                    case (int)CommonData.Setting.TypeMaskEx:
                    case (int)CommonData.Setting.TypeRatio:
                        {
                            // With a norm (id_Norm of 0 or more), the first list entry supplies
                            // the mask object and its id string. Otherwise the mask is null and
                            // the ids are "0;".
                            object Mask=null;
                            string list_Mask="0;";
                            if (d.id_Norm > -1)
                            {
                                Mask = ((DataStruct.List_id)d.ListValues[0]).ObjMask;
                                list_Mask = ((DataStruct.List_id)d.ListValues[0]).i_ID;
                            }
                            switch (d.id_Norm)
                            {
                                case (int)CommonData.Setting.MeasParams.HIGHDIVATION:
                                    {
                                        // Objects are compared by reference, so a different mask
                                        // object counts as a change even when its content is the
                                        // same.
                                        Change = !(mp.Norm_H==Mask);
                                        CommonData.Setting.bUpdateTemplate.State |= Change;
                                        CommonData.Setting.bUpdateResult.State |= Change;
                                        mp.Norm_H = Mask;
                                        mp.list_Norm_H=list_Mask;
                                        // The high norm mask is coloured light blue and flagged
                                        // Up_Mask true. The low norm, below, is light pink with
                                        // Up_Mask false.
                                        if (mp.Norm_H != null)
                                        {
                                            ((NewPocketControls.TMASK)mp.Norm_H).Color_Mask = Color.LightBlue;
                                        }
                                        if (mp.Norm_H != null)
                                        {
                                            ((NewPocketControls.TMASK)mp.Norm_H).Up_Mask = true;
                                        }
                                        break;
                                    }
                                case (int)CommonData.Setting.MeasParams.LOWDIVATION:
                                    {
                                        Change = !(mp.Norm_L == Mask);
                                        CommonData.Setting.bUpdateTemplate.State |= Change;
                                        CommonData.Setting.bUpdateResult.State |= Change;
                                        mp.Norm_L = Mask;
                                        mp.list_Norm_L = list_Mask;
                                        if (mp.Norm_L != null)
                                        {
                                            ((NewPocketControls.TMASK)mp.Norm_L).Color_Mask = Color.LightPink;
                                        }
                                        if (mp.Norm_L != null)
                                        {
                                            ((NewPocketControls.TMASK)mp.Norm_L).Up_Mask = false;
                                        }
                                        break;
                                    }
                                case -1:
                                    {
                                        double Val = Convert.ToDouble(d.curVal, CommonData.Setting.cultureRus);
                                        int IndexOf = (int)Val;
                                        CommonData.Setting.bUpdateTemplate.State |= !(mp.State == IndexOf);
                                        CommonData.Setting.bUpdateResult.State |= (mp.State == 1 && IndexOf > 1) || (mp.State > 1 && IndexOf == 1);
                                        mp.State = IndexOf;
                                        break;
                                    }
                            }
                            break;
                        }
                    default:
                        break;
                }
                // The updated parameter is written back before the item is recoloured for its
                // state.
                CommonData.Setting.MeasParamValues[d.id_Param] = mp;
                GetColorMeasParam(e.Item, mp.State);
                if (d.typeParam == CommonData.Setting.TypeMask || d.typeParam == CommonData.Setting.TypeRatio || d.typeParam == CommonData.Setting.TypeMaskMulti || d.typeParam == CommonData.Setting.TypeMaskEx)
                {
                    if (d.id_Norm == (int)CommonData.Setting.MeasParams.LOWDIVATION || d.id_Norm == (int)CommonData.Setting.MeasParams.HIGHDIVATION)
                    {
                        if (Change)
                        {
                            // Open charts are keyed "slot_signal_measParam", for example "0_3_12".
                            // Only a chart for this cycle and signal is redrawn, and only after a
                            // mask norm actually changed.
                            string ChartIndex = CommonData.Setting.curParamValues.ToString()+ "_" + d.id_Signal+ "_" + d.id_measParam;
                            if (CommonData.Setting.ChartForms.ContainsKey(ChartIndex))
                            {
                                ChartForm ChartF = (ChartForm)CommonData.Setting.ChartForms[ChartIndex];
                                ChartF.UpdateMaskOnChart();
                                ChartF.fastChart1.RepaintDrawRegion();
                            }
                        }
                    }
                }
            }
            else
            {
                // Under parent 14, any change marks both template and result. The value, truncated
                // to int, drives the item colour.
                if (d.id_Parent == 14)
                {
                    CommonData.Setting.bUpdateTemplate.State |= e.IsChanged;
                    CommonData.Setting.bUpdateResult.State |= e.IsChanged;
                    int curState = (int)Convert.ToDouble(d.curVal, CommonData.Setting.cultureRus);
                    CommonData.Setting.ParamValues[d.id_Param] = d;
                    GetColorMeasParam(e.Item,curState);
                }
                else
                {
                    // Under parents 4 and 5, a change marks only the scenario. Under any other
                    // parent, it marks the template.
                    if (d.id_Parent == 5 || d.id_Parent == 4)
                    {
                        CommonData.Setting.bUpdateScn |= e.IsChanged;
                    }
                    else
                    {
                        if (CommonData.Setting.bUpdateTemplate != null)
                        {
                            CommonData.Setting.bUpdateTemplate.State |= e.IsChanged;
                        }
                    }
                    if (CommonData.Setting.ParamValues != null)
                    {
                        CommonData.Setting.ParamValues[d.id_Param] = d;
                        UpdateAdress(e.Item.Parent, e.Item, d);
                    }
                }
            }

            // The result item shows the update marker while the result flag is set and is blank
            // otherwise. Its text is rebuilt as name, delimiter and value.
            DataStruct.TDataEx DataResult = (DataStruct.TDataEx)ResultItemEdit.Tag;
            if (CommonData.Setting.bUpdateResult.State)
            {
                DataResult.curVal = "ОБНОВИТЬ";
            }
            else
            {
                DataResult.curVal = "";
            }
			ResultItemEdit.Tag= DataResult;
            ResultItemEdit.Text = DataResult.Name + DataResult.Str_Delimiter + DataResult.curVal.ToString();

            // Dependents are reloaded whenever either flag is set, which includes flags left over
            // from earlier edits.
            if (CommonData.Setting.bUpdateTemplate.State || CommonData.Setting.bUpdateResult.State)
            {
                 UpdateListView(e.Item);
            }

            // Editing parameter 6 clears the result flag after the marker and the refresh have
            // used it.
            if (d.id_Param == 6)
            {
                CommonData.Setting.bUpdateResult.State = false;
            }

            // A frequency band edit finds the config item among the edited item's siblings. A
            // distance edit looks three levels up. CalculateDistance then recomputes that config
            // item.
            bool FlagFreqBand=(d.id_Param == CommonData.Setting.T_FreqBand);
            bool FlagDist = CommonData.Setting.Distance.Contains(d.id_Param);
            if (FlagFreqBand || FlagDist)
            {
                TreeListViewItem find_item;
                if (FlagFreqBand)
                {
                    find_item = treeListView1.GetItem(e.Item.Parent, CommonData.Setting.T_Config);
                }
                else
                {
                    find_item = treeListView1.GetItem(e.Item.Parent.Parent.Parent, CommonData.Setting.T_Config);
                }

                if (find_item != null)
                {
                    DataStruct.TDataEx data = (DataStruct.TDataEx)find_item.Tag;
                    CalculateDistance(find_item, data);
                    find_item.Tag = data;
                }
            }

            //Для синхронизации имени
            if (d.id_Param == CommonData.Setting.T_TaskNama)
            {
                int id_template = CommonData.Setting.GetMaxIdx("Table_TEMPLATE", "ID_TEMPLATE");
                // The template item takes the display name of the chosen task, or "" if no list
                // entry matches. Its id_curVal of -1 is the value AddCycleToScn treats as "no
                // template chosen".
                DataStruct.TDataEx dt = (DataStruct.TDataEx)TemplateItemEdit.Tag;
                string s = "";
                for (int i = 0; i < d.ListValues.Count; i++)
                {
                    DataStruct.List_id dList = null;
                    dList = (DataStruct.List_id)d.ListValues[i];
                    if (dList.i_ID == d.curVal.ToString()) 
                    { 
                        s = dList.s_NAME; 
                        break; 
                    }
                }
                dt.curVal = s;
                dt.id_curVal = -1;
                TemplateItemEdit.Text = dt.Name + dt.Str_Delimiter + dt.curVal.ToString();
                // After the task name changes, the template is no longer flagged, while the
                // scenario and the task are.
                CommonData.Setting.bUpdateTemplate.State = false;
                CommonData.Setting.bUpdateScn = true;
                bUpdateTask = true;
            }
            else
            {
                // Any other edit that leaves the template changed also marks the scenario for
                // update.
                if (CommonData.Setting.bUpdateTemplate.State)
                {
                    CommonData.Setting.bUpdateScn = true;
                }
            }
        }

        /// <summary>
        /// Writes val into sibling parameter 61 and redraws its text using ConvertTime with the
        /// parameter's format. Returns whether the old value differed. Returns false when the
        /// sibling is missing, and int.Parse throws if its old value is not an integer.
        /// </summary>
        private bool CorrectTimer(TreeListViewItem Item, int val)
        {
            bool Change=false;
            TreeListViewItem BlockDelayTime = treeListView1.GetItem(Item.Parent,61);
            if (BlockDelayTime==null) return Change;
            DataStruct.TDataEx BlockDelayTime_DTX=(DataStruct.TDataEx)BlockDelayTime.Tag;
            Change = !(int.Parse(BlockDelayTime_DTX.curVal.ToString()) == val);
            BlockDelayTime_DTX.curVal = val;
            BlockDelayTime.Tag = BlockDelayTime_DTX;
            BlockDelayTime.Text = BlockDelayTime_DTX.Name +BlockDelayTime_DTX.Str_Delimiter + NewPocketControls.ConvertTime.ConvertValue(BlockDelayTime_DTX.Format_Param,Convert.ToInt64(BlockDelayTime_DTX.curVal));
            return Change;
        }

        private void Calculate_Mask_Channel()
        {
            // The frequency band value is the number of stations. Only the first that many entries
            // of Transit are read.
            int CountStation = int.Parse(((DataStruct.TDataEx)CommonData.Setting.ParamValues[CommonData.Setting.T_FreqBand]).curVal.ToString());

            int Channel_FD30 = 0;
            int Channel_FD35 = 0;
            int Channel_FD40 = 0;
            int Channel_GD10 = 0;

            // Each station's value is counted by type: 1, 2, 3 or 4. Any other value is ignored.
            for (int i = 0; i < CountStation; i++)
            {
                switch (int.Parse(((DataStruct.TDataEx)CommonData.Setting.ParamValues[(int)CommonData.Setting.Transit[i]]).curVal.ToString()))
                {
                    case 3:
                        {
                            Channel_FD30++;
                            break;
                        }
                    case 4:
                        {
                            Channel_FD35++;
                            break;
                        }
                    case 1:
                        {
                            Channel_FD40++;
                            break;
                        }
                    case 2:
                        {
                            Channel_GD10++;
                            break;
                        }
                }
            }

            string str_id_mask = "";
            string str_id_mask_min = "";
            string str_id_gd = "";
            string str_id_gd_min = "";

            // For each non-zero counter, the entry at count-1 is taken from the matching tables
            // and appended as "id;". The order is fixed as 1, 2, 4, 3. For example, station values
            // 1, 1, 3 append SIP_60 entries at index 1, then SACK entries at index 0.
            if (Channel_FD40 > 0)
            {
                str_id_mask = str_id_mask + CommonData.Setting.SIP_60_max_FD[Channel_FD40 - 1] + ";";
                str_id_mask_min = str_id_mask_min + CommonData.Setting.SIP_60_min_FD[Channel_FD40 - 1] + ";";
                str_id_gd = str_id_gd + CommonData.Setting.SIP_60_max_GD[Channel_FD40 - 1] + ";";
                str_id_gd_min = str_id_gd_min + CommonData.Setting.SIP_60_min_GD[Channel_FD40 - 1] + ";";
            }
            if (Channel_GD10 > 0)
            {
                str_id_mask = str_id_mask + CommonData.Setting.SIP_300_max_FD[Channel_GD10 - 1] + ";";
                str_id_mask_min = str_id_mask_min + CommonData.Setting.SIP_300_min_FD[Channel_GD10 - 1] + ";";
                str_id_gd = str_id_gd + CommonData.Setting.SIP_300_max_GD[Channel_GD10 - 1] + ";";
                str_id_gd_min = str_id_gd_min + CommonData.Setting.SIP_300_min_GD[Channel_GD10 - 1] + ";";
            }

            if (Channel_FD35 > 0)
            {
                str_id_mask = str_id_mask + CommonData.Setting.SACO_max_FD[Channel_FD35 - 1] + ";";
                str_id_mask_min = str_id_mask_min + CommonData.Setting.SACO_min_FD[Channel_FD35 - 1] + ";";
                str_id_gd = str_id_gd + CommonData.Setting.SACO_max_GD[Channel_FD35 - 1] + ";";
                str_id_gd_min = str_id_gd_min + CommonData.Setting.SACO_min_GD[Channel_FD35 - 1] + ";";
            }

            if (Channel_FD30 > 0)
            {
                str_id_mask = str_id_mask + CommonData.Setting.SACK_max_FD[Channel_FD30 - 1] + ";";
                str_id_mask_min = str_id_mask_min + CommonData.Setting.SACK_min_FD[Channel_FD30 - 1] + ";";
                str_id_gd = str_id_gd + CommonData.Setting.SACK_max_GD[Channel_FD30 - 1] + ";";
                str_id_gd_min = str_id_gd_min + CommonData.Setting.SACK_min_GD[Channel_FD30 - 1] + ";";
            }
            // A list that stays empty becomes "0;", the same empty-mask form used in the end-edit
            // handler.
            if (str_id_mask == "") str_id_mask = "0;";
            if (str_id_mask_min == "") str_id_mask_min = "0;";
            if (str_id_gd == "") str_id_gd = "0;";
            if (str_id_gd_min == "") str_id_gd_min = "0;";

            // The maximum and minimum masks are written to the AFR_dB_Hz and GrD_ms_Hz high and
            // low norms, always loaded from the database.
            UpdateMaskToParam(str_id_mask, "AFR_dB_Hz", (int)CommonData.Setting.MeasParams.HIGHDIVATION, true, "", 0, "", "");
            UpdateMaskToParam(str_id_mask_min, "AFR_dB_Hz", (int)CommonData.Setting.MeasParams.LOWDIVATION, true, "", 0, "", "");
            UpdateMaskToParam(str_id_gd, "GrD_ms_Hz", (int)CommonData.Setting.MeasParams.HIGHDIVATION, true, "", 0, "", "");
            UpdateMaskToParam(str_id_gd_min, "GrD_ms_Hz", (int)CommonData.Setting.MeasParams.LOWDIVATION, true, "", 0, "", "");
        }

        /// <summary>
        /// Finds the first measurement parameter whose Signature matches. Hashtable order is
        /// unspecified, so with duplicate signatures the choice is arbitrary. Its norm item of type
        /// type_norm is found under MeasSignalItemEdit. The method does nothing if either lookup
        /// fails.
        /// </summary>
        private void UpdateMaskToParam(string str_id_mask, string str_id_param, int type_norm, bool FromDB, string name, int cnt_point, string ArrX, string ArrY)
        {
            CommonData.MeasParam mp = null;
            foreach (DictionaryEntry de in CommonData.Setting.MeasParamValues)
            {
                CommonData.MeasParam MeasP = (CommonData.MeasParam)de.Value;
                if (MeasP.Signature == str_id_param)
                {
                    mp = MeasP; 
                    break;
                }
            }
            if (mp != null)
            {
                string ParamInfo = "";
                DataStruct.TDataEx Norm = (DataStruct.TDataEx)mp.d;
                TreeListViewItem item = treeListView1.GetItem(MeasSignalItemEdit, Norm.id_Param, type_norm);
                if (item == null) return;
                DataStruct.TDataEx d = (DataStruct.TDataEx)item.Tag;
                // FromDB takes mask ids from str_id_mask. Otherwise the mask comes from the name,
                // point count and coordinate strings. Both paths fill ParamInfo for the item text.
                if (FromDB)
                {
                    SetMaskToParamFromDB(str_id_mask, d, mp, ref ParamInfo);
                }
                else
                {
                    SetMaskToParamFromArray(str_id_mask, d, mp, ref ParamInfo, name, cnt_point, ArrX, ArrY);
                }
                item.Text = d.Name + d.Str_Delimiter + ParamInfo;
                item.Tag = d;
             
                // Unlike the end-edit handler, any open chart for this cycle and signal is redrawn
                // without checking whether the mask changed.
                string ChartIndex = CommonData.Setting.curParamValues.ToString() + "_" + Norm.id_Signal + "_" + Norm.id_measParam;
                if (CommonData.Setting.ChartForms.ContainsKey(ChartIndex))
                {
                    ChartForm ChartF = (ChartForm)CommonData.Setting.ChartForms[ChartIndex];
                    ChartF.UpdateMaskOnChart();
                    ChartF.fastChart1.RepaintDrawRegion();
                }
            }
        }
	}
}
