/*
 * Declares a COM column collection whose Append takes the column as a VARIANT, plus an optional
 * type and size.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ADOX
{
    [DefaultMember("Item")]
    [TypeIdentifier]
    [Guid("0000061D-0000-0010-8000-00AA006D2EA4")]
    [ComImport]
    public interface Columns : _Collection
    {
        /// <summary>
        /// Arguments left out default to adVarWChar (202) and a defined size of 0.
        /// </summary>
        [DispId(1610809345)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Append([In] [MarshalAs(UnmanagedType.Struct)] object Item, [In] [Optional] [DefaultParameterValue(DataTypeEnum.adVarWChar)] DataTypeEnum Type, [Optional] [DefaultParameterValue(0)] [In] int DefinedSize);
    }
}
