// Stand-in for System.Data.OleDb.OleDbDataAdapter (Jet through OLE DB; Mono's OleDb is not
// implemented): fills a DataSet's table with the rows of a select, typed as Jet types them; opens
// and closes the connection itself when it is closed.

using System;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        readonly OleDbCommand SelectCommand;

        public int Fill(DataSet dataSet, string srcTable)
        {
            DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
            int before = table.Rows.Count;
            OleDbConnection connection = SelectCommand.Connection;
            bool opened = connection.State == ConnectionState.Closed;
            if (opened)
                connection.Open();
            try {
                SelectCommand.Fill(table);
            } finally {
                if (opened)
                    connection.Close();
            }
            return table.Rows.Count - before;
        }
    }
}
