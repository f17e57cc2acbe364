/*
 * Turns access-server notification text into calls on the callback interface, the REST client or
 * the log uploader. Both entry points parse the text into a JObject. The real-time path also
 * raises the floor stored in the database manager before handing the message to dispatch. dispatch
 * picks the action by subtype and reads op and content only for the subtypes that use them. Text
 * that is not a JSON object, and any exception from conversion or a callback, is logged and the
 * message is dropped rather than thrown to the caller.
 */
using System;

using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// Parses the access server's notifications and raises the matching IAccessMgrCallbacks.
    /// Every notification is one JSON object: {"subtype": name, "floor": n, "op": operation,
    /// "content": payload}; op and content are present only where the callback needs them.
    /// Real-time notifications (component 3) carry a floor, the server's delivery position; the
    /// highest one seen is stored, and AccessMgr sends it back in the ACK and in register.
    /// </summary>
    internal class NotificationMgr
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(NotificationMgr).Name);

        /// <summary>
        /// The switch in dispatch compares against these constants exactly and case-sensitively. A
        /// subtype that differs only in case falls into the default branch and is only logged.
        /// </summary>
        public const string DEVICE_CONFIG_CHANGED = "DEVICE_CONFIG_CHANGED";   // content: DeviceConfigs
        public const string USER_DEVICE_CHANGED = "USER_DEVICE_CHANGED";       // op: DeviceUpdateOp, content: UserDevice
        public const string CONTACTS_CHANGED = "CONTACTS_CHANGED";             // contacts are fetched again
        public const string SCHEDULED_EVENT = "SCHEDULED_EVENT";               // op: ScheduledEventType, content: ScheduledEvent
        public const string SCHEDULED_MEETING = "SCHEDULED_MEETING";           // op: ScheduledMeetingMsgType, content: ScheduleMeetingContent
        public const string INVITE_CALL = "INVITE_CALL";                       // content: CallUrlInfoResponse
        public const string REBOOT = "REBOOT";
        public const string RECOVERY = "RECOVERY";
        public const string UPGRADE = "UPGRADE";
        public const string RECORD_CONTROL = "RECORD_CONTROL";                 // op: "start" / "stop"
        public const string CONTENT_CONTROL = "CONTENT_CONTROL";               // op: "start" / "stop"
        public const string CAPTION = "CAPTION";                               // content: CaptionNotify
        public const string IN_DRC = "IN_DRC";                                 // content: InDRCNotify
        public const string DELTA_TIME = "DELTA_TIME";                         // content: milliseconds
        public const string HAND_DOWN = "HAND_DOWN";
        public const string VALIDATE_MAIL_SUCCESS = "VALIDATE_MAIL_SUCCESS";
        public const string EXP_DATE_INFO = "EXP_DATE_INFO";                   // content: {expDate, effectiveDays}
        public const string UI_STATE_NOTIFY = "UI_STATE_NOTIFY";               // content: object of bools
        public const string UPLOAD_LOG = "UPLOAD_LOG";                         // content: comment

        /// <summary>
        /// Set once by the constructor and never reassigned. Nothing here checks them for null.
        /// </summary>
        private RestAPI.RestAPI mRestAPI;
        private IAccessMgrCallbacks mCallbacks;
        private LogUploader mLogMgr;
        private IDatabaseMgr mDbMgr;

        public NotificationMgr(RestAPI.RestAPI restAPI, IAccessMgrCallbacks callbacks, LogUploader logMgr, IDatabaseMgr dbMgr)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mLogMgr = logMgr;
            mDbMgr = dbMgr;
        }

        /// <summary>
        /// Component 2: same message shapes, without a floor and without an ACK.
        /// </summary>
        public void handleBusinessNotification(string message)
        {
            // parse returns null for unusable text, so such a message reaches no callback.
            JObject notification = parse(message);
            if (notification != null)
            {
                dispatch(notification);
            }
        }

        /// <summary>
        /// Component 3: the floor is stored before the callback runs, so the ACK that AccessMgr
        /// sends next carries it.
        /// </summary>
        public void handleRealNotificaton(string message)
        {
            JObject notification = parse(message);
            if (notification == null)
            {
                return;
            }

            // A missing or null floor counts as 0, which never exceeds a stored floor of zero or
            // more. Example: with 40 stored, a message with floor 42 stores 42. A later message
            // with floor 41 leaves 42 in place, so late or repeated deliveries never lower the
            // value.
            long floor = notification.Value<long?>("floor") ?? 0;
            if (floor > mDbMgr.getNotificationFloor())
            {
                mDbMgr.updateNotificationFloor(floor);
            }

            // Runs whether or not the floor advanced, so a repeated delivery reaches the callbacks
            // again.
            dispatch(notification);
        }

        private JObject parse(string message)
        {
            try
            {
                // Throws both for invalid JSON and for valid JSON whose top level is not an
                // object, such as an array or a bare string. Both cases return null.
                return JObject.Parse(message);
            }
            catch (Exception e)
            {
                logger.Error("ignore notification that is not a JSON object: " + e.Message);
                return null;
            }
        }

        private void dispatch(JObject notification)
        {
            // Each of these is null when its key is absent. A null subtype takes the default
            // branch.
            string subtype = notification.Value<string>("subtype");
            string op = notification.Value<string>("op");
            JToken content = notification["content"];

            try
            {
                switch (subtype)
                {
                    case DEVICE_CONFIG_CHANGED:
                        // If content is missing, calling ToObject on the null token throws. The
                        // catch below logs it and the callback is skipped.
                        mCallbacks.onAccessServerDeviceConfigChangedNotify(content.ToObject<DeviceConfigs>());
                        break;
                    case USER_DEVICE_CHANGED:
                        // Enum.Parse ignores case here. It throws on a null or unknown op, which
                        // skips the callback. A numeric string is accepted as the underlying
                        // value.
                        mCallbacks.onAccessServerUserDeviceChanged(
                            (DeviceUpdateOp)Enum.Parse(typeof(DeviceUpdateOp), op, true), content.ToObject<UserDevice>());
                        break;
                    case CONTACTS_CHANGED:
                        mRestAPI.getEnterpriseContacts();
                        break;
                    case SCHEDULED_EVENT:
                        // Unlike the user-device callback, this passes content first and op
                        // second.
                        mCallbacks.onAccessServerScheduleEventNotify(content.ToObject<ScheduledEvent>(),
                            (ScheduledEventType)Enum.Parse(typeof(ScheduledEventType), op, true));
                        break;
                    case SCHEDULED_MEETING:
                        mCallbacks.onAccessServerScheduleMeetingNotify(content.ToObject<ScheduleMeetingContent>(),
                            (ScheduledMeetingMsgType)Enum.Parse(typeof(ScheduledMeetingMsgType), op, true));
                        break;
                    case INVITE_CALL:
                        mCallbacks.onAccessServerInviteCallNotify(content.ToObject<CallUrlInfoResponse>());
                        break;
                    case REBOOT:
                        mCallbacks.onAccessServerRebootNotify();
                        break;
                    case RECOVERY:
                        mCallbacks.onAccessServerRecoveryNotify();
                        break;
                    case UPGRADE:
                        mCallbacks.onAccessServerUpgradeNotify();
                        break;
                    case RECORD_CONTROL:
                        // Any op other than "start", in any case and including a missing op, is
                        // passed as false.
                        mCallbacks.onAccessServerRecordControlNotify("start".Equals(op, StringComparison.OrdinalIgnoreCase));
                        break;
                    case CONTENT_CONTROL:
                        mCallbacks.onAccessServerContentControlNotify("start".Equals(op, StringComparison.OrdinalIgnoreCase));
                        break;
                    case CAPTION:
                        mCallbacks.onAccessServerCaptionNotify(content.ToObject<CaptionNotify>());
                        break;
                    case IN_DRC:
                        mCallbacks.onAccessServerInDRCNotify(content.ToObject<InDRCNotify>());
                        break;
                    case DELTA_TIME:
                        // The JSON value is converted to a long count of milliseconds.
                        mCallbacks.onAccessServerDeltaTimeNotify(content.ToObject<long>());
                        break;
                    case HAND_DOWN:
                        mCallbacks.onAccessServerHandDownNotify();
                        break;
                    case VALIDATE_MAIL_SUCCESS:
                        mCallbacks.onAccessServerValidateMailSuccessed();
                        break;
                    case EXP_DATE_INFO:
                        // expDate is passed through as text without parsing; effectiveDays is read
                        // as an int.
                        mCallbacks.onAccessServerExpDateInfoUpdate(content.Value<string>("expDate"), content.Value<int>("effectiveDays"));
                        break;
                    case UI_STATE_NOTIFY:
                        // The callback gets the content object re-serialized as compact JSON text,
                        // not a parsed object.
                        mCallbacks.onAccessServerUIStateNotify(content.ToString(Formatting.None));
                        break;
                    case UPLOAD_LOG:
                        // This is the only branch that checks for missing content; a missing
                        // comment becomes an empty string.
                        mLogMgr.uploadLog(content == null ? string.Empty : content.ToObject<string>(), false);
                        break;
                    default:
                        // Unknown subtypes are logged at info level, not error, and otherwise
                        // ignored.
                        logger.Info("ignore notification with unknown subtype " + subtype);
                        break;
                }
            }
            catch (Exception e)
            {
                // Also catches exceptions thrown by the callbacks, the REST call and the log
                // uploader, so none of them propagate out of either handler.
                logger.Error("ignore malformed notification " + subtype, e);
            }
        }
    }
}
