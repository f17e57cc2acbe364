// Stand-in for System.Data.OleDb.OleDbParameterCollection and OleDbParameter (Jet through OLE DB;
// Mono's OleDb is not implemented): the values an OleDbCommand binds, in order.

using System;
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        readonly List<OleDbParameter> list = new List<OleDbParameter>();

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new OleDbParameter(parameterName, value);
            list.Add(parameter);
            return parameter;
        }

        internal IList<object> Values()
        {
            return list.ConvertAll(p => p.Value);
        }
    }
}
