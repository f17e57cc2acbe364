/*
 * String constants that name call URL types; the class holds no state and exposes only these
 * values.
 */
namespace VellaLix.Service.Types
{
    public class CallUrlType
    {
        public const string SOFT_TYPE = "SOFT";
        public const string HARD_TYPE = "HARD";
        public const string TEL_TYPE = "TEL";
        public const string NEMONO_TYPE = "NEMONO";
        public const string CONF_TYPE = "CONFNO";
        public const string H323_TYPE = "H323";
    }
}
