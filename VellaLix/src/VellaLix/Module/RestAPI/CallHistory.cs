/*
 * Pairs a call URL string with an integer callType event code.
 */
namespace VellaLix.Module.RestAPI
{
    public class CallHistory
    {
        public string callUrl { get; set; }

		//event type: 0-enter,1-exit
		public int callType { get; set; }
        
    }
}
