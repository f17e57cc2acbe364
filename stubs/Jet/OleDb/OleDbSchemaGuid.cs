// Stand-in for System.Data.OleDb.OleDbSchemaGuid (Jet through OLE DB; Mono's OleDb is not
// implemented): the schema rowset that OleDbConnection.GetOleDbSchemaTable is asked for.

using System;

namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        /// <summary>DBSCHEMA_TABLES: the tables of the database.</summary>
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }
}
