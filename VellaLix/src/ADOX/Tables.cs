/*
 * Declares a COM table collection whose Append takes one table object, marshalled as a VARIANT,
 * with no optional arguments.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADOX
{
    [TypeIdentifier]
    [DefaultMember("Item")]
    [Guid("00000611-0000-0010-8000-00AA006D2EA4")]
    [ComImport]
    public interface Tables : _Collection
    {
        [DispId(1610809345)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Append([In] [MarshalAs(UnmanagedType.Struct)] object Item);
    }
}
