/*
 * Keeps a whiteboard WebSocket session alive and turns its messages into UI callbacks. A start
 * notice builds a URI with the current uid and connects. Once the socket opens, the code either
 * sends a start request or asks for pages; the reply reports the board size and triggers a request
 * for existing lines, whose fragments are cached for three seconds so split lines can be merged.
 * State changes and sends run as actions posted to mHandler, while socket events arrive on another
 * thread and post back to it. Closes, errors and network address changes feed a retry loop with
 * growing delays, which runs while mNeedWSRecovery is set and a physical network is up.
 */
using log4net;
using WinXYSDK;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using SuperSocket.ClientEngine.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Windows;
using System.Windows.Threading;
using WebSocket4Net;

namespace VellaLix.Module.WebSocket
{
    using Handler = VellaLix.Utils.Common.Handler;
    using VellaLix.Utils;

    class WhiteboardMgr
    {
        /// <summary>
        /// Read only by GetCurrentUid, to get either the login profile id or the provision uri.
        /// </summary>
        private VellaLix.Module.RestAPI.RestAPI mRestAPI;
        /// <summary>
        /// Target of wsConnect. Null means no session is wanted, so wsConnect returns without
        /// opening anything. Set by connect; cleared by disconnect and by a close with code 1002.
        /// </summary>
        private Uri mUri;
        private Handler mHandler; //Thread for websocket business
        private IWhiteboardMgrCallbacks mCallbacks;

        private static readonly ILog logger = LogManager.GetLogger(typeof(WhiteboardMgr).Name);
        /// <summary>
        /// Filled from WMI. An interface counts toward network availability only when its Id
        /// matches a GUID in this list.
        /// </summary>
        private List<Dictionary<string, string>> mPhysicalAdapters;

        private enum WSState
        {
            WSDisconnected = 0,
            WSConnected,
            WSConnecting,
        }

        /// <summary>
        /// Built once in the constructor, so the -= calls in closeWebSocket remove the same
        /// delegate instances that wsConnect added with +=.
        /// </summary>
        EventHandler mOpenVH;
        EventHandler<SuperSocket.ClientEngine.ErrorEventArgs> mErrorVH;
        EventHandler mCloseVH;
        EventHandler<MessageReceivedEventArgs> mMessageReceivedVH;

        /// <summary>
        /// Set to Connecting after Open returns, to Connected in the posted open action, and to
        /// Disconnected in handleWSDisconnected. Only handleNetworkAddressChanged reads it, to
        /// decide whether to retry at once.
        /// </summary>
        private WSState mState = WSState.WSDisconnected;
        private WSError mLastDisconnectCode = WSError.E_INIT;
        private String mLastDisconnectMessage = String.Empty;
        private String mProxyHost;
        private int mProxyPort;
        private int mProxyRecvBufferSize;

        /// <summary>
        /// Index into the getTimeOfDelay table. It is reset to 0 when the socket opens, on
        /// disconnect and on an immediate retry, and it rises by one for each retry scheduled after
        /// a drop.
        /// </summary>
        private int mRetryCount = 0;
        /// <summary>
        /// Holds wsConnect, so scheduleReconnection passes this one instance to both removeAction
        /// and postActionDelay.
        /// </summary>
        Action mReconnectionAction = null;
        /// <summary>
        /// Local IPv4 address of the open socket. The network counts as unchanged only while some
        /// interface still has this address. It is empty before the first open, so any address
        /// change at that point counts as changed.
        /// </summary>
        private String mLocalAddress = "";

        /// <summary>
        /// Set by connect. Cleared by disconnect and by closes that report an invalid key or a
        /// login elsewhere. scheduleReconnection does nothing while it is false.
        /// </summary>
        private bool mNeedWSRecovery = false; //是否需要进行ws的重连

        /// <summary>
        /// The last command type sent. While it is GET_EXISTING_LINES, start/stop and page-list
        /// replies no longer report the board size or request lines again; any later draw or clear
        /// command changes it.
        /// </summary>
        private WhiteboardCommandType mLatestCommandToServer;

        private WinDeviceType mWinClientType;
        private WebSocket4Net.WebSocket mWebSocket = null;

        private bool mIsOpenBySelf = false;//白板是否为本机主动打开

        /// <summary>
        /// The three-second window starts when existing lines are requested. While mIsCacheLine is
        /// true, incoming line fragments are collected by line id instead of drawn.
        /// </summary>
        DispatcherTimer mLineCacheTimer;
        bool mIsCacheLine = false;
        /// <summary>
        /// Keyed by GetLineId. Each value holds one line's fragments in arrival order until the
        /// line's end fragment arrives or the timer flushes them.
        /// </summary>
        Dictionary<string, List<DrawLineResponseData>> mCachedLineDict = new Dictionary<string, List<DrawLineResponseData>>();

        /// <summary>
        /// Nothing connects here. Only the proxy defaults, the worker handler, the adapter list,
        /// the network listener, the socket handlers and the cache timer are set up; a session
        /// starts with a start notice or a call to connect.
        /// </summary>
        public WhiteboardMgr(VellaLix.Module.RestAPI.RestAPI restAPI, IWhiteboardMgrCallbacks callbacks, WinDeviceType winClientType)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mWinClientType = winClientType;
            mProxyHost = String.Empty;
            mProxyPort = -1;
            mProxyRecvBufferSize = 1024;
            mHandler = new Handler("WhiteboardMgrThread");
            mReconnectionAction = wsConnect;

            updatePhysicalAdapters();
            //监听网络状态
            NetworkChange.NetworkAddressChanged +=
                new NetworkAddressChangedEventHandler(onNetworkAddressChanged);

            //监听ws事件
            mOpenVH = ConnectedEventArgs.withLocalAddress(onWebSocketOpened);
            mErrorVH = onWebSocketError;
            mCloseVH = onWebSocketClosed;
            mMessageReceivedVH = onWebSocketMessageReceived;

            //创建划线缓存定时器
            mLineCacheTimer = new DispatcherTimer();
            mLineCacheTimer.Interval = new TimeSpan(0, 0, 3);
            mLineCacheTimer.Tick += mLineCacheTimer_Tick;
        }

        /*
         * 作用：控制白板新画的线可缓存状态的定时器，时间间隔到了，则结束缓存，若期间另外一个终端有划线操作，则实时回显。
         */
        private void mLineCacheTimer_Tick(object sender, EventArgs e)
        {
            mLineCacheTimer.Stop();
            // The socket thread fills the cache, so both sides hold its lock.
            lock (mCachedLineDict)
            {
                // The flag is cleared inside the lock, so a fragment that arrives during the flush
                // waits for the lock and is then drawn directly instead of landing in a cache that
                // is about to be cleared.
                mIsCacheLine = false;

                if (mCachedLineDict.Count > 0)
                {
                    //绘制缓存的线
                    foreach (var lineList in mCachedLineDict.Values)
                    {
                        // Lines that never got their end fragment are flushed piece by piece, not
                        // merged: a line cached as three fragments produces three callbacks.
                        foreach (var line in lineList)
                        {
                            mCallbacks.onWhiteboardLineDrawed(line);
                        }
                    }
                }
                mCachedLineDict.Clear();
            }
        }


        /**
         * Handlers for webscoket event.
         */
        
        //Thread: sdk_thread
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info, bool isOpenBySelf)
        {
            try
            {
                logger.Info(String.Format("onWhiteboardStateChanged data: {0}", info.data));
                var dataObj = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                // A null or unparsable payload throws here and is logged by the catch below, so
                // bad notices are ignored.
                if (dataObj.action.Equals("start", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Recorded before connecting, so that when the socket later opens,
                    // openWhiteboard knows whether to send a start request or ask for pages.
                    mIsOpenBySelf = isOpenBySelf;
                    // The uid is appended with &, so dataObj.url must already have a query part.
                    // For a PC client with profile id 42, this adds &uid=42@DESK.
                    String uri = String.Format("{0}&uid={1}", dataObj.url, GetCurrentUid());
                    connect(ResourceHelper.CreateUri(uri));

                }
                else if (dataObj.action.Equals("stop", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Stop closes the socket and clears recovery so no retry follows, then tells
                    // the UI the board is closed.
                    disconnect();
                    mCallbacks.onWhiteboardClosed();
                    mIsOpenBySelf = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("onWhiteboardStateChanged fails with " + e.Message);
            }
        }

        /// <summary>
        /// All comparison and assignment happen inside the posted action, so the proxy fields are
        /// only touched on mHandler. A null host becomes empty, which createProxyEndpoint treats as
        /// no proxy.
        /// </summary>
        public void setWebProxy(String host, int port, int recvBufferSize)
        {
            this.mHandler.postAction(delegate()
            {
                if (host == null)
                {
                    host = string.Empty;
                }
                logger.Info("setWebProxy " + host + " " + port + " recvBuffSize " + recvBufferSize);
                // Only a real change forces a reconnect; calling again with the same host, port
                // and buffer size does nothing. With no active session, wsConnect returns at once,
                // so the new values simply wait for the next connect.
                if (host.Equals(this.mProxyHost) == false
                    || port != mProxyPort
                    || recvBufferSize != mProxyRecvBufferSize)
                {
                    logger.Info("web socket proxy changed old " + mProxyHost + " " + mProxyPort);

                    mProxyHost = host;
                    mProxyPort = port;
                    mProxyRecvBufferSize = recvBufferSize;
                    wsDisconnect(WSError.E_NOERROR, "proxy changed");
                    wsConnect();
                }
            });
        }

        /// <summary>
        /// Turns recovery on so later drops are retried, then opens through wsConnect, which first
        /// closes any socket that is already open. A null uri is ignored before anything is posted.
        /// </summary>
        public void connect(Uri uri)
        {
            if (uri == null)
                return;

            logger.Info("connect to " + uri.ToString());
            this.mHandler.postAction(delegate()
            {
                mUri = uri;
                mNeedWSRecovery = true;
                wsConnect();
            });
        }

        /// <summary>
        /// Clears the uri and the recovery flag before closing, so handleWSDisconnected schedules
        /// no retry and any retry already queued finds no uri. The UI still receives a disconnected
        /// status with E_INIT.
        /// </summary>
        public void disconnect()
        {
            this.mHandler.postAction(delegate()
            {
                mUri = null;
                mRetryCount = 0;
                mNeedWSRecovery = false;
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
        }
        
        /// <summary>
        /// Unsubscribes from address changes first, so no event posts to mHandler after it is set
        /// to null. The socket is closed through sendAction before the handler shuts down. This
        /// must be the last call, because every other public method uses mHandler.
        /// </summary>
        public void shutdown()
        {
            NetworkChange.NetworkAddressChanged -=
                        new NetworkAddressChangedEventHandler(onNetworkAddressChanged);
            //stop websocket
            this.mHandler.sendAction(delegate()
            {
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
            this.mHandler.shutdown();
            this.mHandler = null;
        }

        //白板功能：开始划线
        public void startDrawing(String color, int width,List<Point> pointList)
        {            
            // Records DRAW_LINE as the latest command and sends one JSON message with the points,
            // color and width, with completion set to false. continueDrawing sends the later point
            // batches.
            this.mHandler.postAction(delegate()
            {
                mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;                
                var reqData = new DrawLineRequestData(pointList, false, color, width);
                //创建json格式
                string jsonStr = reqData.ToJsonString();
                wsSendMessage(jsonStr);
            });
        }
        //白板功能：继续划线
        public void continueDrawing(List<Point> pointList,bool isComplete)
        {
            this.mHandler.postAction(delegate()
            {
                mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;
                // Follow-up batches carry an empty color and width 0 and pass isComplete through
                // to the request.
                var reqData = new DrawLineRequestData(pointList, isComplete, "", 0);
                //创建json格式
                string jsonStr = reqData.ToJsonString();
                wsSendMessage(jsonStr);
            });
        }

        //白板功能：清除线条
        public void clearAllLines()
        {
            this.mHandler.postAction(delegate()
            {
                // Only the command type is sent. The UI clears its lines when the server's
                // CLEAR_ALL_LINES message comes back, not here.
                mLatestCommandToServer = WhiteboardCommandType.CLEAR_ALL_LINES;

                CommandTypeMetaData data = new CommandTypeMetaData();
                data.type = (int)WhiteboardCommandType.CLEAR_ALL_LINES;
                string jsonStr = JsonUtil.toJson(data);
                wsSendMessage(jsonStr);
            });
        }

        /*
         * Private
         */

        //open
        private void openWhiteboard(Boolean isOpenBySelf)
        {
            // Called when the socket opens. The replies are handled in processForStartStopResponse
            // and processForPageListResponse, and both of them report the board size and then
            // request the existing lines.
            this.mHandler.postAction(delegate()
            {
                if (isOpenBySelf)
                {
                    var startOrStopData = new StartOrStopData();
                    startOrStopData.InitializeAsStartData("wb/0",1,"1280x720");
                    string jsonStr = JsonUtil.toJson(startOrStopData);
                    mLatestCommandToServer = WhiteboardCommandType.START_STOP;
                    wsSendMessage(jsonStr);
                }
                else
                {
                    CommandTypeMetaData data = new CommandTypeMetaData();
                    data.type = (int)WhiteboardCommandType.GET_PAGES;
                    string jsonStr = JsonUtil.toJson(data);
                    mLatestCommandToServer = WhiteboardCommandType.GET_PAGES;
                    wsSendMessage(jsonStr);
                }
            });
        }

        //发送获取白板已有线条指令
        private void getExistingLines()
        {
            // Caching is switched on before the request goes out, so reply fragments are collected
            // from the first one. The three-second timer starts after the send.
            this.mHandler.postAction(delegate() 
            {
                mLatestCommandToServer = WhiteboardCommandType.GET_EXISTING_LINES;
                CommandTypeMetaData data = new CommandTypeMetaData();
                data.type = (int)WhiteboardCommandType.GET_EXISTING_LINES;
                string jsonStr = JsonUtil.toJson(data);
                mIsCacheLine = true;
                wsSendMessage(jsonStr);
                mLineCacheTimer.Start();
            });
        }

        /// <summary>
        /// Returns null, meaning a direct connection, when the port is -1 or the host is empty. A
        /// host that parses as an IP literal gives an IPEndPoint, and a host name falls through to
        /// DnsEndPoint. If both constructors throw, for example on a port outside 0 to 65535, null
        /// comes back and wsConnect connects without a proxy.
        /// </summary>
        private System.Net.EndPoint createProxyEndpoint()
        {
            System.Net.EndPoint ep = null;
            if (-1 == mProxyPort
                || mProxyHost.Length == 0)
            {
                return ep;
            }

            try
            {
                ep = new IPEndPoint(IPAddress.Parse(mProxyHost), mProxyPort);
                logger.Info("create ip ep");
            }
            catch (Exception )
            {
                try
                {
                    ep = new DnsEndPoint(mProxyHost, mProxyPort);
                    logger.Info("create dns ep");
                }
                catch (Exception)
                {
                    ep = null;
                }
            }
            return ep;
        }

        /// <summary>
        /// Always replaces the socket: the old one is closed and its handlers are removed before a
        /// new one is built from mUri, so only the newest socket delivers events. A failing Open is
        /// only logged; mState keeps its old value and no retry is queued from here.
        /// </summary>
        private void wsConnect()
        {
            if (null == mUri)
                return;
            closeWebSocket();

            logger.Info("wsConnect " + mUri.ToString());
            ///create websocket
            mWebSocket = new WebSocket4Net.WebSocket(mUri.ToString());
            mWebSocket.EnableAutoSendPing = true;
            mWebSocket.AutoSendPingInterval = 30;

            System.Net.EndPoint sockProxyEp = createProxyEndpoint();
            if (sockProxyEp != null)
            {
                // The proxy is given mUri.Host as the target to tunnel to, and
                // mProxyRecvBufferSize as its receive buffer.
                var proxy = new HttpConnectProxy(sockProxyEp, mProxyRecvBufferSize, mUri.Host);
                mWebSocket.Proxy = proxy;
            }

            //Handle websocket events
            mWebSocket.Opened += mOpenVH;
            mWebSocket.Error += mErrorVH;
            mWebSocket.Closed += mCloseVH;
            mWebSocket.MessageReceived += mMessageReceivedVH;

            //open the websocket, it work as http connect method.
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
        /// Handlers are removed before Close, so this deliberate close never reaches
        /// onWebSocketClosed and cannot start a second round of disconnect handling or a retry.
        /// </summary>
        private void closeWebSocket()
        {
            if (null != mWebSocket)
            {
                mWebSocket.Opened -= mOpenVH;
                mWebSocket.Error -= mErrorVH;
                mWebSocket.Closed -= mCloseVH;
                mWebSocket.MessageReceived -= mMessageReceivedVH;
                mWebSocket.Close("EOF");
                mWebSocket = null;
            }
        }

        /// <summary>
        /// Unlike closeWebSocket, this also marks the state disconnected, notifies the UI and may
        /// queue a retry, all through handleWSDisconnected.
        /// </summary>
        private void wsDisconnect(WSError code, String reason)
        {
            logger.Info("wsDisconnect " + mWebSocket);
            closeWebSocket();
            handleWSDisconnected(code, reason);
        }


        private void wsSendMessage(String jsonMessage)
        {
            logger.Debug("sendMessage: " + jsonMessage);
            // When no socket exists, for example after a disconnect, the message is dropped.
            if (mWebSocket != null)
            {
                mWebSocket.Send(jsonMessage);
            }
        }

        private string GetCurrentUid()
        {
            string uid = string.Empty;
            if (WinDeviceType.PC_CLIENT == mWinClientType)
            {
                uid = string.Format("{0}@DESK", mRestAPI.loginData.userProfile.id);
            }
            else if (WinDeviceType.BRUCE == mWinClientType)
            {
                uid = mRestAPI.getProvision().uri;
            }
            else
            {
                uid = mRestAPI.getProvision().uri;
            }
            return uid;
        }

        /***
         * handler websocket event
         */
        private void handleWSDisconnected(WSError code, String reason)
        {
            // Common landing point for every drop: explicit disconnects, socket closes, socket
            // errors and network changes all end up here on mHandler.
            logger.Info("onDisconnect, code =" + code + "message = " + reason);
            mState = WSState.WSDisconnected;
            mLastDisconnectCode = code;
            mLastDisconnectMessage = reason;
            // The codes for an invalid key and for a login from another device switch recovery
            // off, so the scheduleReconnection call below does nothing for them.
            switch (code)
            {
                case WSError.E_INVALIDATE_SECURITY_KEY:
                case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                    mNeedWSRecovery = false;
                    break;
                default:
                    break;
            }
            // Counts as a failed attempt, so each retry waits longer: 5 s after the first drop,
            // then 10 s, then 20 s, until an open resets the count.
            scheduleReconnection(false);

            // The status carries the error code with an empty message; the reason is only logged.
            var status = new WSConnectionStatus(false, code, String.Empty);
            mCallbacks.onWhiteboardServerConnChanged(status);
        }
        
        
        //Thread id is : mHandler.
        private void onWebSocketOpened(object sender, EventArgs args)
        {
            // Ignores open events that do not carry ConnectedEventArgs. The state update runs on
            // mHandler, and openWhiteboard posts its send after it, so the retry count is already
            // reset when the first message goes out.
            if (EventArgs.Empty != args && (args is ConnectedEventArgs))
            {
                ConnectedEventArgs connection = (ConnectedEventArgs)args;
                String localIP = connection.LocalAddress;
                logger.Info("WS connected with ip " + localIP);
                this.mHandler.postAction(delegate ()
                {
                    mLocalAddress = localIP;
                    mRetryCount = 0;
                    // Removes any queued wsConnect retry, so a delayed reconnect does not replace
                    // the socket that just opened.
                    this.mHandler.removeAction(wsConnect);
                    mState = WSState.WSConnected;
                });
                openWhiteboard(mIsOpenBySelf);
            }
        }

        //Thread id is :WSCommunication: 
        private void onWebSocketClosed(object sender, EventArgs args)
        {
            // Maps close codes to WSError values and hands the handling to mHandler. Any code
            // other than 4003 or 4001, and any close without ClosedEventArgs, is reported as
            // E_UNKOWN, with recovery left on.
            WSError wscode = WSError.E_UNKOWN;
            String reason = "unknown";
            if (EventArgs.Empty != args && (args is ClosedEventArgs))
            {
                ClosedEventArgs close = (ClosedEventArgs)args;
                reason = close.Reason;
                logger.Info("onWebSocketClosed  code " + close.Code + " reason " + reason);
                if (close.Code == 4003)
                { //Termal terminate the connection because another terminal login the same account
                    logger.Info("WS INVALID SEC KEY received!");
                    wscode = WSError.E_INVALIDATE_SECURITY_KEY;
                }
                else if (close.Code == 4001)
                {//login from other device
                    logger.Info("LOGIN FROM OTHER DEVICE received!");
                    wscode = WSError.E_LOGIN_FROM_OTHER_DEVICE;
                } else if (close.Code == 1002) {
                    logger.Info("code is 1002, set mUri=null.");
                    // With 1002 the uri is dropped, on the handler thread before the disconnect is
                    // handled, so the later wsConnect returns without reconnecting.
                    mHandler.postAction(delegate { mUri = null; });
                }
            }
            mHandler.postAction(delegate
            {
                handleWSDisconnected(wscode, reason);
            });
        }

        //Thread id is :WSCommunication 
        private void onWebSocketError(object sender, SuperSocket.ClientEngine.ErrorEventArgs args)
        {
            // Every socket error is handled as a drop with E_UNKOWN, so it takes the same retry
            // path as an unexpected close.
            logger.Error("onWebSocketError with exception ", args.Exception);
            mHandler.postAction(delegate
            {
                handleWSDisconnected(WSError.E_UNKOWN, "Websocket exception");
            });
        }

        /// <summary>
        /// Routes each message by its parsed command type. Empty messages are skipped, several
        /// types are accepted without any action, and an exception while parsing or handling is
        /// logged, so one bad message does not stop the ones that follow.
        /// </summary>
        private void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            try
            {
                logger.Info("onWebSocketMessageReceived: " + args.Message);
                if (!string.IsNullOrEmpty(args.Message))
                {
                    //get command type
                    var commandType = WhiteboardJsonDataHelper.ParseCommandType(args.Message);
                    switch (commandType)
                    {
                        case WhiteboardCommandType.START_STOP:
                            processForStartStopResponse(args.Message);
                            break;
                        case WhiteboardCommandType.DRAW_LINE:
                            // The lock is held even when nothing is being cached, so a directly
                            // drawn line never overlaps a timer flush.
                            lock (mCachedLineDict)
                            {
                                processForDrawLineResponse(args.Message);
                            }
                            break;
                        case WhiteboardCommandType.CLEAR_ALL_LINES:
                            processForClearAllLinesResponse(args.Message);
                            break;
                        case WhiteboardCommandType.GET_EXISTING_LINES:
                            break;
                        case WhiteboardCommandType.UNDO:
                            break;
                        case WhiteboardCommandType.REDO:
                            break;
                        case WhiteboardCommandType.GET_PAGES:
                            break;
                        case WhiteboardCommandType.PAGE_LIST:
                            processForPageListResponse(args.Message);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
            }
        }

        //处理： 开启白板命令/关闭白板命令 服务端的WS应答信息
        private void processForStartStopResponse(string jsonStr)
        {
            //转换json数据为StartOrStopData对象
            var respData = WhiteboardJsonDataHelper.ConverterToStartOrStopData(jsonStr);
            // A reply without a url is ignored. Otherwise, the board size goes to the UI and
            // existing lines are requested, unless that request was already the last command sent;
            // this keeps repeated replies from restarting the cache window.
            if (respData != null && (respData.url != null))
            {
                if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                {
                    // Only height gets the initializer; width is assigned by GetSize through its
                    // out argument.
                    int width, height = 0;
                    respData.GetSize(out width, out height);
                    mCallbacks.onWhiteboardOpened(width, height);

                    //再请求获取白板的已有线条
                    getExistingLines();
                }
            }
        }

        /// <summary>
        /// Builds the cache key from the id and the line sequence: id abc and seq 7 give
        /// abc&amp;seq=7, so all fragments of one line share a key.
        /// </summary>
        private string GetLineId(string uid, int lineSeq)
        {
            return string.Format("{0}&seq={1}", uid, lineSeq);
        }
            
        //处理：划线 命令的服务端应答WS信息
        private void processForDrawLineResponse(string jsonStr)
        {
            // While caching, fragments are grouped per line and drawn only when that line's end
            // fragment arrives.
            if (mIsCacheLine)//缓存
            {                
                var obj = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));
                if (obj != null)
                {                    
                    var respData = obj as DrawLineResponseData;                
                    string key = GetLineId(respData.id, respData.seq);
                    
                    if (mCachedLineDict.Keys.Contains(key))
                    {
                        mCachedLineDict[key].Add(respData);                        
                    }
                    else
                    {
                        var lineList = new List<DrawLineResponseData>();
                        lineList.Add(respData);                        
                        mCachedLineDict.Add(key, lineList);
                    }

                    // On the end fragment, all fragments under the key are merged in arrival
                    // order. Type, id and seq come from the first fragment, and the point arrays
                    // are joined, so fragments with 4, 3 and 2 points become one line of 9 points.
                    // The key is then removed, so a reused key starts a new line.
                    if (respData.IsLineEnd())
                    {
                        List<DrawLineResponseData> lineList = mCachedLineDict[key];
                        if (lineList.Count > 0)
                        {
                            var combineLine = new DrawLineResponseData();
                            combineLine.type = lineList[0].type;
                            combineLine.id = lineList[0].id;
                            combineLine.seq = lineList[0].seq;
                            combineLine.c = lineList[0].c;

                            var combinePoints = new List<WhiteboardPoint>();
                            foreach (var line in lineList)
                            {
                                combinePoints.AddRange(line.p);
                            }

                            combineLine.p = combinePoints.ToArray();
                            
                            //调用回调方法，让UI绘制划线
                            mCallbacks.onWhiteboardLineDrawed(combineLine);

                            mCachedLineDict.Remove(key);
                            
                        }
                    }
                }
            }
            else
            {
                // Outside the caching window, each message is drawn as it arrives, with no
                // merging.
                var obj = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));
                if (obj != null)
                {                    
                    var respData = obj as DrawLineResponseData;                
                    //调用回调方法，让UI绘制划线
                    mCallbacks.onWhiteboardLineDrawed(respData);
                }                
            }
        }

        //处理: 清除线条 命令服务端应答WS信息
        private void processForClearAllLinesResponse(string jsonStr)
        {
            //调用回调方法，让UI清除所有线条 
            mCallbacks.onWhiteboardAllLinesCleared();    
        }

        //处理: 获取会议共享区资料列表 命令服务器应答的消息 
        private void processForPageListResponse(string jsonStr)
        {
            // Plays the same role as a start reply, for a board this client did not start. A
            // parsed page list reports the size and requests existing lines, unless that request
            // was the last command sent.
            var obj = JsonUtil.toObject(jsonStr, typeof(PageListData));
            if (obj != null)
            {                    
                var respData = obj as PageListData;                

                if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                {
                    int width, height = 0;
                    respData.GetSize(out width, out height);
                    mCallbacks.onWhiteboardOpened(width, height);

                    //再请求获取白板的已有线条
                    getExistingLines();
                }
            }
        }

        /*
         * Network detect and websocket reconnection
         */
        private void onNetworkAddressChanged(Object sender, EventArgs e)
        {
            // Address-change events arrive on a system thread, so the check is posted to mHandler
            // and socket state is touched only there.
            this.mHandler.postAction(handleNetworkAddressChanged);
        }

        private void handleNetworkAddressChanged()
        {
            // Refreshes the adapter list first, so the check sees adapters that just appeared. A
            // lost network or a changed local address drops the socket, and the retry path then
            // waits for a usable network. An unchanged address while disconnected retries after 1
            // s.
            updatePhysicalAdapters();
            bool addressChanged = true;
            bool networkConnected = false;
            checkNetworkAvailable(ref networkConnected, ref addressChanged);
            if (networkConnected == false
                || addressChanged == true)
            {
                logger.Info("handleNetworkAddressChangedCallback: Network changed, reconnect websocket");
                wsDisconnect(WSError.E_NO_NEWTWORK, "network disconnected.");
            }
            else if (networkConnected == true)
            {
                // While Connected or Connecting with the address unchanged, nothing happens.
                if (mState == WSState.WSDisconnected)
                {
                    scheduleReconnection(true);
                }
            }
        }

        /// <summary>
        /// Does nothing unless a physical IPv4 network is up and recovery is wanted. Any queued
        /// retry is removed before a new one is posted after getTimeOfDelay's delay. connectNow
        /// resets the count, so the next try comes after 1 s, while a failure moves the count
        /// forward.
        /// </summary>
        private void scheduleReconnection(Boolean connectNow)
        {
            bool addressChanged = true;
            bool networkConnected = false;
            checkNetworkAvailable(ref networkConnected, ref addressChanged);
            if (networkConnected == true
                && mNeedWSRecovery)
            {
                this.mHandler.removeAction(mReconnectionAction);
                if (connectNow)
                {
                    mRetryCount = 0;
                }
                else
                {
                    mRetryCount++;
                }
                long delay = getTimeOfDelay(mRetryCount);
                logger.Info("delay " + (delay) + "s to retry connect websocket");
                this.mHandler.postActionDelay(mReconnectionAction, delay);
            }

        }

        /// <summary>
        /// Returns milliseconds from a table of seconds: count 0 gives 1000, 1 gives 5000, 2 gives
        /// 10000, and 3 or 4 give 20000. Any count above 4 is capped at 20000, and a negative count
        /// is treated as 0.
        /// </summary>
        private long getTimeOfDelay(int retryCount)
        {
            int[] delayArr = { 1, 5, 10, 20, 20 };
            if (retryCount < 0)
                retryCount = 0;
            if (retryCount > 4)
                return 20 * 1000;
            return delayArr[retryCount] * 1000;
        }

        //检测是否有网络
        private void checkNetworkAvailable(ref bool available, ref bool needReconnect)
        {
            // Starts from no network and a changed address, and only the loop can improve either.
            // Interfaces that are down, loopback or tunnel are skipped. available turns true on an
            // IPv4 address of a physical adapter; needReconnect turns false when any IPv4 address
            // on a remaining interface, physical or not, equals mLocalAddress.
            needReconnect = true;
            available = false;
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface netInterface in interfaces)
            {
                if (netInterface.OperationalStatus != OperationalStatus.Up
                    || netInterface.NetworkInterfaceType == NetworkInterfaceType.Loopback
                    || netInterface.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    continue;

                bool isPhysical = isPhysicalAdapter(netInterface.Id);

                foreach (var addr in netInterface.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    { // is ipv4
                        if (isPhysical)
                        {
                            available = true;
                        }
                        if (addr.Address.ToString() == mLocalAddress)
                        {
                            needReconnect = false;
                        }
                        logger.Info("NetworkChanged: available address:" + addr.Address);
                    }
                }



            }
        }

        /// <summary>
        /// With an empty list, for example after a failed WMI query, no interface counts as
        /// physical, so the network looks unavailable and no retries are scheduled.
        /// </summary>
        private bool isPhysicalAdapter(string id)
        {
            if (null == mPhysicalAdapters)
                return false;
            foreach (var adapter in mPhysicalAdapters)
            {
                if (adapter["GUID"] == id)
                    return true;
            }
            return false;
        }


        //WMI
        private void updatePhysicalAdapters()
        {
            // The list is replaced before the query runs, so a failing query leaves it empty
            // rather than stale.
            mPhysicalAdapters = new List<Dictionary<string, string>>();
            // Keeps adapters whose manufacturer is not Microsoft and whose PNP device id does not
            // start with ROOT\, which leaves out root-enumerated devices.
            string query = @"SELECT * 
                                     FROM   Win32_NetworkAdapter 
                                     WHERE  Manufacturer != 'Microsoft' 
                                            AND NOT PNPDeviceID LIKE 'ROOT\\%'";
            try
            {
                var selectQuery = new SelectQuery(query);
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(selectQuery))
                using (ManagementObjectCollection adapters = searcher.Get())
                {
                    foreach (var adapter in adapters)
                    {
                        var ntDevice = new Dictionary<string, string>();
                        // A missing GUID is stored as null and never matches an interface Id.
                        ntDevice["GUID"] = adapter["GUID"] as string;
                        ntDevice["Description"] = adapter["Description"] as string;
                        mPhysicalAdapters.Add(ntDevice);
                        adapter.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("failed to query Win32_NetworkAdapter" + e.StackTrace);
            }

        }


    }
}
