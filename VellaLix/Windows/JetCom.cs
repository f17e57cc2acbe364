// Windows only (on other systems stubs/Jet stands in): the ADOX and ADODB classes DatabaseMgr
// creates, and the _Collection/_ADO bases of the interop interfaces in src/ADOX and src/ADODB,
// joined late-bound to the real ADOX/ADO COM objects of the Jet engine.

using System;
using System.Reflection;

namespace ADOX
{
    public interface _Collection
    {
    }

    /// <summary>
    /// These are late-bound helpers. Each call looks up the member by name on the COM object at run
    /// time through IDispatch, so a misspelled name or a wrong argument count fails only when the
    /// call runs.
    /// </summary>
    static class Com
    {
        public static object Create(string progId)
        {
            // Passing true makes an unregistered ProgID throw here instead of yielding a null
            // type.
            return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
        }

        public static object Get(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        public static void Set(object target, string name, object value, bool byRef = false)
        {
            // byRef selects the COM put-by-reference form, so an object is attached as itself
            // instead of being assigned by value. Catalog.ActiveConnection uses it to attach a
            // Connection.
            target.GetType().InvokeMember(name, byRef ? BindingFlags.PutRefDispProperty : BindingFlags.SetProperty, null, target, new[] { value });
        }

        public static void Call(object target, string name, params object[] args)
        {
            target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        /// <summary>The COM object behind one of these wrappers, or the value itself.</summary>
        public static object Unwrap(object value)
        {
            // Wrappers are replaced by their COM objects before being handed to COM, which cannot
            // see these .NET classes. Strings, numbers and null pass through unchanged. For
            // example, Tables.Append(table) sends table.com.
            if (value is Column column) return column.com;
            if (value is Table table) return table.com;
            if (value is ADODB.Connection connection) return connection.com;
            return value;
        }
    }

    public class Catalog
    {
        /// <summary>
        /// Each new wrapper creates its own COM object when it is constructed, so construction
        /// fails at once if the ADOX class is not registered.
        /// </summary>
        internal readonly object com = Com.Create("ADOX.Catalog");

        public void Create(string ConnectString) { Com.Call(com, "Create", ConnectString); }

        public object ActiveConnection { set { Com.Set(com, "ActiveConnection", Com.Unwrap(value), true); } }

        /// <summary>
        /// Every read fetches the COM collection again and wraps it in a fresh ComTables. The
        /// wrapper holds no state of its own.
        /// </summary>
        public Tables Tables { get { return new ComTables(Com.Get(com, "Tables")); } }

        class ComTables : Tables
        {
            readonly object com;
            public ComTables(object com) { this.com = com; }
            public void Append(object Item) { Com.Call(com, "Append", Com.Unwrap(Item)); }
        }
    }

    public class Table
    {
        internal readonly object com = Com.Create("ADOX.Table");

        public string Name { set { Com.Set(com, "Name", value); } }

        public Columns Columns { get { return new ComColumns(Com.Get(com, "Columns")); } }

        public Keys Keys { get { return new ComKeys(Com.Get(com, "Keys")); } }

        class ComColumns : Columns
        {
            readonly object com;
            public ComColumns(object com) { this.com = com; }
            /// <summary>
            /// Item is unwrapped so a Column wrapper reaches COM as its ADOX column, and Type
            /// crosses as its int value.
            /// </summary>
            public void Append(object Item, DataTypeEnum Type = DataTypeEnum.adVarWChar, int DefinedSize = 0) { Com.Call(com, "Append", Com.Unwrap(Item), (int)Type, DefinedSize); }
        }

        class ComKeys : Keys
        {
            readonly object com;
            public ComKeys(object com) { this.com = com; }
            public void Append(object Item, KeyTypeEnum Type = KeyTypeEnum.adKeyPrimary, object Column = null, string RelatedTable = "", string RelatedColumn = "")
            {
                // Item is passed as given while Column is unwrapped. Null related names become
                // empty strings, so COM always receives a string.
                Com.Call(com, "Append", Item, (int)Type, Com.Unwrap(Column), RelatedTable ?? "", RelatedColumn ?? "");
            }
        }
    }

    public class Column
    {
        internal readonly object com = Com.Create("ADOX.Column");

        public string Name { get { return (string)Com.Get(com, "Name"); } set { Com.Set(com, "Name", value); } }

        /// <summary>
        /// The value crosses COM as an int, so the getter casts the returned object to int before
        /// converting it to the enum.
        /// </summary>
        public DataTypeEnum Type { get { return (DataTypeEnum)(int)Com.Get(com, "Type"); } set { Com.Set(com, "Type", (int)value); } }

        public int DefinedSize { get { return (int)Com.Get(com, "DefinedSize"); } set { Com.Set(com, "DefinedSize", value); } }
    }
}

namespace ADODB
{
    public interface _ADO
    {
    }

    public class Connection : _Connection
    {
        internal readonly object com = ADOX.Com.Create("ADODB.Connection");

        public string ConnectionString { get { return (string)ADOX.Com.Get(com, "ConnectionString"); } set { ADOX.Com.Set(com, "ConnectionString", value); } }

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            // Null arguments become empty strings so COM always receives strings; the options
            // value is passed through unchanged.
            ADOX.Com.Call(com, "Open", ConnectionString ?? "", UserID ?? "", Password ?? "", Options);
        }

        public void Close() { ADOX.Com.Call(com, "Close"); }
    }
}
