// Stand-in for ADOX.Column (Jet/Access catalog, COM), which this machine lacks: a column that a
// table's Columns.Append takes, by name, type and defined size.

namespace ADOX
{
    public class Column
    {
        public string Name { get; set; }

        public DataTypeEnum Type { get; set; } = DataTypeEnum.adVarWChar;

        public int DefinedSize { get; set; }
    }
}
