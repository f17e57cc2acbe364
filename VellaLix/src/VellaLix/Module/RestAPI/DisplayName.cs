/*
 * Wraps a single displayName string in a public field.
 */
namespace VellaLix.Module.RestAPI
{
    public class DisplayName
    {
        public string displayName;
    }
}
