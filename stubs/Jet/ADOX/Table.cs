// Stand-in for ADOX.Table (Jet/Access catalog, COM), which this machine lacks: a new table's name,
// the columns and the keys appended to it, created in the database by Catalog.Tables.Append.

using System;
using System.Collections.Generic;

namespace ADOX
{
    /// <summary>
    /// Gathers a table's name, columns and primary-key columns so that CreateSql can turn them into
    /// one Jet CREATE TABLE statement.
    /// </summary>
    public class Table
    {
        readonly TableColumns columns = new TableColumns();
        readonly TableKeys keys = new TableKeys();

        public string Name { get; set; }

        public Columns Columns { get { return columns; } }

        public Keys Keys { get { return keys; } }

        /// <summary>The CREATE TABLE statement for the columns and primary key appended so far.</summary>
        internal string CreateSql()
        {
            if (string.IsNullOrEmpty(Name) || columns.List.Count == 0)
                throw new InvalidOperationException("A table needs a name and at least one column.");
            var parts = new List<string>();
            foreach (Column column in columns.List)
                parts.Add(Jet.JetEngine.Declaration(column.Name, column.Type));
            if (keys.Primary.Count > 0)
                parts.Add("PRIMARY KEY (" + string.Join(", ", keys.Primary.ConvertAll(Jet.JetEngine.Quote)) + ")");
            return "create table " + Jet.JetEngine.Quote(Name) + " (" + string.Join(", ", parts) + ")";
        }

        class TableColumns : Columns
        {
            internal readonly List<Column> List = new List<Column>();

            public void Append(object Item, DataTypeEnum Type = DataTypeEnum.adVarWChar, int DefinedSize = 0)
            {
                Column column = Item as Column;
                if (column == null)
                    column = new Column { Name = (string)Item, Type = Type, DefinedSize = DefinedSize };
                List.Add(column);
            }
        }

        class TableKeys : Keys
        {
            internal readonly List<string> Primary = new List<string>();

            public void Append(object Item, KeyTypeEnum Type = KeyTypeEnum.adKeyPrimary, object Column = null, string RelatedTable = "", string RelatedColumn = "")
            {
                if (Type != KeyTypeEnum.adKeyPrimary)
                    throw new NotSupportedException("Only primary keys are supported.");
                Column column = Column as Column;
                Primary.Add(column != null ? column.Name : (string)Column);
            }
        }
    }
}
