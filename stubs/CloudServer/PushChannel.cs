// Stands in for the cloud service's access (push) server: the websocket that AccessMgr keeps open.
// Frames are binary: component byte, extension byte 0, UTF-8 text. Component 3 carries the
// register message and the ACKs from the client, and the notifications to it, in the shape
// NotificationMgr parses: {"subtype", "floor", "op", "content"}. Notifications are numbered by a
// floor per account and kept until an ACK or a register carries that floor; a register gets the
// ones still pending. Close codes: 4003 for an unknown securityKey, 4001 for the older socket
// when the same account connects with another key (a login elsewhere).
// Stand-in controls (no counterpart in the real service): POST /stub/push/{userId}/notify with
// {"subtype","op","content"}, POST /stub/push/{userId}/drop (breaks the socket without a close),
// GET /stub/push/{userId} (what the channel saw).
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

static class PushChannel
{
    const byte REAL_NOTIFICATION = 3;

    class Account
    {
        public readonly object Lock = new object();
        public WebSocket? Socket;
        public string? Key;
        public long LastFloor;
        public long AckedFloor;
        public int Registrations;
        public int Acks;
        public WebSocket? Registered;
        public readonly List<(long Floor, string Json)> Pending = new();
    }

    static readonly ConcurrentDictionary<string, Account> accounts = new();

    static Account AccountOf(string userId) => accounts.GetOrAdd(userId, _ => new Account());

    /// <summary>userOfKey gives the user id a securityKey belongs to, or null for an unknown key.</summary>
    public static void MapPushChannel(this WebApplication app, Func<string, string?> userOfKey)
    {
        app.Map("/websocket/message", async (HttpContext ctx) =>
        {
            if (!ctx.WebSockets.IsWebSocketRequest)
            {
                ctx.Response.StatusCode = 400;
                return;
            }
            string key = ctx.Request.Query["securityKey"].ToString();
            WebSocket socket = await ctx.WebSockets.AcceptWebSocketAsync();
            string? userId = key.Length > 0 ? userOfKey(key) : null;
            if (userId == null)
            {
                await CloseQuietly(socket, 4003, "invalid securityKey");
                await DrainUntilClosed(socket);
                return;
            }
            await Serve(AccountOf(userId), key, socket);
        });

        app.MapPost("/stub/push/{userId}/notify", async (string userId, HttpContext ctx) =>
        {
            var body = await JsonNode.ParseAsync(ctx.Request.Body) as JsonObject;
            if (body == null || body["subtype"] == null)
                return Results.BadRequest();
            return Results.Json(new { floor = await Notify(AccountOf(userId), body) });
        });

        app.MapPost("/stub/push/{userId}/drop", (string userId) =>
        {
            WebSocket? socket = AccountOf(userId).Socket;
            socket?.Abort();
            return Results.Json(new { dropped = socket != null });
        });

        app.MapGet("/stub/push/{userId}", (string userId) =>
        {
            Account a = AccountOf(userId);
            lock (a.Lock)
            {
                return Results.Json(new
                {
                    connected = a.Socket?.State == WebSocketState.Open,
                    registrations = a.Registrations,
                    acks = a.Acks,
                    ackedFloor = a.AckedFloor,
                    pending = a.Pending.Count,
                });
            }
        });
    }

    static async Task Serve(Account a, string key, WebSocket socket)
    {
        WebSocket? older;
        string? olderKey;
        lock (a.Lock)
        {
            older = a.Socket;
            olderKey = a.Key;
            a.Socket = socket;
            a.Key = key;
        }
        if (older != null)
        {
            if (olderKey != key)
                await CloseQuietly(older, 4001, "login from other device");
            else
                older.Abort();
        }

        var buffer = new byte[64 * 1024];
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var message = new MemoryStream();
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(buffer, CancellationToken.None);
                    message.Write(buffer, 0, result.Count);
                } while (!result.EndOfMessage);

                if (result.MessageType == WebSocketMessageType.Close)
                {
                    await CloseQuietly(socket, 1000, "");
                    break;
                }
                byte[] frame = message.ToArray();
                if (result.MessageType == WebSocketMessageType.Binary && frame.Length >= 2
                    && frame[0] == REAL_NOTIFICATION && frame[1] == 0)
                {
                    await OnClientNotification(a, socket, Encoding.UTF8.GetString(frame, 2, frame.Length - 2));
                }
                // Component 1 (call signalling) and the others get no answer here.
            }
        }
        catch (WebSocketException)
        {
        }
        finally
        {
            lock (a.Lock)
            {
                if (a.Socket == socket)
                    a.Socket = null;
            }
        }
    }

    /// <summary>An ACK {"subtype":"ACK","floor":n} or a register (RegisterVersionInfo with its floor).</summary>
    static async Task OnClientNotification(Account a, WebSocket socket, string text)
    {
        JsonObject? msg;
        try { msg = JsonNode.Parse(text) as JsonObject; }
        catch (Exception) { return; }
        if (msg == null)
            return;

        long floor = msg["floor"]?.GetValue<long>() ?? 0;
        bool isAck = (string?)msg["subtype"] == "ACK";
        List<string> resend;
        lock (a.Lock)
        {
            if (isAck) a.Acks++; else { a.Registrations++; a.Registered = socket; }
            a.AckedFloor = Math.Max(a.AckedFloor, floor);
            a.Pending.RemoveAll(p => p.Floor <= a.AckedFloor);
            resend = isAck ? new List<string>() : a.Pending.Select(p => p.Json).ToList();
        }
        foreach (string json in resend)
            await Send(socket, json);
    }

    static async Task<long> Notify(Account a, JsonObject notification)
    {
        WebSocket? socket;
        string json;
        long floor;
        lock (a.Lock)
        {
            floor = ++a.LastFloor;
            notification["floor"] = floor;
            json = notification.ToJsonString();
            a.Pending.Add((floor, json));
            socket = a.Registered == a.Socket ? a.Socket : null;
        }
        if (socket != null)
            await Send(socket, json);
        return floor;
    }

    static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

    static async Task Send(WebSocket socket, string json)
    {
        byte[] body = Encoding.UTF8.GetBytes(json);
        byte[] frame = new byte[body.Length + 2];
        frame[0] = REAL_NOTIFICATION;
        Array.Copy(body, 0, frame, 2, body.Length);
        await sendLock.WaitAsync();
        try
        {
            await socket.SendAsync(frame, WebSocketMessageType.Binary, true, CancellationToken.None);
        }
        catch (Exception)
        {
        }
        finally
        {
            sendLock.Release();
        }
    }

    static async Task CloseQuietly(WebSocket socket, int code, string reason)
    {
        await sendLock.WaitAsync();
        try
        {
            await socket.CloseOutputAsync((WebSocketCloseStatus)code, reason, CancellationToken.None);
        }
        catch (Exception)
        {
        }
        finally
        {
            sendLock.Release();
        }
    }

    /// <summary>Waits (at most 5 s) for the client's answer to our close frame.</summary>
    static async Task DrainUntilClosed(WebSocket socket)
    {
        using var timeout = new CancellationTokenSource(5000);
        var buffer = new byte[4096];
        try
        {
            while ((await socket.ReceiveAsync(buffer, timeout.Token)).MessageType != WebSocketMessageType.Close)
            {
            }
        }
        catch (Exception)
        {
        }
    }
}
