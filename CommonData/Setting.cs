using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SQLiteEngine;

namespace CommonData
{
    /// <summary>
    /// Общие настройки, состояние исполнения и вспомогательные функции программы.
    /// </summary>
    public static class Setting
    {
        #region Настройки и пути
        /// <summary>
        /// Number and date format of the program and its database; Form1 builds it at start.
        /// </summary>
        public static CultureInfo cultureRus;
        public static string assemblyFolder;
        public static string CaptionText;
        public static string DBLocation;
        public static bool bDB_Attribute;
        public static Analyzer Analyzer_param;
        public static TCalibrData CalibrData;

        // analyzer.ini
        public static int bNoMsgBreakScn;
        public static int bNoMsgTechnology;
        public static int bNoSound;
        public static int No_AutoSave_ScnTemplate;
        public static int COM_Port_Num;
        public static int COM_Port_baudrate;
        public static int I2C_Sleep;

        // код ключа и технологический режим
        public static int KeyCode;
        public static bool TechCode;
        /// <summary>
        /// Code that technology.ini must hold to switch technology mode on. No code is set, so no
        /// file turns the mode on.
        /// </summary>
        public static string sTechCode;

        // данные анализатора
        public static string str_NN_analyzer = "";
        public static string str_VHARD_analyzer = "";
        public static int VHARD_PSTN;
        public static int SerNo_cnt;
        #endregion

        #region Тексты
        public static string strCapt = "";
        public static string strMessage = "";
        public static string strErrorI2C = "Ошибка I2C.";
        public static string strNoData = "нет данных";
        public static string strNoMeters = "нет изм.";
        /// <summary>
        /// Part of the "no measurement" text: a stored result that contains it is no number.
        /// </summary>
        public static string strNoMeters1 = "нет";
        public static string strnorma = "норма";
        public static string strNOnorma = "не норма";
        #endregion

        #region Цвета
        public static Color ActiveSignalClr = Color.LightGreen;
        public static Color BreakClr = Color.Red;
        public static Color BackBreakClr = Color.LightPink;
        #endregion

        #region Состояние исполнения
        public static bool bStartScn;
        public static bool bPassiveStart;
        public static bool BreakSeans;
        public static bool bShowMessage;
        public static bool bSaveResult;
        public static bool bUpdateScn;
        public static bool bReloadAddress;
        public static bool bP862Exit;
        public static bool bSaveSyncPhase_timeStart;
        public static bool bTimeEndSignalUpdate;
        public static bool UpdateAllResultInCycle;
        public static bool UpdateResultCycle;
        public static bool UpdateStatParamCycle;

        public static int curTask;
        public static int CountCycle;
        public static int CurrentCycle;
        public static int curParamValues;
        public static int curID_Template;
        public static int curID_Address_in;
        public static int curID_Address_out;
        public static int ID_Result;
        public static int ID_Result_Scn;
        public static int id_ReloadTemplate = -1;
        public static string name_ReloadTemplate = "";
        public static byte curr_session;
        public static int cnt_chart_forms = 1;

        // счетчики измерений цикла
        public static int curr_cnt;
        public static int cntMin;
        public static int cntMax;
        public static int cntLoss;
        public static float Norm_Stop_Cycle = -1f;
        public static int StartRealCycle;
        public static int StartP862;
        public static int tmp_pr;

        // время
        public static string DateStartScn = "";
        public static string DateStartCurrCycle = "";
        public static string DateEndCurrCycle = "";
        public static long CODEC_timeStart_ms;
        public static long Delta_CODEC_timeStart_ms;
        public static long SyncPhase_timeStart_ms;
        public static long SyncSignal_timeStart_ms;
        public static long deltaTimeEndSignalUpdate;
        /// <summary>
        /// Part of a phase at its end in which no ADC block is measured, in ms.
        /// </summary>
        public static int Dead_timeEnd_ms = 300;
        /// <summary>
        /// Part of a TDA9 phase at its start in which no ADC block is measured, in ms.
        /// </summary>
        public static int Dead_timeEnd_TDA9_ms = 500;

        /// <summary>
        /// Meter scale in dB of each input range (Met_Max_L), as the ranges scale the ADC (Calc).
        /// </summary>
        public static float[] fMet_Max_L = new float[] { 20.0f, 0.0f, -10.0f };
        #endregion

        #region Таблицы цикла
        /// <summary>
        /// Tables of the cycle being edited (curParamValues): id of a cycle parameter to its TDataEx,
        /// id to MeasParam, and the lists of its signals, results and visible parameters.
        /// </summary>
        public static Hashtable ParamValues;
        public static Hashtable MeasParamValues;
        public static ArrayList SignalValues;
        public static ArrayList ResultValues;
        public static ArrayList Signals;
        public static ArrayList VisibleMeasParam;
        public static UpdateState bUpdateTemplate;
        public static UpdateState bUpdateResult;

        /// <summary>
        /// The same tables of every cycle of the scenario, one entry per cycle in tree order.
        /// </summary>
        public static ArrayList arrParamValues;
        public static ArrayList arrMeasParamValues;
        public static ArrayList arrSignalValues;
        public static ArrayList arrResultValues;
        public static ArrayList arrSignals;
        public static ArrayList arrVisibleMeasParam;
        public static ArrayList arrbUpdateTemplate;
        public static ArrayList arrbUpdateResult;

        /// <summary>
        /// Tables of the cycle being measured.
        /// </summary>
        public static Hashtable ParamValuesRunning;
        public static Hashtable MeasParamValuesRunning;
        public static ArrayList SignalsRunning;
        public static ArrayList SignalValuesRunning;
        public static ArrayList VisibleMeasParamRunning;

        /// <summary>
        /// Open chart windows by "cycle_signal_parameter".
        /// </summary>
        public static Hashtable ChartForms;
        #endregion

        #region Транзитные участки
        /// <summary>
        /// Ids of the channel type (Transit) and length (Distance) of each transit section; the
        /// number of sections is parameter 47.
        /// </summary>
        public static ArrayList Transit;
        public static ArrayList Distance;

        /// <summary>
        /// Mask ids of the frequency (FD) and group delay (GD) norms of n sections of one channel
        /// type, at index n-1.
        /// </summary>
        public static int[] SIP_60_max_FD = new int[] { 101, 102, 103, 104, 105 };
        public static int[] SIP_60_min_FD = new int[] { 106, 107, 108, 109, 110 };
        public static int[] SIP_60_max_GD = new int[] { 111, 112, 113, 114, 115 };
        public static int[] SIP_60_min_GD = new int[] { 116, 117, 118, 119, 120 };
        public static int[] SIP_300_max_FD = new int[] { 121, 122, 123, 124, 125 };
        public static int[] SIP_300_min_FD = new int[] { 126, 127, 128, 129, 130 };
        public static int[] SIP_300_max_GD = new int[] { 131, 132, 133, 134, 135 };
        public static int[] SIP_300_min_GD = new int[] { 136, 137, 138, 139, 140 };
        public static int[] SACO_max_FD = new int[] { 141, 142, 143, 144, 145 };
        public static int[] SACO_min_FD = new int[] { 146, 147, 148, 149, 150 };
        public static int[] SACO_max_GD = new int[] { 151, 152, 153, 154, 155 };
        public static int[] SACO_min_GD = new int[] { 156, 157, 158, 159, 160 };
        public static int[] SACK_max_FD = new int[] { 161, 162, 163, 164, 165 };
        public static int[] SACK_min_FD = new int[] { 166, 167, 168, 169, 170 };
        public static int[] SACK_max_GD = new int[] { 171, 172, 173, 174, 175 };
        public static int[] SACK_min_GD = new int[] { 176, 177, 178, 179, 180 };
        #endregion

        #region Деревья имен
        /// <summary>
        /// Names of the scenarios, templates and chart configurations as trees for DialogForm.
        /// </summary>
        public static TreeNode NodeScn;
        public static TreeNode NodeTemplate;
        public static TreeNode NodeConfig;
        #endregion

        #region Протокол
        public static string Prt_Name;
        public static string Psp_Name;
        public static ArrayList arrPsp;
        public static ArrayList arrPspEnd;
        public static ArrayList arrPrt;
        public static ArrayList arrPrtRes;
        public static ArrayList arrPrtEnd;
        #endregion

        #region Перечисления
        /// <summary>
        /// Cycle parameters read by name; each value is the parameter id.
        /// </summary>
        public enum SettParamEnum
        {
            Table_CYCLE_PARAM_id_3 = 3,     // шаблон
            Table_CYCLE_PARAM_id_4 = 4,     // адрес исходящий
            Table_CYCLE_PARAM_id_5 = 5,     // адрес входящий
            Table_CYCLE_PARAM_id_16 = 16,   // оператор связи
            Table_CYCLE_PARAM_id_17 = 17,   // задача
            // Элементы адреса: 169-173 запары, 174-187 линии
            param_169 = 169, param_170 = 170, param_172 = 172, param_173 = 173,
            param_174 = 174, param_175 = 175, param_176 = 176, param_177 = 177,
            param_178 = 178, param_179 = 179, param_180 = 180, param_181 = 181,
            param_182 = 182, param_183 = 183, param_184 = 184, param_185 = 185,
            param_186 = 186, param_187 = 187,
            GAIN2 = 169, GAIN3 = 170, ATTN4 = 172, RECTIF4 = 173,
            M2T_public = 174, T2M_public = 175, PAS_OFF_MASK = 176, PAS_ON_MASK = 177,
            LPF0 = 178, LPF2 = 179, GAIN0 = 180, GAIN1 = 181, ATTN0 = 182, PLL0 = 183,
            BPF0 = 184, BPF1 = 185, MUX_OUT = 186, MASK = 187,
        }

        /// <summary>
        /// Data exchanged with the P.862 (PESQ) library: the two signals and the buffers it fills,
        /// each with its capacity and the length it returns (_ret), then the scalar results.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RESULT_INFO
        {
            public int Fs_Hz;
            public int Compress;
            public IntPtr Src;
            public IntPtr Deg;
            public int szSrc;
            public int szDeg;
            public IntPtr Src_VAD;
            public IntPtr Deg_VAD;
            public int szSrc_VAD;
            public int szDeg_VAD;
            public IntPtr Src_logVAD;
            public IntPtr Deg_logVAD;
            public IntPtr Src_logVAD_s;
            public IntPtr Deg_logVAD_s;
            public int szSrc_logVAD;
            public int szDeg_logVAD;
            public int szSrc_logVAD_ret;
            public int szDeg_logVAD_ret;
            public IntPtr P862_AFC_Hz;
            public IntPtr P862_AFC_dB;
            public int P862_AFC_size;
            public int P862_AFC_size_ret;
            public IntPtr P862_Delay_ms;
            public IntPtr P862_Delay_s;
            public int P862_Delay_size;
            public int P862_Delay_size_ret;
            public IntPtr P862_DelayHist_ms;
            public IntPtr P862_DelayHist_pc;
            public int P862_DelayHist_size;
            public int P862_DelayHist_size_ret;
            public IntPtr P862_frame_is_bad_flg;
            public IntPtr P862_frame_is_bad_s;
            public int P862_frame_is_bad_size;
            public int P862_frame_is_bad_size_ret;
            public IntPtr P862_frame_was_skipped_flg;
            public IntPtr P862_frame_was_skipped_s;
            public int P862_frame_was_skipped_size;
            public int P862_frame_was_skipped_size_ret;
            public IntPtr Reserv;
            public float Met_AFC_Hz;
            public float P862_gen_peak_dBm;
            public float P862_met_scale_dB;
            public float PESQ_MOS;
            public float PESQ_LQ;
            public float P862_att_dB;
            public float P862_Delay_std_ms;
            public float P862_Delay_ptp_ms;
            public float P862_frame_is_bad_1;
            public float P862_frame_was_skipped_1;
        }
        #endregion

        #region Инициализация
        /// <summary>
        /// Creates the state of a new session: analyzer data, empty cycle tables and lists.
        /// </summary>
        public static void Init()
        {
            Analyzer_param = new Analyzer();
            CalibrData = new TCalibrData();
            ChartForms = new Hashtable();

            arrParamValues = new ArrayList();
            arrMeasParamValues = new ArrayList();
            arrSignalValues = new ArrayList();
            arrResultValues = new ArrayList();
            arrSignals = new ArrayList();
            arrVisibleMeasParam = new ArrayList();
            arrbUpdateTemplate = new ArrayList();
            arrbUpdateResult = new ArrayList();

            ParamValues = new Hashtable();
            MeasParamValues = new Hashtable();
            SignalValues = new ArrayList();
            ResultValues = new ArrayList();
            Signals = new ArrayList();
            VisibleMeasParam = new ArrayList();

            MeasParamValuesRunning = new Hashtable();
            SignalsRunning = new ArrayList();
            SignalValuesRunning = new ArrayList();
            VisibleMeasParamRunning = new ArrayList();

            arrPsp = new ArrayList();
            arrPspEnd = new ArrayList();
            arrPrt = new ArrayList();
            arrPrtRes = new ArrayList();
            arrPrtEnd = new ArrayList();

            Transit = new ArrayList(new int[] { 605, 606, 607, 608, 609 });
            Distance = new ArrayList(new int[] { 610, 611, 612, 613, 614 });
        }

        /// <summary>
        /// Inserts empty tables for a new cycle at index idx of every per-cycle list.
        /// </summary>
        public static void AddParamValues(int idx)
        {
            arrParamValues.Insert(idx, new Hashtable());
            arrMeasParamValues.Insert(idx, new Hashtable());
            arrSignalValues.Insert(idx, new ArrayList());
            arrResultValues.Insert(idx, new ArrayList());
            arrSignals.Insert(idx, new ArrayList());
            arrVisibleMeasParam.Insert(idx, new ArrayList());
            arrbUpdateTemplate.Insert(idx, new UpdateState());
            arrbUpdateResult.Insert(idx, new UpdateState());
        }

        /// <summary>
        /// Removes the tables of the cycle at index idx from every per-cycle list.
        /// </summary>
        public static void RemoveParamValues(int idx)
        {
            arrParamValues.RemoveAt(idx);
            arrMeasParamValues.RemoveAt(idx);
            arrSignalValues.RemoveAt(idx);
            arrResultValues.RemoveAt(idx);
            arrSignals.RemoveAt(idx);
            arrVisibleMeasParam.RemoveAt(idx);
            arrbUpdateTemplate.RemoveAt(idx);
            arrbUpdateResult.RemoveAt(idx);
        }

        /// <summary>
        /// Drops the tables of every cycle.
        /// </summary>
        public static void ClearParamValues()
        {
            arrParamValues.Clear();
            arrMeasParamValues.Clear();
            arrSignalValues.Clear();
            arrResultValues.Clear();
            arrSignals.Clear();
            arrVisibleMeasParam.Clear();
            arrbUpdateTemplate.Clear();
            arrbUpdateResult.Clear();
        }
        #endregion

        #region База данных
        /// <summary>
        /// INSERT of one row; values is SQL text. With no columns the values follow the table's own
        /// column order.
        /// </summary>
        public static void InsertRow(string table, string columns, string values)
        {
            if (columns == "")
                StatementParser.UpdateSQLite("INSERT INTO " + table + " VALUES (" + values + ")");
            else
                StatementParser.UpdateSQLite("INSERT INTO " + table + " (" + columns + ") VALUES (" + values + ")");
        }

        /// <summary>
        /// UPDATE table SET fields WHERE condition, both given as SQL text.
        /// </summary>
        public static void UpdateFields(string table, string fields, string condition)
        {
            StatementParser.UpdateSQLite("UPDATE " + table + " SET " + fields + " WHERE " + condition);
        }

        /// <summary>
        /// Largest value of the column, 0 for an empty table; a new row takes the next id.
        /// </summary>
        public static int GetMaxIdx(string table, string column)
        {
            DataSet ds = new DataSet();
            StatementParser.ReturnResults("SELECT MAX(" + column + ") AS MAX_IDX FROM " + table, ref ds, "MAX_IDX");
            object val = ds.Tables["MAX_IDX"].Rows[0][0];
            if (val == DBNull.Value)
                return 0;
            return Convert.ToInt32(val);
        }

        /// <summary>
        /// Loads the rows whose column equals value into ds.Tables[table]; true when there are any.
        /// </summary>
        public static bool FindRowInTable(DataSet ds, string table, string column, object value)
        {
            ArrayList args = new ArrayList();
            args.Add(value);
            StatementParser.ReturnResults("SELECT * FROM " + table + " WHERE " + column + "=@p0", ref ds, table, args);
            return ds.Tables[table].Rows.Count > 0;
        }

        /// <summary>
        /// Loads the rows of the query into ds.Tables[table]; true when there are any.
        /// </summary>
        public static bool FindRowInTable(DataSet ds, string table, string select)
        {
            StatementParser.ReturnResults(select, ref ds, table);
            return ds.Tables[table].Rows.Count > 0;
        }

        /// <summary>
        /// Time stamp of a change as stored in LASTUPDATES: the digits yyyyMMddHHmmss.
        /// </summary>
        public static string GetUpdatesString()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// LASTUPDATES for display, e.g. "20120710143005" gives "2012.07.10 14.30.05" (no ':', so
        /// it can stand in a file name); empty for an empty value, and any other text as it is.
        /// </summary>
        public static string GetUpdatesStringFmt(string s)
        {
            DateTime dt;
            if (s == null || s == "")
                return "";
            if (!DateTime.TryParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
                return s;
            return dt.ToString("yyyy.MM.dd HH.mm.ss", CultureInfo.InvariantCulture);
        }

        public static void GetNodeScn()
        {
            NodeScn = new TreeNode();
            GetNodeScn(NodeScn);
        }

        public static void GetNodeScn(TreeNode node)
        {
            GetNode(node, "SELECT ID_SCN AS ID, NAME, LASTUPDATES FROM Table_SCN ORDER BY NAME");
        }

        public static void GetNodeTemplate()
        {
            NodeTemplate = new TreeNode();
            GetNodeTemplate(NodeTemplate);
        }

        public static void GetNodeTemplate(TreeNode node)
        {
            GetNode(node, "SELECT ID_TEMPLATE AS ID, NAME, LASTUPDATES FROM Table_TEMPLATE ORDER BY NAME");
        }

        public static void GetNodeConfig()
        {
            NodeConfig = new TreeNode();
            GetNode(NodeConfig, "SELECT ID_CONFIG AS ID, NAME, LASTUPDATES FROM Table_CONFIG ORDER BY NAME");
        }

        /// <summary>
        /// Fills node with the rows of the query. A NAME is a path split on '\' whose first part
        /// ".." is the root itself: "..\Dir\Name" gives a folder "Dir" (Tag -1) holding the item
        /// "Name/" + the formatted LASTUPDATES (Tag = its id).
        /// </summary>
        private static void GetNode(TreeNode node, string select)
        {
            node.Nodes.Clear();
            node.Text = "..";
            node.Tag = -1;
            node.ImageIndex = 1;
            node.SelectedImageIndex = 1;

            DataSet ds = new DataSet();
            StatementParser.ReturnResults(select, ref ds, "NODE");
            foreach (DataRow row in ds.Tables["NODE"].Rows)
            {
                string[] path = row["NAME"].ToString().Split('\\');
                int start = (path.Length > 1 && path[0] == "..") ? 1 : 0;
                TreeNode parent = node;
                for (int i = start; i < path.Length - 1; i++)
                {
                    TreeNode folder = null;
                    foreach (TreeNode n in parent.Nodes)
                    {
                        if ((int)n.Tag == -1 && n.Text == path[i])
                        {
                            folder = n;
                            break;
                        }
                    }
                    if (folder == null)
                    {
                        folder = parent.Nodes.Add(path[i]);
                        folder.Tag = -1;
                        folder.ImageIndex = 1;
                        folder.SelectedImageIndex = 1;
                    }
                    parent = folder;
                }
                TreeNode item = parent.Nodes.Add(path[path.Length - 1] + "/" + GetUpdatesStringFmt(row["LASTUPDATES"].ToString()));
                item.Tag = Convert.ToInt32(row["ID"]);
                item.ImageIndex = 0;
                item.SelectedImageIndex = 0;
            }
        }
        #endregion

        #region Строки
        /// <summary>
        /// Value as text in the program's number format; null and DBNull give "".
        /// </summary>
        public static string ConvertToString(object o)
        {
            if (o == null || o == DBNull.Value)
                return "";
            return Convert.ToString(o, cultureRus);
        }

        /// <summary>
        /// In the part of s after the separator, replaces every what with by: ConvertStr("0.00", ".",
        /// "0", "#") gives "0.##", the format of chart labels.
        /// </summary>
        public static string ConvertStr(string s, string separator, string what, string by)
        {
            int pos = s.IndexOf(separator);
            if (pos < 0)
                return s;
            pos += separator.Length;
            return s.Substring(0, pos) + s.Substring(pos).Replace(what, by);
        }

        /// <summary>
        /// Adds the entries of a list "a;b;c;" to list, as strings; empty entries are skipped.
        /// </summary>
        public static void GetArrValFromStr(string s, ArrayList list)
        {
            foreach (string v in s.Split(';'))
            {
                if (v.Trim() != "")
                    list.Add(v.Trim());
            }
        }

        /// <summary>
        /// Splits a list of pairs "field|value;field|value;" (parameter 785, the stepped generator
        /// levels: level in dBm0 | duration in s; the DTMF modem carries exactly these characters)
        /// into the fields and the values, as strings.
        /// </summary>
        public static void GetArraysValFromStr(string s, out ArrayList fields, out ArrayList values)
        {
            fields = new ArrayList();
            values = new ArrayList();
            ArrayList pairs = new ArrayList();
            GetArrValFromStr(s, pairs);
            foreach (string pair in pairs)
            {
                int pos = pair.IndexOf('|');
                fields.Add(pos < 0 ? pair : pair.Substring(0, pos).Trim());
                values.Add(pos < 0 ? "" : pair.Substring(pos + 1).Trim());
            }
        }

        /// <summary>
        /// Reads up to cnt numbers of a list "v;v;v;" (program number format) into arr.
        /// </summary>
        public static void GetArrFromStr(string s, float[] arr, int cnt)
        {
            ArrayList list = new ArrayList();
            GetArrValFromStr(s, list);
            for (int i = 0; i < cnt && i < list.Count && i < arr.Length; i++)
                arr[i] = Convert.ToSingle(list[i], cultureRus);
        }

        public static void GetArrFromStr(string s, int[] arr, int cnt)
        {
            ArrayList list = new ArrayList();
            GetArrValFromStr(s, list);
            for (int i = 0; i < cnt && i < list.Count && i < arr.Length; i++)
                arr[i] = Convert.ToInt32(list[i], cultureRus);
        }

        public static void GetArrFromStr(string s, NORM[] arr, int cnt)
        {
            ArrayList list = new ArrayList();
            GetArrValFromStr(s, list);
            for (int i = 0; i < cnt && i < list.Count && i < arr.Length; i++)
                arr[i] = (NORM)Convert.ToInt32(list[i], cultureRus);
        }

        /// <summary>
        /// Adds the mask of row (Table_MASK) to the sum mask: the first (k = 0) is taken as it is,
        /// each next one is added to it point by point. Masks on other frequencies are added on
        /// the union of both grids, each read by linear interpolation and held at its ends. The
        /// names are joined with ';', ids gets "id;".
        /// </summary>
        public static void CreateSumMask(int k, DataRow row, ref string name, ref string ids, ref float[] x, ref float[] y, ref int cnt)
        {
            int n = Convert.ToInt32(row["CNT_POINT"]);
            float[] mx = new float[n];
            float[] my = new float[n];
            GetArrFromStr(row["ARR_X"].ToString(), mx, n);
            GetArrFromStr(row["ARR_Y"].ToString(), my, n);

            if (k == 0)
            {
                name = row["NAME"].ToString();
                ids = row["ID_MASK"].ToString() + ";";
                x = mx;
                y = my;
                cnt = n;
                return;
            }
            name = name + ";" + row["NAME"].ToString();
            ids = ids + row["ID_MASK"].ToString() + ";";
            if (n == 0)
                return;
            if (cnt == 0)
            {
                x = mx;
                y = my;
                cnt = n;
                return;
            }

            bool sameGrid = (n == cnt);
            for (int i = 0; sameGrid && i < n; i++)
                sameGrid = (mx[i] == x[i]);
            if (sameGrid)
            {
                float[] sy = new float[n];
                for (int i = 0; i < n; i++)
                    sy[i] = y[i] + my[i];
                y = sy;
                return;
            }

            ArrayList grid = new ArrayList();
            for (int i = 0; i < cnt; i++)
                if (!grid.Contains(x[i])) grid.Add(x[i]);
            for (int i = 0; i < n; i++)
                if (!grid.Contains(mx[i])) grid.Add(mx[i]);
            grid.Sort();
            float[] gx = new float[grid.Count];
            float[] gy = new float[grid.Count];
            for (int i = 0; i < grid.Count; i++)
            {
                gx[i] = (float)grid[i];
                gy[i] = Interpolate(x, y, cnt, gx[i]) + Interpolate(mx, my, n, gx[i]);
            }
            x = gx;
            y = gy;
            cnt = gx.Length;
        }

        private static float Interpolate(float[] x, float[] y, int cnt, float at)
        {
            if (at <= x[0])
                return y[0];
            for (int i = 1; i < cnt; i++)
            {
                if (at <= x[i])
                {
                    if (x[i] == x[i - 1])
                        return y[i];
                    return y[i - 1] + (at - x[i - 1]) * (y[i] - y[i - 1]) / (x[i] - x[i - 1]);
                }
            }
            return y[cnt - 1];
        }
        #endregion

        #region Сигналы P.862
        /// <summary>
        /// File of the P.862 reference signal number id: "P862\NN.raw" beside the program, 16-bit
        /// samples; size gets its number of samples. False, with the message set, when it is
        /// missing.
        /// </summary>
        public static bool Get_GenFileName(int id, ref string name, ref int size)
        {
            name = assemblyFolder + "\\P862\\" + id.ToString("00") + ".raw";
            if (!File.Exists(name))
            {
                strMessage = "Нет файла сигнала P862:\r\n" + Path.GetFileName(name);
                strCapt = "Ошибка";
                return false;
            }
            size = (int)(new FileInfo(name).Length / 2);
            return true;
        }

        /// <summary>
        /// Reads the reference signal as P.862 takes it: SEARCHBUFFER*downsample zeros, the
        /// samples, then SEARCHBUFFER*downsample zeros and DATAPADDING_MSECS of silence at fs; the
        /// same frame as the received signal.
        /// </summary>
        public static void Get_P862Buff(string file, out float[] buf, int downsample, float fs)
        {
            byte[] data = File.ReadAllBytes(file);
            int n = data.Length / 2;
            int pad = Constants.SEARCHBUFFER * downsample;
            buf = new float[pad + n + pad + (int)(Constants.DATAPADDING_MSECS * fs / 1000)];
            for (int i = 0; i < n; i++)
                buf[pad + i] = (short)(data[2 * i] | (data[2 * i + 1] << 8));
        }
        #endregion

        #region Протокол
        /// <summary>
        /// Starts the passport and protocol of a new measurement: their lists are emptied.
        /// </summary>
        public static void StartPsp()
        {
            arrPsp.Clear();
            arrPspEnd.Clear();
            arrPrt.Clear();
            arrPrtRes.Clear();
            arrPrtEnd.Clear();
        }

        /// <summary>
        /// Writes the passport file with its head (arrPsp).
        /// </summary>
        public static void SavePspToFileFirst()
        {
            WriteLines(Psp_Name, false, arrPsp, null);
        }

        /// <summary>
        /// Writes the protocol file with the head (arrPsp) and the settings (arrPrt).
        /// </summary>
        public static void SavePrtToFileFirst()
        {
            WriteLines(Prt_Name, false, arrPsp, arrPrt);
        }

        /// <summary>
        /// Rewrites the passport with its head and the results of the last call (arrPspEnd).
        /// </summary>
        public static void UpdatePspToFile()
        {
            WriteLines(Psp_Name, false, arrPsp, arrPspEnd);
        }

        /// <summary>
        /// Appends the results of a call (arrPrtRes) to the protocol.
        /// </summary>
        public static void AddPrtResToFile()
        {
            WriteLines(Prt_Name, true, arrPrtRes, null);
        }

        /// <summary>
        /// Appends the end of the cycle (arrPrtEnd) to the protocol; the lines are written once.
        /// </summary>
        public static void AddPrtEndToFile()
        {
            WriteLines(Prt_Name, true, arrPrtEnd, null);
            arrPrtEnd.Clear();
        }

        private static void WriteLines(string file, bool append, ArrayList lines, ArrayList lines2)
        {
            if (file == null)
                return;
            using (StreamWriter sw = new StreamWriter(file, append, Encoding.Default))
            {
                foreach (object s in lines)
                    sw.WriteLine(s);
                if (lines2 != null)
                    foreach (object s in lines2)
                        sw.WriteLine(s);
            }
        }
        #endregion
    }
}
