// Stand-in for ADODB.Connection (ActiveX Data Objects over Jet, COM), which this machine lacks: an
// open connection to the database file of a Jet connection string, used as an ADOX catalog's
// ActiveConnection.

using System;
using Microsoft.Data.Sqlite;

namespace ADODB
{
    public class Connection : _Connection
    {
        SqliteConnection connection;

        public string ConnectionString { get; set; } = "";

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (connection != null)
                throw new InvalidOperationException("The connection is already open.");
            if (!string.IsNullOrEmpty(ConnectionString))
                this.ConnectionString = ConnectionString;
            connection = Jet.JetEngine.Open(this.ConnectionString, false);
        }

        public void Close()
        {
            if (connection == null)
                throw new InvalidOperationException("The connection is not open.");
            connection.Dispose();
            connection = null;
        }

        internal void Execute(string sql)
        {
            if (connection == null)
                throw new InvalidOperationException("The connection is not open.");
            using (var command = connection.CreateCommand()) {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
