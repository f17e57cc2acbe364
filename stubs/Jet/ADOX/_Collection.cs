// Stand-in for the ADOX type library's _Collection interface (Jet/Access catalog, COM), which this
// machine lacks: the base that the interop interfaces Tables, Columns and Keys name. The code calls
// none of its members.

namespace ADOX
{
    public interface _Collection
    {
    }
}
