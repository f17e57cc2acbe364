// Stands in for the cloud service's whiteboard and annotation servers: the websockets that
// WhiteboardMgr and AnnotationMgr open at the URL the call side hands out, plus "&uid=<member>".
// Here that URL is ws://<host>/whiteboard?board=<id> or ws://<host>/annotation?board=<id>.
// Text frames of JSON with an int "type" (WhiteboardCommandType): 0 start (page url, media, prop)
// answered to every member; 6 asks for the pages, answered with 7; 1 a line segment, kept for the
// board's current page and relayed to the other members with the author's id and line seq; 2
// clears the page's lines and is relayed; 3 returns the page's lines as type-1 messages.
// Stand-in control (no counterpart in the real service): GET /stub/board/{kind}/{board} gives the
// number of lines kept on the current page.
#nullable enable
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

static class DrawingSockets
{
    class Member
    {
        public string Uid = "";
        public WebSocket Socket = null!;
        public readonly SemaphoreSlim SendLock = new SemaphoreSlim(1, 1);
    }

    class Board
    {
        public readonly object Lock = new object();
        public readonly List<Member> Members = new();
        public readonly List<JsonObject> Pages = new();
        public string Page = "wb/0";
        public readonly Dictionary<string, List<JsonObject>> Lines = new();
        public readonly Dictionary<string, int> LineSeq = new();

        public List<JsonObject> PageLines()
        {
            if (!Lines.TryGetValue(Page, out var lines))
                Lines[Page] = lines = new List<JsonObject>();
            return lines;
        }
    }

    static readonly ConcurrentDictionary<string, Board> boards = new();

    public static void MapDrawingSockets(this WebApplication app)
    {
        foreach (string kind in new[] { "whiteboard", "annotation" })
        {
            app.Map("/" + kind, async (HttpContext ctx) =>
            {
                if (!ctx.WebSockets.IsWebSocketRequest)
                {
                    ctx.Response.StatusCode = 400;
                    return;
                }
                Board board = boards.GetOrAdd(kind + "/" + ctx.Request.Query["board"], _ => new Board());
                var member = new Member { Uid = ctx.Request.Query["uid"].ToString(), Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
                await Serve(board, member);
            });
            app.MapGet("/stub/board/" + kind + "/{board}", (string board) =>
            {
                Board b = boards.GetOrAdd(kind + "/" + board, _ => new Board());
                lock (b.Lock)
                    return Results.Json(new { lines = b.PageLines().Count });
            });
        }
    }

    static async Task Serve(Board board, Member member)
    {
        lock (board.Lock)
            board.Members.Add(member);
        var buffer = new byte[64 * 1024];
        try
        {
            while (member.Socket.State == WebSocketState.Open)
            {
                var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await member.Socket.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await member.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                if (result.MessageType == WebSocketMessageType.Text)
                    await OnCommand(board, member, Encoding.UTF8.GetString(message.ToArray()));
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            lock (board.Lock)
                board.Members.Remove(member);
        }
    }

    static async Task OnCommand(Board board, Member member, string text)
    {
        JsonObject? cmd;
        try { cmd = JsonNode.Parse(text) as JsonObject; }
        catch (Exception) { return; }
        if (cmd == null || cmd["type"] == null)
            return;

        var toSender = new List<string>();
        var toOthers = new List<string>();
        var toAll = new List<string>();
        lock (board.Lock)
        {
            switch (cmd["type"]!.GetValue<int>())
            {
                case 0: // start (url set) or stop
                    if (cmd["url"] is JsonValue url)
                    {
                        board.Page = url.ToString();
                        if (!board.Pages.Any(p => (string?)p["url"] == board.Page))
                            board.Pages.Add(new JsonObject { ["url"] = board.Page, ["media"] = cmd["media"]?.DeepClone(), ["prop"] = cmd["prop"]?.DeepClone() });
                        toAll.Add(cmd.ToJsonString());
                    }
                    else
                    {
                        toOthers.Add(cmd.ToJsonString());
                    }
                    break;
                case 1: // a line segment; a segment whose first point carries a colour begins a line
                    var points = cmd["p"] as JsonArray ?? new JsonArray();
                    bool begins = points.Count > 0 && points[0]?["c"] != null;
                    board.LineSeq.TryGetValue(member.Uid, out int seq);
                    if (begins)
                        board.LineSeq[member.Uid] = ++seq;
                    var line = new JsonObject
                    {
                        ["type"] = 1,
                        ["id"] = member.Uid,
                        ["seq"] = seq,
                        ["c"] = board.Pages.FindIndex(p => (string?)p["url"] == board.Page) is int i && i >= 0 ? i : 0,
                        ["p"] = points.DeepClone(),
                    };
                    board.PageLines().Add(line);
                    toOthers.Add(line.ToJsonString());
                    break;
                case 2: // clear all lines
                    board.PageLines().Clear();
                    toOthers.Add(new JsonObject { ["type"] = 2 }.ToJsonString());
                    break;
                case 3: // get existing lines
                    toSender.AddRange(board.PageLines().Select(l => l.ToJsonString()));
                    break;
                case 6: // get pages
                    var pages = new JsonArray(board.Pages.Select(p => (JsonNode)p.DeepClone()).ToArray());
                    toSender.Add(new JsonObject { ["type"] = 7, ["p"] = pages, ["c"] = board.Pages.Count }.ToJsonString());
                    break;
            }
        }

        List<Member> members;
        lock (board.Lock)
            members = board.Members.ToList();
        foreach (Member m in members)
        {
            var texts = m == member ? toSender.Concat(toAll) : toOthers.Concat(toAll);
            foreach (string t in texts)
                await Send(m, t);
        }
    }

    static async Task Send(Member member, string text)
    {
        await member.SendLock.WaitAsync();
        try
        {
            await member.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
        }
        catch (Exception)
        {
        }
        finally
        {
            member.SendLock.Release();
        }
    }
}
