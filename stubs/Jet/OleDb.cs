// Stand-in for the Jet OLE DB provider (System.Data.OleDb), which Mono does not implement and Linux
// does not have. It hands on to SQLite through Mono.Data.Sqlite and holds only the members that
// the program calls.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public enum OleDbType { Date }

    /// <summary>No caller begins a transaction, so none is ever handed in.</summary>
    public sealed class OleDbTransaction { }

    public sealed class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        /// <summary>
        /// Opens the file named by "Data Source=", with backslashes read as folder separators.
        /// Like Jet, opening fails when that file does not exist.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            var file = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value.Replace('\\', '/');
            Inner = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True");
        }

        public void Open() { Inner.Open(); }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class OleDbParameter
    {
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<KeyValuePair<string, OleDbParameter>> Items = new List<KeyValuePair<string, OleDbParameter>>();

        public OleDbParameter this[string name]
        {
            get { return Items.Find(p => p.Key == name).Value; }
        }

        /// <summary>SQLite takes its type from the value, so the given type is not kept.</summary>
        public OleDbParameter Add(string name, OleDbType type)
        {
            return AddWithValue(name, null);
        }

        public OleDbParameter AddWithValue(string name, object value)
        {
            var parameter = new OleDbParameter { Value = value };
            Items.Add(new KeyValuePair<string, OleDbParameter>(name, parameter));
            return parameter;
        }
    }

    public sealed class OleDbCommand
    {
        private readonly string query;
        private readonly OleDbConnection cnn;

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbCommand(string query, OleDbConnection cnn) : this(query, cnn, null) { }

        public OleDbCommand(string query, OleDbConnection cnn, OleDbTransaction trans)
        {
            this.query = query;
            this.cnn = cnn;
        }

        /// <summary>
        /// Like OLE DB, binds by position: each @name placeholder takes the next parameter in the
        /// order they were added, whatever their names.
        /// </summary>
        private SqliteCommand Build()
        {
            var cmd = new SqliteCommand(Regex.Replace(query, @"@\w+", "?"), cnn.Inner);
            foreach (var item in Parameters.Items)
                cmd.Parameters.Add(new SqliteParameter { Value = item.Value.Value });
            return cmd;
        }

        public int ExecuteNonQuery() { return Build().ExecuteNonQuery(); }

        public object ExecuteScalar() { return Build().ExecuteScalar(); }

        public OleDbDataReader ExecuteReader() { return new OleDbDataReader(Build().ExecuteReader()); }
    }

    public sealed class OleDbDataReader : IDisposable
    {
        private readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader inner) { this.inner = inner; }

        public bool HasRows { get { return inner.HasRows; } }

        public bool Read() { return inner.Read(); }

        public object this[string name] { get { return inner[name]; } }

        public void Dispose() { inner.Dispose(); }
    }
}
