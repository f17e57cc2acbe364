// Stand-in for System.Data.OleDb.OleDbConnection (Jet through OLE DB; Mono's OleDb is not
// implemented): a connection to the database file of a Jet connection string, over SQLite.

using System;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Holds the SQLite connection that Open makes from the Jet connection string and that Close
    /// disposes; State reports Open only while that connection exists.
    /// </summary>
    public sealed class OleDbConnection : IDisposable
    {
        SqliteConnection connection;

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        public ConnectionState State { get { return connection != null ? ConnectionState.Open : ConnectionState.Closed; } }

        internal SqliteConnection Sqlite { get { return connection; } }

        public void Open()
        {
            if (connection != null)
                throw new InvalidOperationException("The connection is already open.");
            connection = Jet.JetEngine.Open(ConnectionString, false);
        }

        public void Close()
        {
            if (connection != null) {
                connection.Dispose();
                connection = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>The schema rowset asked for; only Tables, with restrictions
        /// { catalog, schema, name, type }, of which name and type ("TABLE") are applied.</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Tables)
                throw new NotSupportedException("Only the Tables schema is supported.");
            if (connection == null)
                throw new InvalidOperationException("The connection is not open.");
            var table = new DataTable("Tables");
            table.Columns.Add("TABLE_CATALOG", typeof(string));
            table.Columns.Add("TABLE_SCHEMA", typeof(string));
            table.Columns.Add("TABLE_NAME", typeof(string));
            table.Columns.Add("TABLE_TYPE", typeof(string));
            string name = restrictions != null && restrictions.Length > 2 ? restrictions[2] as string : null;
            string type = restrictions != null && restrictions.Length > 3 ? restrictions[3] as string : null;
            if (type != null && type != "TABLE")
                return table;
            using (var command = connection.CreateCommand()) {
                // Only user tables come back, all typed TABLE and with four columns, whereas Jet
                // also lists its system tables and adds columns such as DESCRIPTION.
                command.CommandText = "select name from sqlite_master where type = 'table' and name not like 'sqlite[_]%' escape '['";
                using (var reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        string tableName = reader.GetString(0);
                        if (name == null || string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase))
                            table.Rows.Add(null, null, tableName, "TABLE");
                    }
                }
            }
            return table;
        }
    }
}
