/*
 * Declares a COM key collection whose Append adds a key given as a VARIANT.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADOX
{
    [Guid("00000623-0000-0010-8000-00AA006D2EA4")]
    [DefaultMember("Item")]
    [TypeIdentifier]
    [ComImport]
    public interface Keys : _Collection
    {
        /// <summary>
        /// Type defaults to adKeyPrimary, Column is an optional VARIANT, and RelatedTable and
        /// RelatedColumn default to empty BSTRs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610809345)]
        void Append([In] [MarshalAs(UnmanagedType.Struct)] object Item, [Optional] [DefaultParameterValue(KeyTypeEnum.adKeyPrimary)] [In] KeyTypeEnum Type, [Optional] [In] [MarshalAs(UnmanagedType.Struct)] object Column, [In] [MarshalAs(UnmanagedType.BStr)] string RelatedTable = "", [In] [MarshalAs(UnmanagedType.BStr)] string RelatedColumn = "");
    }
}
