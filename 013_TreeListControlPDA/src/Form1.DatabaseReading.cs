/*
 * Loads data from the database into the form: it opens the database file, builds tree list items
 * from query results, creates the scenario root item and fills measurement results for a
 * parameter. OpenDataBase has to succeed first, because every query afterwards goes through
 * SQLiteEngine.StatementParser on the file it opened. OpenDataset composes one SELECT for a
 * section and task, loads it into a DataSet, finds the tree item whose tag id equals the section
 * through the recursive GetParent and passes both to AddItems. GetResParam reads scalar rows from
 * ds_Res_Scn, or vector rows through the GetVectParam overloads, and stores the result back into
 * the shared MeasParamValues table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using Microsoft.Win32;
using CommonData;

namespace TreeListControl_PDA
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Read data  Param
        /// </summary>
        public void GetResParam(ref CommonData.Result ResParam, DataStruct.TDataEx d)
        {
            // Looks up the stored measurement parameter by d.id_Param in the shared
            // MeasParamValues table. The new result object is created before any row is read, so
            // every field with no matching row keeps the value NewResult gave it.
            MeasParam mpar = (MeasParam)CommonData.Setting.MeasParamValues[d.id_Param];
            // bVector is true only when the stored parameter's own typeParam is 2; the switch
            // below branches on the typeParam of the passed d instead.
            bool bVector = (((DataStruct.TDataEx)mpar.d).typeParam == 2) ? true : false;
            ResParam.Res = MetPar.NewResult(mpar, bVector);
            ResParam.isNew = true;
            ResParam.id_param = d.id_Param;
            // Picks the result layout: 2 reads a value with norm flags, 0 also reads MO, SKO and
            // the tolerance limits, and 1, 3, 4 and 5 read whole vectors; any other type reads
            // nothing but still reaches the write-back after the switch.
            switch (d.typeParam)
            {
                case 2://val+norm
                    #region val+norm
                    // With no result DataSet the method returns before the write-back after the
                    // switch, so MeasParamValues keeps its old ResultValue while ResParam already
                    // holds the fresh, unfilled result.
                    if (ds_Res_Scn == null) return ;
                    DataRow drow_val;
                    // Each lookup is keyed by the pair (parameter id, attribute id) in
                    // TABLE_RESULT, and a missing row or empty VALUE leaves the default. Attribute
                    // 86 feeds Val, stored here as the raw database object in the object[] form of
                    // Val.
                    drow_val = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 86 });
                    if (drow_val != null && drow_val["VALUE"].ToString() != "")
                    {
                        ((object[])ResParam.Res.Val)[0] = drow_val["VALUE"];
                    }
                    drow_val = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 238 });
                    if (drow_val != null && drow_val["VALUE"].ToString() != "")
                    {
                        // Attribute 238 is parsed as an integer and cast to NORM; it fills both
                        // the first element and Nrm_All, since this layout holds a single value.
                        ResParam.Res.Nrm[0] = (NORM)Convert.ToInt32(drow_val["VALUE"], CommonData.Setting.cultureRus);
                        ResParam.Res.Nrm_All = (NORM)Convert.ToInt32(drow_val["VALUE"], CommonData.Setting.cultureRus);
                    }

                  
                    drow_val = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 222 });
                    if (drow_val != null && drow_val["VALUE"].ToString() != "")
                    {
                        // As in the other branches, a VALUE equal to strNoMeters, or containing
                        // strNoMeters1, is stored as the marker -99999999 instead of being converted.
                        if (drow_val["VALUE"].ToString() != CommonData.Setting.strNoMeters && drow_val["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0)
                        {
                            ResParam.Res.Class_All_R  = 
                                Convert.ToInt32(drow_val["VALUE"], CommonData.Setting.cultureRus);
                        }
                        else
                        {
                            ResParam.Res.Class_All_R  = -99999999;
                        }
                    }                    
                    // Attribute 239 fills Nrm_All_R, which is kept apart from Nrm_All read from
                    // 238.
                    drow_val = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 239 });
                    if (drow_val != null && drow_val["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Nrm_All_R  = (NORM)Convert.ToInt32(drow_val["VALUE"], CommonData.Setting.cultureRus);
                    }
                    
                    break;
                    #endregion
                case 0://Value + Norm + MO + SKO+Допуска
                    #region Value + Norm + MO + SKO +Допуска
                    if (ds_Res_Scn == null) return ;
                    DataRow drowval, drowodr;
                    // Unlike case 2, the value is parsed with cultureRus into element 0 of a float
                    // array, so Val must be a float[] for this layout; a non-numeric string throws
                    // FormatException.
                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 86 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ((float[])ResParam.Res.Val)[0] = Convert.ToSingle(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }

                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 238 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Nrm[0] = (NORM)Convert.ToInt32(drowval["VALUE"], CommonData.Setting.cultureRus);
                        ResParam.Res.Nrm_All = (NORM)Convert.ToInt32(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }

                    // Attributes 241, 242, 507 and 509 each fill only element 0 of MO, SKO,
                    // Dopusk_Up and Dopusk_Dn, so these arrays must already hold at least one
                    // element.
                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 241 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.MO[0] = Convert.ToSingle(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }
                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 242 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.SKO[0] = Convert.ToSingle(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }
                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 507 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Dopusk_Up[0] = Convert.ToSingle(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }
                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 509 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Dopusk_Dn[0] = Convert.ToSingle(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }

                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 222 });

                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        if (drowval["VALUE"].ToString() != CommonData.Setting.strNoMeters && drowval["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0)
                        {
                            ResParam.Res.Class_All_R  =
                                Convert.ToInt32(drowval["VALUE"], CommonData.Setting.cultureRus);
                        }
                        else 
                        {
                            ResParam.Res.Class_All_R  = -99999999;
                        }
                    } 

                    drowval = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 239 });
                    if (drowval != null && drowval["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Nrm_All_R  = (NORM)Convert.ToInt32(drowval["VALUE"], CommonData.Setting.cultureRus);
                    }

                    break;
                    #endregion
                case 1:
                case 3:
                case 4:
                case 5:
                    #region all vector
                    if (ds_Res_Scn == null) return ;

                    // Vector rows come from Table_RESULT_VECT; the GetVectParam overload is chosen
                    // by the declared type of each Res field, and a found row replaces both the
                    // array and its size field. X (240), values (86) and norms (238) are read
                    // first because Cnt and Nrm_All below depend on them.
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_X, ref ResParam.Res.X, 240, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Val, ref ResParam.Res.Val, 86, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm, ref ResParam.Res.Nrm, 238, d.id_Param);
                    // Cnt is reallocated to the X length only when the lengths differ, and the new
                    // array is all zeros; e.g. sz_X 50 with a 40-element Cnt gives a fresh
                    // 50-element array. If the X row was missing, sz_X keeps its earlier value.
                    if (ResParam.Res.Cnt.Length != ResParam.Res.sz_X)
                    {
                        ResParam.Res.Cnt = new int[ResParam.Res.sz_X];
                        for (int i = 0; i < ResParam.Res.sz_X; i++)
                    		ResParam.Res.Cnt[i] = 0;
                    }

                    // The overall norm is the worst element: the loop stops at the first norm2,
                    // otherwise any norm1 lifts it from norm0; e.g. {norm0, norm1, norm0} gives
                    // norm1 and {norm1, norm2} gives norm2. The loop walks sz_Norm elements, so
                    // Nrm must hold at least that many.
                    ResParam.Res.Nrm_All = NORM.norm0 ;
                    for (int i = 0; i < ResParam.Res.sz_Norm; i++)
                    {
                        if (ResParam.Res.Nrm[i] == NORM.norm2)
                        {
                            ResParam.Res.Nrm_All = NORM.norm2;
                            break;
                        }
                        else if (ResParam.Res.Nrm[i] == NORM.norm1 && ResParam.Res.Nrm_All == NORM.norm0 )
                        {
                            ResParam.Res.Nrm_All = NORM.norm1 ;
                        }
                    }

                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_MO, ref ResParam.Res.MO, 241, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_SKO, ref ResParam.Res.SKO, 242, d.id_Param);
                    // The X and value arrays of the high and low limits share one size field per
                    // pair (sz_Norm_H, sz_Norm_L), so the count left after each pair comes from
                    // the value row (84 or 85) whenever that row exists.
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_H, ref ResParam.Res.Norm_H_X, 601, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_H, ref ResParam.Res.Norm_H, 84, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_L, ref ResParam.Res.Norm_L_X, 600, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_L, ref ResParam.Res.Norm_L, 85, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Dopusk_Up, ref ResParam.Res.Dopusk_Up, 507, d.id_Param);
                    GetVectParam(ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Dopusk_Dn, ref ResParam.Res.Dopusk_Dn, 509, d.id_Param);

  
                    // The class and the overall norm are scalars even for vector layouts, so they
                    // are read from TABLE_RESULT, not Table_RESULT_VECT.
                    drowodr = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 222 });

                    if (drowodr != null && drowodr["VALUE"].ToString() != "")
                    {
                        if (drowodr["VALUE"].ToString() != CommonData.Setting.strNoMeters && drowodr["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0)
                        {
                            ResParam.Res.Class_All_R  =
                                Convert.ToInt32(drowodr["VALUE"], CommonData.Setting.cultureRus);
                        }
                        else
                        {
                            ResParam.Res.Class_All_R  = -99999999;
                        }
                    }

                    drowodr = GetDefVal(ds_Res_Scn, "TABLE_RESULT", new object[] { d.id_Param, 239 });
                    if (drowodr != null && drowodr["VALUE"].ToString() != "")
                    {
                        ResParam.Res.Nrm_All_R  = (NORM)Convert.ToInt32(drowodr["VALUE"], CommonData.Setting.cultureRus);
                    }

                 
                    break;

                    #endregion
            }
            ((CommonData.MeasParam)CommonData.Setting.MeasParamValues[d.id_Param]).ResultValue = ResParam;
        }

        /// <summary>
        /// Fills a float array held in an object reference from the row (id_Param, id_Attr) of
        /// tbName. CNT is copied to cnt whenever the row exists, even when it is zero or negative,
        /// and then Arr is left as it was. Nothing changes when ds is null or no row is found.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref object Arr, int id_Attr, int id_Param)
        {
            if (ds == null) return;
            DataRow dr;
            dr = GetDefVal(ds, tbName , new object[] { id_Param, id_Attr });
            if (dr != null)
            {
                cnt = Convert.ToInt32(dr["CNT"]);
                string val;
                val = CommonData.Setting.ConvertToString(dr["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new float[cnt];
                    // A VALUE containing "DELTA=" describes an evenly spaced axis: everything
                    // after the 6-character marker is parsed as the step, and element i becomes i
                    // times the step, e.g. CNT 4 with "DELTA=2" gives 0, 2, 4, 6; text before the
                    // marker is ignored. Any other string is parsed as a list by GetArrFromStr.
                    int delta_x = val.IndexOf("DELTA=");
                    if (delta_x > -1)
                    {
                        float dx = Convert.ToSingle(val.Substring(delta_x + 6), CommonData.Setting.cultureRus);
                        for (int i = 0; i < cnt; i++)
                        {
                            ((float[])Arr)[i] = (i * dx);
                        }
                    }
                    else CommonData.Setting.GetArrFromStr(val, ((float[])Arr), cnt);
                }
            }
        }
        /// <summary>
        /// Same reading as the object overload but into an int array, and with no null check on ds,
        /// so a null DataSet goes straight to GetDefVal. The step is parsed as an integer, so a
        /// step with a fractional part throws FormatException.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref int[] Arr, int id_Attr, int id_Param)
        {
            DataRow dr;
            dr = GetDefVal(ds, tbName , new object[] { id_Param, id_Attr });
            if (dr != null)
            {
                cnt = Convert.ToInt32(dr["CNT"]);
                string val;
                val = CommonData.Setting.ConvertToString(dr["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new int[cnt];
                    int delta_x = val.IndexOf("DELTA=");
                    if (delta_x > -1)
                    {
                        int dx = Convert.ToInt32(val.Substring(delta_x + 6), CommonData.Setting.cultureRus);
                        for (int i = 0; i < cnt; i++)
                        {
                            // i * dx is an int product, so a large count times a large step wraps
                            // around unless the build enables checked arithmetic.
                            Arr[i] = (i * dx);
                        }
                    }
                    else CommonData.Setting.GetArrFromStr(val, Arr, cnt);
                }
            }
        }
        /// <summary>
        /// Version for fields typed float[]; same rules as the int version, except that the step
        /// may have a fractional part.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref float[] Arr, int id_Attr, int id_Param)
        {
            DataRow dr;
            dr = GetDefVal(ds, tbName , new object[] { id_Param, id_Attr });
            if (dr != null)
            {
                cnt = Convert.ToInt32(dr["CNT"]);
                string val;
                val = CommonData.Setting.ConvertToString(dr["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new float[cnt];
                    int delta_x = val.IndexOf("DELTA=");
                    if (delta_x > -1)
                    {
                        float dx = Convert.ToSingle(val.Substring(delta_x + 6), CommonData.Setting.cultureRus);
                        for (int i = 0; i < cnt; i++)
                        {
                            Arr[i] = (i * dx);
                        }
                    }
                    else CommonData.Setting.GetArrFromStr(val, Arr, cnt);
                }
            }
        }
        /// <summary>
        /// NORM arrays have no DELTA form: when cnt is positive, the VALUE string is always handed
        /// to GetArrFromStr as a list of cnt entries.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref CommonData.NORM[] Arr, int id_Attr, int id_Param)
        {
            DataRow dr;
            dr = GetDefVal(ds, tbName, new object[] { id_Param, id_Attr });
            if (dr != null)
            {
                cnt = Convert.ToInt32(dr["CNT"]);
                string val;
                val = CommonData.Setting.ConvertToString(dr["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new CommonData.NORM[cnt];
                    CommonData.Setting.GetArrFromStr(val, Arr, cnt);
                }
            }
        }

        /// <summary>
        /// открывает БД
        /// </summary>
        bool OpenDataBase( )
        {
            string szCurDir;
            szCurDir = CommonData.Setting.assemblyFolder;
            // The path always comes from the analyzer settings and is published in
            // Setting.DBLocation for the rest of the program.
            CommonData.Setting.DBLocation = Setting.Analyzer_param.File_Database;

            // bDB_Attribute records whether this run has set the hidden flag; it is cleared first
            // so that both failed exits leave it false.
            Setting.bDB_Attribute = false;

            if (!File.Exists(CommonData.Setting.DBLocation))
            {
                System.Windows.Forms.MessageBox.Show("Файл " + CommonData.Setting.DBLocation + " не найден!", "Ошибка!");
                return false;
            }

            // The Hidden attribute serves as an in-use marker: if it is already set, another
            // running copy may hold the database, so the user chooses whether to go on, and No
            // returns without touching the file.
            if ((File.GetAttributes(CommonData.Setting.DBLocation) & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                if (System.Windows.Forms.MessageBox.Show("Файл " + CommonData.Setting.DBLocation + "\r\n возможно занят другой программой TDA-9!\r\n Хотите продолжить?",
                    "Внимание!", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
            }

            // SetAttributes replaces the whole attribute set, so flags such as ReadOnly are
            // dropped while the marker is set; the marker is set before the database is opened.
            File.SetAttributes(CommonData.Setting.DBLocation, FileAttributes.Hidden);
            Setting.bDB_Attribute = true;
            // Opening comes last; false is returned only by the two checks above, and an exception
            // from this call propagates to the caller.
            SQLiteEngine.StatementParser.OpenDataBase(CommonData.Setting.DBLocation);

            return true;
        }

        /// <summary>
        /// формирование Dataset к создание элементов TreeListView
        /// </summary>
        private void OpenDataset(int Section, int Task, System.Windows.Forms.TreeListViewItem ItemRoot)
        {
            // One SELECT is built, with its extra WHERE condition kept in groupMeasParam; it runs
            // into this local DataSet under the name in strTable, and that name tells AddItems how
            // to read the rows.
            DataSet ds = new DataSet();
            string groupMeasParam = "";

            string strTable = "";
            string select_cmd = "";

            // For section 67 only settings whose STR_ADDSQL does not exceed the current value of
            // parameter 47 are listed; the value is pasted into the SQL as text.
            if (Section == 67)
            {
                groupMeasParam = " AND (Table_SECTION_CYCLE_SETT.STR_ADDSQL <= " + ((DataStruct.TDataEx)CommonData.Setting.ParamValues[47]).curVal.ToString() + ") ";
            }

            if (Section == (int)CommonData.ID_SECTION_CYCLE_SETT.ID_SECTION6)
            {
                // For the results section the visible list is cleared, UpdateArrays is called and
                // only then is ResultValues read into an OR chain; e.g. ResultValues {5, 9} yields
                // " AND ( Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = 5 OR
                // Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = 9) ".
                CommonData.Setting.VisibleMeasParam.Clear();
                UpdateArrays();

                if (CommonData.Setting.ResultValues.Count != 0)
                {
                    groupMeasParam = " AND (";
                    for (int i = 0; i < CommonData.Setting.ResultValues.Count; i++)
                    {
                        groupMeasParam += " Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = " +
                            CommonData.Setting.ResultValues[i].ToString();

                        if (i < (CommonData.Setting.ResultValues.Count - 1))
                        {
                            groupMeasParam += " OR ";
                        }
                    }
                    groupMeasParam += ") ";
                }
                else
                {
                    // An empty ResultValues gives the condition ID_CHILD_PARAM = -1 instead of an
                    // empty "AND ()", which would be invalid SQL; only rows with that id would
                    // match.
                    groupMeasParam = " AND (Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = -1) ";
                }
            }

            // Items whose tag has bMeasList 1 or 4 list measured parameters; this branch replaces
            // any filter set above with one on the signal id.
            if (((DataStruct.TDataEx)ItemRoot.Tag).bMeasList == 1 || ((DataStruct.TDataEx)ItemRoot.Tag).bMeasList == 4)//в списке измер. параметров
            {
                // The signal id normally comes from the parent item; for an ID_PARAM13 parent or
                // an IPC_APV13_2CNN item the item's own id is used. The parent must exist, since
                // its Tag is read before the check.
                int id_param = ((DataStruct.TDataEx)ItemRoot.Parent.Tag).id_Param;//спарить параметр
                if (((DataStruct.TDataEx)ItemRoot.Parent.Tag).id_Param == (int)CommonData.ID_PARAM.ID_PARAM13 ||
                    ((DataStruct.TDataEx)ItemRoot.Tag).id_Param == (int)CommonData.ID_PARAM.IPC_APV13_2CNN)
                {
                    id_param = ((DataStruct.TDataEx)ItemRoot.Tag).id_Param;
                }

                strTable = "TableMeasParam";
                groupMeasParam = " AND  (Table_TASK_MEASPARAM.ID_SIGNAL =" + id_param.ToString() + ") ";

                // Under the results section the rows go to TableResParam, filtered by result id
                // equal to Section; with no visible measured parameters the method returns before
                // any query runs or the tree changes.
                if (((DataStruct.TDataEx)ItemRoot.Tag).id_Parent == (int)ID_SECTION_CYCLE_SETT.ID_SECTION6)
                {
                    strTable = "TableResParam"; //формируется ItemsCollection

                    if (CommonData.Setting.VisibleMeasParam.Count == 0)
                    {
                        return;
                    }

                        groupMeasParam = " AND  (Table_TASK_MEASPARAM.ID_RESULT =" + Section.ToString() + ") ";
                }
                //------------------------------------------------------------------
                if (ds_Table_SetResMeasParam == null)
                {
                    ds_Table_SetResMeasParam = new DataSet();                   
                        string strds_Table_SetResMeasParam = "Table_SetResMeasParam"; //выборка определенного типа параметра
                        int id_sect26 = 83;
                        select_cmd = " SELECT Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM "
                          + " ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER "
                          + " ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.PARAM_QUERY AS PARAM_QUERY,Table_QUERY.NAME AS QUERY_NAME "
                          + " ,Table_SECTION_CYCLE_SETT.ID_SORT "
                          + " FROM Table_SECTION_CYCLE_SETT "
                          + " INNER JOIN Table_CYCLE_PARAM_SETT "
                          + " ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM "
                          + " INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY "
                          + " WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM = " + id_sect26.ToString() //Выборка сетов +участков измерений 
                          + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") "
                           + " ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT"; 

                        SQLiteEngine.StatementParser.ReturnResults(select_cmd, ref ds_Table_SetResMeasParam, strds_Table_SetResMeasParam);
                    
                }

                // Measured parameters of the task with their type, limits, signal name and X-axis
                // description, in ID_SORT order; the inner joins drop any row lacking a MEAS_PARAM
                // entry, a signal or an axis.
                select_cmd = " SELECT Table_MEAS_PARAM.NAME, Table_MEAS_PARAM.ID_PARAM, Table_TASK_MEASPARAM.ID, Table_MEAS_PARAM.LIST_FLAG_STATE " + //выборка списка параметров
                      " ,Table_MEAS_PARAM.TYPE_PARAM, Table_MEAS_PARAM.ID_TYPE_EDIT " +
                      " ,Table_MEAS_PARAM.MIN_VAL, Table_MEAS_PARAM.MAX_VAL " +
                      " ,Table_MEAS_PARAM.DELTA " +
                      " ,Table_MEAS_PARAM.SIZE " +
                      " ,Table_MEAS_PARAM.TYPE_STAT " +

                      " ,Table_MEAS_PARAM.SIGNATURE " +
                      " ,Table_MEAS_PARAM.X_MIN_VAL, Table_MEAS_PARAM.X_MAX_VAL " +
                      " ,Table_MEAS_PARAM.FORMAT_VAL " +
                      " ,Table_MEAS_PARAM.LIST_SETT_PARAMS " +
                      " ,Table_MEAS_PARAM.LIST_RES_PARAMS " +
                      " ,Table_MEAS_PARAM.DIMENSION, Table_TASK_MEASPARAM.ID_SORT " +
                      " ,Table_TASK_MEASPARAM.DEF_FLAG_STATE,Table_TASK_MEASPARAM.DEF_NORM_H, Table_TASK_MEASPARAM.DEF_NORM_L " +
                      " ,Table_TASK_MEASPARAM.ID_SIGNAL " +
                      " ,Table_TASK_MEASPARAM.ID_RESULT " +
                      " ,Table_CYCLE_PARAM_SETT.NAME AS NAME_SIGNAL " +
                      " ,Table_AXIS_X.NAME AS AXIS_X_NAME, Table_AXIS_X.DIMENSION AS AXIS_X_DIMENSION  " +
                      " ,Table_AXIS_X.FORMAT_VAL AS AXIS_X_FORMAT_VAL " +
                      " FROM Table_TASK_MEASPARAM" +
                      " INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM " +
                      " INNER JOIN Table_CYCLE_PARAM_SETT ON Table_TASK_MEASPARAM.ID_SIGNAL=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM " +
                      " INNER JOIN Table_AXIS_X ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X " +

                      " WHERE Table_TASK_MEASPARAM.ID_TASK =" + Task.ToString() + groupMeasParam +
                      " ORDER BY Table_TASK_MEASPARAM.ID_SORT";
            }
            else //параметры Верхнего уровня!!!!!!!!  в всписке сетов и участков измерений    Table_SetResMeasParam
            {
                // Top-level settings under Section for the shared task 0 or the given task, with
                // the section 67 or results-section filter applied; the inner joins drop rows
                // lacking a query or a colour entry.
                select_cmd = " SELECT  Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL, Table_SECTION_CYCLE_SETT.ID_SORT AS ID_SORT "
                    + " , Table_SECTION_CYCLE_SETT.NO_CHILD AS NO_CHILD  "
                    + " ,Table_SECTION_CYCLE_SETT.MIN_VAL AS MIN_VAL, Table_SECTION_CYCLE_SETT.MAX_VAL AS MAX_VAL "
                    + " ,Table_SECTION_CYCLE_SETT.DELTA AS DELTA "
                    + " ,Table_SECTION_CYCLE_SETT.ID_MEAS AS ID_MEAS "
                    + " ,Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM, Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE "
                    + " ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER "
                    + " , Table_CYCLE_PARAM_SETT.DEPEND_PARAM AS DEPEND_PARAM "
                    + " ,Table_CYCLE_PARAM_SETT.FORMAT_VAL AS FORMAT_VAL "
                    + " ,Table_CYCLE_PARAM_SETT.TYPE_UPDATE AS TYPE_UPDATE "
                    + " ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.NAME AS QUERY_NAME,Table_QUERY.PARAM_QUERY AS PARAM_QUERY "
                    + " ,Table_Color.CODE_COLOR AS CODE_COLOR "
                    + " FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM "
                    + " INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY "
                    + " INNER JOIN Table_Color ON Table_SECTION_CYCLE_SETT.ID_COLOR=Table_COLOR.ID_COLOR "
                    + " WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM =" + Section.ToString()
                    + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR  Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") "
                    + groupMeasParam +
                    " ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT";

                strTable = "Table_Settings";
            }

            SQLiteEngine.StatementParser.ReturnResults(select_cmd, ref ds, strTable);//выборка списка   параметров
            System.Windows.Forms.TreeListViewItem ParentItem = null;//спарить новый родитель
            // GetParent looks below ItemRoot for the item whose tag id equals Section; if none
            // matches, ParentItem stays null and is passed to AddItems as it is.
            GetParent(ItemRoot, Section, ref ParentItem);
            AddItems(ds, ParentItem, strTable);
            // tm_start is a field set outside this method; the elapsed milliseconds are divided as
            // integers, so 2500 ms shows as 2 seconds.
            int tm_end = System.Environment.TickCount;
            UpdateShowMessage("считывание данных " + ((tm_end - tm_start) / 1000).ToString() + " сек");           
            
        }

        private void GetParent(System.Windows.Forms.TreeListViewItem ItemRoot, int ParentTag, ref System.Windows.Forms.TreeListViewItem ParentItem)
        {
            // Depth-first search in pre-order: the root is tested first, then each child subtree
            // in turn, and the first match wins. The result comes back through the ref argument,
            // so callers must pass null; a non-null ParentItem on entry skips the search of the
            // children.
            System.Windows.Forms.TreeListViewItemCollection coll = ItemRoot.Items;
            DataStruct.TDataEx apar_dataex = (DataStruct.TDataEx)ItemRoot.Tag;

            if (apar_dataex.id_Param == ParentTag)
            {
                ParentItem = ItemRoot;
            }

            if (ParentItem == null)
            {
                for (int i = 0; i < coll.Count; i++)
                {
                    GetParent(coll[i], ParentTag, ref ParentItem);
                    if (ParentItem != null)
                    {
                        break;
                    }
                    else
                    {
                        apar_dataex = (DataStruct.TDataEx)coll[i].Tag;
                        if (apar_dataex.id_Param == ParentTag)
                        {
                            ParentItem = coll[i];
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// определяет название сценария по умолчанию
        /// </summary>
        private void AddScn(ref int IdScn)
        {
            // "temporary" remains the shown name when no scenario row carries the current flag.
            string DefScnName = "temporary";

            DataSet ds = new DataSet();
            string select_cmd = " SELECT * FROM Table_SCN ORDER BY Table_SCN.ID_SCN";
            SQLiteEngine.StatementParser.ReturnResults(select_cmd, ref ds, "TABLE_SCN");
            bool curScn = false;
            foreach (DataRow dr in ds.Tables["TABLE_SCN"].Rows)
            {
                // Bit value 2 of PROTECT marks the current scenario; only the first such row in
                // ID_SCN order is used.
                if ((Convert.ToInt32(dr["PROTECT"]) & 2) > 0)
                {
                    IdScn = Convert.ToInt32(dr["ID_SCN"]);
                    DefScnName = dr["NAME"].ToString();
                    // The name is cut to the part after the last backslash and joined with the
                    // formatted LASTUPDATES, e.g. "D:\scn\test" becomes "test/" plus that text.
                    // Without a backslash LastIndexOf gives -1 and Remove(0, 0) keeps the whole
                    // name.
                    int ind = DefScnName.LastIndexOf("\\");
                    DefScnName = DefScnName.Remove(0, ind + 1) + "/" + CommonData.Setting.GetUpdatesStringFmt(dr["LASTUPDATES"].ToString());
                    curScn = true;
                    break;
                }
            }

            // If scenarios exist but none is flagged, IdScn is reset to 0; with an empty table it
            // keeps the value the caller passed in.
            if (ds.Tables["TABLE_SCN"].Rows.Count > 0 && !curScn)
            {
                IdScn = 0;
            }

            //создание основного сценария
            DataStruct.TDataEx dataex = new DataStruct.TDataEx();
            // The scenario item uses the list editor with "=" as delimiter, so its text reads the
            // name "Сцен.", then "=", then the scenario name.
            dataex.TypeEditor = (DataStruct.EditorsTypes)(int)TreeListControl.TreeListView.TypeEditorInItem.EDITOR_LIST;
            dataex.Str_Delimiter = "=";
            dataex.id_Param = (int)CommonData.ID_PARAM.PARAM_SCENARIO;
            dataex.Name = "Сцен.";
            dataex.QRY = "";
            dataex.curVal = DefScnName;
            dataex.id_curVal = IdScn;

            System.Windows.Forms.TreeListViewItem itemScn = new System.Windows.Forms.TreeListViewItem(dataex.Name + dataex.Str_Delimiter + dataex.curVal.ToString());
            itemScn.Tag = dataex;
            itemScn.BackColor = ((System.Drawing.Color)(ColorItem[0]));
            itemScn.Visual = true;
            // Sorting is switched off on the item and on the tree before the add so that the
            // scenario item keeps its insertion position.
            itemScn.Items.SortOrder = System.Windows.Forms.SortOrder.None;
            treeListView1.Items.SortOrder = System.Windows.Forms.SortOrder.None;
            treeListView1.Items.Add(itemScn);
            itemScn.Selected = false;
            itemScn.Expand();

            // ScnItem keeps a reference to this root item for the form's other code.
            ScnItem = itemScn;
        }


    }
}
