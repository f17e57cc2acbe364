using System.Linq;
using log4net;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// Which remote stream the call window asks the SDK to show as the main picture: the
    /// participant the user maximized (mForceId), or in a local parallel session the main venue
    /// (the chairman). CallSessionViewModel calls UpdateRequiredStream whenever one of them changes.
    /// </summary>
    public class CustomLayoutMgr
    {
        private static ILog log = LogManager.GetLogger(typeof(CustomLayoutMgr).Name);

        /// <summary>
        /// Participant id forced into the main picture; -1 when none is.
        /// </summary>
        public int mForceId = -1;

        /// <summary>
        /// Element id of the main venue in the current layout, or -1 when there is no main venue
        /// or it is not in the layout.
        /// </summary>
        public int GetainVenuesRosterElemId()
        {
            string chairmanUri = DataManager.GetInstance().ChairmanUri;
            LayoutChangedInfoManaged layoutInfo = AppUIState.getIntance().LayoutInfo;
            if (string.IsNullOrEmpty(chairmanUri) || layoutInfo == null || layoutInfo.layoutInfos == null)
            {
                return -1;
            }
            SDKLayoutInfoManaged venue = layoutInfo.layoutInfos.ToList().Find(item => item.remoteID == chairmanUri);
            return venue != null ? (int)venue.participantId : -1;
        }

        /// <summary>
        /// Tells the SDK which participant is required as the main stream; 0 lets the SDK choose.
        /// </summary>
        public void UpdateRequiredStream()
        {
            int target = mForceId;
            if (target <= 0 && DataManager.GetInstance().IsLocalParallelSession)
            {
                target = GetainVenuesRosterElemId();
            }
            log.Info("UpdateRequiredStream forceId: " + mForceId + ", target: " + target);
            NemoServiceFactory.getNemoService().setLayoutForceTarget(target > 0 ? (uint)target : 0);
        }

        /// <summary>
        /// A new roster can bring or take away the main venue, so the required stream is asked for
        /// again in a local parallel session.
        /// </summary>
        public void OnRosterChanged(RosterInfoManaged rosterInfo)
        {
            if (DataManager.GetInstance().IsLocalParallelSession && mForceId <= 0)
            {
                UpdateRequiredStream();
            }
        }
    }
}
