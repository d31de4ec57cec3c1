/*
 * Each test copies the shipped SQLite database to a unique temporary file and opens it through
 * StatementParser's static connection. It then runs the program's own SQL against the copy and
 * asserts on the data it gets back. Every helper fills the single shared DataSet under a table
 * name and reads that table back by the same name. The cycle-tree test descends the settings
 * sections recursively through Walk, recording each parameter's default value by id. The other
 * tests check that the report, modem and management statements run and that lookup keys are
 * unique, and that analyzer.ini's DATABASE entry names a file that exists.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using CommonData;
using SQLiteEngine;
using Xunit;

namespace TDA9.Tests
{
    // The shipped DataBase_TDA9.db (built from data/DataBase_TDA9.sql), read and written with the
    // program's own queries through StatementParser, on a copy of the file.
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Source file beside the test binaries; it is never opened directly, only copied in the
        /// constructor.
        /// </summary>
        private static readonly string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataBase_TDA9.db");
        /// <summary>
        /// A fresh GUID in "N" form (32 hex digits, no hyphens) gives every test instance its own
        /// copy, so writes such as VACUUM never touch the shipped file or another test's copy.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "tda9-db-" + Guid.NewGuid().ToString("N") + ".db");
        /// <summary>
        /// Passed by ref to every ReturnResults call, so all query results of one test share this
        /// DataSet and are found by table name.
        /// </summary>
        private DataSet ds = new DataSet();
        /// <summary>
        /// Reflection collects the values of MetPar's const string fields; IsLiteral excludes
        /// static readonly fields, and GetRawConstantValue yields the compile-time value. The
        /// SIGNATURE of every measured parameter must be one of these.
        /// </summary>
        private static readonly string[] signatures = typeof(MetPar).GetFields()
            .Where(f => f.IsLiteral && f.FieldType == typeof(string)).Select(f => (string)f.GetRawConstantValue()).ToArray();

        /// <summary>
        /// The copy must exist before OpenDataBase is called; File.Copy without overwrite would
        /// throw if the target existed, which the GUID name avoids.
        /// </summary>
        public DatabaseTests()
        {
            File.Copy(shipped, file);
            StatementParser.OpenDataBase(file);
        }

        /// <summary>
        /// The connection is closed first so the copy is no longer in use when it is deleted.
        /// </summary>
        public void Dispose()
        {
            StatementParser.CloseDataBase();
            File.Delete(file);
        }

        /// <summary>
        /// Runs sql into ds under the given table name and returns that table. Callers that reuse a
        /// name, as Settings does, get the table for their latest call.
        /// </summary>
        private DataTable Query(string sql, string table)
        {
            StatementParser.ReturnResults(sql, ref ds, table);
            return ds.Tables[table];
        }

        // Form1.DatabaseReading.cs OpenDataset: the settings rows of a section for a task.
        private DataTable Settings(int Section, int Task)
        {
            // Rows with ID_TASK 0 apply to every task, so the result is the section's common rows
            // plus the given task's own. For example, Settings(2, 101) yields section 2's task-0
            // rows and task-101 rows, ordered by ID_SORT. The INNER JOINs drop any row whose query
            // or colour id has no match.
            return Query(" SELECT  Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL, Table_SECTION_CYCLE_SETT.ID_SORT AS ID_SORT , Table_SECTION_CYCLE_SETT.NO_CHILD AS NO_CHILD  ,Table_SECTION_CYCLE_SETT.MIN_VAL AS MIN_VAL, Table_SECTION_CYCLE_SETT.MAX_VAL AS MAX_VAL ,Table_SECTION_CYCLE_SETT.DELTA AS DELTA ,Table_SECTION_CYCLE_SETT.ID_MEAS AS ID_MEAS ,Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM, Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE  ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER , Table_CYCLE_PARAM_SETT.DEPEND_PARAM AS DEPEND_PARAM  ,Table_CYCLE_PARAM_SETT.FORMAT_VAL AS FORMAT_VAL  ,Table_CYCLE_PARAM_SETT.TYPE_UPDATE AS TYPE_UPDATE  ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.NAME AS QUERY_NAME,Table_QUERY.PARAM_QUERY AS PARAM_QUERY ,Table_Color.CODE_COLOR AS CODE_COLOR FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM  INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY  INNER JOIN Table_Color ON Table_SECTION_CYCLE_SETT.ID_COLOR=Table_COLOR.ID_COLOR  WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM =" + Section.ToString() + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR  Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") " + "" + " ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT", "Table_Settings");
        }

        // Form1.DatabaseReading.cs OpenDataset: the measured parameters of a task, filtered by signal or result.
        private DataTable MeasParams(int Task, string fltr)
        {
            // fltr is appended right after the task id, so it must begin with " AND" or be empty.
            // An empty fltr returns every measured parameter of the task. Parameters whose signal
            // or X axis has no matching row are not returned.
            return Query(" SELECT Table_MEAS_PARAM.NAME, Table_MEAS_PARAM.ID_PARAM, Table_TASK_MEASPARAM.ID, Table_MEAS_PARAM.LIST_FLAG_STATE  ,Table_MEAS_PARAM.TYPE_PARAM, Table_MEAS_PARAM.ID_TYPE_EDIT  ,Table_MEAS_PARAM.MIN_VAL, Table_MEAS_PARAM.MAX_VAL  ,Table_MEAS_PARAM.DELTA  ,Table_MEAS_PARAM.SIZE  ,Table_MEAS_PARAM.TYPE_STAT  ,Table_MEAS_PARAM.SIGNATURE  ,Table_MEAS_PARAM.X_MIN_VAL, Table_MEAS_PARAM.X_MAX_VAL  ,Table_MEAS_PARAM.FORMAT_VAL  ,Table_MEAS_PARAM.LIST_SETT_PARAMS  ,Table_MEAS_PARAM.LIST_RES_PARAMS  ,Table_MEAS_PARAM.DIMENSION, Table_TASK_MEASPARAM.ID_SORT  ,Table_TASK_MEASPARAM.DEF_FLAG_STATE,Table_TASK_MEASPARAM.DEF_NORM_H, Table_TASK_MEASPARAM.DEF_NORM_L  ,Table_TASK_MEASPARAM.ID_SIGNAL  ,Table_TASK_MEASPARAM.ID_RESULT  ,Table_CYCLE_PARAM_SETT.NAME AS NAME_SIGNAL  ,Table_AXIS_X.NAME AS AXIS_X_NAME, Table_AXIS_X.DIMENSION AS AXIS_X_DIMENSION ,Table_AXIS_X.FORMAT_VAL AS AXIS_X_FORMAT_VAL  FROM Table_TASK_MEASPARAM INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  INNER JOIN Table_CYCLE_PARAM_SETT ON Table_TASK_MEASPARAM.ID_SIGNAL=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM  INNER JOIN Table_AXIS_X ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X  WHERE Table_TASK_MEASPARAM.ID_TASK =" + Task.ToString() + fltr + " ORDER BY Table_TASK_MEASPARAM.ID_SORT", "TableMeasParam");
        }

        // Form1.DatabaseReading.cs OpenDataset: the attributes of measured parameters and results (section 83).
        private DataTable Attributes(int Task)
        {
            // Unlike Settings, there is no colour join here, so attributes without a colour row
            // still appear.
            return Query(" SELECT Table_CYCLE_PARAM_SETT.NAME AS NAME, Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM AS ID_CYCLE_PARAM ,Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS ID_TYPE_EDIT, Table_CYCLE_PARAM_SETT.STR_DELIMITER AS STR_DELIMITER ,Table_QUERY.TEXT_QUERY AS TEXT_QUERY,Table_QUERY.PARAM_QUERY AS PARAM_QUERY,Table_QUERY.NAME AS QUERY_NAME ,Table_SECTION_CYCLE_SETT.ID_SORT  FROM Table_SECTION_CYCLE_SETT INNER JOIN Table_CYCLE_PARAM_SETT ON Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM=Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM  INNER JOIN Table_QUERY ON Table_SECTION_CYCLE_SETT.ID_STR_QUERY=Table_QUERY.ID_STR_QUERY  WHERE Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM = " + 0x53.ToString() + " AND  (Table_SECTION_CYCLE_SETT.ID_TASK= 0 OR Table_SECTION_CYCLE_SETT.ID_TASK=" + Task.ToString() + ") ORDER BY Table_SECTION_CYCLE_SETT.ID_SORT", "Table_SetResMeasParam");
        }

        // Form1.CycleEditing.cs GetListValues: a stored list query, run with its arguments.
        private DataTable List(DataRow r, object own)
        {
            // PARAM_QUERY holds semicolon-separated entries, and empty entries are skipped. Each
            // "0" becomes the own argument and any other entry becomes null. For example, "0;;1"
            // gives two arguments: own and null.
            ArrayList args = new ArrayList();
            foreach (string p in r["PARAM_QUERY"].ToString().Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                args.Add(p == "0" ? own : null);
            // The result table is named by the row's QUERY_NAME, so two stored queries sharing a
            // name share one table in ds.
            StatementParser.ReturnResults(r["TEXT_QUERY"].ToString(), ref ds, r["QUERY_NAME"].ToString(), args);
            return ds.Tables[r["QUERY_NAME"].ToString()];
        }

        /// <summary>
        /// The checks run once per task row, so an empty Table_TASK would prove nothing; that is
        /// why its rows are asserted non-empty first.
        /// </summary>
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
                // Settings(2, 101) does not depend on the current task, so every iteration expects
                // the same list. Assert.Equal compares the boxed ids in order: exactly 3, 4, 5, 6
                // by ID_SORT.
                foreach (DataRow r in Settings(2, 101).Rows)
                    cycle.Add(Convert.ToInt32(r["ID_CYCLE_PARAM"]));
                Assert.Equal(new ArrayList { 3, 4, 5, 6 }, cycle);
                // Loading a template clears the parameters with TYPE_UPDATE 1 and up and rebuilds
                // only the template's children, yet a run reads 3, 4 and 5 (SavePsp).
                foreach (DataRow r in Settings(2, 101).Rows)
                    Assert.Equal(0, Convert.ToInt32(r["TYPE_UPDATE"]));

                // The template's first row is the task (17): AddItems reads curTask from it before
                // the signals are opened, and its stored list names the task.
                DataRow row17 = Settings(3, 0).Rows[0];
                // Settings(3, 0) returns only task-0 rows, and Rows[0] is the lowest ID_SORT.
                Assert.Equal(17, Convert.ToInt32(row17["ID_CYCLE_PARAM"]));
                // A task change clears TYPE_UPDATE 2 and up, and then reads the task again.
                Assert.True(Convert.ToInt32(row17["TYPE_UPDATE"]) < 2);
                // The list query takes 17 for each "0" argument. Its rows carry the name in column
                // 0 and the id in column 1, and both are compared as strings so the numeric column
                // types do not matter.
                Assert.Contains(List(row17, 17).Rows.Cast<DataRow>(), r => r[1].ToString() == task["ID_TASK"].ToString() && r[0].ToString() == task["NAME"].ToString());

                int idTask = Convert.ToInt32(task["ID_TASK"]);
                Hashtable ids = new Hashtable();
                // Fills ids with id -> DEF_VAL for every parameter reachable from section 3 for
                // this task; the asserts that follow read from it.
                Walk(3, idTask, ids);
                // Every parameter the start of a cycle reads without a null check is in the tree.
                Assert.Contains((int)eParamValues.Object, cycle.Cast<int>());
                foreach (int id in new[] { (int)eParamValues.Task, (int)eParamValues.StartCycleInterval, (int)eParamValues.User_Message,
                    (int)eParamValues.CntMeasure, (int)Setting.SettParamEnum.Table_CYCLE_PARAM_id_16 })
                    Assert.True(ids.ContainsKey(id), "parameter " + id);

                // Form1.CycleStart.cs reads the start window by position; the shipped one spans the day.
                string str = ids[(int)eParamValues.StartCycleInterval].ToString();
                // Hours and minutes are read at offsets 0 and 3 for the start, and at 7 and 10 for
                // the end, then turned into minutes of the day. A window from 00:00 to 23:59 gives
                // 0 and 23*60+59 = 1439.
                Assert.Equal(0, int.Parse(str.Substring(0, 2)) * 60 + int.Parse(str.Substring(3, 2)));
                Assert.Equal(23 * 60 + 59, int.Parse(str.Substring(7, 2)) * 60 + int.Parse(str.Substring(10, 2)));

                // Each result section of the task lists the same parameters as its signal, or as
                // the cycle's own list of the same id under 13 (ID_MEAS 4, the call statistics).
                foreach (DataRow r in Settings(6, idTask).Select())
                {
                    // A result section may only carry ID_MEAS 1 or 4.
                    Assert.Contains(Convert.ToInt32(r["ID_MEAS"]), new[] { 1, 4 });
                    int section = Convert.ToInt32(r["ID_CYCLE_PARAM"]);
                    Assert.True(ids.ContainsKey(section), "result " + section);
                    // At least one measured parameter of the task must name this section as its
                    // ID_RESULT; an empty result section fails.
                    Assert.NotEmpty(MeasParams(idTask, " AND  (Table_TASK_MEASPARAM.ID_RESULT =" + section.ToString() + ") ").Rows);
                }
            }
        }

        // Goes down the tree as OpenDataset and AddItems do and checks what UpdateSettingSignals
        // needs of each signal: a phase, and measured parameters that the meters set.
        private void Walk(int section, int task, Hashtable ids)
        {
            // Rows are taken as an array from Select() rather than enumerated from Rows, because
            // the recursive Settings calls below refill the same "Table_Settings" table in ds.
            foreach (DataRow r in Settings(section, task).Select())
            {
                int id = Convert.ToInt32(r["ID_CYCLE_PARAM"]);
                int meas = Convert.ToInt32(r["ID_MEAS"]);
                // An id may appear twice in the tree only when the later row has ID_MEAS 0; that
                // later row overwrites the stored DEF_VAL.
                Assert.False(ids.ContainsKey(id) && meas != 0, "repeated " + id);
                ids[id] = r["DEF_VAL"];
                // The colour code from Table_Color must be exactly six characters long.
                Assert.Equal(6, r["CODE_COLOR"].ToString().Length);
                // The literal text "NULL" in TEXT_QUERY marks a row without a list. Otherwise the
                // row's DEF_VAL must equal the id (column 1) of one of the list's rows.
                if (r["TEXT_QUERY"].ToString() != "NULL")
                    Assert.Contains(List(r, id).Rows.Cast<DataRow>(), l => l[1].ToString() == r["DEF_VAL"].ToString());
                // ID_MEAS 3 marks a signal. Its children must include exactly one ID_MEAS 2 row
                // and exactly one ID_MEAS 1 row, the signal's result section.
                if (meas == 3)
                {
                    DataTable children = Settings(id, task);
                    Assert.Single(children.Select("ID_MEAS = 2"));
                    Assert.Single(children.Select("ID_MEAS = 1"));
                    DataTable mp = MeasParams(task, " AND  (Table_TASK_MEASPARAM.ID_SIGNAL =" + id.ToString() + ") ");
                    Assert.NotEmpty(mp.Rows);
                    // attr is read once per signal and searched for each attribute id. An entry
                    // such as "7[V](0.00)" is cut at the first '[' or '(' to give "7", and that id
                    // must match exactly one section-83 row.
                    DataTable attr = Attributes(task);
                    foreach (DataRow p in mp.Rows)
                    {
                        // Every measured parameter of the signal must report to that single
                        // ID_MEAS 1 child.
                        Assert.Equal(children.Select("ID_MEAS = 1")[0]["ID_CYCLE_PARAM"].ToString(), p["ID_RESULT"].ToString());
                        // Calc.SetResult writes only to parameters named as the meters name them.
                        Assert.Contains(p["SIGNATURE"].ToString(), signatures);
                        // Attribute lists are "id[dimension](format);" entries of section 83.
                        foreach (string a in (p["LIST_SETT_PARAMS"].ToString() + p["LIST_RES_PARAMS"]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                            Assert.Single(attr.Select("ID_CYCLE_PARAM = " + a.Split('[', '(')[0]));
                    }
                }
                // Descent stops at result rows (ID_MEAS 1) and at rows whose NO_CHILD is non-zero.
                // Nothing here stops a section from being revisited, so the data must hold no loop
                // of parent and child.
                if (meas != 1 && Convert.ToInt32(r["NO_CHILD"]) == 0)
                    Walk(id, task, ids);
            }
        }

        /// <summary>
        /// The statements use fixed ids of 1 and similar values. The test only requires them to
        /// run, not to return rows.
        /// </summary>
        [Fact]
        public void ReportModemAndManagementQueriesRun()
        {
            // The program's own queries of the result list (Form1.cs), the HTML report
            // (Form1.ReportTables.cs, Form1.ReportGraphs.cs), the DTMF modem (DTMF_Modem.cs), mask sending
            // (Form1.Measurement.cs) and the database dialogs (DialogForm.cs, DialogResultForm.cs,
            // ImpExpForm.cs); an unknown table or column fails the statement.
            string[] queries =
            {
                "Select TABLE_RES_SCN.ID_RES_SCN, TABLE_RES_SCN.ID_SCN, TABLE_RES_SCN.DATETIME_START,TABLE_SCN.NAME,TABLE_SCN.LASTUPDATES,TABLE_SCN.PROTECT  FROM TABLE_RES_SCN,TABLE_SCN WHERE TABLE_RES_SCN.ID_SCN=TABLE_SCN.ID_SCN  ORDER BY TABLE_RES_SCN.DATETIME_START DESC",
                "Select * FROM TABLE_RES_CYCLE WHERE TABLE_RES_CYCLE.ID_RES_SCN=1 AND TABLE_RES_CYCLE.NUM_CYCLE=0 ORDER BY NUM_CYCLE_REPEAT ASC",
                " SELECT * FROM Table_SCN_TEMPLATE_ADDRESS WHERE ID_SCN=1",
                " SELECT * FROM Table_Template_CYCLE_PARAM WHERE ID_TEMPLATE IN (1)",
                " SELECT Table_RESULT_VECT.ID_PARAM AS ID_PARAM  ,Table_RESULT_VECT.ID_ATTR AS ID_ATTR  ,Table_RESULT_VECT.CNT  AS CNT  ,Table_RESULT_VECT.VALUE  AS VALUE  ,Table_AXIS_X.NAME AS NAME_X  ,Table_AXIS_X.DIMENSION AS DIMENSION_X  ,Table_AXIS_X.FORMAT_VAL AS FORMAT_VAL_X  ,Table_MEAS_PARAM.NAME  AS NAME  ,Table_MEAS_PARAM.ID_PARAM  AS ID_MEAS_PARAM  ,Table_MEAS_PARAM.DIMENSION  AS DIMENSION  ,Table_MEAS_PARAM.TYPE_PARAM  AS TYPE_PARAM  ,Table_MEAS_PARAM.TYPE_STAT  AS TYPE_STAT  ,Table_MEAS_PARAM.MIN_VAL  AS MIN_VAL  ,Table_MEAS_PARAM.MAX_VAL  AS MAX_VAL  ,Table_MEAS_PARAM.DELTA  AS DELTA  ,Table_MEAS_PARAM.X_MIN_VAL  AS X_MIN_VAL  ,Table_MEAS_PARAM.X_MAX_VAL  AS X_MAX_VAL  ,Table_MEAS_PARAM.FORMAT_VAL  AS FORMAT_VAL  ,Table_MEAS_PARAM.SIGNATURE  AS SIGNATURE  ,Table_MEAS_PARAM.LIST_RES_PARAMS  AS LIST_RES_PARAMS  ,Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L  ,Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H  ,Table_TASK_MEASPARAM.ID_SIGNAL AS ID_SIGNAL FROM Table_RESULT_VECT  INNER JOIN Table_TEMPLATE_MEAS_PARAM  ON Table_RESULT_VECT.ID_PARAM=Table_TEMPLATE_MEAS_PARAM.ID_PARAM  INNER JOIN Table_TASK_MEASPARAM  ON Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+10000)  INNER JOIN Table_MEAS_PARAM  ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  INNER JOIN Table_AXIS_X  ON Table_AXIS_X.ID_NAME_AXIS_X=Table_MEAS_PARAM.ID_NAME_AXIS_X  WHERE Table_RESULT_VECT.ID_RESULT= 1 AND Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE= 1",
                " SELECT Table_TEMPLATE_CYCLE_PARAM.ID_PARENT AS ID_PARENT,  Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM AS ID_CYCLE_PARAM,  Table_TEMPLATE_CYCLE_PARAM.VALUE AS VALUE,  Table_CYCLE_PARAM_SETT.TYPE_VALUE AS TYPE_VALUE,  Table_CYCLE_PARAM_SETT.ID_TYPE_EDIT AS TYPE_EDIT  ,Table_SECTION_CYCLE_SETT.DEF_VAL AS DEF_VAL  FROM Table_TEMPLATE_CYCLE_PARAM,Table_CYCLE_PARAM_SETT ,Table_SECTION_CYCLE_SETT  WHERE ID_TEMPLATE=1 AND Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM=Table_CYCLE_PARAM_SETT.ID_CYCLE_PARAM  AND (Table_SECTION_CYCLE_SETT.ID_CHILD_PARAM=Table_TEMPLATE_CYCLE_PARAM.ID_CYCLE_PARAM  AND Table_SECTION_CYCLE_SETT.ID_PARENT_PARAM=Table_TEMPLATE_CYCLE_PARAM.ID_PARENT  AND (Table_SECTION_CYCLE_SETT.ID_TASK=4  OR  Table_SECTION_CYCLE_SETT.ID_TASK=0))",
                " SELECT Table_TEMPLATE_MEAS_PARAM.ID_PARAM AS ID_PARAM,  Table_TEMPLATE_MEAS_PARAM.FLAGS AS FLAGS,  Table_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H,  Table_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L,  Table_MEAS_PARAM.TYPE_PARAM AS TYPE_VALUE,  Table_TASK_MEASPARAM.DEF_FLAG_STATE AS DEF_FLAG_STATE,  Table_TASK_MEASPARAM.DEF_NORM_L AS DEF_NORM_L,  Table_TASK_MEASPARAM.DEF_NORM_H AS DEF_NORM_H  FROM Table_TEMPLATE_MEAS_PARAM INNER JOIN Table_TASK_MEASPARAM ON  Table_TEMPLATE_MEAS_PARAM.ID_PARAM=(Table_TASK_MEASPARAM.ID+10000)  INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM  WHERE Table_TEMPLATE_MEAS_PARAM.ID_TEMPLATE=1",
                "Select TABLE_TEMPLATE_MEAS_PARAM.NORM_H AS NORM_H, TABLE_TEMPLATE_MEAS_PARAM.NORM_L AS NORM_L  FROM TABLE_TEMPLATE INNER JOIN TABLE_TEMPLATE_MEAS_PARAM ON  TABLE_TEMPLATE.ID_TEMPLATE=TABLE_TEMPLATE_MEAS_PARAM.ID_TEMPLATE  WHERE TABLE_TEMPLATE.ID_TEMPLATE=1",
                "Select * FROM TABLE_TASK_PARAM_MASK WHERE ID_MASK=1",
                "Select TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE,TABLE_SCN.NAME,TABLE_SCN.LASTUPDATES,TABLE_SCN.ID_SCN  FROM TABLE_SCN_TEMPLATE_ADDRESS, TABLE_SCN  WHERE TABLE_SCN_TEMPLATE_ADDRESS.ID_SCN=TABLE_SCN.ID_SCN AND TABLE_SCN_TEMPLATE_ADDRESS.ID_TEMPLATE=1",
                "SELECT Table_RES_SCN.*  FROM Table_RES_SCN INNER JOIN Table_SCN ON Table_SCN.ID_SCN=Table_RES_SCN.ID_SCN WHERE Table_RES_SCN.DATETIME_START='2012.07.10 12:00:00' AND TABLE_SCN.S_GUID='0123456789ABCDEF0123456789ABCDEF'",
                " SELECT * FROM Table_ADDRESS_ELEM WHERE ID_ADDRESS IN (1)",
                "Select * FROM TABLE_CONFIG_PARAM WHERE ID_CONFIG IN (1)",
            };
            // All results go into the same table "q" and are discarded; a statement that throws
            // fails the test.
            foreach (string q in queries)
                Query(q, "q");

            // Lookups that the report and the modem find by key.
            Query(" SELECT ID_CYCLE_PARAM,TYPE_VALUE,ID_TYPE_EDIT FROM Table_CYCLE_PARAM_SETT", "Table_CYCLE_PARAM_SETT").PrimaryKey = new[] { ds.Tables["Table_CYCLE_PARAM_SETT"].Columns["ID_CYCLE_PARAM"] };
            // Rows.Find needs the primary key set above. Id 3 is the first entry that section 2
            // lists.
            Assert.NotNull(ds.Tables["Table_CYCLE_PARAM_SETT"].Rows.Find(3));
            // Setting PrimaryKey on a DataTable throws when the column holds duplicate or null
            // values. Each of these lines therefore also checks that the key column is unique in
            // the shipped data.
            Query(" SELECT Table_TASK_MEASPARAM.ID AS ID,  Table_TASK_MEASPARAM.DEF_FLAG_STATE AS DEF_FLAG_STATE,  Table_TASK_MEASPARAM.DEF_NORM_L AS DEF_NORM_L,  Table_TASK_MEASPARAM.DEF_NORM_H AS DEF_NORM_H,  Table_MEAS_PARAM.TYPE_PARAM AS TYPE_PARAM FROM Table_TASK_MEASPARAM INNER JOIN Table_MEAS_PARAM ON Table_TASK_MEASPARAM.ID_PARAM=Table_MEAS_PARAM.ID_PARAM ", "TABLE_MEAS_PARAM").PrimaryKey = new[] { ds.Tables["TABLE_MEAS_PARAM"].Columns["ID"] };
            Query(" SELECT * FROM Table_MAX_LEV", "Table_MAX_LEV").PrimaryKey = new[] { ds.Tables["Table_MAX_LEV"].Columns["VALUE"] };
            Query(" SELECT * FROM Table_DIRECT", "Table_DIRECT").PrimaryKey = new[] { ds.Tables["Table_DIRECT"].Columns["ID_DIRECT"] };
            Query(" SELECT * FROM Table_DIRECTION_ZONE", "Table_DIRECTION_ZONE").PrimaryKey = new[] { ds.Tables["Table_DIRECTION_ZONE"].Columns["ID_TYPE_DIRECT"] };
            Query(" SELECT * FROM Table_ATS_TYPE", "Table_ATS_TYPE").PrimaryKey = new[] { ds.Tables["Table_ATS_TYPE"].Columns["ID_ATS_TYPE"] };
            // The three lookup tables must hold rows; an empty table would pass the key checks
            // vacuously.
            Assert.NotEmpty(ds.Tables["Table_DIRECT"].Rows);
            Assert.NotEmpty(ds.Tables["Table_DIRECTION_ZONE"].Rows);
            Assert.NotEmpty(ds.Tables["Table_ATS_TYPE"].Rows);

            // Form1.DatabaseReading.cs and Form1.Menus.cs (compact the database).
            StatementParser.UpdateSQLite("PRAGMA default_cache_size = 500");
            // VACUUM rewrites the database file, which is why the test runs on the temporary copy.
            StatementParser.UpdateSQLite("VACUUM");
        }

        /// <summary>
        /// This test reads analyzer.ini beside the test binaries and does not open the database.
        /// </summary>
        [Fact]
        public void AnalyzerIniNamesTheShippedDatabase()
        {
            // GetAnalyzerSettings splits on CRLF and appends a value that starts with "\" to the
            // program folder.
            string ini = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "analyzer.ini"));
            // An empty line between two CRLF line ends fails the test.
            Assert.DoesNotContain("\r\n\r\n", ini);
            // Stays null if no line starts with "DATABASE,", and then the StartsWith assertion
            // fails.
            string db = null;
            // Only CRLF separates lines, so a file with bare LF line ends would be read as one
            // line, and only its first setting could match.
            foreach (string line in ini.Split(new[] { "\r\n" }, StringSplitOptions.None))
                if (line.StartsWith("DATABASE,"))
                    db = line.Substring("DATABASE,".Length);
            // On Windows a path starting with "\" is rooted, and Path.Combine would return it
            // unchanged. The leading backslash is therefore removed before it is combined with the
            // program folder.
            Assert.StartsWith("\\", db);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, db.Substring(1))));
        }
    }
}
