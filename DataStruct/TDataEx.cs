/*
 * Describes one editable parameter for the forms: which editor shows it, its current and default
 * values, range, step, number formats and chart axis settings. Both constructors give the same
 * defaults apart from the ids. The pick list is built from List_id name and id pairs, and two
 * parsers turn semicolon-terminated id strings into lists of ints.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Data;
using CommonData;
using System.Windows.Forms;

namespace DataStruct
{
    /// <summary>
    /// Numeric values are None 0, Edit 1, ComboBox 2 and LinkLabel 3; numericUpDown is pinned to 6,
    /// so 4 and 5 have no name, and the rest count up to DaysWeek 12.
    /// </summary>
    public enum EditorsTypes { None = 0, Edit , ComboBox, LinkLabel, numericUpDown = 6, PictureBox, Button, UpDownSpinEdit, TimeEdit, TimeIntervalEdit, DaysWeek,
        // Other names of the same editors: the forms show a list value, a time and a days-of-week
        // value the same way under either name; Default and NoEdit are items with no editor.
        Default = None, NoEdit = None, TextBox = Edit, DropDownList = ComboBox, CB_CBBITEM = ComboBox,
        TYPE_EDTLIST = LinkLabel, TextTime = TimeEdit, TIME_ = TimeEdit, TimeInterval = DaysWeek, DAYS_WEEK = DaysWeek};

    public class TDataEx
    {
        public string Name;
        public string Dimension;
        public EditorsTypes TypeEditor;
        public string Str_Delimiter;
        public int id_Param;
        public int id_Parent;
        public int id_measParam;
        public int id_Signal;
        /// <summary>
        /// Items are List_id objects holding a name and an id, both as strings.
        /// </summary>
        public ArrayList ListValues;
        public string QRY;
        public object curVal;
        public int id_curVal;
        public object defVal;
        public NORM curNorm;
        public object curRes;
        public Color FontColor;
        /// <summary>
        /// Filled by GetParamQRY, and Depend_Param by GetDependParam; both hold boxed int ids.
        /// </summary>
        public ArrayList Param_QRY;
        public ArrayList Depend_Param;
        public int id_Norm;

        public double maxVal;
        public double minVal;
        public double inc;
        public int DecimalPlace;
        public string Format_Param;
        public string Format_Param_Graph;
        public int typeParam;
        public double X_maxVal;
        public double X_minVal;
        public string AXIS_X_Dimension;
        public string AXIS_X_Name;
        public string AXIS_X_Format;
        public Form chart_form;
        public int  bMeasList;
        public int typeUpdate;
        
        
        
        /// <summary>
        /// id_Signal and id_curVal start at -1 here, while the other constructor leaves id_Signal
        /// at 0 and sets id_curVal to 0.
        /// </summary>
        public TDataEx()
        {
            TypeEditor = EditorsTypes.None;
            Str_Delimiter = "";
            id_Param = 0;
            id_measParam = 0;
            id_Signal = -1;
            Param_QRY = new ArrayList();
            Name = "";
            ListValues = new ArrayList();
            QRY = "";
            curVal = null;
            defVal = null;
            curRes = null;
            curNorm = NORM.NONE;
            Depend_Param = new ArrayList();
            id_Norm = -1;
            id_Parent = -1;
            maxVal = 100.0;
            minVal = 0.0;
            inc = 1.0;
            DecimalPlace = 0;
            Format_Param = "#.#";
            Format_Param_Graph = "#.#";
            typeParam = 0;
            X_maxVal = 100.0;
            X_minVal = 0.0;
            id_curVal = -1;
            chart_form = null; 
            bMeasList = 0;
            typeUpdate = 2;
            FontColor = Color.Black;
        }

        /// <summary>
        /// id is copied into both id_Param and id_measParam.
        /// </summary>
        public TDataEx(EditorsTypes tp, string s_dlm, int id, string _Name)
        {
            TypeEditor = tp;
            Str_Delimiter = s_dlm;
            id_Param = id;
            id_measParam = id;
            Param_QRY = new ArrayList();
            Name = _Name;
            ListValues = new ArrayList();
            QRY = "";
            curVal = null;
            defVal = null;
            curRes = null;
            curNorm = NORM.NONE;
            Depend_Param = new ArrayList();
            id_Norm = -1;
            id_Parent = -1;
            maxVal = 100.0;
            minVal = 0.0;
            inc = 1.0;
            DecimalPlace = 0;
            Format_Param = "#.#";
            Format_Param_Graph = "#.#";
            typeParam = 0;
            X_maxVal = 100.0;
            X_minVal = 0.0;
            id_curVal = 0;
            chart_form = null;
            bMeasList = 0;
            typeUpdate = 2;
            FontColor = Color.Black;
        }

        /// <summary>
        /// Replaces the pick list with one entry per row of the named table, taking column 0 as the
        /// name and column 1 as the id, both turned into strings; the table must exist in ds and
        /// have at least two columns.
        /// </summary>
        public void Fill_ListValues(DataSet ds, string TableName)
        {
            List_id list_id;
            ListValues.Clear();
            foreach (DataRow dr in ds.Tables[TableName].Rows)
            {
                list_id = new List_id(dr[0].ToString(), dr[1].ToString());
                ListValues.Add(list_id);
            }
        }

        public void AddTo_ListValues(string name, string val)
        {
            List_id list_id;
            list_id = new List_id(name, val);
            ListValues.Add(list_id);
        }

        /// <summary>
        /// Reads ids that each end with a semicolon: "3;7;12;" gives 3, 7, 12, but "3;7" gives only
        /// 3, since the last piece has no separator. A string starting with ';' gives an empty
        /// list, because the loop runs only while the separator index is above 0. An empty piece,
        /// as in "3;;", makes int.Parse throw, and str must not be null.
        /// </summary>
        public void GetDependParam(string str)
        {
            Depend_Param.Clear();
            char[] SEPARATORS = { ';' };
            int ind = 0;
            int ind2 = 0;

                if (str.Length > 0)
                {
                    ind = 0;
                    ind2 = str.IndexOfAny(SEPARATORS, ind);
                    while (ind2 > 0)
                    {
                        int res = int.Parse(str.Substring(ind, ind2 - ind));
                        ind = ind2 + 1;
                        ind2 = str.IndexOfAny(SEPARATORS, ind);
                        Depend_Param.Add(res);
                    }
                }
        }

        /// <summary>
        /// Parses the same way as GetDependParam, but into Param_QRY; the old contents are cleared
        /// first, even when str is empty.
        /// </summary>
        public void GetParamQRY(string str)
        {
            Param_QRY.Clear();
            char[] SEPARATORS = { ';' };
            int ind = 0;
            int ind2 = 0;
                if (str.Length > 0)
                {
                    ind = 0;
                    ind2 = str.IndexOfAny(SEPARATORS, ind);
                    while (ind2 > 0)
                    {
                        int res2 = int.Parse(str.Substring(ind, ind2 - ind));
                        ind = ind2 + 1;
                        ind2 = str.IndexOfAny(SEPARATORS, ind);
                        Param_QRY.Add(res2);
                    }
                }
        }
    }
}
