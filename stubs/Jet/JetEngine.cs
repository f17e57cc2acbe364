// Stand-in for the Jet/Access database engine (Microsoft.Jet.OLEDB.4.0), which this machine lacks:
// the shared core of the ADOX/ADODB/OleDb replacement, over SQLite (Microsoft.Data.Sqlite, system
// libsqlite3). The Access file named by the connection string's Data Source is a SQLite file here;
// the Jet database password is not applied (plain SQLite has no encryption).

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Jet
{
    internal static class JetEngine
    {
        static JetEngine()
        {
            SQLitePCL.Batteries.Init();
        }

        /// <summary>The Data Source of a Jet connection string, with this machine's separators.</summary>
        public static string DataSource(string connectionString)
        {
            var builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            if (!builder.TryGetValue("Data Source", out object source) || string.IsNullOrEmpty(source as string))
                throw new ArgumentException("The connection string names no Data Source.");
            return ((string)source).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>Opens the database file; creates it only when <paramref name="create"/> is set.</summary>
        public static SqliteConnection Open(string connectionString, bool create)
        {
            string file = DataSource(connectionString);
            if (!create && !File.Exists(file))
                throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            var builder = new SqliteConnectionStringBuilder {
                DataSource = file,
                Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                Pooling = false,
                DefaultTimeout = 30
            };
            var connection = new SqliteConnection(builder.ToString());
            connection.Open();
            return connection;
        }

        /// <summary>Column declaration for an ADOX column type; the type keeps its ADOX name so that
        /// reading back gives the .NET type Jet gives. Text compares without case, as in Jet.</summary>
        public static string Declaration(string name, ADOX.DataTypeEnum type)
        {
            string decl = Quote(name) + " " + type;
            switch (type) {
                case ADOX.DataTypeEnum.adChar:
                case ADOX.DataTypeEnum.adVarChar:
                case ADOX.DataTypeEnum.adLongVarChar:
                case ADOX.DataTypeEnum.adWChar:
                case ADOX.DataTypeEnum.adVarWChar:
                case ADOX.DataTypeEnum.adLongVarWChar:
                case ADOX.DataTypeEnum.adBSTR:
                    return decl + " COLLATE NOCASE";
                default:
                    return decl;
            }
        }

        public static string Quote(string name)
        {
            return "[" + name + "]";
        }

        static readonly Regex deleteStar = new Regex(@"^\s*delete\s+\*\s+from\b", RegexOptions.IgnoreCase);

        /// <summary>Turns the Jet SQL that the code sends into SQLite's, and makes its parameters positional
        /// (Jet binds by position, whatever the names): the n-th '?' or '@name' gets the n-th value.</summary>
        public static SqliteCommand Prepare(SqliteConnection connection, string sql, IList<object> values)
        {
            sql = deleteStar.Replace(sql, "delete from");
            var command = connection.CreateCommand();
            var text = new StringBuilder();
            int count = 0;
            for (int i = 0; i < sql.Length; i++) {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[') {
                    char end = c == '[' ? ']' : c;
                    int j = sql.IndexOf(end, i + 1);
                    if (j < 0) j = sql.Length - 1;
                    text.Append(sql, i, j - i + 1);
                    i = j;
                } else if (c == '?' || (c == '@' && i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))) {
                    if (c == '@')
                        while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_')) i++;
                    if (count >= values.Count)
                        throw new InvalidOperationException("No value given for one or more required parameters.");
                    object value = values[count];
                    if (value == null)
                        throw new InvalidOperationException("Parameter ?_" + (count + 1) + " has no default value.");
                    string name = "@p" + (++count);
                    text.Append(name);
                    command.Parameters.AddWithValue(name, value is Enum ? System.Convert.ToInt64(value) : value);
                } else {
                    text.Append(c);
                }
            }
            command.CommandText = text.ToString();
            return command;
        }

        /// <summary>The .NET type Jet gives a column of the declared type (declared types are ADOX names).</summary>
        public static Type FieldType(string declared)
        {
            ADOX.DataTypeEnum type;
            if (declared == null || !Enum.TryParse(declared, out type)) {
                switch (declared) {
                    case "INTEGER": return typeof(int);
                    case "REAL": return typeof(double);
                    case "BLOB": return typeof(byte[]);
                    default: return typeof(string);
                }
            }
            switch (type) {
                case ADOX.DataTypeEnum.adBoolean: return typeof(bool);
                case ADOX.DataTypeEnum.adInteger: return typeof(int);
                case ADOX.DataTypeEnum.adSmallInt: return typeof(short);
                case ADOX.DataTypeEnum.adTinyInt: return typeof(sbyte);
                case ADOX.DataTypeEnum.adUnsignedTinyInt: return typeof(byte);
                case ADOX.DataTypeEnum.adUnsignedSmallInt: return typeof(ushort);
                case ADOX.DataTypeEnum.adUnsignedInt: return typeof(uint);
                case ADOX.DataTypeEnum.adBigInt: return typeof(long);
                case ADOX.DataTypeEnum.adUnsignedBigInt: return typeof(ulong);
                case ADOX.DataTypeEnum.adSingle: return typeof(float);
                case ADOX.DataTypeEnum.adDouble: return typeof(double);
                case ADOX.DataTypeEnum.adCurrency:
                case ADOX.DataTypeEnum.adDecimal:
                case ADOX.DataTypeEnum.adNumeric:
                case ADOX.DataTypeEnum.adVarNumeric: return typeof(decimal);
                case ADOX.DataTypeEnum.adDate:
                case ADOX.DataTypeEnum.adDBDate:
                case ADOX.DataTypeEnum.adDBTime:
                case ADOX.DataTypeEnum.adDBTimeStamp: return typeof(DateTime);
                case ADOX.DataTypeEnum.adGUID: return typeof(Guid);
                case ADOX.DataTypeEnum.adBinary:
                case ADOX.DataTypeEnum.adVarBinary:
                case ADOX.DataTypeEnum.adLongVarBinary: return typeof(byte[]);
                default: return typeof(string);
            }
        }

        /// <summary>A stored value as the given .NET type; NULL becomes DBNull.</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull)
                return DBNull.Value;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(bool))
                return value is string s ? bool.Parse(s) : System.Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(string))
                return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(DateTime))
                return value is string d ? DateTime.Parse(d, CultureInfo.InvariantCulture) : DateTime.FromOADate(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            if (type == typeof(Guid))
                return value is byte[] b ? new Guid(b) : new Guid(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads every row of a result into a table typed as Jet types its columns.</summary>
        public static void Load(SqliteDataReader reader, DataTable table)
        {
            int n = reader.FieldCount;
            var columns = new DataColumn[n];
            for (int i = 0; i < n; i++) {
                string name = reader.GetName(i);
                columns[i] = table.Columns.Contains(name) ? table.Columns[name] : table.Columns.Add(name, FieldType(reader.GetDataTypeName(i)));
            }
            while (reader.Read()) {
                DataRow row = table.NewRow();
                for (int i = 0; i < n; i++) {
                    row[columns[i]] = Convert(reader.IsDBNull(i) ? null : reader.GetValue(i), columns[i].DataType);
                }
                table.Rows.Add(row);
            }
        }

        /// <summary>The first column of the first row, typed as Jet types it; null when there is no row.</summary>
        public static object Scalar(SqliteDataReader reader)
        {
            if (!reader.Read() || reader.FieldCount == 0)
                return null;
            return Convert(reader.IsDBNull(0) ? null : reader.GetValue(0), FieldType(reader.GetDataTypeName(0)));
        }
    }
}
