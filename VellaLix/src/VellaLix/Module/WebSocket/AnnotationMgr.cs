/*
 * Keeps one WebSocket4Net connection to the annotation server. It connects when content sharing
 * starts, disconnects when it stops, and exchanges JSON whiteboard commands over the socket.
 * Public calls and socket event handlers pass their work to mHandler, so connection fields such as
 * mUri, mState, mRetryCount and mWebSocket are changed inside actions that mHandler runs. When the
 * socket opens, openAnnotation sends either a start request or a page-list request; the reply
 * reports the canvas size and triggers getExistingLines, whose line replies are cached and merged
 * for three seconds. After a disconnect or a network address change, scheduleReconnection retries
 * wsConnect with growing delays while mNeedWSRecovery is set and a physical adapter has an IPv4
 * address.
 */
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using SuperSocket.ClientEngine;
using SuperSocket.ClientEngine.Proxy;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Windows;
using WebSocket4Net;
using WinXYSDK;

namespace VellaLix.Module.WebSocket
{
    class AnnotationMgr
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(AnnotationMgr).Name);

        /// <summary>
        /// mState moves to WSConnecting only when Open returns without throwing, to WSConnected in
        /// the opened handler, and back to WSDisconnected in handleWSDisconnected.
        /// handleNetworkAddressChanged schedules an immediate reconnection only from
        /// WSDisconnected.
        /// </summary>
        private enum WSState
        {
            WSDisconnected = 0,
            WSConnected,
            WSConnecting,
        }

        private RestAPI.RestAPI mRestAPI = null;

        /// <summary>
        /// Target of wsConnect. When it is null, wsConnect returns at once, so a queued
        /// reconnection does nothing. disconnect clears it, and so does a server close with code
        /// 1002.
        /// </summary>
        private Uri mUri = null;

        private Handler mHandler = null;

        private WSState mState = WSState.WSDisconnected;

        private WSError mLastDisconnectCode = WSError.E_INIT;

        private string mLastDisconnectMessage = string.Empty;

        /// <summary>
        /// Index passed to getTimeOfDelay. It is reset to 0 on open, on disconnect and on a
        /// connectNow reschedule, and it grows by one on every other reschedule.
        /// </summary>
        private int mRetryCount = 0;

        /// <summary>
        /// Stored once so that the same delegate instance can be posted with postActionDelay and
        /// later removed with removeAction.
        /// </summary>
        private Action mReconnectionAction = null;

        private IAnnotationMgrCallbacks mCallbacks = null;

        /// <summary>
        /// Local IP reported when the socket last opened. checkNetworkAvailable compares the
        /// current IPv4 addresses with it to decide whether the connection must be rebuilt.
        /// </summary>
        private string mLocalAddress = "";

        /// <summary>
        /// True while a connection is wanted. connect sets it; disconnect and the security-key or
        /// other-device close codes clear it. scheduleReconnection does nothing while it is false.
        /// </summary>
        private bool mNeedWSRecovery = false;

        /// <summary>
        /// Holds the GUID and Description of each adapter returned by the WMI query in
        /// updatePhysicalAdapters. isPhysicalAdapter treats null as having no physical adapters.
        /// </summary>
        private List<Dictionary<string, string>> mPhysicalAdapters = null;

        private WebSocket4Net.WebSocket mWebSocket = null;

        /// <summary>
        /// The four socket handlers are built once and kept, so closeWebSocket can detach exactly
        /// the instances that wsConnect attached.
        /// </summary>
        private EventHandler mOpenVH = null;

        private EventHandler<ErrorEventArgs> mErrorVH = null;

        private EventHandler mCloseVH = null;

        private EventHandler<MessageReceivedEventArgs> mMessageReceivedVH = null;

        /// <summary>
        /// An empty host or port -1 means no proxy; createProxyEndpoint then returns null.
        /// </summary>
        private string mProxyHost = null;

        private int mProxyPort = 0;

        private int mProxyRecvBufferSize = 1024;



        //annotation
        private WhiteboardCommandType mLatestCommandToServer;

        /// <summary>
        /// Recorded when a connection is started. On open, true sends a start request and false
        /// asks for the existing page list.
        /// </summary>
        private bool mIsContentSending;

        private WinDeviceType mWinClientType;

        /// <summary>
        /// While true, draw-line replies are collected in mCachedLineDict instead of being
        /// delivered one by one. getExistingLines sets it and the cache timer tick clears it.
        /// </summary>
        private bool mIsCacheLine;

        /// <summary>
        /// Keyed by sender id and line sequence, joined by GetLineId. Each value holds the parts of
        /// that line received so far, in arrival order.
        /// </summary>
        private Dictionary<string, List<DrawLineResponseData>> mCachedLineDict = new Dictionary<string, List<DrawLineResponseData>>();

        /// <summary>
        /// Limits the caching window to three seconds after getExistingLines. Its tick delivers
        /// whatever parts are still cached.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mLineCacheTimer;

        /// <summary>
        /// Starts with no proxy (empty host, port -1), so the first wsConnect goes direct. The
        /// handler thread, reconnection delegate, adapter list and socket handlers are all created
        /// before anything can connect. The subscription to network address changes lasts until
        /// shutdown.
        /// </summary>
        public AnnotationMgr(RestAPI.RestAPI restAPI, IAnnotationMgrCallbacks callbacks, WinDeviceType winClientType)
        {
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mWinClientType = winClientType;

            mProxyHost = string.Empty;
            mProxyPort = -1;
            mProxyRecvBufferSize = 1024;

            mHandler = new Handler("AnnotationMgrThread");
            mReconnectionAction = new Action(this.wsConnect);
            updatePhysicalAdapters();
            NetworkChange.NetworkAddressChanged += this.onNetworkAddressChanged;

            // onWebSocketOpened acts only when it receives ConnectedEventArgs, because that is
            // where it reads the local address from.
            mOpenVH = ConnectedEventArgs.withLocalAddress(onWebSocketOpened);
            mErrorVH = new EventHandler<ErrorEventArgs>(onWebSocketError);
            mCloseVH = new EventHandler(onWebSocketClosed);
            mMessageReceivedVH = new EventHandler<MessageReceivedEventArgs>(onWebSocketMessageReceived);

            mLineCacheTimer = new System.Windows.Threading.DispatcherTimer();
            mLineCacheTimer.Interval = new TimeSpan(0, 0, 3);
            mLineCacheTimer.Tick += new EventHandler(mLineCacheTimer_Tick);
        }

        /// <summary>
        /// Ends the caching window. Stopping the timer first makes the tick run once per
        /// getExistingLines. Lines whose end marker never arrived are delivered part by part,
        /// unmerged, and the cache is then emptied; later draw-line replies go straight to the
        /// callback.
        /// </summary>
        private void mLineCacheTimer_Tick(object sender, EventArgs e)
        {
            mLineCacheTimer.Stop();
            // The socket thread fills the cache, so both sides hold its lock.
            lock (mCachedLineDict)
            {
                mIsCacheLine = false;
                if (mCachedLineDict.Count > 0)
                {
                    foreach (List<DrawLineResponseData> lineParts in mCachedLineDict.Values)
                    {
                        foreach (DrawLineResponseData part in lineParts)
                        {
                            mCallbacks.onAnnotationLineDrawed(part);
                        }
                    }
                }
                mCachedLineDict.Clear();
            }
        }


        /// <summary>
        /// WebConferenceAnnotation,cut off websocket connect
        /// </summary>
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info, bool isContentSending)
        {
            try
            {
                logger.Info(string.Format("onAnnotationStateChanged data: {0}", info.url));
                if (info.isStart == true)
                {
                    if (info.annotationState == AnnotationStateManaged.CONTENT_START)
                    {
                        String annotationURL = string.Format("{0}&uid={1}", info.url, GetCurrentUid());
                        if ((mUri != null) && (mUri.AbsoluteUri.Equals(annotationURL, StringComparison.InvariantCultureIgnoreCase)))
                        {
                        }
                        else
                        {
                            
                            mIsContentSending = isContentSending;
                            connect(new Uri(annotationURL));
                        }
                    }
                }
                else
                {
                    disconnect();
                    mCallbacks.onAnnotationClosed();
                    mIsContentSending = false;
                }
            }
            catch (Exception e)
            {
                logger.Error("onAnnotationStateChanged fails with " + e.Message);
            }

        }

        /// <summary>
        /// Runs on mHandler. A null host is treated as empty, which turns the proxy off. It
        /// reconnects only when host, port or buffer size differ from the stored values; for
        /// example, the same host and port with the buffer changed from 1024 to 4096 still
        /// reconnect. If no mUri is set, wsConnect does nothing.
        /// </summary>
        public void setWebProxy(string host, int port, int recvBufferSize)
        {
            mHandler.postAction(() =>
            {
                if (null == host) 
                {
                    host = string.Empty;
                }

                logger.Info("setWebProxy " + host + " " + port + " recvBuffSize " + recvBufferSize);
                if (!(host.Equals(mProxyHost) && port == mProxyPort) || 
                    !(recvBufferSize == mProxyRecvBufferSize))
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
        /// A null uri is ignored. Setting mNeedWSRecovery makes later drops reschedule connections
        /// to this uri.
        /// </summary>
        public void connect(Uri uri)
        {
            if (uri == null) return;

            logger.Info("connect to " + uri.ToString());

            mHandler.postAction(() =>
            {
                mUri = uri;
                mNeedWSRecovery = true;

                wsConnect();
            });

        }

        /// <summary>
        /// mUri and mNeedWSRecovery are cleared before wsDisconnect. As a result, the
        /// scheduleReconnection inside it schedules nothing, and any reconnection still queued
        /// finds no mUri.
        /// </summary>
        public void disconnect()
        {
            mHandler.postAction(() =>
            {
                mUri = null;
                mRetryCount = 0;
                mNeedWSRecovery = false;

                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });
        }

        /// <summary>
        /// Unsubscribes from address changes first, so no new handleNetworkAddressChanged gets
        /// posted. It then closes the socket through sendAction and shuts the handler down.
        /// mHandler is null afterwards, and every other method uses it, so none of them may be
        /// called after shutdown.
        /// </summary>
        public void shutdown()
        {
            NetworkChange.NetworkAddressChanged -= this.onNetworkAddressChanged;

            mHandler.sendAction(() =>
            {
                wsDisconnect(WSError.E_INIT, "normal stop websocket.");
            });

            mHandler.shutdown();
            mHandler = null;
        }

        //annotation
        public void startDrawing(string color, int width, List<Point> pointList)
        {
            // The first message of a stroke carries color and width on its first point;
            // continueDrawing sends the rest. If no socket exists, the message is dropped.
            mHandler.postAction(() =>
            {
                mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;
                DrawLineRequestData startData = new DrawLineRequestData(pointList, false, color, width);
                string jsonData = startData.ToJsonString();
                wsSendMessage(jsonData);
            });
        }

        /// <summary>
        /// isComplete sets the last point's width to 0, the marker that IsLineEnd looks for on
        /// incoming lines.
        /// </summary>
        public void continueDrawing(List<Point> pointList, bool isComplete)
        {
            mHandler.postAction(() =>
            {
                mLatestCommandToServer = WhiteboardCommandType.DRAW_LINE;
                DrawLineRequestData normalData = new DrawLineRequestData(pointList, isComplete);
                string jsonData = normalData.ToJsonString();
                wsSendMessage(jsonData);
            });
        }

        /// <summary>
        /// Sends only the command type. The server's CLEAR_ALL_LINES reply, not this call, triggers
        /// onAnnotationAllLinesCleared.
        /// </summary>
        public void clearAllLines()
        {
            mHandler.postAction(() =>
            {
                mLatestCommandToServer = WhiteboardCommandType.CLEAR_ALL_LINES;
                CommandTypeMetaData metadata = new CommandTypeMetaData();
                metadata.type = (int)WhiteboardCommandType.CLEAR_ALL_LINES;
                string jsonData = JsonUtil.toJson(metadata);
                wsSendMessage(jsonData);
            });
        }


        /// <summary>
        /// Called when the socket opens. The sending side asks the server to start the whiteboard;
        /// the other side asks for the page list. Both replies go to handlers that report the size
        /// and call getExistingLines. mLatestCommandToServer is set before sending so those
        /// handlers can see which request was made.
        /// </summary>
        private void openAnnotation(bool isOpenBySelf)
        {
            mHandler.postAction(() =>
            {
                if (isOpenBySelf)
                {
                    StartOrStopData startData = new StartOrStopData();
                    startData.InitializeAsStartData("wb/0", 1, "1280x720");
                    string jsonData = JsonUtil.toJson(startData);
                    mLatestCommandToServer = WhiteboardCommandType.START_STOP;
                    wsSendMessage(jsonData);
                }
                else
                {
                    CommandTypeMetaData metadata = new CommandTypeMetaData();
                    metadata.type = (int)WhiteboardCommandType.GET_PAGES;
                    string jsonData = JsonUtil.toJson(metadata);
                    mLatestCommandToServer = WhiteboardCommandType.GET_PAGES;
                    wsSendMessage(jsonData);
                }
            });
        }

        /// <summary>
        /// Turns on line caching before sending, so replies that arrive right after the request are
        /// cached. It then starts the three-second timer that ends caching.
        /// </summary>
        private void getExistingLines()
        {
            mHandler.postAction(() =>
            {
                mLatestCommandToServer = WhiteboardCommandType.GET_EXISTING_LINES;
                CommandTypeMetaData metadata = new CommandTypeMetaData();
                metadata.type = (int)WhiteboardCommandType.GET_EXISTING_LINES;
                string jsonData = JsonUtil.toJson(metadata);
                mIsCacheLine = true;
                wsSendMessage(jsonData);

                mLineCacheTimer.Start();

            });
        }

        /// <summary>
        /// Returns null, meaning no proxy, when the port is -1 or the host is empty. A host that
        /// parses as an IP address becomes an IPEndPoint; any other host is treated as a DNS name.
        /// If both constructors throw, null is returned and wsConnect connects without a proxy.
        /// </summary>
        private EndPoint createProxyEndpoint()
        {

            EndPoint ep = null;

            if (-1 == mProxyPort || mProxyHost.Length == 0)
            {
                return ep;
            }

            try
            {
                ep = new IPEndPoint(IPAddress.Parse(mProxyHost), mProxyPort);
                logger.Info("create ip ep");
            }
            catch (System.Exception ) 
            {
                try
                {
                    ep = new DnsEndPoint(mProxyHost, mProxyPort);
                    logger.Info("create dns ep");
                }
                catch (System.Exception ) 
                {
                    ep = null;
                }
            }


            return ep;
        }

        /// <summary>
        /// Used both for first connects and as the scheduled reconnection. Any previous socket is
        /// closed and detached first, so only one socket reports events. The new socket sends pings
        /// automatically at an interval of 30. A proxy endpoint, if any, is used as an HTTP CONNECT
        /// proxy tunnelling to the server host. An exception from Open is only logged here, and
        /// mState keeps its previous value.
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

            EndPoint proxyEp = createProxyEndpoint();
            if (proxyEp != null)
            {
                var httpConnectProxy = new HttpConnectProxy(proxyEp, mProxyRecvBufferSize, mUri.Host);
                mWebSocket.Proxy = httpConnectProxy;
            }

            mWebSocket.Opened += mOpenVH;
            mWebSocket.Error += mErrorVH;
            mWebSocket.Closed += mCloseVH;
            mWebSocket.MessageReceived += mMessageReceivedVH;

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
        /// Detaches the handlers before calling Close. The old socket's Closed and Error events
        /// then no longer reach this class and cannot start a second round of disconnect handling
        /// or reconnection.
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
        /// Closes the socket, then runs the same handling as a server-side close. That handling
        /// notifies the callbacks and, if recovery is still wanted, schedules a reconnection.
        /// </summary>
        private void wsDisconnect(WSError code, string reason)
        {
            logger.Info("wsDisconnect " + mWebSocket);
            closeWebSocket();
            handleWSDisconnected(code, reason);
        }

        private void wsSendMessage(string jsonMessage)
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
            string userId = string.Empty;
            if(mWinClientType == WinDeviceType.PC_CLIENT)
            {
                userId = string.Format("{0}@DESK", mRestAPI.loginData.userProfile.id);
            }
            else if(mWinClientType == WinDeviceType.BRUCE)
            {
                userId = mRestAPI.getProvision().uri;
            }else
            {
                userId = mRestAPI.getProvision().uri;
            }
            return userId;
        }

        /// <summary>
        /// Shared handling for every kind of disconnect: local close, server close, socket error or
        /// network loss. The security-key and other-device codes turn recovery off, so no
        /// reconnection is scheduled for them. Otherwise the retry count advances: the first drop
        /// after a successful open schedules wsConnect after getTimeOfDelay(1), which is 5000. The
        /// callbacks always learn that the connection is down.
        /// </summary>
        private void handleWSDisconnected(WSError code, string reason)
        {
            logger.Info("onDisconnect, code =" + code + "message = " + reason);
            
            mState = WSState.WSDisconnected;

            mLastDisconnectCode = code;
            mLastDisconnectMessage = reason;

            switch (code)
            {
                case WSError.E_INVALIDATE_SECURITY_KEY:
                case WSError.E_LOGIN_FROM_OTHER_DEVICE:
                    {
                        mNeedWSRecovery = false;
                    }
                    break;

                default:
                    break;
            }

            scheduleReconnection(false);

            mCallbacks.onAnnotationServerConnChanged(new WSConnectionStatus(false, code, string.Empty));
        }

        /// <summary>
        /// Runs on a socket event thread, so the field updates are posted to mHandler. Resetting
        /// mRetryCount makes the next drop start again at a short delay. openAnnotation uses
        /// mIsContentSending as read on this thread.
        /// </summary>
        private void onWebSocketOpened(object sender, EventArgs args)
        {

            if (EventArgs.Empty != args && args is ConnectedEventArgs)
            {
                ConnectedEventArgs eventArgs = (ConnectedEventArgs)args;

                string localIP = eventArgs.LocalAddress;

                logger.Info("WS connected with ip " + localIP);

                mHandler.postAction(() =>
                {
                    mLocalAddress = localIP;
                    mRetryCount = 0;
                    mHandler.removeAction(this.wsConnect);

                    mState = WSState.WSConnected;

                });

                openAnnotation(mIsContentSending);

            }

        }

        /// <summary>
        /// Maps close codes: 4003 becomes E_INVALIDATE_SECURITY_KEY and 4001 becomes
        /// E_LOGIN_FROM_OTHER_DEVICE, both of which stop reconnection. 1002 clears mUri, so
        /// scheduled reconnections do nothing. Any other code, or any other argument type, keeps
        /// E_UNKOWN. Because closeWebSocket detaches the handlers before closing, this runs only
        /// for closes it did not start.
        /// </summary>
        private void onWebSocketClosed(object sender, EventArgs args)
        {
            WSError wscode = WSError.E_UNKOWN;
            string reason = "unknown";
            if (EventArgs.Empty != args && args is ClosedEventArgs)
            {
                ClosedEventArgs eventArgs = (ClosedEventArgs)args;
                reason = eventArgs.Reason;

                logger.Info("onWebSocketClosed  code " + eventArgs.Code + " reason " + reason);


                if (eventArgs.Code == 4003)
                {
                    logger.Info("WS INVALID SEC KEY received!");
                    wscode = WSError.E_INVALIDATE_SECURITY_KEY;
                }
                else if (eventArgs.Code == 4001)
                {
                    logger.Info("LOGIN FROM OTHER DEVICE received!");
                    wscode = WSError.E_LOGIN_FROM_OTHER_DEVICE;
                }
                else if (eventArgs.Code == 1002)
                {
                    logger.Info("code is 1002, set mUri=null.");
                    // Cleared on the handler thread, before the disconnect is handled, so that a
                    // later wsConnect has no target.
                    mHandler.postAction(() => { mUri = null; });
                }

            }

            // run in mHandler thread
            mHandler.postAction(() => 
            {
                handleWSDisconnected(wscode, reason);
            }); 
        }

        /// <summary>
        /// Every socket error is reported as E_UNKOWN, so recovery stays on and a reconnection is
        /// scheduled. The socket is not closed here; the next wsConnect closes it.
        /// </summary>
        private void onWebSocketError(object sender, ErrorEventArgs args)
        {

            logger.Error("onWebSocketError with exception ", args.Exception);

            mHandler.postAction(() =>
            {
                handleWSDisconnected(WSError.E_UNKOWN, "Websocket exception");
            });


        }

        /// <summary>
        /// Runs on a socket event thread and dispatches on the command type parsed from the JSON.
        /// DRAW_LINE is handled under the cache lock because the timer tick reads and clears the
        /// same dictionary. Other types are ignored, and parse or callback exceptions are logged so
        /// they do not propagate out of the socket's event.
        /// </summary>
        private void onWebSocketMessageReceived(object sender, MessageReceivedEventArgs args)
        {
            try
            {
                logger.Info("onWebSocketMessageReceived: " + args.Message);
                if (!string.IsNullOrEmpty(args.Message))
                {
                    WhiteboardCommandType commandType = WhiteboardJsonDataHelper.ParseCommandType(args.Message);
                    switch (commandType)
                    {
                        case WhiteboardCommandType.START_STOP:
                            processForStartStopResponse(args.Message);
                            break;
                        case WhiteboardCommandType.DRAW_LINE:
                            lock (mCachedLineDict)
                            {
                                processForDrawLineResponse(args.Message);
                            }
                            break;
                        case WhiteboardCommandType.CLEAR_ALL_LINES:
                            processForClearAllLinesResponse(args.Message);
                            break;
                        case WhiteboardCommandType.PAGE_LIST:
                            processForPageListResponse(args.Message);
                            break;

                        default: break;

                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e.Message, e);
            }

        }

        /// <summary>
        /// A start reply that carries a url reports the canvas size and requests the existing
        /// lines. The mLatestCommandToServer check skips this while GET_EXISTING_LINES was the last
        /// request sent, so a repeated reply does not restart the caching window.
        /// </summary>
        private void processForStartStopResponse(string jsonStr)
        {
            StartOrStopData data = WhiteboardJsonDataHelper.ConverterToStartOrStopData(jsonStr);

            if (data != null)
            {
                if (data.url != null)
                {
                    if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                    {
                        int width, height;
                        data.GetSize(out width, out height);
                        mCallbacks.onAnnotationOpened(width, height);
                        getExistingLines();
                    }
                }
            }
        }

        /// <summary>
        /// For example, uid "a" and seq 3 give "a&amp;seq=3". All parts of one line share this key.
        /// </summary>
        private string GetLineId(string uid, int lineSeq)
        {
            return string.Format("{0}&seq={1}", uid, lineSeq);
        }

        /// <summary>
        /// Called with mCachedLineDict locked. While caching, each part is appended under its line
        /// key. When a part's last point has width 0, all parts are merged into one line: type, id,
        /// seq and color come from the first part, and points are concatenated in arrival order.
        /// The merged line is delivered once and then removed. For example, parts of 3 and 2
        /// points, the second ending in w=0, give one 5-point line. Outside the caching window,
        /// each reply is delivered as received.
        /// </summary>
        private void processForDrawLineResponse(string jsonStr)
        {

            if (mIsCacheLine)
            {

                object data = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));
                if (data != null)
                {
                    DrawLineResponseData lineData = data as DrawLineResponseData;

                    string lineID = GetLineId(lineData.id, lineData.seq);

                    if ((mCachedLineDict.Keys).Contains(lineID))
                    {
                        mCachedLineDict[lineID].Add(lineData);

                    }
                    else
                    {
                        List<DrawLineResponseData> newCachedPartOfLine = new List<DrawLineResponseData>();
                        newCachedPartOfLine.Add(lineData);
                        mCachedLineDict.Add(lineID, newCachedPartOfLine);
                    }

                    if (lineData.IsLineEnd())
                    {
                        List<DrawLineResponseData> partsOfLine = mCachedLineDict[lineID];
                        if (partsOfLine.Count > 0)
                        {
                            DrawLineResponseData combineLineData = new DrawLineResponseData();
                            combineLineData.type = partsOfLine[0].type;
                            combineLineData.id = partsOfLine[0].id;
                            combineLineData.seq = partsOfLine[0].seq;
                            combineLineData.c = partsOfLine[0].c;
                            List<WhiteboardPoint> combindpoints = new List<WhiteboardPoint>();
                            foreach (DrawLineResponseData part in partsOfLine)
                            {
                                combindpoints.AddRange(part.p);
                            }

                            combineLineData.p = combindpoints.ToArray();
                            mCallbacks.onAnnotationLineDrawed(combineLineData);

                            mCachedLineDict.Remove(lineID);
                        }



                    }
                }
            }else 
            {
                object data = JsonUtil.toObject(jsonStr, typeof(DrawLineResponseData));
                if (data != null)
                {
                    DrawLineResponseData lineData = data as DrawLineResponseData;
                    mCallbacks.onAnnotationLineDrawed(lineData);
                }
            }

        }

        /// <summary>
        /// The reply body is not read; any CLEAR_ALL_LINES message clears all lines locally.
        /// </summary>
        private void processForClearAllLinesResponse(string jsonStr)
        {
            mCallbacks.onAnnotationAllLinesCleared();
        }

        /// <summary>
        /// Follows the same flow as a start reply: it reports the page size and requests the
        /// existing lines, unless that was the last request sent. A null deserialization result is
        /// ignored.
        /// </summary>
        private void processForPageListResponse(string jsonStr)
        {
            object data = JsonUtil.toObject(jsonStr, typeof(PageListData));
            if (data != null)
            {
                PageListData pagesData = data as PageListData;
                if (mLatestCommandToServer != WhiteboardCommandType.GET_EXISTING_LINES)
                {
                    int width, height;
                    pagesData.GetSize(out width, out height);
                    mCallbacks.onAnnotationOpened(width, height);
                    getExistingLines();
                }
            }

        }

        /// <summary>
        /// NetworkChange raises this event outside mHandler, so the work is posted to mHandler.
        /// </summary>
        private void onNetworkAddressChanged(object sender, EventArgs e)
        {
            mHandler.postAction(handleNetworkAddressChanged);
        }

        /// <summary>
        /// Refreshes the adapter list first, so the physical check sees newly added adapters. The
        /// socket is closed with E_NO_NEWTWORK if no physical IPv4 address exists or the address it
        /// opened with is gone; that handling reschedules only when the network is available. If
        /// the old address is still present and the socket is down, a reconnection is scheduled at
        /// the shortest delay.
        /// </summary>
        private void handleNetworkAddressChanged()
        {
            updatePhysicalAdapters();

            bool needReconnect = true;
            bool available = false;
            // ckeck available address
            this.checkNetworkAvailable(out available, out needReconnect);

            if (!available | needReconnect)
            {
                logger.Info("handleNetworkAddressChangedCallback: Network changed, reconnect websocket");
                this.wsDisconnect(WSError.E_NO_NEWTWORK, "network disconnected.");
            }
            else if (available)
            {
                if (this.mState == WSState.WSDisconnected)
                {
                    this.scheduleReconnection(true);
                }
            }
        }

        /// <summary>
        /// Removes the pending reconnection before posting a new one. connectNow resets the count
        /// to 0, which gives a 1000 delay; otherwise the count grows by one per call. Nothing is
        /// scheduled unless the network is available and recovery is wanted.
        /// </summary>
        private void scheduleReconnection(bool connectNow)
        {
            bool available = false;
            bool needReconnect = true;
            // ckeck available address
            this.checkNetworkAvailable(out available, out needReconnect);

            if (available && mNeedWSRecovery)
            {
                // remove current schedule
                this.mHandler.removeAction(this.mReconnectionAction);

                if (connectNow)
                {
                    this.mRetryCount = 0;
                }else
                {
                    this.mRetryCount++;
                }

                long delay = this.getTimeOfDelay(this.mRetryCount);
                logger.Info("delay " + delay + "s to retry connect websocket");

                this.mHandler.postActionDelay(this.mReconnectionAction, delay);
            }

        }

        /// <summary>
        /// Returns milliseconds. Counts 0 to 4 give 1000, 5000, 10000, 20000 and 20000. Negative
        /// counts use index 0, and counts above 4 stay at 20000.
        /// </summary>
        private long getTimeOfDelay(int retryCount)
        {
            int[] delayArray = {1,5,10,20,20};
            if(retryCount < 0)
                retryCount = 0;

            if(retryCount > 4)
                return 20*1000;

            return delayArray[retryCount]*1000;
        }

        /// <summary>
        /// Considers only interfaces that are up and are neither loopback nor tunnel, and only
        /// their IPv4 addresses. available becomes true when such an address is on an adapter found
        /// by updatePhysicalAdapters. needReconnect becomes false when any such address, physical
        /// or not, equals mLocalAddress. With no matching interfaces the defaults remain: not
        /// available, and reconnect needed.
        /// </summary>
        private void checkNetworkAvailable(out bool available, out bool needReconnect)
        {
            needReconnect = true;
            available = false;

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if ((ni.OperationalStatus == OperationalStatus.Up && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    && ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    var isPhysical = isPhysicalAdapter(ni.Id);
                    foreach (var info in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (info.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            if (isPhysical)
                            {
                                available = true;
                            }

                            string address = info.Address.ToString();
                            if (address == this.mLocalAddress)
                            {
                                needReconnect = false;
                            }

                            logger.Info("NetworkChanged: available address:" + info.Address);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the interface Id against each stored GUID with exact, case-sensitive string
        /// equality.
        /// </summary>
        private bool isPhysicalAdapter(string id)
        {
            if (null == mPhysicalAdapters) return false;
            foreach (var adapter in mPhysicalAdapters)
            {
                if (adapter["GUID"] == id) return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the list before querying, so a failed WMI query leaves it empty. In that case
        /// no interface counts as physical and checkNetworkAvailable reports no network. The query
        /// drops adapters by manufacturer and by a PNPDeviceID pattern, and keeps only GUID and
        /// Description.
        /// </summary>
        private void updatePhysicalAdapters()
        {
            mPhysicalAdapters = new List<Dictionary<string, string>>();
            try
            {
                SelectQuery query =
                    new SelectQuery(
                        @"SELECT * 
                                     FROM   Win32_NetworkAdapter 
                                     WHERE  Manufacturer != 'Microsoft' 
                                            AND NOT PNPDeviceID LIKE 'ROOT\\%'");
                using (var searcher = new ManagementObjectSearcher(query))
                using (var adapters = searcher.Get())
                {
                    foreach (var adapter in adapters)
                    {
                        Dictionary<string, string> adapterInfo = new Dictionary<string, string>();
                        adapterInfo["GUID"] = adapter["GUID"] as string;
                        adapterInfo["Description"] = adapter["Description"] as string;
                        mPhysicalAdapters.Add(adapterInfo);
                        adapter.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("failed to query Win32_NetworkAdapter" + ex.StackTrace);
            }
        }

    }
}
