// Stand-in for ADOX.Catalog (Jet/Access catalog, COM), which this machine lacks: creates the database
// file named by a Jet connection string, and creates the tables appended to its Tables collection
// through the ADODB connection set as its ActiveConnection.

using System;
using System.IO;

namespace ADOX
{
    public class Catalog
    {
        readonly CatalogTables tables;

        public Catalog()
        {
            tables = new CatalogTables(this);
        }

        public object ActiveConnection { get; set; }

        public Tables Tables { get { return tables; } }

        /// <summary>Creates a new, empty database; fails when the file exists, as Jet does. As in
        /// ADOX, the new database is left open as the catalog's ActiveConnection.</summary>
        public void Create(string ConnectString)
        {
            string file = Jet.JetEngine.DataSource(ConnectString);
            if (File.Exists(file))
                throw new IOException("Database already exists: " + file);
            using (var connection = Jet.JetEngine.Open(ConnectString, true)) {
                connection.Close();
            }
            var active = new ADODB.Connection();
            active.Open(ConnectString);
            ActiveConnection = active;
        }

        class CatalogTables : Tables
        {
            readonly Catalog catalog;

            public CatalogTables(Catalog catalog)
            {
                this.catalog = catalog;
            }

            public void Append(object Item)
            {
                var table = (Table)Item;
                var connection = catalog.ActiveConnection as ADODB.Connection;
                if (connection == null)
                    throw new InvalidOperationException("The catalog has no active connection.");
                connection.Execute(table.CreateSql());
            }
        }
    }
}
