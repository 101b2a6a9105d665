/*
 * Opens OLE DB connections to an .mdb database file and runs parameterised commands on them. Each
 * GetConnection call returns a new connection that is already open, and the caller owns it and
 * must dispose it, as Manager does with using blocks. The execute methods and GetCommand each bind
 * a name-to-value dictionary to a new command. DateTime values get an explicit Date type and
 * AddWithValue infers the type of the rest. Each then either runs the command or returns it.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Tee_Notify_Fenvarex
{
    public static class DBManager
    {
        /// <summary>
        /// Opens the .mdb file at the given path instead of the default one, and Open throws if the
        /// provider can't reach that file.
        /// </summary>
        public static OleDbConnection GetConnection(string file)
        {
            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
            var connection = new OleDbConnection(connectionString + file);
            connection.Open();
            return connection;
        }

        public static OleDbConnection GetConnection()
        {
            string connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
            // Default database is notify.mdb under the folder from Globals.GetAppDataPath(), and
            // this file name is a literal of its own, not Globals.DB_FILE.
            var connection = new OleDbConnection(connectionString + Globals.GetAppDataPath() + @"\notify.mdb");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Transaction overload: trans has to belong to cnn, and the change lasts only once the
        /// caller commits it. Returns the number of affected rows.
        /// </summary>
        public static int ExecuteNonQuery(OleDbConnection cnn, string query, Dictionary<string, object> param, OleDbTransaction trans)
        {
            var cmd = new OleDbCommand(query, cnn, trans);

            if (param != null && param.Count > 0)
            {
                // OLE DB binds parameters by position, not by name, so entries must be added to
                // the dictionary in the order their placeholders appear in the query, and the keys
                // serve only as labels.
                foreach (var key in param)
                {
                    // DateTime values get OleDbType.Date set explicitly rather than the type
                    // AddWithValue would infer for DateTime, and every other value goes through
                    // AddWithValue.
                    if (key.Value is DateTime)
                    {
                        cmd.Parameters.Add(key.Key, OleDbType.Date);
                        cmd.Parameters[key.Key].Value = key.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(key.Key, key.Value);
                    }
                }
            }

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Same binding as the transaction overload, but the command runs outside any explicit
        /// transaction, so the statement commits on its own.
        /// </summary>
        public static int ExecuteNonQuery(OleDbConnection cnn, string query, Dictionary<string, object> param)
        {
            var cmd = new OleDbCommand(query, cnn);

            if (param != null && param.Count > 0)
            {
                foreach (var key in param)
                {

                    if (key.Value.GetType() == typeof(DateTime))
                    {
                        cmd.Parameters.Add(key.Key, OleDbType.Date);
                        cmd.Parameters[key.Key].Value = key.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(key.Key, key.Value);
                    }
                }
            }

            return cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the query yields no rows.
        /// </summary>
        public static object ExecuteScalar(OleDbConnection cnn, string query, Dictionary<string, object> param, OleDbTransaction trans)
        {
            var cmd = new OleDbCommand(query, cnn, trans);

            if (param != null && param.Count > 0)
            {
                foreach (var key in param)
                {
                    if (key.Value is DateTime)
                    {
                        cmd.Parameters.Add(key.Key, OleDbType.Date);
                        cmd.Parameters[key.Key].Value = key.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(key.Key, key.Value);
                    }
                }
            }

            return cmd.ExecuteScalar();
        }

        public static object ExecuteScalar(OleDbConnection cnn, string query, Dictionary<string, object> param)
        {
            var cmd = new OleDbCommand(query, cnn);

            if (param != null && param.Count > 0)
            {
                foreach (var key in param)
                {
                    if (key.Value is DateTime)
                    {
                        cmd.Parameters.Add(key.Key, OleDbType.Date);
                        cmd.Parameters[key.Key].Value = key.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(key.Key, key.Value);
                    }
                }
            }

            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Builds the command with its parameters bound but doesn't run it, so the caller chooses
        /// how to execute it, for example as a reader.
        /// </summary>
        public static OleDbCommand GetCommand(string query, OleDbConnection cnn, Dictionary<string, object> param)
        {
            var cmd = new OleDbCommand(query, cnn);

            if (param != null && param.Count > 0)
            {
                foreach (var key in param)
                {
                    if (key.Value is DateTime)
                    {
                        cmd.Parameters.Add(key.Key, OleDbType.Date);
                        cmd.Parameters[key.Key].Value = key.Value;
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue(key.Key, key.Value);
                    }
                }
            }

            return cmd;
        }
    }
}
