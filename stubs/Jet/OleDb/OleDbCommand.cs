// Stand-in for System.Data.OleDb.OleDbCommand (Jet through OLE DB; Mono's OleDb is not
// implemented): runs the Jet SQL the code sends on an open OleDbConnection, values bound by position.

using System;

namespace System.Data.OleDb
{
    /// <summary>
    /// Runs its text against the SQLite connection behind an open OleDbConnection and binds
    /// parameter values in order; each call prepares a new command and disposes it, and any reader,
    /// before returning.
    /// </summary>
    public sealed class OleDbCommand
    {
        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public OleDbConnection Connection { get; set; }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            using (var command = Jet.JetEngine.Prepare(OpenConnection("ExecuteNonQuery"), CommandText, Parameters.Values())) {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (var command = Jet.JetEngine.Prepare(OpenConnection("ExecuteScalar"), CommandText, Parameters.Values()))
            using (var reader = command.ExecuteReader()) {
                return Jet.JetEngine.Scalar(reader);
            }
        }

        internal void Fill(DataTable table)
        {
            using (var command = Jet.JetEngine.Prepare(OpenConnection("Fill"), CommandText, Parameters.Values()))
            using (var reader = command.ExecuteReader()) {
                Jet.JetEngine.Load(reader, table);
            }
        }

        Microsoft.Data.Sqlite.SqliteConnection OpenConnection(string method)
        {
            if (Connection == null || Connection.Sqlite == null)
                throw new InvalidOperationException(method + " requires an open and available Connection.");
            return Connection.Sqlite;
        }
    }
}
