/*
 * Extends the connection interface with Close and Open, and redeclares ConnectionString with the
 * same dispatch id 0 so it stays the default member.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADODB
{
    [ComImport]
    [DefaultMember("ConnectionString")]
    [Guid("00000550-0000-0010-8000-00AA006D2EA4")]
    [TypeIdentifier]
    public interface _Connection : Connection15
    {
        [DispId(0)]
        string ConnectionString { [return: MarshalAs(UnmanagedType.BStr)] [DispId(0)] [MethodImpl(MethodImplOptions.InternalCall)] get; [MethodImpl(MethodImplOptions.InternalCall)] [DispId(0)] [param: In] [param: MarshalAs(UnmanagedType.BStr)] set; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Close();

        /// <summary>
        /// The C# defaults, empty strings and an Options value of -1, are filled in at any call
        /// site that leaves those arguments out; the strings cross as BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void Open([In] [MarshalAs(UnmanagedType.BStr)] string ConnectionString = "", [In] [MarshalAs(UnmanagedType.BStr)] string UserID = "", [In] [MarshalAs(UnmanagedType.BStr)] string Password = "", [In] int Options = -1);
    }
}
