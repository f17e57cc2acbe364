// Stand-in for the ADODB type library's _ADO interface (ActiveX Data Objects, COM), which this
// machine lacks: the base that the interop interface Connection15 names. The code calls none of its
// members.

namespace ADODB
{
    public interface _ADO
    {
    }
}
