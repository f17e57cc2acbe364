/*
 * Drives two WhiteboardMgr or AnnotationMgr instances, each owned by its own signed-in account,
 * against one board on the cloud server fixture. It checks that lines drawn by one member reach
 * the other member's callbacks, and that clearing empties the server's copy of the board. Each
 * board URL is the fixture's address with the ws scheme and a fresh GUID, so no two tests share a
 * board. Managers are built through OnDispatcherThread so their timers have a Dispatcher to run
 * on, but the tests call them from the test thread. Results come from each client's Recorder, or
 * from the fixture's /stub/board endpoint through LinesKept.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using VellaLix.Module.WebSocket;
using VellaLix.Service.Types;
using WinXYSDK;
using Xunit;

namespace VellaLix.Tests
{
    /// <summary>
    /// Whiteboard and annotation: two members' managers, created as NemoServiceImpl creates them
    /// (on a thread that runs a Dispatcher loop, as the client's UI thread does), on one board of
    /// the cloud stand-in.
    /// </summary>
    [Collection("CloudServer")]
    public class DrawingTests
    {
        private readonly CloudServerFixture mCloud;

        public DrawingTests(CloudServerFixture cloud)
        {
            mCloud = cloud;
        }

        [Fact]
        public void WhiteboardLinesReachTheOtherMemberAndClearEmptiesTheBoard()
        {
            // The GUID in "N" form has no dashes and follows the only '=' in the URL, which is how
            // LinesKept recovers the board id.
            string url = mCloud.BaseUrl.Replace("http://", "ws://") + "/whiteboard?board=" + Guid.NewGuid().ToString("N");
            using (var host = new SignedInClient(mCloud, SignedInClient.NewAccount(mCloud)))
            using (var guest = new SignedInClient(mCloud, SignedInClient.NewAccount(mCloud)))
            {
                var hostBoard = OnDispatcherThread(() => new WhiteboardMgr(host.Rest, host.Events.As<IWhiteboardMgrCallbacks>(), WinDeviceType.PC_CLIENT));
                var guestBoard = OnDispatcherThread(() => new WhiteboardMgr(guest.Rest, guest.Events.As<IWhiteboardMgrCallbacks>(), WinDeviceType.PC_CLIENT));
                // Both members get the same start message; only the bool passed beside it differs
                // between host and guest.
                string start = new JObject { ["action"] = "start", ["url"] = url }.ToString();

                // The host must see onWhiteboardOpened before drawing, or the lines could be sent
                // before the board is open.
                hostBoard.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = start }, true);
                host.Events.WaitFor("onWhiteboardOpened");
                hostBoard.startDrawing("#FF0000", 4, Points(10, 20));
                hostBoard.continueDrawing(Points(30, 40), true);
                // Lines reach the server asynchronously, so the count is polled. The start segment
                // and the continuation are each kept as one line, which gives 2.
                Assert.True(Wait.Until(() => LinesKept("whiteboard", url) == 2));

                // A member joining later gets the lines drawn before, then new ones as they come.
                guestBoard.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = start }, false);
                // The guest joins after the drawing, so its first line callback is the replay of
                // the host's earlier line. Its id is the host's user id plus "@DESK", and its
                // points merge both calls: x = 10, 20, 30, 40.
                var existing = (DrawLineResponseData)guest.Events.WaitFor("onWhiteboardLineDrawed").Args[0];
                Assert.Equal(host.UserId + "@DESK", existing.id);
                Assert.Equal(new[] { 10, 20, 30, 40 }, new[] { existing.p[0].x, existing.p[1].x, existing.p[2].x, existing.p[3].x });
                hostBoard.startDrawing("#00FF00", 2, Points(50, 60));
                hostBoard.continueDrawing(Points(70), true);
                // The replayed line is skipped by its seq, and the wait ends at the segment that
                // closes the new line. Its last point comes from Points(70), so x is 70.
                var live = (DrawLineResponseData)guest.Events.WaitFor("onWhiteboardLineDrawed", a => Line(a).seq != existing.seq && Line(a).IsLineEnd()).Args[0];
                Assert.Equal(70, live.p[live.p.Length - 1].x);

                hostBoard.clearAllLines();
                guest.Events.WaitFor("onWhiteboardAllLinesCleared");
                // The server count is read only after the guest has seen the clear, so the clear
                // has already passed through the server.
                Assert.Equal(0, LinesKept("whiteboard", url));
                // Shutdown comes before the using blocks dispose the clients whose RestAPI the
                // managers use.
                hostBoard.shutdown();
                guestBoard.shutdown();
            }
        }

        [Fact]
        public void AnnotationLinesReachTheOtherMemberAndClearEmptiesTheBoard()
        {
            string url = mCloud.BaseUrl.Replace("http://", "ws://") + "/annotation?board=" + Guid.NewGuid().ToString("N");
            using (var sender = new SignedInClient(mCloud, SignedInClient.NewAccount(mCloud)))
            using (var viewer = new SignedInClient(mCloud, SignedInClient.NewAccount(mCloud)))
            {
                var senderBoard = OnDispatcherThread(() => new AnnotationMgr(sender.Rest, sender.Events.As<IAnnotationMgrCallbacks>(), WinDeviceType.PC_CLIENT));
                var viewerBoard = OnDispatcherThread(() => new AnnotationMgr(viewer.Rest, viewer.Events.As<IAnnotationMgrCallbacks>(), WinDeviceType.PC_CLIENT));
                // Unlike the whiteboard's JSON message, the annotation start state carries the URL
                // as a field.
                var start = new AnnotationStateInfoManaged { url = url, isStart = true, annotationState = AnnotationStateManaged.CONTENT_START };

                senderBoard.onAnnotationStateChanged(start, true);
                sender.Events.WaitFor("onAnnotationOpened");
                // Both members open the board before any drawing, so here the viewer sees only
                // live lines and no replay.
                viewerBoard.onAnnotationStateChanged(start, false);
                viewer.Events.WaitFor("onAnnotationOpened");

                senderBoard.startDrawing("#0000FF", 3, Points(1, 2));
                senderBoard.continueDrawing(Points(3), true);
                // Only the segment that ends the line is awaited. Its last point is from
                // Points(3), so x is 3.
                var line = (DrawLineResponseData)viewer.Events.WaitFor("onAnnotationLineDrawed", a => Line(a).IsLineEnd()).Args[0];
                Assert.Equal(sender.UserId + "@DESK", line.id);
                Assert.Equal(3, line.p[line.p.Length - 1].x);

                senderBoard.clearAllLines();
                viewer.Events.WaitFor("onAnnotationAllLinesCleared");
                Assert.Equal(0, LinesKept("annotation", url));
                senderBoard.shutdown();
                viewerBoard.shutdown();
            }
        }

        /// <summary>Line segments the stand-in keeps for the board's current page.</summary>
        private int LinesKept(string kind, string url)
        {
            // Rebuilds the stub path from the URL. For example, "...?board=abc" with kind
            // "whiteboard" gives "/stub/board/whiteboard/abc", and the "lines" count is read from
            // the JSON reply.
            return (int)JObject.Parse(CloudHttp.Get(mCloud, "/stub/board/" + kind + "/" + url.Substring(url.IndexOf('=') + 1)))["lines"];
        }

        private static DrawLineResponseData Line(object[] args)
        {
            return (DrawLineResponseData)args[0];
        }

        /// <summary>
        /// Each x becomes the point (x, x + 1), so Points(10, 20) is (10,11) and (20,21); the tests
        /// check only the x values.
        /// </summary>
        private static List<Point> Points(params int[] xs)
        {
            var points = new List<Point>();
            foreach (int x in xs)
                points.Add(new Point(x, x + 1));
            return points;
        }

        /// <summary>Creates the manager on a new thread that then runs a Dispatcher loop, so its timers tick.</summary>
        private static T OnDispatcherThread<T>(Func<T> create)
        {
            // The thread writes created before ready.Set, and the caller reads it only after the
            // wait returns.
            T created = default(T);
            var ready = new ManualResetEventSlim();
            // Because create runs on this thread, the manager's Dispatcher-bound parts belong to
            // the thread that then runs Dispatcher.Run. That call blocks for as long as the thread
            // lives.
            var thread = new Thread(() =>
            {
                created = create();
                ready.Set();
                Dispatcher.Run();
            });
            // A background thread keeps the endless Dispatcher loop from holding the test process
            // open.
            thread.IsBackground = true;
            thread.Start();
            // If create does not return within 10 s, the test fails here.
            Assert.True(ready.Wait(10000));
            return created;
        }
    }
}
