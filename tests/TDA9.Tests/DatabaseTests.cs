using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using SQLiteEngine;
using Xunit;

namespace TDA9.Tests
{
    // The shipped DataBase_TDA9.db (built from data/DataBase_TDA9.sql), read and written with the
    // program's own queries through StatementParser, on a copy of the file.
    public class DatabaseTests : IDisposable
    {
        private static readonly string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase_TDA9.db");
        private readonly string file = Path.Combine(Path.GetTempPath(), "tda9-db-" + Guid.NewGuid().ToString("N") + ".db");
        private DataSet ds = new DataSet();

        public DatabaseTests()
        {
            File.Copy(shipped, file);
            StatementParser.OpenDataBase(file);
        }

        public void Dispose()
        {
            StatementParser.CloseDataBase();
            File.Delete(file);
        }

        private DataTable Query(string sql, string table)
        {
            StatementParser.ReturnResults(sql, ref ds, table);
            return ds.Tables[table];
        }

        // Form1.6.cs OpenDataset: the settings rows of a section for a task.
        private DataTable Settings(int Section, int Task)
        {
            return Query(" SELECT  Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL, Table_SECTION_CYCLE_SETT.ID_SORT AS ID_SORT , Table_SECTION_CYCLE_SETT.NO_CHILD AS NO_CHILD  ,Table_SECTION_CYCLE_SETT.MIN_VAL AS MIN_VAL, Table_SECTION_CYCLE_SETT.MAX_VAL AS MAX_VAL ,Table_SECTION_CYCLE_SETT.DELTA AS DELTA ,Table_SECTION_CYCLE_SETT.ID_MEAS AS ID_MEAS ,Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM, Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE  ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER , Table_CYCLE_PARAM_SETT.DEPEND_PARAM AS DEPEND_PARAM  ,Table_CYCLE_PARAM_SETT.FORMAT_VAL AS FORMAT_VAL  ,Table_CYCLE_PARAM_SETT.TYPE_UPDATE AS TYPE_UPDATE  ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.NAME AS QUERY_NAME,Table_QUERY.PARAM_QUERY AS PARAM_QUERY ,Table_Color.CODE_COLOR AS CODE_COLOR FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM  INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY  INNER JOIN Table_Color ON Table_SECTION_CYCLE_SETT.ID_COLOR=Table_COLOR.ID_COLOR  WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM =" + Section.ToString() + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR  Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") " + "" + " ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT", "Table_Settings");
        }

        // Form1.6.cs OpenDataset: the measured parameters of a task, filtered by signal or result.
        private DataTable MeasParams(int Task, string fltr)
        {
            return Query(" SELECT Table_MEAS_PARAM.NAME, Table_MEAS_PARAM.ID_PARAM, Table_TASK_MEASPARAM.ID, Table_MEAS_PARAM.LIST_FLAG_STATE  ,Table_MEAS_PARAM.TYPE_PARAM, Table_MEAS_PARAM.ID_TYPE_EDIT  ,Table_MEAS_PARAM.MIN_VAL, Table_MEAS_PARAM.MAX_VAL  ,Table_MEAS_PARAM.DELTA  ,Table_MEAS_PARAM.SIZE  ,Table_MEAS_PARAM.TYPE_STAT  ,Table_MEAS_PARAM.SIGNATURE  ,Table_MEAS_PARAM.X_MIN_VAL, Table_MEAS_PARAM.X_MAX_VAL  ,Table_MEAS_PARAM.FORMAT_VAL  ,Table_MEAS_PARAM.LIST_SETT_PARAMS  ,Table_MEAS_PARAM.LIST_RES_PARAMS  ,Table_MEAS_PARAM.DIMENSION, Table_TASK_MEASPARAM.ID_SORT  ,Table_TASK_MEASPARAM.DEF_FLAG_STATE,Table_TASK_MEASPARAM.DEF_NORM_H, Table_TASK_MEASPARAM.DEF_NORM_L  ,Table_TASK_MEASPARAM.ID_SIGNAL  ,Table_TASK_MEASPARAM.ID_RESULT  ,Table_CYCLE_PARAM_SETT.NAME AS NAME_SIGNAL  ,Table_AXIS_X.NAME AS AXIS_X_NAME, Table_AXIS_X.DIMENSION AS AXIS_X_DIMENSION ,Table_AXIS_X.FORMAT_VAL AS AXIS_X_FORMAT_VAL  FROM Table_TASK_MEASPARAM INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  INNER JOIN Table_CYCLE_PARAM_SETT ON Table_TASK_MEASPARAM.ID_SIGNAL=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM  INNER JOIN Table_AXIS_X ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X  WHERE Table_TASK_MEASPARAM.ID_TASK =" + Task.ToString() + fltr + " ORDER BY Table_TASK_MEASPARAM.ID_SORT", "TableMeasParam");
        }

        // Form1.7.cs GetListValues: a stored list query, run with its arguments.
        private DataTable List(DataRow r, object own)
        {
            ArrayList args = new ArrayList();
            foreach (string p in r["PARAM_QUERY"].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                args.Add(p == "0" ? own : null);
            StatementParser.ReturnResults(r["TEXT_QUERY"].ToString(), ref ds, r["QUERY_NAME"].ToString(), args);
            return ds.Tables[r["QUERY_NAME"].ToString()];
        }

        [Fact]
        public void EachTaskBuildsItsCycleTreeFromSectionTwo()
        {
            DataTable tasks = Query(" SELECT * FROM Table_TASK", "Table_TASK");
            Assert.NotEmpty(tasks.Rows);
            foreach (DataRow task in tasks.Rows)
            {
                // AddCycleToScn opens section 2 with task 101: template, addresses out and in,
                // results.
                ArrayList cycle = new ArrayList();
                foreach (DataRow r in Settings(2, 101).Rows)
                    cycle.Add(Convert.ToInt32(r["ID_CYCLE_PARAM"]));
                Assert.Equal(new ArrayList { 3, 4, 5, 6 }, cycle);

                // The template's first row is the task (17): AddItems reads curTask from it before
                // the signals are opened, and its stored list names the task.
                DataRow row17 = Settings(3, 0).Rows[0];
                Assert.Equal(17, Convert.ToInt32(row17["ID_CYCLE_PARAM"]));
                Assert.Contains(List(row17, 17).Rows.Cast<DataRow>(), r => r[1].ToString() == task["ID_TASK"].ToString() && r[0].ToString() == task["NAME"].ToString());

                int idTask = Convert.ToInt32(task["ID_TASK"]);
                Hashtable ids = new Hashtable();
                Walk(3, idTask, ids);
                // Every parameter the start of a cycle reads without a null check is in the tree.
                foreach (int id in new[] { 16, 17, 31, 32 })
                    Assert.True(ids.ContainsKey(id), "parameter " + id);

                // Form1.12.cs reads the start window by position; the shipped one spans the day.
                string str = ids[31].ToString();
                Assert.Equal(0, int.Parse(str.Substring(0, 2)) * 60 + int.Parse(str.Substring(3, 2)));
                Assert.Equal(23 * 60 + 59, int.Parse(str.Substring(7, 2)) * 60 + int.Parse(str.Substring(10, 2)));

                // Each result section of the task lists the same parameters as its signal.
                foreach (DataRow r in Settings(6, idTask).Select())
                {
                    Assert.Equal(1, Convert.ToInt32(r["ID_MEAS"]));
                    int section = Convert.ToInt32(r["ID_CYCLE_PARAM"]);
                    Assert.True(ids.ContainsKey(section), "result " + section);
                    Assert.NotEmpty(MeasParams(idTask, " AND  (Table_TASK_MEASPARAM.ID_RESULT =" + section.ToString() + ") ").Rows);
                }
            }
        }

        // Goes down the tree as OpenDataset and AddItems do and checks what UpdateSettingSignals
        // needs of each signal: a phase, and measured parameters that the meters set.
        private void Walk(int section, int task, Hashtable ids)
        {
            foreach (DataRow r in Settings(section, task).Select())
            {
                int id = Convert.ToInt32(r["ID_CYCLE_PARAM"]);
                int meas = Convert.ToInt32(r["ID_MEAS"]);
                Assert.False(ids.ContainsKey(id) && meas != 0, "repeated " + id);
                ids[id] = r["DEF_VAL"];
                Assert.Equal(6, r["CODE_COLOR"].ToString().Length);
                if (r["TEXT_QUERY"].ToString() != "NULL")
                    Assert.Contains(List(r, id).Rows.Cast<DataRow>(), l => l[1].ToString() == r["DEF_VAL"].ToString());
                if (meas == 3)
                {
                    DataTable children = Settings(id, task);
                    Assert.Single(children.Select("ID_MEAS = 2"));
                    Assert.Single(children.Select("ID_MEAS = 1"));
                    DataTable mp = MeasParams(task, " AND  (Table_TASK_MEASPARAM.ID_SIGNAL =" + id.ToString() + ") ");
                    Assert.NotEmpty(mp.Rows);
                    foreach (DataRow p in mp.Rows)
                        Assert.Equal(children.Select("ID_MEAS = 1")[0]["ID_CYCLE_PARAM"].ToString(), p["ID_RESULT"].ToString());
                }
                if (meas != 1 && Convert.ToInt32(r["NO_CHILD"]) == 0)
                    Walk(id, task, ids);
            }
        }

        [Fact]
        public void WhatTheProgramWritesIsFoundByItsQueries()
        {
            // Rows written with the column lists of Form1.15.cs, Form1.3.cs, Form1.2.cs and
            // Form1.14.cs (a template without ARHIV, its cycle and measured parameters, a chart
            // configuration and a result).
            Insert("Table_TEMPLATE", "ID_TEMPLATE,S_GUID,NAME,COMMENT,PROTECT,LASTUPDATES,ID_CONFIG", 1, "0123456789ABCDEF0123456789ABCDEF", "..\\temporary0000", "", 0, "20120710120000", 1);
            Insert("TABLE_TEMPLATE_CYCLE_PARAM", "ID_TEMPLATE,ID_PARENT,ID_CYCLE_PARAM,VALUE", 1, 3, 17, "4");
            Insert("TABLE_TEMPLATE_MEAS_PARAM", "ID_TEMPLATE,ID_PARAM,FLAGS,NORM_H,NORM_L", 1, 10001, 2, "0", "-20");
            Insert("Table_CONFIG", "ID_CONFIG,NAME", 1, "..\\temporary0000");
            Insert("Table_RESULT", "ID_RESULT,ID_PARAM,ID_ATTR,VALUE", 1, 10001, 238, "1");

            // DialogForm.cs DelConfig: a configuration linked to a live template is kept.
            Assert.Single(Query("Select TABLE_TEMPLATE.ID_CONFIG,TABLE_TEMPLATE.NAME  FROM TABLE_TEMPLATE, TABLE_CONFIG " +
                " WHERE TABLE_TEMPLATE.ID_CONFIG=TABLE_CONFIG.ID_CONFIG AND TABLE_TEMPLATE.ID_CONFIG=" + "1" + " AND TABLE_TEMPLATE.ARHIV=0", "TABLE_TEMPLATE").Rows);

            // Form1.19.cs GetSettCommonCycle: the template's task row joins its names.
            DataTable sett = Query(" SELECT  Table_TEMPLATE_CYCLE_PARAM.ID_PARENT AS ID_PARENT  , Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM AS ID_CYCLE_PARAM  , S1.NAME AS PARENT_NAME  , S2.NAME AS CYCLE_PARAM_NAME  , S2.STR_DELIMITER AS STR_DELIMITER  , S2.FORMAT_VAL AS FORMAT_VAL  , Table_TEMPLATE_CYCLE_PARAM.VALUE AS VALUE  , Table_SECTION_CYCLE_SETT.ID_SORT  FROM Table_TEMPLATE_CYCLE_PARAM  ,Table_CYCLE_PARAM_SETT AS S1  ,Table_CYCLE_PARAM_SETT AS S2  ,Table_SECTION_CYCLE_SETT  WHERE Table_TEMPLATE_CYCLE_PARAM.ID_TEMPLATE= 1 AND Table_TEMPLATE_CYCLE_PARAM.ID_PARENT=S1.ID_CYCLE_PARAM  AND Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM=S2.ID_CYCLE_PARAM  AND Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM=S1.ID_CYCLE_PARAM  AND Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM=S2.ID_CYCLE_PARAM  AND (Table_SECTION_CYCLE_SETT.ID_TASK=0 OR Table_SECTION_CYCLE_SETT.ID_TASK=4)  AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>''  AND Table_TEMPLATE_CYCLE_PARAM.VALUE<>'Установить'", "Table_CYCLE_COMMON_SETT");
            Assert.Equal("Задача", sett.Rows[0]["CYCLE_PARAM_NAME"]);

            // Form1.18.cs GetResultCommonCycle: a result attribute joins its name and the
            // parameter's signature.
            DataTable res = Query("SELECT Table_RESULT.ID_PARAM AS ID_PARAM, Table_RESULT.ID_ATTR AS ID_ATTR, Table_RESULT.VALUE  AS VALUE, Table_CYCLE_PARAM_SETT.NAME AS ATTR_NAME, Table_MEAS_PARAM.NAME AS NAME, Table_MEAS_PARAM.ID_PARAM AS ID_MEAS_PARAM, Table_MEAS_PARAM.LIST_RES_PARAMS  AS LIST_RES_PARAMS, Table_MEAS_PARAM.DIMENSION AS DIMENSION, Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM, Table_MEAS_PARAM.SIGNATURE AS SIGNATURE, Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L, Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H, Table_MEAS_PARAM.FORMAT_VAL AS FORMAT_VAL FROM Table_RESULT INNER JOIN Table_TEMPLATE_MEAS_PARAM ON Table_RESULT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM INNER JOIN Table_TASK_MEASPARAM ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+10000) INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM INNER JOIN Table_CYCLE_PARAM_SETT ON Table_RESULT.ID_ATTR=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM WHERE Table_RESULT.ID_RESULT= 1 AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= 1 AND Table_MEAS_PARAM.TYPE_STAT=0", "Table_CYCLE_COMMON_RESULT0");
            Assert.Equal("Signal_dBm", res.Rows[0]["SIGNATURE"]);
            Assert.Equal("Норма", res.Rows[0]["ATTR_NAME"]);

            // Form1.3.cs SaveAddress looks addresses up with double-quoted text, an empty one too.
            Assert.Empty(Query("Select * FROM TABLE_ADDRESS WHERE (TABLE_ADDRESS.LIST_ELEM=\"" + "" + "\") AND (TABLE_ADDRESS.VALUE=\"" + "" + "\")", "TABLE_ADDRESS").Rows);
        }

        private void Insert(string table, string columns, params object[] values)
        {
            string names = "";
            for (int i = 0; i < values.Length; i++)
                names += (i > 0 ? "," : "") + "@p" + i;
            StatementParser.ReturnResults("INSERT INTO " + table + " (" + columns + ") VALUES (" + names + ")", ref ds, "insert", new ArrayList(values));
        }

        [Fact]
        public void MasksOfTheNoiseSpectrumAreOfferedForItsTask()
        {
            // MaskChangeForm.cs LoadMaskFromDB for task 4 and the spectrum (parameter 7).
            DataTable masks = Query("Select  TABLE_MASK.NAME,TABLE_MASK.COMMENT,TABLE_MASK.ID_MASK,TABLE_MASK.CNT_POINT,TABLE_MASK.ARR_X,TABLE_MASK.ARR_Y,TABLE_MASK.PROTECT,TABLE_MASK.LASTUPDATES " +
                " FROM TABLE_MASK INNER JOIN TABLE_TASK_PARAM_MASK ON TABLE_MASK.ID_MASK=TABLE_TASK_PARAM_MASK.ID_MASK WHERE TABLE_MASK.ID_MASK>0 " +
                " AND (TABLE_TASK_PARAM_MASK.ID_TASK=0 OR TABLE_TASK_PARAM_MASK.ID_TASK=4) AND (TABLE_TASK_PARAM_MASK.ID_PARAM=1000 OR TABLE_TASK_PARAM_MASK.ID_PARAM=7) ORDER BY TABLE_MASK.NAME ", "TABLE_MASK");
            Assert.Equal(2, masks.Rows.Count);
            foreach (DataRow m in masks.Rows)
                Assert.Equal(Convert.ToInt32(m["CNT_POINT"]) + 1, m["ARR_Y"].ToString().Split(';').Length);
        }

        [Fact]
        public void AnalyzerIniNamesTheShippedDatabase()
        {
            // GetAnalyzerSettings splits on CRLF and appends a value that starts with "\" to the
            // program folder.
            string ini = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "analyzer.ini"));
            Assert.DoesNotContain("\r\n\r\n", ini);
            string db = null;
            foreach (string line in ini.Split(new[] { "\r\n" }, StringSplitOptions.None))
                if (line.StartsWith("DATABASE,"))
                    db = line.Substring("DATABASE,".Length);
            Assert.StartsWith("\\", db);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, db.Substring(1))));
        }
    }
}
