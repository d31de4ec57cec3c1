/*
 * Checks StatementParser, which keeps one open SQLite database in static state. Each test gets its
 * own empty database file in the temp folder with one table, Table_MASK; the constructor opens and
 * creates it, and Dispose closes and deletes it. One test fills a DataSet twice and with bound
 * arguments. The other makes an insert fail inside a named transaction and rolls it back.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using SQLiteEngine;
using Xunit;

namespace TDA9.Tests
{
    public class StatementParserTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "tda9-sp-" + Guid.NewGuid().ToString("N") + ".db");

        public StatementParserTests()
        {
            Mono.Data.Sqlite.SqliteConnection.CreateFile(file);
            StatementParser.OpenDataBase(file);
            StatementParser.UpdateSQLite("CREATE TABLE Table_MASK (ID_MASK INT PRIMARY KEY, NAME TEXT)");
        }

        public void Dispose()
        {
            StatementParser.CloseDataBase();
            File.Delete(file);
        }

        [Fact]
        public void QueryReplacesTheTableItFills()
        {
            StatementParser.UpdateSQLite("INSERT INTO Table_MASK VALUES (1, 'a')");
            StatementParser.UpdateSQLite("INSERT INTO Table_MASK VALUES (2, 'b')");
            DataSet ds = new DataSet();
            StatementParser.ReturnResults("SELECT * FROM Table_MASK", ref ds, "Table_MASK");
            // DataSet finds a table by name ignoring case when only one table matches, so this
            // sets the key on the Table_MASK just filled.
            ds.Tables["TABLE_MASK"].PrimaryKey = new[] { ds.Tables["Table_MASK"].Columns["ID_MASK"] };
            StatementParser.ReturnResults("SELECT * FROM Table_MASK WHERE ID_MASK = 2", ref ds, "Table_MASK");
            // One row and no key below: the second query replaced the table instead of merging
            // into the first query's two rows.
            Assert.Single(ds.Tables["Table_MASK"].Rows);
            Assert.Equal("b", ds.Tables["Table_MASK"].Rows[0]["NAME"]);
            Assert.Empty(ds.Tables["Table_MASK"].PrimaryKey);

            // A stored query takes its arguments in order.
            StatementParser.ReturnResults("SELECT NAME, ID_MASK FROM Table_MASK WHERE ID_MASK = @p0 OR NAME = @p1", ref ds, "Q", new ArrayList { 1, "b" });
            // @p0 takes 1 and @p1 takes "b", so both stored rows match.
            Assert.Equal(2, ds.Tables["Q"].Rows.Count);
        }

        [Fact]
        public void FailingStatementRollsTheNamedTransactionBack()
        {
            try
            {
                StatementParser.BeginTransaction("NewMask");
                StatementParser.UpdateSQLite("INSERT INTO Table_MASK VALUES (1, 'a')");
                // This uses the same ID_MASK as the row before, so the primary key makes this
                // insert fail and sends control to the catch.
                StatementParser.UpdateSQLite("INSERT INTO Table_MASK VALUES (1, 'again')");
                StatementParser.CommitTransaction("NewMask");
            }
            catch
            {
                StatementParser.RollBackTransaction("NewMask");
            }
            DataSet ds = new DataSet();
            StatementParser.ReturnResults("SELECT * FROM Table_MASK", ref ds, "Table_MASK");
            // Empty: the rollback also took back the first insert, which had succeeded.
            Assert.Empty(ds.Tables["Table_MASK"].Rows);

            StatementParser.CloseDataBase();
            // A second close on a closed database does not throw; Dispose then closes it once
            // more.
            StatementParser.CloseDataBase();
            Assert.False(StatementParser.State);
        }
    }
}
