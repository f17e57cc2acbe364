/*
 * Keeps one WebSocket connection to an access server open and turns its binary frames into calls
 * on notification and call-message handlers. Public methods and the connection and network-change
 * events post their work onto the single mHandler thread, where connection state, the socket field
 * and the retry counter are changed. Each frame carries a component byte and an extension byte
 * ahead of a UTF-8 payload, and inbound frames are routed by component in onMessage. Every
 * disconnect path ends in handleWSDisconnected. It records the reason and queues a delayed
 * reconnect with growing back-off, but only while recovery is wanted and a physical IPv4 network
 * exists. connect must supply a URI before anything can be sent, and shutdown ends the handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;

using log4net;
using SuperSocket.ClientEngine;
using SuperSocket.ClientEngine.Proxy;
using WebSocket4Net;

using VellaLix.Module.DataCenter;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Utils.Runtime;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;

namespace VellaLix.Module.WebSocket
{   
    internal class AccessMgr
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(AccessMgr).Name);

        /// <summary>
        /// Component codes carried in the first byte of every frame; onMessage routes SIGNALING,
        /// BUSINESS and REAL_NOTIFICATION and accepts the others without action.
        /// </summary>
        public const int WS_MESSAGE_ECHO = 0;
        public const int WS_MESSAGE_SIGNALING = 1;
        public const int WS_MESSAGE_BUSINESS = 2;
        public const int WS_MESSAGE_REAL_NOTIFICATION = 3;
        public const int WS_MESSAGE_BIND = 20;

        public const int WS_MESSAGE_DEBUG = 200;
        public const int WS_MESSAGE_AUTOTEST = 201;

        /// <summary>
        /// Second frame byte; only inbound frames whose extension byte equals this are decoded, and
        /// every outbound frame is sent with it.
        /// </summary>
        private const byte NO_EXT = 0;

        enum WSState
        {
            WSDisconnected,
            WSConnected,
            WSConnecting,
        }

        /// <summary>
        /// Set to Connecting once Open returns, to Connected in the opened handler and to
        /// Disconnected in handleWSDisconnected; handleNetworkAddressChanged schedules an immediate
        /// reconnect only while it is Disconnected.
        /// </summary>
        private WSState mState = WSState.WSDisconnected;
        private Uri mUri;

        private Stopwatch mStopWatch;
        private Handler mHandler;
        private IAccessMgrCallbacks mCallbacks;
        private NotificationMgr mNotificationMgr;
        private IDatabaseMgr mDbMgr;

        /// <summary>
        /// True between connect and disconnect. The close codes for an invalid security key or
        /// login from another device also clear it, after which scheduleReconnection queues
        /// nothing.
        /// </summary>
        private bool mNeedWSRecovery = false;

        private bool mIsPingTimeout = true;

        private byte[] mWSPingData;

        /// <summary>
        /// GUID and Description of adapters found by the WMI query; checkNetworkAvailable counts
        /// only interfaces whose Id matches one of these GUIDs as proof of a usable network.
        /// </summary>
        private List<Dictionary<string, string>> mPhysicalAdapters;

        /// <summary>
        /// Built once and kept so that closeWebSocket can detach the same delegate instances that
        /// wsConnect attached to each new socket.
        /// </summary>
        private EventHandler mOpenVH = null;
        private EventHandler<ErrorEventArgs> mErrorVH = null;
        private EventHandler mCloseVH = null;
        private EventHandler<MessageReceivedEventArgs> mMessageReceivedVH = null;
        private EventHandler<WebSocket4Net.DataReceivedEventArgs> mDataReceivedVH = null;

        /// <summary>
        /// Cause of the most recent disconnect, reported to the server inside the next register
        /// message.
        /// </summary>
        private WSError mLastDisconnectCode = WSError.E_INIT;
        private string mLastDisconnectMessage = string.Empty;

        /// <summary>
        /// Back-off index passed to getTimeOfDelay; reset to zero on a successful open or an
        /// immediate reconnect.
        /// </summary>
        private int mRetryCount = 0;
        /// <summary>
        /// One shared delegate, so scheduleReconnection can remove a reconnect that is still
        /// pending before it queues a new one.
        /// </summary>
        private Action mReconnectionAction = null;

        /// <summary>
        /// Local IPv4 address reported when the socket last opened; a network change that no longer
        /// shows this address forces a reconnect.
        /// </summary>
        private string mLocalAddress = "";

        // set proxy
        private string mProxyHost;
        /// <summary>
        /// A port of -1 or an empty host means no proxy, and createProxyEndpoint then returns null.
        /// </summary>
        private int mProxyPort;
        private int mProxyRecvBufferSize;

        /// <summary>
        /// Only PC_CLIENT and APPSDK devices send a register message after each open.
        /// </summary>
        private WinDeviceType mDevType;

        private RestAPI.RestAPI mRestAPI;

        /// <summary>
        /// Starts with no proxy (empty host, port -1), creates the handler thread, takes a first
        /// snapshot of the physical adapters and subscribes to system address changes before any
        /// socket exists.
        /// </summary>
        public AccessMgr(RestAPI.RestAPI restAPI, LogUploader logMgr, 
            IDatabaseMgr dbMgr, IAccessMgrCallbacks callbacks, WinDeviceType devType)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mProxyHost = string.Empty;
            mProxyPort = -1;
            mProxyRecvBufferSize = 1024;
            mDevType = devType;
            mRestAPI = restAPI;

            mNotificationMgr = new NotificationMgr(restAPI, callbacks, logMgr, mDbMgr);

            mStopWatch = Stopwatch.StartNew();
            mHandler = new Handler("AccessMgrThread");

            mReconnectionAction = new Action(wsConnect);

            updatePhysicalAdapters();

            // monitor the network
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(onNetworkAddressChanged);

            // The opened handler is built through ConnectedEventArgs.withLocalAddress;
            // onWebSocketOpened acts only when it receives ConnectedEventArgs carrying the local
            // address.
            mOpenVH = ConnectedEventArgs.withLocalAddress(onWebSocketOpened);
            mErrorVH = new EventHandler<ErrorEventArgs>(onWebSocketError);
            mCloseVH = new EventHandler(onWebSocketClosed);
            mMessageReceivedVH = new EventHandler<MessageReceivedEventArgs>(onWebSocketMessageReceived);
            mDataReceivedVH = new EventHandler<WebSocket4Net.DataReceivedEventArgs>(onWebSocketDataReceived);
        }

        ~AccessMgr()
        {
        }

        /// <summary>
        /// Raised on a system thread, so the check is moved onto the handler thread where all
        /// socket state is changed.
        /// </summary>
        private void onNetworkAddressChanged(object sender, EventArgs e)
        {
            mHandler.postAction(new Action(handleNetworkAddressChanged));            
        }

        /// <summary>
        /// Rebuilds the list from scratch on every call. The query skips adapters whose
        /// manufacturer is Microsoft and those whose PnP id starts with ROOT\. If WMI throws, the
        /// list stays empty, so no interface counts as physical and the network is treated as
        /// unavailable.
        /// </summary>
        private void updatePhysicalAdapters()
        {
            mPhysicalAdapters = new List<Dictionary<string, string>>();

            try
            {
                var query = new SelectQuery(
                    @"SELECT * 
                                     FROM   Win32_NetworkAdapter 
                                     WHERE  Manufacturer != 'Microsoft' 
                                            AND NOT PNPDeviceID LIKE 'ROOT\\%'");

                using (var searcher = new System.Management.ManagementObjectSearcher(query))
                using (var devList = searcher.Get())
                {
                    //enumerate elements in collection
                    foreach (System.Management.ManagementObject dev in devList)
                    {
                        Dictionary<string, string> adapterInfo = new Dictionary<string, string>();
                        adapterInfo["GUID"] = dev["GUID"] as string;
                        adapterInfo["Description"] = dev["Description"] as string;

                        mPhysicalAdapters.Add(adapterInfo);
                        // Each ManagementObject is disposed once its two properties are copied
                        // out.
                        dev.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("failed to query Win32_NetworkAdapter" + e.StackTrace);
            }
        }

        /// <summary>
        /// Exact string match of an interface Id against the stored WMI GUIDs; false when the list
        /// is null or empty.
        /// </summary>
        private bool isPhysicalAdapter(string id)
        {
            if (mPhysicalAdapters == null)
                return false;

            foreach (Dictionary<string, string> adapter in mPhysicalAdapters)
            {
                if (adapter["GUID"] == id)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Starts from available false and needReconnect true, and skips interfaces that are down,
        /// loopback or tunnel. For each IPv4 address it sets available only if its interface is
        /// physical. It clears needReconnect if the address equals mLocalAddress on any remaining
        /// interface, physical or not. Example: before the first open mLocalAddress is empty, so
        /// needReconnect stays true.
        /// </summary>
        private void checkNetworkAvailable(ref bool available, ref bool needReconnect)
        {
            needReconnect = true; // default need reconnect;
            available = false;

            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                {
                    continue;
                }

                bool isPhysical = isPhysicalAdapter(adapter.Id);

                foreach (UnicastIPAddressInformation ip in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        if (isPhysical)
                        {
                            available = true;
                        }

                        var addr = ip.Address.ToString();
                        if (addr == mLocalAddress)
                        {
                            needReconnect = false;
                        }
                        logger.Info("NetworkChanged: available address:" + ip.Address);
                    }
                }
            }

        }

        /// <summary>
        /// Refreshes the adapters first so newly added hardware is counted. A lost network or a
        /// changed local address tears the socket down, and handleWSDisconnected then queues a
        /// retry only if a network is present. With a working network and an unchanged address it
        /// reconnects, after the one-second first delay, only when the socket is already down.
        /// </summary>
        private void handleNetworkAddressChanged()
        {
            updatePhysicalAdapters();

            bool needReconnect = true;
            bool networkAvailable = false;

            checkNetworkAvailable(ref networkAvailable, ref needReconnect);

            if (!networkAvailable || needReconnect)
            {
                logger.Info("handleNetworkAddressChangedCallback: Network changed, reconnect websocket");

                wsDisconnect(WSError.E_NO_NEWTWORK, "network disconnected.");
            }
            else if (networkAvailable)
            {
                if (mState == WSState.WSDisconnected)
                {
                    scheduleReconnection(true);
                }
            }
        }

        /// <summary>
        /// Null URIs are ignored. The URI and the recovery flag are set on the handler thread
        /// before wsConnect, so later automatic reconnects reuse this URI.
        /// </summary>
        public void connect(Uri uri)
        {
            if ( uri == null)
                return;

            logger.Info("connect to " + uri.ToString());

            mHandler.postAction(new Action(() =>
            {
                mUri = uri;
                mNeedWSRecovery = true;
                wsConnect();
            }));

        }

        /// <summary>
        /// Clearing mUri makes any reconnect that is already queued return at once in wsConnect,
        /// and clearing the recovery flag stops handleWSDisconnected from queuing new ones.
        /// </summary>
        public void disconnect()
        {
            mHandler.postAction(new Action(() =>
            {
                mUri = null;
                mRetryCount = 0;
                mNeedWSRecovery = false;
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            }));
        }

        /// <summary>
        /// Unhooks the network event first so no new work is posted, closes the socket through the
        /// handler and then stops the handler. mHandler is null afterwards, so the posting methods
        /// must not be called after shutdown.
        /// </summary>
        public void shutdown()
        {
            // remove monitor for networks
            NetworkChange.NetworkAddressChanged -= new NetworkAddressChangedEventHandler(onNetworkAddressChanged);

            mHandler.sendAction(new Action(() =>
            {
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            }));

            mStopWatch.Stop();

            mHandler.shutdown();

            mHandler = null;
        }

        /// <summary>
        /// Fields are filled on the handler thread when the message is sent, so the floor and the
        /// last disconnect cause are current; the message goes out as a REAL_NOTIFICATION frame.
        /// Latitude and longitude are set only for a known position. hwVersion falls back to the
        /// model name when empty, as it is when onWebSocketOpened sends it.
        /// </summary>
        public void register(RegisterVersionInfo registerVerionInfo)
        {
            mHandler.postAction(new Action(() =>
            {               
                registerVerionInfo.version = VersionUtil.getSoftwareVersion();
                registerVerionInfo.floor = mDbMgr.getNotificationFloor();
                registerVerionInfo.osVersion = OperationSystem.getOSVersion();
                registerVerionInfo.appType = "office";
                registerVerionInfo.lastDisconnectCode = (int)mLastDisconnectCode;
                registerVerionInfo.lastDisconnectMessage = mLastDisconnectMessage;

                // update location
                var geo = mRestAPI.GetGeoCoordinate();
                if (geo != null)
                {
                    if (!geo.IsUnknown)
                    {
                        registerVerionInfo.latitude = geo.Latitude;
                        registerVerionInfo.longitude = geo.Longitude;
                    }
                }

                if (registerVerionInfo.hwVersion.Length <= 0)
                {
                    registerVerionInfo.hwVersion = SysInfoUtil.getModelName();
                }

                logger.Info("handle BS_WS_REGISTER, versionInfos = " + registerVerionInfo);
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, JsonUtil.toJson(registerVerionInfo));
            }));
        }

        /// <summary>
        /// Queued on the handler thread; wsSendMessage drops it if no socket exists when it runs.
        /// </summary>
        public void sendSignalMessage(String message)
        {
            mHandler.postAction(new Action(() =>
            {
                wsSendMessage(WS_MESSAGE_SIGNALING, message);
            }));
        }

        public void sendNotificationAck(string ack)
        {
            mHandler.postAction(new Action(() =>
            {
                wsSendMessage(WS_MESSAGE_REAL_NOTIFICATION, ack);
            }));
        }

        /// <summary>
        /// A null host becomes empty so the comparison below works and empty still means no proxy.
        /// Identical settings do nothing. Any change closes the current socket and opens a new one
        /// at once so the new proxy takes effect.
        /// </summary>
        public void setWebProxy(String host, int port, int recvBufferSize)
        {
            mHandler.postAction(new Action(() =>
            {
                if (host == null)
                {
                    host = string.Empty;
                }

                logger.Info("setWebProxy " + host + " " + port + " recv buffer size " + recvBufferSize);
                if (host.Equals(mProxyHost) && port == mProxyPort && recvBufferSize == mProxyRecvBufferSize)
                {
                    return;
                }

                logger.Info("web socket proxy changed old " + mProxyHost + " " + mProxyPort + " " + mProxyRecvBufferSize);
                mProxyHost = host;
                mProxyPort = port;
                mProxyRecvBufferSize = recvBufferSize;

                wsDisconnect(WSError.E_NOERROR, "proxy changed");
                wsConnect();
            }));
        }

        private void checkPingTimeout()
        {
            if (mIsPingTimeout)
            {
                logger.Info("websocket keep-alive timeout");

                mHandler.postAction(new Action(() =>
                {
                    wsDisconnect(WSError.E_KEEPALIVE_TIMEOUT, "websocket keep-alive timeout.");
                }));
            }
        }

        /// <summary>
        /// Does nothing without a physical IPv4 network or while recovery is off. connectNow resets
        /// the back-off index, and otherwise the index grows by one. Example: a connected socket
        /// drops, the index goes from 0 to 1 and the delay is 5000 ms; further failures give 10000
        /// ms, then 20000 ms from then on.
        /// </summary>
        private void scheduleReconnection(bool connectNow)
        {
            bool needReconnect = true;
            bool networkAvailable = false;

            checkNetworkAvailable(ref networkAvailable, ref needReconnect);

            if (!networkAvailable || mNeedWSRecovery == false)
            {
                return;
            }

            mHandler.removeAction(mReconnectionAction);

            if (connectNow)
            {
                mRetryCount = 0;
            }
            else
            {
                mRetryCount ++;
            }

            long delayTime = getTimeOfDelay(mRetryCount);

            logger.Info("delay " + delayTime + "s to retry connect websocket");
            mHandler.postActionDelay(mReconnectionAction, delayTime);
        }

        /// <summary>
        /// Common end point of every disconnect path. It records the code and reason for the next
        /// register, turns recovery off for the two account-level codes, queues a retry and then
        /// tells the callbacks that the connection is down.
        /// </summary>
        private void handleWSDisconnected(WSError code, string reason)
        {
            logger.Info("onDisconnect, code =" + code + "message = " + reason);
            mState = WSState.WSDisconnected;
            mLastDisconnectCode = code;
            mLastDisconnectMessage = reason;

            switch (code)
            {
                case WSError.E_INVALIDATE_SECURITY_KEY :
                case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                    mNeedWSRecovery = false;
                    break;
                default:
                    break;
            }

            scheduleReconnection(false);

            WSConnectionStatus wsConnStatus = new WSConnectionStatus(false, code, string.Empty);
            mCallbacks.onAccessServerConnChanged(wsConnStatus);
        }

        /// <summary>
        /// Maps the retry index to milliseconds: 0 gives 1000, 1 gives 5000, 2 gives 10000, and 3
        /// or more gives 20000; negative values are clamped to 0.
        /// </summary>
        private long getTimeOfDelay(int retryCount)
        {
            int[] time = {1, 5, 10, 20, 20};
            if (retryCount < 0)
                retryCount = 0;
            if (retryCount > 4)
                return 20 * 1000;

            return time[retryCount] * 1000;
        }

        /// <summary>
        /// When reached from onWebSocketDataReceived this runs on the library's receive thread, not
        /// the handler thread, so callbacks and NotificationMgr are entered from there. Message
        /// text containing "crypto" is logged without its content. For REAL_NOTIFICATION the ack
        /// carries the floor read after the notification is handled, e.g. floor 42 gives
        /// {"subtype":"ACK", "floor": 42 }.
        /// </summary>
        public void onMessage(int component, string message)
        {
            if (message == null || message.IndexOf("crypto") < 0)
            {
                logger.Info("onWSMessage, category(" + component + "), msg:" + message);
            }
            else
            {
                logger.Info("onWSMessage, category(" + component + ")");
            }

            switch (component)
            {
                case WS_MESSAGE_SIGNALING:
                    mCallbacks.onAccessServerCallMsgReceived(message);
                    break;
                case WS_MESSAGE_BUSINESS:
                    mNotificationMgr.handleBusinessNotification(message);
                    break;
                case WS_MESSAGE_REAL_NOTIFICATION:
                    mNotificationMgr.handleRealNotificaton(message);

                    string ack = "{\"subtype\":\"ACK\", \"floor\": " + mDbMgr.getNotificationFloor().ToString() + " }";
                    sendNotificationAck(ack);
                    break;
                // Echo, bind, debug and autotest frames are accepted without action; unknown codes
                // are only logged.
                case WS_MESSAGE_ECHO:
                case WS_MESSAGE_BIND:
                case WS_MESSAGE_DEBUG:
                case WS_MESSAGE_AUTOTEST:
                    break;               
                default:
                    logger.Info("ignore message because no message to support code=" + component);
                    break;
            }
        }

        /// <summary>
        /// Returns null when no proxy is set. A host that parses as an IP literal gives an
        /// IPEndPoint; otherwise Parse throws and a DnsEndPoint is built from the name. If both
        /// fail the result is null and wsConnect connects directly.
        /// </summary>
        private System.Net.EndPoint createProxyEndpoint()
        {
            System.Net.EndPoint proxyEP = null;
            if (-1 == mProxyPort || mProxyHost.Length == 0)
            {
                return proxyEP;
            }

            try
            {
                proxyEP = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(mProxyHost), mProxyPort);
                logger.Info("create ip ep");
            }
            catch (Exception)
            {
                try
                {
                    proxyEP = new System.Net.DnsEndPoint(mProxyHost, mProxyPort);
                    logger.Info("create dns ep");
                }
                catch (Exception)
                {
                    proxyEP = null;
                }
            }

            return proxyEP;
        }

        /// <summary>
        /// Current socket; wsConnect replaces it and closeWebSocket sets it to null.
        /// </summary>
        private WebSocket4Net.WebSocket mWebSocket = null;
        /// <summary>
        /// Does nothing when mUri is null, so a reconnect that fires after disconnect has no
        /// effect. Any previous socket is closed and detached first, so only one socket delivers
        /// events. A proxy is attached only when createProxyEndpoint returns one. If Open throws,
        /// the error is logged and mState is left as it was.
        /// </summary>
        private void wsConnect()
        {
            if (null == mUri)
            {
                return;
            }

            closeWebSocket();

            logger.Info("wsConnect " + mUri.ToString());
            mWebSocket = new WebSocket4Net.WebSocket(mUri.ToString());
            mWebSocket.EnableAutoSendPing = true;
            mWebSocket.AutoSendPingInterval = 30;

            // make proxy
            System.Net.EndPoint proxyEP  = createProxyEndpoint();
            if (proxyEP != null)
            {
                HttpConnectProxy connectProxy = new HttpConnectProxy(proxyEP, mProxyRecvBufferSize, mUri.Host);
                mWebSocket.Proxy = connectProxy;
            }

            mWebSocket.Opened += mOpenVH;
            mWebSocket.Error += mErrorVH;
            mWebSocket.Closed += mCloseVH;
            mWebSocket.MessageReceived += mMessageReceivedVH;
            mWebSocket.DataReceived += mDataReceivedVH;

            try
            {
                mWebSocket.Open();

                mState = WSState.WSConnecting;
            }
            catch (Exception e)
            {
                logger.Error("fail to connect " + e.Message, e);
            }
        }

        /// <summary>
        /// Handlers are detached before Close, so closing a socket on purpose does not reach
        /// onWebSocketClosed and report the disconnect a second time.
        /// </summary>
        private void closeWebSocket()
        {
            if (mWebSocket != null)
            {
                mWebSocket.Opened -= mOpenVH;
                mWebSocket.Error -= mErrorVH;
                mWebSocket.Closed -= mCloseVH;
                mWebSocket.MessageReceived -= mMessageReceivedVH;
                mWebSocket.DataReceived -= mDataReceivedVH;

                mWebSocket.Close("EOF");
                mWebSocket = null;
            }
        }

        /// <summary>
        /// Because closeWebSocket detaches the Closed handler, the disconnect is reported here
        /// directly with the caller's code.
        /// </summary>
        private void wsDisconnect(WSError code, string reason)
        {
            logger.Info("wsDisconnect " + mWebSocket);
            closeWebSocket();
            handleWSDisconnected(code, reason);
        }

        /// <summary>
        /// Frame layout: byte 0 is the component, byte 1 is NO_EXT, then the UTF-8 text. Example:
        /// component 1 with text "hi" gives the four bytes 1, 0, 0x68, 0x69. Null or empty text
        /// sends nothing, and so does a missing socket.
        /// </summary>
        private void wsSendMessage(int component, string s)
        {
            if (s == null)
            {
                return;
            }

            if (s.IndexOf("crypto") < 0)
            {
                logger.Info(string.Format("send message component={0}, content={1}", component, s));
            }

            byte[] dataBuf = Encoding.UTF8.GetBytes(s);
            if (dataBuf == null || dataBuf.Length == 0)
            {
                return;
            }

            byte[] sendBuf = new byte[dataBuf.Length + 2];
            sendBuf[0] = (byte)component;
            sendBuf[1] = NO_EXT;
            Array.Copy(dataBuf, 0, sendBuf, 2, dataBuf.Length);
            if (mWebSocket != null)
            {
                mWebSocket.Send(sendBuf, 0, sendBuf.Length);
            }
        }


        /// <summary>
        /// Text frames have no component header, so they are only logged.
        /// </summary>
        public void onWSTxtMessage(string message)
        {
            logger.Info("ignoring received text message: " + message);
        }

        /// <summary>
        /// Decodes the same way as onWebSocketDataReceived; frames whose extension byte is not zero
        /// are dropped without logging.
        /// </summary>
        public void onWSMessage(byte[] data)
        {
            int component = data[0] & 0xFF;
            int ext = data[1] & 0xFF;
            if (ext == NO_EXT) {
                try{
                    string s = Encoding.UTF8.GetString(data, 2, data.Length - 2);
                    if (s.IndexOf("crypto") < 0)
                    {
                        logger.Info(string.Format("receive message component={0}, content={1}", component, s));
                    }

                    onMessage(component, s);
                }
                catch (DecoderFallbackException ex){
                    logger.Error("ignore message because unsupported UTF8:", ex);
                }         
            }
        }


        /// <summary>
        /// Acts only on ConnectedEventArgs and posts its work to the handler thread, where the
        /// action is dropped if by then no socket is open. On success it clears the back-off and
        /// any queued reconnect and keeps the local address for network-change checks. It sends the
        /// registration for client and SDK devices and gives the callbacks the new address.
        /// </summary>
        void onWebSocketOpened(object sender, EventArgs args)
        {
            if (EventArgs.Empty != args && args is ConnectedEventArgs)
            {
                ConnectedEventArgs connArgs = (ConnectedEventArgs)args;
                String localIP = connArgs.LocalAddress;
                logger.Info("WS connected with ip " + localIP);

                mHandler.postAction(new Action(() =>
                {
                    if (mWebSocket == null
                        || mWebSocket.State != WebSocketState.Open)
                    {
                        logger.Error("web socket is not existed or not opened.");
                        return;
                    }

                    mLocalAddress = localIP;

                    mRetryCount = 0;
                    mHandler.removeAction(wsConnect);
                    mState = WSState.WSConnected;

                    // register 
                    if (mDevType == WinDeviceType.PC_CLIENT || mDevType == WinDeviceType.APPSDK)
                    {
                        RegisterVersionInfo registerVerionInfo = new RegisterVersionInfo();
                        registerVerionInfo.hwVersion = "";
                        registerVerionInfo.sysType = (mDevType== WinDeviceType.PC_CLIENT) ? "Windows-APP" : "Windows-SDK";

                        register(registerVerionInfo);
                    }

                    WSConnectionStatus wsConnStatus = new WSConnectionStatus(true, WSError.E_NOERROR, localIP);
                    mCallbacks.onAccessServerConnChanged(wsConnStatus);

                    mRestAPI.connectTestRun();
                }));
            }
        }

        /// <summary>
        /// Server close codes 4003 and 4001 map to the invalid-key and other-device errors, which
        /// stop automatic recovery; any other close reports E_UNKOWN with the server's reason.
        /// Example: code 4003 sets mNeedWSRecovery to false, so scheduleReconnection queues
        /// nothing.
        /// </summary>
        void onWebSocketClosed(object sender, EventArgs args)
        {
            WSError wscode = WSError.E_UNKOWN;
            String reason = "unknown";
            if (EventArgs.Empty != args && args is ClosedEventArgs)
            {
                ClosedEventArgs closedArgs = (ClosedEventArgs)args;               
                reason = closedArgs.Reason;

                logger.Info("onWebSocketClosed  code " + closedArgs.Code + " reason " + reason);

                if ((int)closedArgs.Code == 4003)
                {
                    logger.Info("WS INVALID SEC KEY received!");
                    wscode = WSError.E_INVALIDATE_SECURITY_KEY;
                }
                else if ((int)closedArgs.Code == 4001)
                {
                    logger.Info("LOGIN FROM OTHER DEVICE received!");
                    wscode = WSError.E_LOGIN_FROM_OTHER_DEVICE;
                }
            }

            mHandler.postAction(new Action(() =>
            {
                handleWSDisconnected(wscode, reason);
            }));
        }

        /// <summary>
        /// Any socket error is reported as an unknown disconnect, so it takes the normal retry
        /// path.
        /// </summary>
        void onWebSocketError(object sender, ErrorEventArgs args)
        {
            Exception err = args.Exception;
            logger.Error("onWebSocketError with exception ", err);          

            mHandler.postAction(new Action(() =>
            {
                handleWSDisconnected(WSError.E_UNKOWN, "Websocket exception");                
            }));
        }

        void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            logger.Info("ignoring received text message: " + args.Message);
        }

        /// <summary>
        /// Runs on the library's receive thread. Only frames whose extension byte is NO_EXT are
        /// decoded, starting at offset 2, and then routed through onMessage; the content is logged
        /// unless it contains "crypto".
        /// </summary>
        void onWebSocketDataReceived(object sender, WebSocket4Net.DataReceivedEventArgs args)
        {
            byte[] data = args.Data;

            int component = data[0] & 0xFF;
            int ext = data[1] & 0xFF;
            if (ext == NO_EXT)
            {
                try{
                    string s = Encoding.UTF8.GetString(data, 2, data.Length - 2);
                    if (s.IndexOf("crypto") < 0)
                    {
                        logger.Info(string.Format("receive message component={0}, content={1}", component, s));
                    }

                    onMessage(component, s);
                }
                catch (DecoderFallbackException ex){
                    logger.Error("ignore message because unsupported UTF8:", ex);
                }
            }
        }
    }
}
