// Stands in for the cloud service's REST API: the endpoints the client's RestAPI calls, each doing
// its work on the in-memory state in Cloud. Calls that carry a securityKey are refused (403) unless
// the key was issued by a login here.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace CloudServer
{
    /// <summary>
    /// Map registers every route for GET, POST and PUT on the same path, and the handlers that
    /// touch the shared Cloud state do so while holding cloud.Lock. A handler that needs the
    /// request body awaits it first and only then enters the lock, directly or through WithKey,
    /// because C# allows no await inside a lock block. WithKey finds the account for the
    /// securityKey query parameter and hands it to the handler. The password login, the anonymous
    /// login and the room-system login create keys through IssueKey, and Logout removes one from
    /// SecurityKeys. Registration and password reset both check the code that IssueCode stored for
    /// the phone. Raising ContactsVersion makes contacts3 send the full user and room-system lists
    /// to any client whose vs no longer matches; a client whose vs matches gets empty lists.
    /// </summary>
    public static class RestEndpoints
    {
        private const string P = "/api/rest/v3/en/";
        private const string P4 = "/api/rest/v4/en/";
        private const string B = "/api/rest/v3/bruce/";
        private static readonly string[] Any = { "GET", "POST", "PUT" };

        public static void Map(WebApplication app, Cloud cloud)
        {
            // ---- before sign-in ----
            app.MapMethods(P + "clientcustomization", Any, (HttpContext ctx) => Http.Json(new
            {
                customerServiceNemo = "",
                officialSite = Http.Base(ctx),
                customerServicePhone = "",
                enableShareCenter = false,
                enableLive = false,
            }));

            app.MapMethods("/api/rest/crtt2", Any, () => Results.Text(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(), "text/plain"));

            app.MapMethods("/api/rest/version", Any, (HttpContext ctx) => Http.Json(new
            {
                appUrl = "",
                platform = Http.Q(ctx, "platform") ?? "",
                latestVersion = 0,
                releaseNote = "",
                releaseTime = 0L,
                minSupportVersion = 0,
                versionName = "0.0.0.0",
                versionCode = 0,
                devRevision = 0,
            }));

            app.MapMethods(P + "verificationCode", Any, async (HttpContext ctx) =>
            {
                string code = Http.Q(ctx, "verificationCode");
                if (code != null)
                {
                    // Verify: the code last issued to this phone.
                    lock (cloud.Lock)
                        return cloud.CheckCode(Http.Q(ctx, "phone") ?? "", code) ? Results.Ok() : Http.Error(403, 2034, "wrong verification code");
                }
                JsonNode body = await Http.Body(ctx);
                string phone = Http.Str(body, "phone");
                string action = Http.Q(ctx, "action") ?? "register";
                lock (cloud.Lock)
                {
                    if (phone == "")
                        return Http.Error(403, 2033, "phone number is empty");
                    bool registered = cloud.ByLogin(phone) != null;
                    if (action == "register" && registered)
                        return Http.Error(403, 2032, "phone number already registered");
                    if (action != "register" && !registered)
                        return Http.Error(403, 2036, "phone number not registered");
                    cloud.IssueCode(action, phone);
                    return Results.Ok();
                }
            });

            app.MapMethods(P + "register", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                string phone = Http.Str(body["user"], "cellPhone");
                lock (cloud.Lock)
                {
                    if (phone == "")
                        return Http.Error(403, 2033, "phone number is empty");
                    if (cloud.ByLogin(phone) != null)
                        return Http.Error(403, 2032, "phone number already registered");
                    if (!cloud.CheckCode(phone, Http.Str(body, "verificationCode")))
                        return Http.Error(403, 2034, "wrong verification code");
                    if (Http.Str(body, "password") == "")
                        return Http.Error(403, 2001, "invalid password");
                    Account a = cloud.AddAccount("APP");
                    a.Phone = phone;
                    a.Name = Http.Str(body["user"], "displayName");
                    a.DeviceName = a.Name;
                    a.Email = Http.Str(body, "email");
                    a.Password = Http.Str(body, "password");
                    cloud.VerificationCodes.Remove(phone);
                    cloud.Print("registered account " + a.Id + " phone " + phone + " number " + a.Number);
                    return Results.Ok();
                }
            });

            app.MapMethods(P + "account/info/validate", Any, (HttpContext ctx) =>
            {
                string value;
                try
                {
                    value = Encoding.UTF8.GetString(Convert.FromBase64String(Http.Q(ctx, "validate") ?? ""));
                }
                catch (FormatException)
                {
                    return Http.Error(400, 0, "validate is not Base64");
                }
                lock (cloud.Lock)
                {
                    if (Http.Q(ctx, "type") == "0")
                    {
                        if (!IsEmail(value))
                            return Http.Error(400, 3080, "invalid email");
                        if (cloud.Accounts.Values.Any(a => a.Email == value))
                            return Http.Error(400, 600001, "email already exists");
                    }
                    else if (value == "" || cloud.ByLogin(value) != null)
                    {
                        return Http.Error(403, 2032, "account already registered");
                    }
                    return Results.Ok();
                }
            });

            app.MapMethods(P + "password", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                lock (cloud.Lock)
                {
                    Account a = cloud.ByLogin(Http.Str(body, "account"));
                    if (a == null)
                        return Http.Error(403, 2036, "account not registered");
                    string code = Http.Str(body, "verificationCode");
                    if (code != "")
                    {
                        if (!cloud.CheckCode(a.Phone, code))
                            return Http.Error(403, 2034, "wrong verification code");
                        cloud.VerificationCodes.Remove(a.Phone);
                    }
                    else if (Http.Str(body, "password") != a.Password)
                    {
                        return Http.Error(403, 4104, "password error");
                    }
                    if (Http.Str(body, "newPassword") == "")
                        return Http.Error(403, 2001, "invalid password");
                    a.Password = Http.Str(body, "newPassword");
                    cloud.Print("password changed for account " + a.Id);
                    return Results.Ok();
                }
            });

            // ---- sign-in ----
            app.MapMethods(P + "login", Any, async Task<IResult> (HttpContext ctx) => Login(cloud, await Http.Body(ctx)));
            app.MapMethods(P + "sdk/login", Any, async Task<IResult> (HttpContext ctx) => Login(cloud, await Http.Body(ctx)));

            app.MapMethods(P + "anonymous/login", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                lock (cloud.Lock)
                {
                    Account a = cloud.AddAccount("ANONYMOUS");
                    a.Name = a.DeviceName = Http.Str(body, "deviceDisplayName");
                    return Http.Json(LoginResponse(a, cloud.IssueKey(a)));
                }
            });

            // Room systems sign in by serial number; a serial seen for the first time is enrolled.
            app.MapMethods(B + "loginv2", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                string sn = Http.Str(body, "deviceSn");
                lock (cloud.Lock)
                {
                    if (sn == "")
                        return Http.Error(400, 0, "deviceSn is empty");
                    Account a = cloud.Accounts.Values.FirstOrDefault(x => x.Kind == "BRUCE" && x.DeviceSn == sn);
                    if (a == null)
                    {
                        a = cloud.AddAccount("BRUCE");
                        a.DeviceSn = sn;
                        a.Name = a.DeviceName = Http.Str(body, "deviceDisplayName") != "" ? Http.Str(body, "deviceDisplayName") : "Room " + sn;
                        cloud.ContactsVersion++;
                    }
                    return Http.Json(new { securityKey = cloud.IssueKey(a), sn, number = a.Number, id = a.Id, name = a.DeviceName, expTime = "", effectiveDays = 0, probation = false });
                }
            });

            // The software room system needs an activated licence; this stand-in activates none.
            app.MapMethods(B + "soft/login", Any, () => Http.Error(400, 700001, "no valid licence for this machine"));
            app.MapMethods(B + "soft/activation", Any, () => Http.Error(400, 700001, "invalid licence code"));

            app.MapMethods(P + "{userid}/logout", Any, (HttpContext ctx) => Logout(cloud, ctx));
            app.MapMethods(P + "sdk/{userid}/logout", Any, (HttpContext ctx) => Logout(cloud, ctx));

            // ---- session data ----
            app.MapMethods(P + "getServerConfig", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
            {
                string http = Http.Base(ctx);
                string ws = "ws://" + ctx.Request.Host.Value;
                JsonObject cfg = new JsonObject();
                foreach (string f in new[] { "serviceLine", "vodBroker", "vodPub", "appDownload", "officialSite", "bbs", "shopping", "vodUpload",
                    "albumServerPrefix", "albumServerClearPrefix", "stunserver", "emptyAlbumImage", "contentSourceServer", "semanticServer", "serviceNumber",
                    "vodBrokerHost", "nemoPublicnemo", "customerServiceNemo", "yellowPageUrl", "conferenceControlUrl", "meetingControl", "shareCenterUrl",
                    "pcclientLiveEntryUrl", "pcScheduledMeetingUrl", "pcEditScheduledMeetingUrl", "pcJoinMeetingUrl", "pcInviteMeetingUrl", "pcHostMeetingUrl",
                    "pcEditLiveUrl", "pcCalendarUrl", "pcContactUrl", "webServerUrl", "clientDownloadUrl", "hardwareLiveUrl", "pcMeetingDetailUrl",
                    "meetingControlMemebersUrl" })
                    cfg[f] = "";
                cfg["accessServer"] = ws;
                cfg["logServer"] = http;
                cfg["aiUpload"] = http;
                cfg["connectionTest"] = new JsonArray(new JsonObject { ["addr"] = ctx.Request.Host.Value });
                cfg["netTestServer"] = new JsonObject { ["name"] = "", ["ip"] = ctx.Connection.LocalIpAddress.ToString(), ["port"] = ctx.Connection.LocalPort };
                return Results.Text(cfg.ToJsonString(), "application/json; charset=utf-8");
            }));

            app.MapMethods(P + "device/{id}/configs", Any, async (HttpContext ctx, long id) =>
            {
                JsonNode body = ctx.Request.Method == "GET" ? null : await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    if (a.Id != id)
                        return Http.Error(403, 0, "not your device");
                    if (!cloud.DeviceConfigs.TryGetValue(id, out JsonObject config))
                        cloud.DeviceConfigs[id] = config = DefaultDeviceConfig();
                    if (body is JsonObject changes)
                    {
                        foreach (var kv in changes.ToList())
                            config[kv.Key] = kv.Value?.DeepClone();
                        cloud.Print("device config of " + id + ": " + config.ToJsonString());
                    }
                    JsonObject resp = new JsonObject { ["deviceId"] = id.ToString(), ["config"] = config.DeepClone() };
                    return Results.Text(resp.ToJsonString(), "application/json; charset=utf-8");
                });
            });

            app.MapMethods(P + "devices/{id}/uicustomization", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
            {
                JsonObject ui = new JsonObject();
                foreach (string f in new[] { "showLive", "showShareCenter", "showJoinMeeting", "showInviteMeeting", "showHostMeeting", "showScheduleMeeting",
                    "showCalendar", "showRecordInCall", "showInviteCall", "showWhiteboard", "showImageShare", "showUserName", "showPassword", "showMailbox",
                    "enableChangeName", "enableChangePassword", "enableChangeMail", "enableCreateLive", "enableCreateMeeting", "enableHrRecord" })
                    ui[f] = true;
                return Results.Text(ui.ToJsonString(), "application/json; charset=utf-8");
            }));

            // Room systems sign in by serial number and are bound to no user here.
            app.MapMethods(P + "user/{id}/nemos", Any, (HttpContext ctx) => WithKey(cloud, ctx, a => Http.Json(new object[0])));

            app.MapMethods(P + "user/{id}/cloudMeetingRooms", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
                Http.Json(cloud.Rooms.Where(r => r.OwnerId == a.Id).Select(RoomJson).ToList())));

            app.MapMethods(P + "cloudMeetingRooms/number/{number}", Any, (HttpContext ctx, string number) => WithKey(cloud, ctx, a =>
            {
                MeetingRoom room = cloud.Rooms.FirstOrDefault(r => r.Number == number);
                return room == null ? Http.Error(400, 0, "no such meeting room") : Http.Json(RoomJson(room));
            }));

            app.MapMethods(P + "cloudMeetingRooms/{id}", Any, async (HttpContext ctx, string id) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    MeetingRoom room = cloud.Rooms.FirstOrDefault(r => r.Id.ToString() == id);
                    if (room == null)
                        return Http.Error(400, 0, "no such meeting room");
                    if (room.OwnerId != a.Id)
                        return Http.Error(403, 0, "not your meeting room");
                    if (body["name"] != null)
                        room.Name = Http.Str(body, "name");
                    if (body["password"] != null)
                        room.Password = Http.Str(body, "password");
                    return Http.Json(RoomJson(room));
                });
            });

            // ---- calls ----
            app.MapMethods(P4 + "callUrlInfoV2", Any, (HttpContext ctx) => WithKey(cloud, ctx, a => CallUrlInfo(cloud, Http.Q(ctx, "number"))));
            app.MapMethods(P + "sdk/callUrlInfo", Any, (HttpContext ctx) => WithKey(cloud, ctx, a => CallUrlInfo(cloud, Http.Q(ctx, "number"))));
            app.MapMethods(P + "meetingrooms/{shareCode}/callUrlInfo", Any, (HttpContext ctx, string shareCode) => WithKey(cloud, ctx, a => CallUrlInfo(cloud, shareCode)));
            app.MapMethods(P + "user/{userId}/meetingroom/callurl", Any, (HttpContext ctx, long userId) => WithKey(cloud, ctx, a =>
            {
                MeetingRoom room = cloud.Rooms.FirstOrDefault(r => r.OwnerId == userId);
                return room == null ? Http.Error(400, 0, "user has no meeting room") : CallUrlInfo(cloud, room.Number);
            }));
            app.MapMethods(P4 + "incomingcallUrlInfo", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
            {
                // "sip:1001@DESK;transport=..." → the part before "@" names the account or room.
                string callUrl = Http.Q(ctx, "callUrl") ?? "";
                if (callUrl.StartsWith("sip:"))
                    callUrl = callUrl.Substring(4);
                int at = callUrl.IndexOf('@');
                string id = at < 0 ? callUrl : callUrl.Substring(0, at);
                Account caller = long.TryParse(id, out long n) && cloud.Accounts.TryGetValue(n, out Account x) ? x : null;
                return CallUrlInfo(cloud, caller != null ? caller.Number : id);
            }));

            app.MapMethods(P + "cloudmeeting/validation", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    MeetingRoom room = cloud.Rooms.FirstOrDefault(r => r.Number == Http.Str(body, "number"));
                    if (room == null)
                        return Http.Error(400, 0, "no such meeting room");
                    if (room.Password != "" && room.Password != Http.Str(body, "password"))
                        return Http.Error(401, 0, "wrong meeting password");
                    return Results.Ok();
                });
            });

            app.MapMethods(P + "user/{id}/callhistory", Any, async (HttpContext ctx, long id) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    if (a.Id != id)
                        return Http.Error(403, 0, "not your call history");
                    if (!cloud.CallHistory.TryGetValue(id, out List<JsonNode> list))
                        cloud.CallHistory[id] = list = new List<JsonNode>();
                    list.Add(body);
                    cloud.Print("call history of " + id + ": " + body.ToJsonString());
                    return Results.Ok();
                });
            });

            app.MapMethods(P + "recording/authorization", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
                Http.Json(new { authorize = false, recordingUrl = "" })));
            app.MapMethods(P + "charge/storage", Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
                Http.Json(new { available = false, total = 0L, used = 0L })));

            foreach (string action in new[] { "handup", "handdown", "mute" })
            {
                app.MapMethods("/api/rest/v2/page/" + action, Any, (HttpContext ctx) => WithKey(cloud, ctx, a =>
                {
                    cloud.Print(action + " in meeting " + Http.Q(ctx, "meetingId") + " by " + Http.Q(ctx, "di"));
                    return Results.Ok();
                }));
            }

            // ---- account ----
            app.MapMethods(P + "buffet/contacts3", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    int vs = body["vs"] is JsonValue v && v.TryGetValue(out int known) ? known : 0;
                    bool changed = vs != cloud.ContactsVersion;
                    var users = changed ? cloud.Accounts.Values.Where(u => u.Kind == "APP").Select(u => new
                    {
                        id = u.Id.ToString(),
                        systemId = u.Id.ToString(),
                        avatar = "",
                        cCode = u.Phone.Contains('-') ? u.Phone.Substring(0, u.Phone.IndexOf('-')) : "",
                        phone = u.Phone.Contains('-') ? u.Phone.Substring(u.Phone.IndexOf('-') + 1) : u.Phone,
                        name = u.DeviceName,
                        nameCode = u.DeviceName,
                    }).ToList<object>() : new List<object>();
                    var nemos = changed ? cloud.Accounts.Values.Where(u => u.Kind == "BRUCE").Select(u => new
                    {
                        id = u.Id.ToString(),
                        systemId = u.Id.ToString(),
                        number = u.Number,
                        adminName = "",
                        avatar = "",
                        name = u.DeviceName,
                        nameCode = u.DeviceName,
                        type = 2,
                        callUri = u.Id + "@BRUCE",
                    }).ToList<object>() : new List<object>();
                    return Http.Json(new
                    {
                        enterprises = new[]
                        {
                            new
                            {
                                id = "enterprise-1",
                                vs = cloud.ContactsVersion,
                                syncType = 0,
                                admin = new { phone = "", name = "admin" },
                                add = new { users, nemos, groups = new object[0], h323s = new object[0] },
                                remove = new { nemos = new string[0], users = new string[0], groups = new string[0] },
                            },
                        },
                    });
                });
            });

            app.MapMethods(P + "userDevice", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    string name = Http.Str(body, "displayName");
                    if (name == "")
                        return Http.Error(400, 0, "displayName is empty");
                    a.DeviceName = name;
                    cloud.ContactsVersion++;
                    cloud.Print("display name of " + a.Id + ": " + name);
                    return Http.Json(UserDevice(a));
                });
            });

            app.MapMethods(P + "email/bind", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    string mail = Http.Str(body, "mail");
                    if (!IsEmail(mail))
                        return Http.Error(400, 3080, "invalid email");
                    if (cloud.Accounts.Values.Any(o => o != a && o.Email == mail))
                        return Http.Error(400, 600001, "email already exists");
                    a.Email = mail;
                    a.EmailValidated = false;
                    cloud.Print("email of " + a.Id + ": " + mail);
                    return Results.Ok();
                });
            });

            // ---- SDK ----
            app.MapMethods(P + "sdk/user", Any, (HttpContext ctx) =>
            {
                string extId = Http.Q(ctx, "extId") ?? "";
                string extUserId = Http.Q(ctx, "externalUserId") ?? "";
                lock (cloud.Lock)
                {
                    if (extId == "")
                        return Http.Error(400, 0, "extId is empty");
                    Account a = cloud.Accounts.Values.FirstOrDefault(x => x.Kind == "SDK" && x.ExtId == extId && extUserId != "" && x.ExtUserId == extUserId);
                    if (a == null)
                    {
                        a = cloud.AddAccount("SDK");
                        a.ExtId = extId;
                        a.ExtUserId = extUserId;
                        a.Password = Guid.NewGuid().ToString("N").Substring(0, 12);
                    }
                    a.Name = a.DeviceName = Http.Q(ctx, "displayName") ?? "";
                    return Http.Json(new { userIdentifierId = a.Id, userProfileId = a.Id, userName = a.Number, password = a.Password });
                }
            });

            app.MapMethods(P + "sdk/conference", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                lock (cloud.Lock)
                {
                    if ((Http.Q(ctx, "extId") ?? "") == "")
                        return Http.Error(400, 0, "extId is empty");
                    string number = "7" + cloud.NextId();
                    MeetingRoom room = cloud.AddRoom(number, Http.Str(body, "meetingName") != "" ? Http.Str(body, "meetingName") : "Conference " + number, Http.Str(body, "password"), 0);
                    return Http.Json(new { meetingNumber = room.Number, callUrl = room.Number + "@CONFNO", password = room.Password });
                }
            });

            app.MapMethods(P + "networktopology", Any, async (HttpContext ctx) =>
            {
                JsonNode body = await Http.Body(ctx);
                return WithKey(cloud, ctx, a =>
                {
                    cloud.Reports.Add(body.ToJsonString());
                    cloud.Print("connection test report of " + a.Id + ": " + body.ToJsonString());
                    return Results.Ok();
                });
            });
        }

        /// <summary>Runs f for the account whose securityKey the query carries, under the lock.</summary>
        public static IResult WithKey(Cloud cloud, HttpContext ctx, Func<Account, IResult> f)
        {
            lock (cloud.Lock)
            {
                Account a = cloud.ByKey(Http.Q(ctx, "securityKey"));
                return a == null ? Http.Error(403, 0, "invalid securityKey") : f(a);
            }
        }

        private static IResult Login(Cloud cloud, JsonNode body)
        {
            lock (cloud.Lock)
            {
                Account a = cloud.ByLogin(Http.Str(body, "account"));
                if (a == null)
                    return Http.Error(403, 0, "user not found");
                if (a.Password != Http.Str(body, "password"))
                    return Http.Error(403, 4104, "password error");
                cloud.Print("login of account " + a.Id);
                return Http.Json(LoginResponse(a, cloud.IssueKey(a)));
            }
        }

        private static IResult Logout(Cloud cloud, HttpContext ctx)
        {
            lock (cloud.Lock)
            {
                string key = Http.Q(ctx, "securityKey");
                if (cloud.ByKey(key) == null)
                    return Http.Error(403, 0, "invalid securityKey");
                cloud.SecurityKeys.Remove(key);
                return Results.Ok();
            }
        }

        private static object LoginResponse(Account a, string key)
        {
            return new
            {
                id = a.Id,
                userProfile = new
                {
                    id = a.Id,
                    displayName = a.Name,
                    cellPhone = a.Phone,
                    profilePicture = "",
                    roundPicture = "",
                    debug = false,
                    privacy = false,
                    hasObserverPermission = false,
                    email = a.Email,
                    validate = a.EmailValidated,
                    passwordExpireTime = 0L,
                },
                userDevice = UserDevice(a),
                securityKey = key,
                resolution = "",
                frameRate = 0,
                rxResolution = "",
                rxFrameRate = 0,
                serverUrl = "",
                indentity = "",
                kickedOutPrompt = "",
                nemoNumber = a.Number,
                userInEnterprise = a.Kind == "APP",
            };
        }

        private static object UserDevice(Account a)
        {
            return new
            {
                id = a.Id,
                type = a.Kind == "BRUCE" ? 2 : 1,
                nemoNumber = a.Number,
                userProfileID = a.Id,
                displayName = a.DeviceName,
                avatar = "",
                deviceSN = a.DeviceSn,
                securityKey = "",
                expirationTime = 0L,
                privilege = 0,
                privacy = false,
                presence = "online",
                seenDevice = true,
                isPublicNemo = false,
            };
        }

        private static object RoomJson(MeetingRoom r)
        {
            return new { id = r.Id.ToString(), meetingNumber = r.Number, name = r.Name, password = r.Password };
        }

        private static JsonObject DefaultDeviceConfig()
        {
            return new JsonObject
            {
                ["customerServiceNemo"] = "", ["customerServicePhone"] = "", ["mediaConfig"] = "", ["RemoteSDKConfig"] = "",
                ["audio_spkpos"] = "", ["audio_bestmicselect"] = false, ["autoAnswer"] = "0", ["enableFecc"] = true,
                ["noDisturbIncall"] = false, ["enableWhiteboard"] = true, ["enableAEStreamAliNew"] = false, ["enableAEDumper"] = true,
                ["showCallRecovery"] = true, ["enableCallRecovery"] = true,
            };
        }

        /// <summary>A number resolves to a meeting room, or to an account by its number or phone.</summary>
        private static IResult CallUrlInfo(Cloud cloud, string number)
        {
            number = number ?? "";
            MeetingRoom room = cloud.Rooms.FirstOrDefault(r => r.Number == number);
            if (room != null)
            {
                return Http.Json(new
                {
                    callUrl = room.Number + "@CONFNO",
                    number = room.Number,
                    callNumber = room.Number,
                    dialNumber = number,
                    displayName = room.Name,
                    numberType = "CONFERENCE",
                    avatar = "",
                    deviceId = room.Id,
                    alias = new string[0],
                    passwordRequired = room.Password != "",
                });
            }
            Account a = cloud.Accounts.Values.FirstOrDefault(x => x.Kind != "ANONYMOUS" && number != "" && (x.Number == number || x.Phone == number));
            if (a == null)
                return Http.Error(400, 0, "number not found");
            return Http.Json(new
            {
                callUrl = a.Id + (a.Kind == "BRUCE" ? "@BRUCE" : "@DESK"),
                number = a.Number,
                callNumber = a.Number,
                dialNumber = number,
                displayName = a.DeviceName,
                numberType = a.Kind == "BRUCE" ? "BRUCE" : "APP",
                avatar = "",
                deviceId = a.Id,
                alias = new string[0],
            });
        }

        private static bool IsEmail(string s)
        {
            return !string.IsNullOrEmpty(s) && Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
