/*
 * Key kinds for Keys.Append; adKeyForeign and adKeyUnique implicitly take the values 2 and 3.
 */
using System.Runtime.InteropServices;

namespace ADOX
{
    [TypeIdentifier("00000600-0000-0010-8000-00aa006d2ea4", "ADOX.KeyTypeEnum")]
    public enum KeyTypeEnum
    {
        adKeyPrimary = 1,
        adKeyForeign,
        adKeyUnique
    }
}
