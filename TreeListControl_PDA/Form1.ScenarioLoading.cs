/*
 * Saves and reloads test scenarios in the SQLite store, working from the form's tree items. A
 * scenario is a series of cycles, each tying a template to an output address and an input address.
 * On save, UpdateScnParam rebuilds the scenario's cycle rows, and SaveAddress reuses or creates
 * address records. On load, GetScnFromDB and GetResult_ScnFromDB clear the tree and shared Setting
 * state, then rebuild each cycle in NUM_CYCLE order through GetTemplateCycleParam, GetAddressParam
 * and AddCycleToScn. Dispose releases the shared file mapping and its handle, and closes the
 * database only when the bAlreadyExists flag is not set.
 */
using System;
using System.Windows.Forms;
using System.Data;

using CommonData;
using DataStruct;
using SQLiteEngine;
using FTDI_Device;
using TreeListControl_PDA;

namespace TreeListControl_PDA
{
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Walks the subtree in post-order and writes one VALUE row per node, with each node's own
        /// row after those of its descendants. Children whose bMeasList is 1 or 4 are not written
        /// to Table_Name; they go to TABLE_TEMPLATE_MEAS_PARAM instead. Doubling single quotes
        /// keeps a value such as O'k a valid SQL literal.
        /// </summary>
        public void SetNewVal(TreeListViewItem item, String Table_Name, Int32 ID_TEMPLATE)
        {
            Int32 i;
            TDataEx temp;

            for (i = 0; i < item.Items.Count; i++)
            {
                temp = (TDataEx)item.Items[i].Tag;
                if (temp.bMeasList == 1 || temp.bMeasList == 4)
                {
                    SetNewValMeasParam(item.Items[i], "TABLE_TEMPLATE_MEAS_PARAM", ID_TEMPLATE);
                    continue;
                }

                if (item.Items[i].Items.Count == 0) Setting.InsertRow(Table_Name, "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE", ID_TEMPLATE + "," + temp.id_Parent + "," + temp.id_Param + ",'" + Setting.ConvertToString(temp.curVal).Replace("'", "''") + "'");
                else
                {
                    // A non-leaf child writes its own row at the end of this recursive call, so it
                    // needs no insert here.
                    SetNewVal(item.Items[i], Table_Name, ID_TEMPLATE);
                }
            }

            TDataEx root = (TDataEx)item.Tag;
            Setting.InsertRow(Table_Name, "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE", ID_TEMPLATE + "," + root.id_Parent + "," + root.id_Param + ",'" + Setting.ConvertToString(root.curVal).Replace("'", "''") + "'");
        }

        // Set not use flags for measuring variable
        private void SetNewValMeasParam(TreeListViewItem item, String Table_Name, Int32 ID_TEMPLATE)
        {
            Int32 i;
            String strNormH, strNormL;
            TDataEx temp;
            TreeListViewItem item1;

            // Writes one row per measured parameter, with the parameter's curVal unquoted as FLAGS
            // and the high and low norms read from its children.
            for (i = 0; i < item.Items.Count; i++)
            {
                temp = (TDataEx)item.Items[i].Tag;
                // Stays "not use" when no child carries that norm id. If several children share
                // the id, the last one wins.
                strNormH = "not use";
                strNormL = "not use";

                item1 = item.Items[i];
                for (Int32 j = 0; j < item1.Items.Count; j++)
                {
                    TDataEx temp2 = (TDataEx)item1.Items[j].Tag;
                    if (temp2.id_Norm == 84)// high norm
                    {
                        strNormH = temp2.curVal.ToString();
                    }

                    if (temp2.id_Norm == 85)// low norm
                    {
                        strNormL = temp2.curVal.ToString();
                    }
                }

                Setting.InsertRow(Table_Name, "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L", ID_TEMPLATE + "," + temp.id_Param + "," + temp.curVal + ",'" + strNormH.Replace("'", "''") + "','" + strNormL.Replace("'", "''") + "'");
            }
        }

        private void UpdateScnParam(Int32 ID_Scn)
        {
            Int32 i;
            // CurrIdx is passed by ref through every SaveAddress call below, so new address ids
            // keep counting up across both addresses and all cycles.
            Int32 CurrIdx = Setting.GetMaxIdx("TABLE_ADDRESS", "ID_ADDRESS");
            Setting.curID_Address_out = 0;
            Setting.curID_Address_in = 0;

            // The scenario's cycle rows are deleted and rewritten, so NUM_CYCLE always runs 0..n-1
            // in tree order.
            String sqlstr = "DELETE FROM TABLE_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=" + ID_Scn;
            StatementParser.UpdateSQLite(sqlstr);

            for (i = 0; i < ScnItem.Items.Count; i++)
            { 
                // Loads the edit items for cycle i. SaveAddress and the insert read them, so this
                // call must come first.
                GetAllEditItems(i);
                Setting.curID_Address_out = SaveAddress(AddressOutItemEdit, ref CurrIdx);
                Setting.curID_Address_in = SaveAddress(AddressInItemEdit, ref CurrIdx);
                Setting.InsertRow("TABLE_SCN_TEMPLATE_ADDRESS", "ID_SCN,ID_TEMPLATE,ID_ADDRESS_OUT,ID_ADDRESS_IN,NUM_CYCLE", ID_Scn + "," + ((TDataEx)TemplateItemEdit.Tag).id_curVal + "," + Setting.curID_Address_out + "," + Setting.curID_Address_in + "," + i);
            }
        }


        /// <summary>
        /// Returns the id of an address whose element list and values exactly match Adr's children.
        /// It reuses a stored id or allocates CurrIdx+1, and also writes that id into Adr.Tag.
        /// </summary>
        public Int32 SaveAddress(TreeListViewItem Adr, ref Int32 CurrIdx)
        {
            Int32 i;
            Int32 NumAddr = -1;
            String strList = "";
            String strValues = "";
            TDataEx temp;
            for (i = 0; i < Adr.Items.Count; i++)
            {
                // For children with ids 3 and 5 and values A and B, this builds "3;5" and "A\B".
                // An address with no children gives two empty strings.
                if (strList.Length > 0) strList = strList + ";";
                if (strValues.Length > 0) strValues = strValues + "\\";
                temp = (TDataEx)Adr.Items[i].Tag;
                strList = strList + temp.id_Param;
                strValues = strValues + temp.curVal;
            }

            DataSet ds_Address = new DataSet();
            String sqlstr = "Select * FROM TABLE_ADDRESS WHERE (TABLE_ADDRESS.LIST_ELEM=\"" + strList + "\") AND (TABLE_ADDRESS.VALUE=\"" + strValues.Replace("\"", "\"\"") + "\")";
            StatementParser.ReturnResults(sqlstr, ref ds_Address, "TABLE_ADDRESS");

            // No match: a new TABLE_ADDRESS row is inserted, plus one TABLE_ADDRESS_ELEM row per
            // child. If several rows match, the first is used.
            if (ds_Address.Tables["TABLE_ADDRESS"].Rows.Count == 0)
            {
                NumAddr = ++CurrIdx;
                Setting.InsertRow("TABLE_ADDRESS", "ID_ADDRESS,LIST_ELEM,VALUE", NumAddr + ",'" + strList + "','" + strValues.Replace("'", "''") + "'");
                for (i = 0; i < Adr.Items.Count; i++)
                {
                    temp = (TDataEx)Adr.Items[i].Tag;
                    Setting.InsertRow("TABLE_ADDRESS_ELEM", "ID_ADDRESS,ID_ELEM_ADR,VALUE", NumAddr + "," + temp.id_Param + ",'" + temp.curVal.ToString().Replace("'", "''") + "'");
                }
            }
            else
            {
                NumAddr = Convert.ToInt32(ds_Address.Tables["TABLE_ADDRESS"].Rows[0]["ID_ADDRESS"]);
            }

            ((TDataEx)(Adr.Tag)).id_curVal = NumAddr;
            return NumAddr;
        }

        public void GetScnFromDB(Int32 ID)
        {
            DataSet ds_Scn = new DataSet();

            String sqlstr = "Select * FROM TABLE_SCN_TEMPLATE_ADDRESS WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=" + ID + " ORDER BY TABLE_SCN_TEMPLATE_ADDRESS.NUM_CYCLE";
            StatementParser.ReturnResults(sqlstr, ref ds_Scn, "TABLE_SCN");


            // Resets the tree, charts, parameter values and cycle counters before any cycle is
            // rebuilt, so rows from an earlier scenario don't carry over.
            ScnItem.Items.Clear();
            ClearChartForms();
            Setting.ClearParamValues();
            Setting.CountCycle = 0;
            Setting.CurrentCycle = 0;

            ((TDataEx)(ScnItem.Tag)).id_curVal = ID;


            Int32 idTemplate, idOut, idIn;
            foreach (DataRow Row in ds_Scn.Tables["TABLE_SCN"].Rows)
            {
                idTemplate = Convert.ToInt32(Row["ID_TEMPLATE"]);
                idOut = Convert.ToInt32(Row["ID_ADDRESS_OUT"]);
                idIn = Convert.ToInt32(Row["ID_ADDRESS_IN"]);

                // Template parameters and address elements must be loaded before AddCycleToScn,
                // which builds the cycle from them.
                GetTemplateCycleParam(idTemplate);
                GetAddressParam(idOut, idIn);

                // Clears the form-level result set so no earlier results are shown with the loaded
                // cycles.
                if (ds_Res_Scn != null) ds_Res_Scn.Clear();
                // add cycle
                AddCycleToScn(-1, false);
                ((TDataEx)(TemplateItemEdit.Tag)).id_curVal = idTemplate;
                OpenCfgTemplate(idTemplate, true, Setting.curParamValues);

            }
            Setting.bUpdateScn = false;
        }

        private void GetAddressParam(Int32 ID_AdrOut, Int32 ID_AdrIn)
        {
            ds_AddressCycle = new DataSet();
            String sqlstr = "Select * FROM TABLE_ADDRESS_ELEM WHERE TABLE_ADDRESS_ELEM.ID_ADDRESS=" + ID_AdrOut + " OR TABLE_ADDRESS_ELEM.ID_ADDRESS=" + ID_AdrIn;
            String sqltab = "TABLE_ADDRESS_ELEM";
            StatementParser.ReturnResults(sqlstr, ref ds_AddressCycle, sqltab);
            // Keying on ID_ELEM_ADR allows lookup by element id. It also requires element ids to
            // be unique across the two addresses; setting the key throws on duplicates.
            ds_AddressCycle.Tables[sqltab].PrimaryKey = new DataColumn[] { ds_AddressCycle.Tables[sqltab].Columns["ID_ELEM_ADR"] };          
        }

        public void GetResult_ScnFromDB(Int32 ID_Res, Int32 ID_Scn)
        {
            // This local DataSet holds both result cycles and scenario rows. The form-level
            // ds_Res_Scn is left untouched.
            DataSet ds_Res_Scn;
            ds_Res_Scn = new DataSet();

            String sqlstr = "Select * FROM TABLE_RES_CYCLE WHERE TABLE_RES_CYCLE.ID_RES_SCN=" + ID_Res + " ORDER BY TABLE_RES_CYCLE.NUM_CYCLE,TABLE_RES_CYCLE.NUM_CYCLE_REPEAT ASC";
            StatementParser.ReturnResults(sqlstr, ref ds_Res_Scn, "TABLE_RES_CYCLE");

            sqlstr = "Select * FROM TABLE_SCN_TEMPLATE_ADDRESS WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=" + ID_Scn + " ORDER BY TABLE_SCN_TEMPLATE_ADDRESS.NUM_CYCLE ASC";
            StatementParser.ReturnResults(sqlstr, ref ds_Res_Scn, "TABLE_SCN_TEMPLATE_ADDRESS");

            ScnItem.Items.Clear();
            ClearChartForms();
            Setting.ClearParamValues();
            Setting.CountCycle = 0;
            Setting.CurrentCycle = 0;

            ((TDataEx)(ScnItem.Tag)).id_curVal = ID_Scn;
            Int32 NumCycle = -1;
            Int32 idTemplate, idOut, idIn, id_Cycle, NumRepeate, maxRepeate;
            foreach (DataRow Row in ds_Res_Scn.Tables["TABLE_SCN_TEMPLATE_ADDRESS"].Rows)
            {
                // Cycles are matched by position in NUM_CYCLE order rather than by the scenario
                // row's NUM_CYCLE value.
                NumCycle++;
                idTemplate = Convert.ToInt32(Row["ID_TEMPLATE"]);
                idOut = Convert.ToInt32(Row["ID_ADDRESS_OUT"]);
                idIn = Convert.ToInt32(Row["ID_ADDRESS_IN"]);

                Int32 idRes = -1;
                maxRepeate = -1;
                DataRow row_cycle = null;
                // Takes the result of the highest repeat for this cycle. For repeats 0, 1 and 2,
                // the row with repeat 2 supplies ID_RESULT. Ties keep the earlier row, and idRes
                // stays -1 if the cycle has no result.
                foreach (DataRow Row2 in ds_Res_Scn.Tables["TABLE_RES_CYCLE"].Rows)
                {
                    id_Cycle = Convert.ToInt32(Row2["NUM_CYCLE"]);
                    if (id_Cycle == NumCycle)
                    {
                        NumRepeate = Convert.ToInt32(Row2["NUM_CYCLE_REPEAT"]);//only max repeate
                        if (maxRepeate < NumRepeate)
                        {
                            maxRepeate = NumRepeate;
                            row_cycle = Row2;
                        }
                    }
                }
                if (maxRepeate > -1)
                {
                    idRes = Convert.ToInt32(row_cycle["ID_RESULT"]);
                }

                GetResultScnParam(idRes);

                GetTemplateCycleParam(idTemplate);
                GetAddressParam(idOut, idIn);

                // add cycle
                AddCycleToScn(-1, false);
                ((TDataEx)(TemplateItemEdit.Tag)).id_curVal = idTemplate;
                // The template config is opened only while Setting.CurrentCycle is 0 at this
                // point.
                if (Setting.CurrentCycle == 0) OpenCfgTemplate(idTemplate, true, Setting.curParamValues);
            }
            Setting.bUpdateScn = false;
        }


        public void GetResult_CycleFromDB(Int32 ID_Res)
        {
            GetResultScnParam(ID_Res);
            // Loads the stored dataset named by parameter 17's current value into ResultItemEdit,
            // then redraws the charts from it.
            OpenDataset(6, (Int32)((TDataEx)Setting.ParamValues[17]).curVal, ResultItemEdit);
            Update_chart_forms();
        }

        /// <summary>
        /// Expanding a node also selects it.
        /// </summary>
        private void treeListView1_AfterExpand(object sender, TreeListViewEventArgs e)
        {
            ((ListViewItem)e.Item).Selected = true;
        }


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            FT_Common.CloseFileMapping();
            // StorePage is raised to at least 3000 before it is passed to SetSystemMemoryDivision.
            if (StorePage < 3000) StorePage = 3000;
            SetSystemMemoryDivision(StorePage);
            
            // Zeroing the handle after closing it stops a second Dispose from closing it again.
            // This unmanaged cleanup also runs when disposing is false.
            if (TDA9UniqueMapping != IntPtr.Zero)
            {
                System.Runtime.InteropServices.API.APIsUser32.CloseHandle(TDA9UniqueMapping);
                TDA9UniqueMapping = IntPtr.Zero;
            }
            
            if( disposing )
			{
				// The database is closed only when bAlreadyExists is false.
				if (!bAlreadyExists)
					CloseDataBase(true);
				
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
