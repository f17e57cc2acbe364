/*
 * Tests the push channel. PushDevice signs an account in, adds LogUploader and AccessMgr, and
 * connects AccessMgr to the push URI that RestAPI reports. The fixture's /stub/push endpoints let
 * a test read the server's side (registrations, acks, ackedFloor, connected), send a notification,
 * or drop the connection. Recorder sits behind every callback interface and appends each call
 * under a lock, so a test thread can wait for a call by name, predicate and sequence number.
 * CloudHttp wraps WebClient for the stub endpoints, and Wait.Until polls server state that changes
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Newtonsoft.Json.Linq;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// The push channel: AccessMgr (with its NotificationMgr) joined to RestAPI, LogUploader and
    /// DatabaseMgr as NemoServiceImpl joins them, signed in to the cloud stand-in.
    /// </summary>
    [Collection("CloudServer")]
    public class PushChannelTests
    {
        private readonly CloudServerFixture mCloud;

        public PushChannelTests(CloudServerFixture cloud)
        {
            mCloud = cloud;
        }

        [Fact]
        public void ConnectsRegistersAndReportsConnected()
        {
            using (var device = new PushDevice(mCloud, SignedInClient.NewAccount(mCloud)))
            {
                device.Access.connect(device.Rest.getPushServerUri());

                Recorder.Call connected = device.Events.WaitFor("onAccessServerConnChanged", a => PushDevice.Status(a).IsConnected);
                Assert.Equal("127.0.0.1", PushDevice.Status(connected.Args).LocalIP);
                // The server counts the registration after the connection is up, so the count is
                // polled and not read once.
                Assert.True(Wait.Until(() => (int)device.PushState()["registrations"] == 1));
            }
        }

        [Fact]
        public void NotificationsReachTheirCallbacksAndAreAcked()
        {
            using (var device = new PushDevice(mCloud, SignedInClient.NewAccount(mCloud)))
            {
                device.ConnectAndRegister();
                device.Notify(new JObject
                {
                    ["subtype"] = "DEVICE_CONFIG_CHANGED",
                    ["content"] = new JObject { ["deviceId"] = "7", ["config"] = new JObject { ["autoAnswer"] = "1", ["enableWhiteboard"] = false } },
                });
                // The config is delivered with the same field values as the notification's
                // content: autoAnswer "1" and enableWhiteboard false.
                var configs = (DeviceConfigs)device.Events.WaitFor("onAccessServerDeviceConfigChangedNotify").Args[0];
                Assert.Equal("1", configs.config.autoAnswer);
                Assert.False(configs.config.enableWhiteboard);
                Assert.True(Wait.Until(() => (int)device.PushState()["acks"] == 1));

                // Notify returns the floor the server gave this notification. The test then
                // expects that value both in the next ACK and in the client database.
                long floor = device.Notify(new JObject { ["subtype"] = "HAND_DOWN" });
                device.Events.WaitFor("onAccessServerHandDownNotify");
                // The floor is kept in the database, and each ACK carries it to the server.
                Assert.True(Wait.Until(() => (int)device.PushState()["acks"] == 2));
                Assert.Equal(floor, (long)device.PushState()["ackedFloor"]);
                Assert.Equal(floor, device.Db.getNotificationFloor());
            }
        }

        [Fact]
        public void LoginElsewhereKicksOutWithoutReconnect()
        {
            string phone = SignedInClient.NewAccount(mCloud);
            using (var first = new PushDevice(mCloud, phone))
            using (var second = new PushDevice(mCloud, phone))
            {
                first.ConnectAndRegister();
                // Both devices sign in with the same phone, so the second registration makes the
                // server send the first one the login-elsewhere error.
                second.ConnectAndRegister();

                Recorder.Call kicked = first.Events.WaitFor("onAccessServerConnChanged",
                    a => PushDevice.Status(a).ErrorCode == WSError.E_LOGIN_FROM_OTHER_DEVICE);
                // A retry would come 5 s later and take the channel back from the second device.
                Thread.Sleep(6000);
                // Searching only after kicked.Seq ignores the first device's connection from
                // before the kick. Null means it never reconnected.
                Assert.Null(first.Events.Find("onAccessServerConnChanged", a => PushDevice.Status(a).IsConnected, kicked.Seq));
                Assert.True((bool)second.PushState()["connected"]);
            }
        }

        [Fact]
        public void DroppedConnectionReconnects()
        {
            using (var device = new PushDevice(mCloud, SignedInClient.NewAccount(mCloud)))
            {
                device.ConnectAndRegister();
                // The stub closes the server side of this user's connection, and the client is not
                // told why.
                CloudHttp.Post(mCloud, "/stub/push/" + device.UserId + "/drop");

                Recorder.Call dropped = device.Events.WaitFor("onAccessServerConnChanged", a => !PushDevice.Status(a).IsConnected);
                // The reconnect is searched only after the drop and may take up to 30 s. A second
                // registration then shows that the client registered again.
                device.Events.WaitFor("onAccessServerConnChanged", a => PushDevice.Status(a).IsConnected, dropped.Seq, 30000);
                Assert.True(Wait.Until(() => (int)device.PushState()["registrations"] == 2));
            }
        }
    }

    /// <summary>
    /// One client signed in to the cloud stand-in: DatabaseMgr and RestAPI created and joined as
    /// NemoServiceImpl does, reporting to one Recorder.
    /// </summary>
    internal class SignedInClient : IDisposable
    {
        /// <summary>
        /// Every module of this client reports to this one Recorder, so tests can wait on any of
        /// their callbacks in one place.
        /// </summary>
        public readonly Recorder Events = new Recorder();
        public readonly CloudServerFixture Cloud;
        public readonly string Dir;
        public readonly DatabaseMgr Db;
        public readonly RestAPI Rest;

        public SignedInClient(CloudServerFixture cloud, string phone)
        {
            Cloud = cloud;
            // Each client has its own temporary directory for its database and logs; Dispose
            // deletes it.
            Dir = Path.Combine(Path.GetTempPath(), "vellalix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Db = new DatabaseMgr(Events.As<IDatabaseMgrCallbacks>(), Dir);
            Rest = new RestAPI(Events.As<IRestAPICallBacks>(), Db, WinDeviceType.PC_CLIENT);
            Rest.setServerAddress(cloud.BaseUrl);
            Rest.Login(phone, "secret1");
            // The constructor returns only after the server config callback has been recorded, so
            // the login reply (UserId, push URI) is in place before the tests use it.
            Events.WaitFor("onRestServerConfigChanged");
        }

        public long UserId
        {
            // This is valid only after a successful login; otherwise loginData is not set.
            get { return Rest.loginData.userProfile.id; }
        }

        /// <summary>Registers a fresh account (password "secret1") and returns its phone.</summary>
        public static string NewAccount(CloudServerFixture cloud)
        {
            // The counter is shared across the process and incremented atomically. For example, a
            // start of 4321000 gives "+86-1374321001", and the next phone is "...4321002".
            string phone = "+86-137" + Interlocked.Increment(ref sPhone);
            CloudHttp.Post(cloud, "/api/rest/v3/en/verificationCode?action=register", new JObject { ["phone"] = phone }.ToString());
            // The fixture prints the code on an output line; the code is the last space-separated
            // word of that line.
            string line = cloud.WaitForOutput(l => l.Contains("verification code for " + phone + " "));
            var register = new JObject
            {
                ["user"] = new JObject { ["cellPhone"] = phone, ["displayName"] = phone },
                ["verificationCode"] = line.Substring(line.LastIndexOf(' ') + 1),
                ["password"] = "secret1",
            };
            CloudHttp.Post(cloud, "/api/rest/v3/en/register", register.ToString());
            return phone;
        }

        /// <summary>
        /// Random().Next(1000, 9000) gives 1000 to 8999, so the counter starts between 1000000 and
        /// 8999000. This keeps runs apart.
        /// </summary>
        private static int sPhone = new Random().Next(1000, 9000) * 1000;

        public virtual void Dispose()
        {
            Db.shutdown();
            // An IOException from the delete is swallowed, so disposal never fails a test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }

    /// <summary>A signed-in client with its LogUploader and AccessMgr, joined as NemoServiceImpl does.</summary>
    internal class PushDevice : SignedInClient
    {
        public readonly LogUploader Log;
        public readonly AccessMgr Access;

        public PushDevice(CloudServerFixture cloud, string phone) : base(cloud, phone)
        {
            Log = new LogUploader(Rest, Events.As<ILogUploaderCallbacks>(), Dir, WinDeviceType.PC_CLIENT);
            Access = new AccessMgr(Rest, Log, Db, Events.As<IAccessMgrCallbacks>(), WinDeviceType.PC_CLIENT);
            // This must run before any connect call, because the adapter list decides whether
            // AccessMgr reconnects.
            TreatAdaptersAsPhysical(Access);
        }

        /// <summary>
        /// The managers reconnect only while WMI lists a physical adapter; Mono's WMI lists none, so
        /// the adapters that are up here stand in for its answer.
        /// </summary>
        public static void TreatAdaptersAsPhysical(object manager)
        {
            // Adapters that are up and not loopback become GUID and Description dictionaries, the
            // shape the manager's field holds.
            var adapters = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new Dictionary<string, string> { ["GUID"] = n.Id, ["Description"] = n.Description })
                .ToList();
            // The private field is found by name. If it is absent, GetField returns null and this
            // line throws.
            manager.GetType().GetField("mPhysicalAdapters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, adapters);
        }

        public static WSConnectionStatus Status(object[] args)
        {
            return (WSConnectionStatus)args[0];
        }

        public void ConnectAndRegister()
        {
            // The count is read before connecting, so the wait below needs a new registration; a
            // repeated ConnectAndRegister works the same way.
            int registrations = (int)PushState()["registrations"];
            Access.connect(Rest.getPushServerUri());
            Events.WaitFor("onAccessServerConnChanged", a => Status(a).IsConnected);
            Assert.True(Wait.Until(() => (int)PushState()["registrations"] > registrations));
        }

        public JObject PushState()
        {
            return JObject.Parse(CloudHttp.Get(Cloud, "/stub/push/" + UserId));
        }

        public long Notify(JObject notification)
        {
            return (long)JObject.Parse(CloudHttp.Post(Cloud, "/stub/push/" + UserId + "/notify", notification.ToString()))["floor"];
        }

        /// <summary>
        /// AccessMgr is shut down before the base class shuts down the database it was given.
        /// </summary>
        public override void Dispose()
        {
            Access.shutdown();
            base.Dispose();
        }
    }

    /// <summary>
    /// Stands behind every callback interface the modules are given: each call is recorded with its
    /// arguments, and value-returning members answer their default.
    /// </summary>
    internal class Recorder : RealProxy, IRemotingTypeInfo
    {
        public class Call
        {
            public int Seq;
            public string Name;
            public object[] Args;
        }

        private readonly List<Call> mCalls = new List<Call>();

        /// <summary>
        /// The proxied type is only a base. CanCastTo accepts any interface, so one transparent
        /// proxy can be cast to every callback interface through As&lt;T&gt;.
        /// </summary>
        public Recorder() : base(typeof(IDisposable))
        {
        }

        /// <summary>
        /// This is required by IRemotingTypeInfo; nothing here reads it.
        /// </summary>
        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o)
        {
            return fromType.IsInterface;
        }

        public T As<T>()
        {
            return (T)GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            lock (mCalls)
            {
                // Seq equals the list index, so sequence numbers start at 0 and never repeat.
                // PulseAll wakes every thread blocked in WaitFor so it can search again.
                mCalls.Add(new Call { Seq = mCalls.Count, Name = call.MethodName, Args = call.Args });
                Monitor.PulseAll(mCalls);
            }
            Type returns = ((MethodInfo)call.MethodBase).ReturnType;
            // Value-returning members answer their default: bool gives false and int gives 0. Void
            // and reference types give null, and no out arguments are returned.
            object result = returns.IsValueType && returns != typeof(void) ? Activator.CreateInstance(returns) : null;
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }

        public Call Find(string name, Func<object[], bool> match = null, int afterSeq = -1)
        {
            lock (mCalls)
            {
                // Unlike WaitFor, this does not block; it returns the first match after afterSeq,
                // or null. The default of -1 searches from the start.
                return mCalls.FirstOrDefault(c => c.Seq > afterSeq && c.Name == name && (match == null || match(c.Args)));
            }
        }

        /// <summary>
        /// Holds, per callback name, the Seq of the last call Next handed out.
        /// </summary>
        private readonly Dictionary<string, int> mTaken = new Dictionary<string, int>();

        /// <summary>The arguments of the next call of that name after the one Next gave before, waiting for it.</summary>
        public object[] Next(string name, int timeoutMs = 15000)
        {
            int after;
            // For example, if the previous Next for a name returned Seq 3, this call waits for a
            // match with Seq above 3. That consumes repeated callbacks in order.
            Call call = WaitFor(name, null, mTaken.TryGetValue(name, out after) ? after : -1, timeoutMs);
            mTaken[name] = call.Seq;
            return call.Args;
        }

        public Call WaitFor(string name, Func<object[], bool> match = null, int afterSeq = -1, int timeoutMs = 10000)
        {
            // The deadline is fixed once, so repeated wake-ups do not extend the total wait.
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (mCalls)
            {
                while (true)
                {
                    Call found = mCalls.FirstOrDefault(c => c.Seq > afterSeq && c.Name == name && (match == null || match(c.Args)));
                    if (found != null)
                        return found;
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        throw new TimeoutException("no " + name + " within " + timeoutMs + " ms; got " + string.Join(", ", mCalls.Select(c => c.Name)));
                    // Monitor.Wait releases the lock until a pulse or the remaining time runs out,
                    // then the loop searches again.
                    Monitor.Wait(mCalls, left);
                }
            }
        }
    }

    internal static class CloudHttp
    {
        public static string Get(CloudServerFixture cloud, string path)
        {
            using (var web = new WebClient())
                return web.DownloadString(cloud.BaseUrl + path);
        }

        public static string Post(CloudServerFixture cloud, string path, string body = "")
        {
            using (var web = new WebClient())
            {
                // Every POST is sent as JSON; when no body is given, an empty string is sent.
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return web.UploadString(cloud.BaseUrl + path, body);
            }
        }
    }

    internal static class Wait
    {
        public static bool Until(Func<bool> condition, int timeoutMs = 10000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            // Returns true as soon as the condition holds. Otherwise it checks again every 50 ms
            // and returns false once the deadline has passed.
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }
}
