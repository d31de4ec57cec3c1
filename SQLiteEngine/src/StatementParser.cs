using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Threading;
using Mono.Data.Sqlite;

namespace SQLiteEngine
{
    /// <summary>
    /// The program's one connection to its SQLite database. Every call is serialised; a named
    /// transaction keeps the connection to the thread that began it until it is committed or
    /// rolled back, so the DTMF modem's thread and the UI thread do not mix their statements.
    /// </summary>
    public static class StatementParser
    {
        private static SqliteConnection connection;
        private static readonly object sync = new object();

        /// <summary>
        /// true while a database is open
        /// </summary>
        public static bool State
        {
            get { return connection != null; }
        }

        public static void OpenDataBase(string path)
        {
            lock (sync)
            {
                CloseDataBase();
                // The paths are Windows CE ones; SQLite opens the file itself, without Mono's IOMAP.
                path = path.Replace('\\', Path.DirectorySeparatorChar);
                SqliteConnection conn = new SqliteConnection("Data Source=" + path + ";Version=3;FailIfMissing=True");
                conn.Open();
                connection = conn;
            }
        }

        public static void CloseDataBase()
        {
            lock (sync)
            {
                if (connection == null)
                    return;
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// Runs a statement that returns no rows.
        /// </summary>
        public static void UpdateSQLite(string sql)
        {
            UpdateSQLite(sql, null);
        }

        /// <summary>
        /// Runs a statement that returns no rows; its arguments are bound in order to @p0, @p1, ...
        /// </summary>
        public static void UpdateSQLite(string sql, ArrayList args)
        {
            lock (sync)
            {
                using (SqliteCommand cmd = Command(sql, args))
                    cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs a query and puts its rows in ds.Tables[table], in place of what that table held.
        /// </summary>
        public static void ReturnResults(string sql, ref DataSet ds, string table)
        {
            ReturnResults(sql, ref ds, table, null);
        }

        /// <summary>
        /// Runs a query text stored in Table_QUERY; its arguments are bound in order to @p0, @p1, ...
        /// </summary>
        public static void ReturnResults(string sql, ref DataSet ds, string table, ArrayList args)
        {
            if (ds == null)
                ds = new DataSet();
            lock (sync)
            {
                if (ds.Tables.Contains(table))
                    ds.Tables.Remove(table);
                using (SqliteCommand cmd = Command(sql, args))
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(cmd))
                    adapter.Fill(ds, table);
            }
        }

        public static void BeginTransaction(string name)
        {
            // Held until CommitTransaction or RollBackTransaction on this thread.
            Monitor.Enter(sync);
            try
            {
                UpdateSQLite("SAVEPOINT \"" + name + "\"");
            }
            catch
            {
                Release();
                throw;
            }
        }

        public static void CommitTransaction(string name)
        {
            try
            {
                UpdateSQLite("RELEASE \"" + name + "\"");
            }
            finally
            {
                Release();
            }
        }

        public static void RollBackTransaction(string name)
        {
            // Callers also roll back in their catch blocks, where the transaction may have
            // failed to begin or already ended: then there is nothing to undo.
            try
            {
                if (State)
                {
                    UpdateSQLite("ROLLBACK TO \"" + name + "\"");
                    UpdateSQLite("RELEASE \"" + name + "\"");
                }
            }
            catch (SqliteException)
            {
            }
            finally
            {
                Release();
            }
        }

        private static void Release()
        {
            if (Monitor.IsEntered(sync))
                Monitor.Exit(sync);
        }

        private static SqliteCommand Command(string sql, ArrayList args)
        {
            if (connection == null)
                throw new InvalidOperationException("База данных не открыта");
            SqliteCommand cmd = new SqliteCommand(sql, connection);
            if (args != null)
                for (int i = 0; i < args.Count; i++)
                    cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd;
        }
    }
}
