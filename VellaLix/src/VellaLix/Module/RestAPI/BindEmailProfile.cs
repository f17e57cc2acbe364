/*
 * Carries one public mail string as a plain data holder.
 */
namespace VellaLix.Module.RestAPI
{
    public class BindEmailProfile
    {
        public string mail;
    }
}
