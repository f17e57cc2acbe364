/*
 * Declares a COM error interface with only a read-only Description string, returned as a BSTR and
 * reachable as the default member.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    [Guid("00000500-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Description")]
    [TypeIdentifier]
    [ComImport]
    public interface Error
    {
        [DispId(0)]
        string Description { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] get; }
    }
}
