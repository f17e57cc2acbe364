/*
 * Declares a COM connection interface with one member, the string ConnectionString. It is
 * marshalled as a BSTR both ways and is the default member through dispatch id 0.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    [DefaultMember("ConnectionString")]
    [Guid("00000515-0000-0010-8000-00AA006D2EA4")]
    [TypeIdentifier]
    [ComImport]
    public interface Connection15 : _ADO
    {
        [DispId(0)]
        string ConnectionString { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }
    }
}
