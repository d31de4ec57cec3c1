/*
 * Loads measurement results and tree settings from a SQLite database into the form's tree view and
 * its result structures. GetResParam builds a fresh result for one measurement parameter. It fills
 * that result's scalar or vector fields from the result dataset through GetDefVal and the
 * GetVectParam overloads, each lookup keyed by an attribute id, and writes the result back into
 * the shared MeasParamValues table. OpenDataBase opens the static StatementParser connection that
 * OpenDataset and AddScn query through, so it has to succeed first. OpenDataset picks a query from
 * the section and the root item's tag, runs it, finds the target tree item with GetParent and
 * passes the rows to AddItems.
 */
namespace TreeListControl_PDA
{
    using System;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Resets ResParam to a new result before any reads, so a missing row or an empty VALUE
        /// leaves that field at the default NewResult gave it. Each attribute is looked up on its
        /// own, so one missing attribute does not stop the others from loading.
        /// </summary>
        public void GetResParam(ref CommonData.Result ResParam, DataStruct.TDataEx d)
        {
            int i;
            CommonData.MeasParam measParam = (CommonData.MeasParam) CommonData.Setting.MeasParamValues[d.id_Param];
            // The parameter's stored typeParam, not d.typeParam, decides whether NewResult builds
            // a string-style result; case 2 below relies on Val then being an object array.
            bool isString = (((DataStruct.TDataEx)(object) measParam.d).typeParam == 2) ? true : false;
            ResParam.Res = CommonData.MetPar.NewResult(measParam, isString);
            ResParam.isNew = true;
            ResParam.id_param = d.id_Param;
            // Dispatches on the caller's d.typeParam. Case 2 stores the raw value into an object
            // array, case 0 parses single floats, and 1, 3, 4 and 5 read vectors. Any other value
            // skips all reads but still stores the fresh empty result at the end.
            switch (d.typeParam)
            {
                case 2:
                    {
                        // Returning here skips the final store, so MeasParamValues keeps its
                        // previous ResultValue while the caller's ResParam already holds the new
                        // empty result.
                        if (this.ds_Res_Scn == null)
                        {
                            return;
                        }
                        // The raw VALUE object is stored as is, with no conversion, because this
                        // result's Val is an object array.
                        DataRow defVal = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0x56);
                        if ((defVal != null) && (defVal["VALUE"].ToString() != ""))
                        {
                            ((object[])ResParam.Res.Val)[0] = defVal["VALUE"];
                        }
                        defVal = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xee);
                        if ((defVal != null) && (defVal["VALUE"].ToString() != ""))
                        {
                            // A scalar result has a single norm entry, so Nrm[0] and the overall
                            // Nrm_All get the same parsed value; parsing uses cultureRus like
                            // every conversion here.
                            ResParam.Res.Nrm[0] = (CommonData.NORM)Convert.ToInt32(defVal["VALUE"], CommonData.Setting.cultureRus);
                            ResParam.Res.Nrm_All = (CommonData.NORM)Convert.ToInt32(defVal["VALUE"], CommonData.Setting.cultureRus);
                        }
                        defVal = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xde);
                        if ((defVal != null) && (defVal["VALUE"].ToString() != ""))
                        {
                            // The no-meters marker is kept as -99999999, as in the other branches.
                            if ((defVal["VALUE"].ToString() != CommonData.Setting.strNoMeters) && (defVal["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0))
                            {
                                // Only values that neither equal strNoMeters nor contain
                                // strNoMeters1 are parsed as integers; the others set the marker
                                // below instead of reaching Convert.ToInt32.
                                ResParam.Res.Class_All_R = Convert.ToInt32(defVal["VALUE"], CommonData.Setting.cultureRus);
                            }
                            else
                            {
                                ResParam.Res.Class_All_R = -99999999;
                            }
                        }
                        // The overall flag under attribute 0xef is read independently of the
                        // per-point norm read under 0xee above, so the two can differ.
                        defVal = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xef);
                        if ((defVal != null) && (defVal["VALUE"].ToString() != ""))
                        {
                            ResParam.Res.Nrm_All_R = (CommonData.NORM)Convert.ToInt32(defVal["VALUE"], CommonData.Setting.cultureRus);
                        }
                        break;
                    }
                case 0:
                    {
                        if (this.ds_Res_Scn == null)
                        {
                            return;
                        }
                        // The numeric scalar path mirrors case 2 but parses VALUE as a float, and
                        // it also reads MO, SKO and the upper and lower Dopusk values, each into
                        // index 0 of its array.
                        DataRow resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0x56);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ((float[])ResParam.Res.Val)[0] = Convert.ToSingle(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xee);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ResParam.Res.Nrm[0] = (CommonData.NORM)Convert.ToInt32(resultRow["VALUE"], CommonData.Setting.cultureRus);
                            ResParam.Res.Nrm_All = (CommonData.NORM)Convert.ToInt32(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xf1);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ((float[])ResParam.Res.MO)[0] = Convert.ToSingle(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xf2);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ((float[])ResParam.Res.SKO)[0] = Convert.ToSingle(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0x1fb);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ((float[])ResParam.Res.Dopusk_Up)[0] = Convert.ToSingle(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0x1fd);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ((float[])ResParam.Res.Dopusk_Dn)[0] = Convert.ToSingle(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xde);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            // Applies the same no-meters test as the other branches before parsing
                            // Class_All_R.
                            if ((resultRow["VALUE"].ToString() != CommonData.Setting.strNoMeters) && (resultRow["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0))
                            {
                                ResParam.Res.Class_All_R = Convert.ToInt32(resultRow["VALUE"], CommonData.Setting.cultureRus);
                            }
                            else
                            {
                                ResParam.Res.Class_All_R = -99999999;
                            }
                        }
                        resultRow = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xef);
                        if ((resultRow != null) && (resultRow["VALUE"].ToString() != ""))
                        {
                            ResParam.Res.Nrm_All_R = (CommonData.NORM)Convert.ToInt32(resultRow["VALUE"], CommonData.Setting.cultureRus);
                        }
                        break;
                    }
                case 1:
                case 3:
                case 4:
                case 5:
                    if (this.ds_Res_Scn == null)
                    {
                        return;
                    }
                    // Reads the X axis first. Each GetVectParam call sets its size field from that
                    // row's CNT, and sz_X is used just below to size Cnt.
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_X, ref ResParam.Res.X, 240, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Val, ref ResParam.Res.Val, 0x56, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm, ref ResParam.Res.Nrm, 0xee, d.id_Param);
                    // Cnt is rebuilt and zeroed only when its length differs from sz_X; for
                    // example, sz_X 5 with a Cnt of length 3 gives a new int[5] of zeros. When the
                    // lengths already match, the existing counts are kept.
                    if (((int[])ResParam.Res.Cnt).Length != ResParam.Res.sz_X)
                    {
                        ResParam.Res.Cnt = new int[ResParam.Res.sz_X];
                        for (i = 0; i < ResParam.Res.sz_X; i++)
                        {
                            ((int[])ResParam.Res.Cnt)[i] = 0;
                        }
                    }
                    // Derives the overall norm from the per-point norms: LIMIT outranks DEVIATION,
                    // which outranks OK, and the loop stops at the first LIMIT. For example, {OK,
                    // DEVIATION, LIMIT} becomes DEVIATION at index 1 and then LIMIT at index 2.
                    ResParam.Res.Nrm_All = CommonData.NORM.OK;
                    for (i = 0; i < ResParam.Res.sz_Norm; i++)
                    {
                        if (ResParam.Res.Nrm[i] == CommonData.NORM.LIMIT)
                        {
                            ResParam.Res.Nrm_All = CommonData.NORM.LIMIT;
                            break;
                        }
                        if ((ResParam.Res.Nrm[i] == CommonData.NORM.DEVIATION) && (ResParam.Res.Nrm_All == CommonData.NORM.OK))
                        {
                            ResParam.Res.Nrm_All = CommonData.NORM.DEVIATION;
                        }
                    }
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_MO, ref ResParam.Res.MO, 0xf1, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_SKO, ref ResParam.Res.SKO, 0xf2, d.id_Param);
                    // Norm_H_X and Norm_H share sz_Norm_H, so when both rows exist the CNT from
                    // the second call is the one that remains. Norm_L_X and Norm_L share sz_Norm_L
                    // in the same way.
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_H, ref ResParam.Res.Norm_H_X, 0x259, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_H, ref ResParam.Res.Norm_H, 0x54, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_L, ref ResParam.Res.Norm_L_X, 600, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Norm_L, ref ResParam.Res.Norm_L, 0x55, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Dopusk_Up, ref ResParam.Res.Dopusk_Up, 0x1fb, d.id_Param);
                    this.GetVectParam(this.ds_Res_Scn, "Table_RESULT_VECT", ref ResParam.Res.sz_Dopusk_Dn, ref ResParam.Res.Dopusk_Dn, 0x1fd, d.id_Param);
                    // The vector branch reads Class_All_R and Nrm_All_R from the scalar
                    // TABLE_RESULT table, not from Table_RESULT_VECT, using the same no-meters
                    // test as the scalar branches.
                    DataRow row = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xde);
                    if ((row != null) && (row["VALUE"].ToString() != ""))
                    {
                        if ((row["VALUE"].ToString() != CommonData.Setting.strNoMeters) && (row["VALUE"].ToString().IndexOf(CommonData.Setting.strNoMeters1) < 0))
                        {
                            ResParam.Res.Class_All_R = Convert.ToInt32(row["VALUE"], CommonData.Setting.cultureRus);
                        }
                        else
                        {
                            ResParam.Res.Class_All_R = -99999999;
                        }
                    }
                    row = this.GetDefVal(this.ds_Res_Scn, "TABLE_RESULT", d.id_Param, 0xef);
                    if ((row != null) && (row["VALUE"].ToString() != ""))
                    {
                        ResParam.Res.Nrm_All_R = (CommonData.NORM)Convert.ToInt32(row["VALUE"], CommonData.Setting.cultureRus);
                    }
                    break;
            }
            ((CommonData.MeasParam) CommonData.Setting.MeasParamValues[d.id_Param]).ResultValue = ResParam;
        }

        /// <summary>
        /// Sets cnt from the row's CNT even when it is zero or negative, but replaces Arr only when
        /// cnt &gt; 0, so otherwise the old array stays. Among the shown overloads only this one
        /// checks ds for null before the lookup. VALUE is either "DELTA=d", which gives evenly
        /// spaced points, or a list that GetArrFromStr parses.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref Array Arr, int id_Attr, int id_Param)
        {
            if (ds != null)
            {
                DataRow defVal = this.GetDefVal(ds, tbName, id_Param, id_Attr);
                if (defVal != null)
                {
                    cnt = Convert.ToInt32(defVal["CNT"]);
                    string s = CommonData.Setting.ConvertToString(defVal["VALUE"]);
                    if (cnt > 0)
                    {
                        Arr = new float[cnt];
                        int index = s.IndexOf("DELTA=");
                        if (index > -1)
                        {
                            // Substring(index + 6) skips the six characters of "DELTA=" and takes
                            // everything to the end of the string as the step. With CNT 4 and
                            // "DELTA=2" the array becomes 0, 2, 4, 6.
                            float delta = Convert.ToSingle(s.Substring(index + 6), CommonData.Setting.cultureRus);
                            for (int i = 0; i < cnt; i++)
                            {
                                ((float[])Arr)[i] = i * delta;
                            }
                        }
                        else
                        {
                            CommonData.Setting.GetArrFromStr(s, (float[])Arr, cnt);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The integer version follows the same path: cnt comes from CNT, a new array is built only
        /// when cnt &gt; 0, and a DELTA step fills i * delta with an integer step; ds is not
        /// checked for null here.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref int[] Arr, int id_Attr, int id_Param)
        {
            DataRow defVal = this.GetDefVal(ds, tbName, id_Param, id_Attr);
            if (defVal != null)
            {
                cnt = Convert.ToInt32(defVal["CNT"]);
                string s = CommonData.Setting.ConvertToString(defVal["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new int[cnt];
                    int index = s.IndexOf("DELTA=");
                    if (index > -1)
                    {
                        int delta = Convert.ToInt32(s.Substring(index + 6), CommonData.Setting.cultureRus);
                        for (int i = 0; i < cnt; i++)
                        {
                            // Each point is the index times the step, so the first element is
                            // always 0 in the DELTA form.
                            Arr[i] = i * delta;
                        }
                    }
                    else
                    {
                        CommonData.Setting.GetArrFromStr(s, Arr, cnt);
                    }
                }
            }
        }

        /// <summary>
        /// Float-array version with the same rules; it differs from the Array overload in taking a
        /// typed float array and in not checking ds for null.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref float[] Arr, int id_Attr, int id_Param)
        {
            DataRow defVal = this.GetDefVal(ds, tbName, id_Param, id_Attr);
            if (defVal != null)
            {
                cnt = Convert.ToInt32(defVal["CNT"]);
                string s = CommonData.Setting.ConvertToString(defVal["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new float[cnt];
                    int index = s.IndexOf("DELTA=");
                    if (index > -1)
                    {
                        float delta = Convert.ToSingle(s.Substring(index + 6), CommonData.Setting.cultureRus);
                        for (int i = 0; i < cnt; i++)
                        {
                            Arr[i] = i * delta;
                        }
                    }
                    else
                    {
                        CommonData.Setting.GetArrFromStr(s, Arr, cnt);
                    }
                }
            }
        }

        /// <summary>
        /// Norm vectors have no DELTA form; any positive CNT allocates a new NORM array and always
        /// fills it from the list in VALUE.
        /// </summary>
        public void GetVectParam(DataSet ds, string tbName, ref int cnt, ref CommonData.NORM[] Arr, int id_Attr, int id_Param)
        {
            DataRow defVal = this.GetDefVal(ds, tbName, id_Param, id_Attr);
            if (defVal != null)
            {
                cnt = Convert.ToInt32(defVal["CNT"]);
                string s = CommonData.Setting.ConvertToString(defVal["VALUE"]);
                if (cnt > 0)
                {
                    Arr = new CommonData.NORM[cnt];
                    CommonData.Setting.GetArrFromStr(s, Arr, cnt);
                }
            }
        }

        private bool OpenDataBase()
        {
            string assemblyFolder = CommonData.Setting.assemblyFolder;
            CommonData.Setting.DBLocation = CommonData.Setting.Analyzer_param.File_Database;
            CommonData.Setting.bDB_Attribute = false;
            if (!File.Exists(CommonData.Setting.DBLocation))
            {
                MessageBox.Show("Файл " + CommonData.Setting.DBLocation + " не найден!", "Ошибка!");
                return false;
            }
            SQLiteEngine.StatementParser.OpenDataBase(CommonData.Setting.DBLocation);
            SQLiteEngine.StatementParser.UpdateSQLite("PRAGMA default_cache_size = 500");
            return true;
        }

        /// <summary>
        /// Builds one extra WHERE fragment (fltr) and one of two queries: measurement parameters
        /// for measurement-list items, or section settings for all others. It then loads the rows
        /// and attaches them under the tree item whose id matches Section.
        /// </summary>
        private void OpenDataset(int Section, int Task, TreeListViewItem ItemRoot)
        {
            
            DataSet dataSet = new DataSet();
            string fltr = "";
            string tableName = "";
            string query = "";
            if (Section == 0x43)
            {
                // The current value of ParamValues[0x2f] is joined into the SQL text as an upper
                // bound on STR_ADDSQL.
                fltr = " AND (Table_SECTION_CYCLE_SETT.STR_ADDSQL <= " + ((DataStruct.TDataEx)CommonData.Setting.ParamValues[0x2f]).curVal.ToString() + ") ";
            }
            if (Section == 6)
            {
                // For section 6, VisibleMeasParam is cleared and UpdateArrays runs before
                // ResultValues is read. ResultValues {5, 7} gives " AND ( ... ID_CHILD_PARAM = 5
                // OR ... ID_CHILD_PARAM = 7) ".
                CommonData.Setting.VisibleMeasParam.Clear();
                this.UpdateArrays();
                if (CommonData.Setting.ResultValues.Count != 0)
                {
                    fltr = " AND (";
                    for (int v = 0; v < CommonData.Setting.ResultValues.Count; v++)
                    {
                        fltr = fltr + " Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = " + CommonData.Setting.ResultValues[v].ToString();
                        if (v < (CommonData.Setting.ResultValues.Count - 1))
                        {
                            fltr = fltr + " OR ";
                        }
                    }
                    fltr = fltr + ") ";
                }
                else
                {
                    // With no result values the filter asks for ID_CHILD_PARAM = -1 instead of
                    // leaving the section unfiltered.
                    fltr = " AND (Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM = -1) ";
                }
            }
            // Measurement-list items (bMeasList 1 or 4) replace fltr at the next assignment, so
            // any section filter built above is discarded on this path. This path reads
            // ItemRoot.Parent.Tag, so the item needs a parent.
            if ((((DataStruct.TDataEx)ItemRoot.Tag).bMeasList == 1) || (((DataStruct.TDataEx)ItemRoot.Tag).bMeasList == 4))
            {
                int iD_Param = ((DataStruct.TDataEx)ItemRoot.Parent.Tag).id_Param;
                // The signal id comes from the parent's tag unless the parent id is 13 or the
                // item's own id is 0x1f9; in those two cases the item's own id is used.
                if ((((DataStruct.TDataEx)ItemRoot.Parent.Tag).id_Param == 13) || (((DataStruct.TDataEx)ItemRoot.Tag).id_Param == 0x1f9))
                {
                    iD_Param = ((DataStruct.TDataEx)ItemRoot.Tag).id_Param;
                }
                tableName = "TableMeasParam";
                fltr = " AND  (Table_TASK_MEASPARAM.ID_SIGNAL =" + iD_Param.ToString() + ") ";
                if (((DataStruct.TDataEx)ItemRoot.Tag).id_Parent == 6)
                {
                    // VisibleMeasParam is cleared above only when Section is 6, so for other
                    // sections this count reflects whatever earlier calls left in it.
                    if (CommonData.Setting.VisibleMeasParam.Count == 0)
                    {
                        return;
                    }
                    tableName = "TableResParam";
                    fltr = " AND  (Table_TASK_MEASPARAM.ID_RESULT =" + Section.ToString() + ") ";
                }
                // The result-parameter settings are queried only once, with parent 0x53 and the
                // Task of the first call; later calls reuse the cached dataset whatever Task they
                // pass.
                if (this.ds_Table_SetResMeasParam == null)
                {
                    this.ds_Table_SetResMeasParam = new DataSet();
                    string tablename = "Table_SetResMeasParam";
                    int parentParam = 0x53;
                    query = " SELECT Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.PARAM_QUERY AS PARAM_QUERY,Table_QUERY.NAME AS QUERY_NAME ,Table_SECTION_CYCLE_SETT.ID_SORT  FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM  INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY  WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM = " + parentParam.ToString() + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT";
                    SQLiteEngine.StatementParser.ReturnResults(query, ref this.ds_Table_SetResMeasParam, tablename);
                }
                query = " SELECT Table_MEAS_PARAM.NAME, Table_MEAS_PARAM.ID_PARAM, Table_TASK_MEASPARAM.ID, Table_MEAS_PARAM.LIST_FLAG_STATE  ,Table_MEAS_PARAM.TYPE_PARAM, Table_MEAS_PARAM.ID_TYPE_EDIT  ,Table_MEAS_PARAM.MIN_VAL, Table_MEAS_PARAM.MAX_VAL  ,Table_MEAS_PARAM.DELTA  ,Table_MEAS_PARAM.SIZE  ,Table_MEAS_PARAM.TYPE_STAT  ,Table_MEAS_PARAM.SIGNATURE  ,Table_MEAS_PARAM.X_MIN_VAL, Table_MEAS_PARAM.X_MAX_VAL  ,Table_MEAS_PARAM.FORMAT_VAL  ,Table_MEAS_PARAM.LIST_SETT_PARAMS  ,Table_MEAS_PARAM.LIST_RES_PARAMS  ,Table_MEAS_PARAM.DIMENSION, Table_TASK_MEASPARAM.ID_SORT  ,Table_TASK_MEASPARAM.DEF_FLAG_STATE,Table_TASK_MEASPARAM.DEF_NORM_H, Table_TASK_MEASPARAM.DEF_NORM_L  ,Table_TASK_MEASPARAM.ID_SIGNAL  ,Table_TASK_MEASPARAM.ID_RESULT  ,Table_CYCLE_PARAM_SETT.NAME AS NAME_SIGNAL  ,Table_AXIS_X.NAME AS AXIS_X_NAME, Table_AXIS_X.DIMENSION AS AXIS_X_DIMENSION ,Table_AXIS_X.FORMAT_VAL AS AXIS_X_FORMAT_VAL  FROM Table_TASK_MEASPARAM INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  INNER JOIN Table_CYCLE_PARAM_SETT ON Table_TASK_MEASPARAM.ID_SIGNAL=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM  INNER JOIN Table_AXIS_X ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X  WHERE Table_TASK_MEASPARAM.ID_TASK =" + Task.ToString() + fltr + " ORDER BY Table_TASK_MEASPARAM.ID_SORT";
            }
            else
            {
                query = " SELECT  Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL, Table_SECTION_CYCLE_SETT.ID_SORT AS ID_SORT , Table_SECTION_CYCLE_SETT.NO_CHILD AS NO_CHILD  ,Table_SECTION_CYCLE_SETT.MIN_VAL AS MIN_VAL, Table_SECTION_CYCLE_SETT.MAX_VAL AS MAX_VAL ,Table_SECTION_CYCLE_SETT.DELTA AS DELTA ,Table_SECTION_CYCLE_SETT.ID_MEAS AS ID_MEAS ,Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM, Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE  ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER , Table_CYCLE_PARAM_SETT.DEPEND_PARAM AS DEPEND_PARAM  ,Table_CYCLE_PARAM_SETT.FORMAT_VAL AS FORMAT_VAL  ,Table_CYCLE_PARAM_SETT.TYPE_UPDATE AS TYPE_UPDATE  ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.NAME AS QUERY_NAME,Table_QUERY.PARAM_QUERY AS PARAM_QUERY ,Table_Color.CODE_COLOR AS CODE_COLOR FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM  INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY  INNER JOIN Table_Color ON Table_SECTION_CYCLE_SETT.ID_COLOR=Table_COLOR.ID_COLOR  WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM =" + Section.ToString() + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR  Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") " + fltr + " ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT";
                tableName = "Table_Settings";
            }
            // The rows go into a table named after the chosen branch, and AddItems receives that
            // same name. If GetParent finds no item with id_Param equal to Section, parentItem
            // stays null when it is passed on.
            SQLiteEngine.StatementParser.ReturnResults(query, ref dataSet, tableName);
            TreeListViewItem parentItem = null;
            this.GetParent(ItemRoot, Section, ref parentItem);
            this.AddItems(dataSet, parentItem, tableName);
            // Environment.TickCount is in milliseconds, so dividing the elapsed ticks since
            // tm_start by 1000 gives whole seconds; 4500 ms shows as 4.
            int tickNow = Environment.TickCount;
            this.UpdateShowMessage("считывание данных " + (((tickNow - this.tm_start) / 1000L)).ToString() + " сек");
        }

        /// <summary>
        /// Depth-first search that stops at the first item whose tag id_Param equals ParentTag,
        /// checking ItemRoot itself before its children. Callers must pass ParentItem as null,
        /// because a non-null value skips the search.
        /// </summary>
        private void GetParent(TreeListViewItem ItemRoot, int ParentTag, ref TreeListViewItem ParentItem)
        {
            TreeListViewItemCollection treeListViewItemCollections = ItemRoot.Items;
            DataStruct.TDataEx view = (DataStruct.TDataEx)ItemRoot.Tag;
            if (view.id_Param == ParentTag)
                ParentItem = ItemRoot;
            if (ParentItem == null)
            {
                for (int i = 0; i < treeListViewItemCollections.Count; i++)
                {
                    this.GetParent(treeListViewItemCollections[i], ParentTag, ref ParentItem);
                    // A match found deeper in the current child's subtree ends the search at once,
                    // so earlier branches take precedence over later siblings.
                    if (ParentItem != null)
                        return;
                    view = (DataStruct.TDataEx)treeListViewItemCollections[i].Tag;
                    if (view.id_Param == ParentTag)
                    {
                        ParentItem = treeListViewItemCollections[i];
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Loads every scenario ordered by ID_SCN and takes the first one whose PROTECT value has
        /// bit 2 set. If rows exist but none is flagged, IdScn becomes 0 and the label stays
        /// "temporary"; if the table is empty, IdScn keeps the caller's value.
        /// </summary>
        private void AddScn(ref int IdScn)
        {
            string name = "temporary";
   

            DataSet dataSet = new DataSet();
            string strcmd = " SELECT * FROM Table_SCN ORDER BY Table_SCN.ID_SCN";

            SQLiteEngine.StatementParser.ReturnResults(strcmd, ref dataSet, "TABLE_SCN");
            bool flag = false;
            foreach (DataRow dataRow in dataSet.Tables["TABLE_SCN"].Rows)
            {
                if ((Convert.ToInt32(dataRow["PROTECT"]) & 2) > 0)
                {
                    IdScn = Convert.ToInt32(dataRow["ID_SCN"]);
                    name = dataRow["NAME"].ToString();
                    // LastIndexOf returns -1 when there is no backslash, so Remove(0, 0) keeps the
                    // whole name. For a NAME of "dir\\scn1" the label becomes "scn1/" followed by
                    // the formatted LASTUPDATES.
                    int slashPos = name.LastIndexOf("\\");
                    name = name.Remove(0, slashPos + 1) + "/" + CommonData.Setting.GetUpdatesStringFmt(dataRow["LASTUPDATES"].ToString());
                    flag = true;
                    break;
                }
            }
            if ((dataSet.Tables["TABLE_SCN"].Rows.Count > 0) && !flag)
            {
                IdScn = 0;
            }
            // The scenario item is a list-edited node with id_Param 1 that holds both the display
            // name and the chosen id, so later edits can read IdScn back from the tag.
            DataStruct.TDataEx tag = new DataStruct.TDataEx();
            tag.TypeEditor = DataStruct.EditorsTypes.TYPE_EDTLIST;
            tag.Str_Delimiter = "=";
            tag.id_Param = 1;
            tag.Name = "Сцен.";
            tag.QRY = "";
            tag.curVal = name;
            tag.id_curVal = IdScn;
            // The item text joins name, delimiter and current value, so a change to Str_Delimiter
            // also changes how the label reads.
            TreeListViewItem item = new TreeListViewItem(tag.Name + tag.Str_Delimiter + tag.curVal.ToString());
            item.Tag = tag;
            item.BackColor =(Color) ColorItem[0];
            item.Visual = true;
            item.Items.SortOrder = SortOrder.Descending;
            // Sorting is set to descending both on the new item's children and on the tree's
            // top-level collection before the item is added.
            treeListView1.Items.SortOrder = SortOrder.Descending;
            treeListView1.Items.Add(item);
            ((ListViewItem)item).Selected = false;
            item.Expand();
            // ScnItem keeps a reference to this node so other code can reach the scenario entry
            // without searching the tree.
            this.ScnItem = item;
        }
    }
}
