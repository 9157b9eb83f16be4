// Stand-in for the game's backend server (user, player, game-event, debug, admin and log services), not the real one.
// It answers each request the client SDK and the game send, from memory, on loopback:
//   dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080
// Optional settings: --MinAppVersion 1.2 (older clients are told to update), --RecommendedAppVersion 1.3,
// --CustomMessage "text", --RefuseGameEvents START_LOCATION,RAID_LOCATION (events of these types get a FAILURE
// result "REFUSED", as a server that disagrees with the player's state answers them). No game rules are rebuilt
// here: seeds are fresh random numbers, counters count what was sent, and a player's state is the hero the server
// holds (name, avatar, lineup, units), sent by a full sync once a player template was loaded (before that, a full
// sync changes only the time).
// The one check on game events: a location is completed or failed only in a game round that START_LOCATION began.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Handle reads the whole request body, then dispatches on the path segments under one lock,
    /// where "*" in a pattern matches any segment and a JSON parse error becomes a 400 reply. The
    /// artificial delay is awaited after the lock is released, so other requests still go through
    /// meanwhile. WithSession serves a request only when the session id in the path belongs to the
    /// user id in the path. Saving a player template stores Hero(user), and loading one copies the
    /// name, avatar, lineup and units back and sets templateLoaded. ResetAll keeps the user's id
    /// and secret, so existing sessions stay valid.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server on the given arguments (--urls and the settings above), to run, or to start in-process.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var server = new Server(app.Configuration);
            app.Run(server.Handle);
            return app;
        }
    }

    public class Reply
    {
        public int status = 200;
        public string body = "{}";
        public string contentType = "application/json";
        public int delayMs;

        public static Reply Json(object value)
        {
            return new Reply { body = JsonConvert.SerializeObject(value) };
        }

        public static Reply Text(string text)
        {
            return new Reply { body = text ?? "", contentType = "text/plain" };
        }

        public static Reply Error(int status, string errorCode, string message)
        {
            return new Reply { status = status, body = JsonConvert.SerializeObject(new { errorCode = errorCode, message = message }) };
        }
    }

    public class User
    {
        public string userId;
        public string secret;
        public string name;
        public string avatar;
        public JObject lineup = new JObject();
        public List<string> units = new List<string>();
        public bool templateLoaded;
        public Dictionary<string, int> claimedRewards = new Dictionary<string, int>();
        public Dictionary<string, JObject> raidStates = new Dictionary<string, JObject>();
        public HashSet<string> startedRounds = new HashSet<string>();
    }

    public class Server
    {
        private readonly object sync = new object();
        private readonly IConfiguration configuration;
        private readonly Random random = new Random();
        private readonly Dictionary<string, User> users = new Dictionary<string, User>();
        private readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        private readonly Dictionary<string, (string userId, string password)> userNames = new Dictionary<string, (string userId, string password)>();
        private readonly Dictionary<string, string> facebookUsers = new Dictionary<string, string>();
        private readonly Dictionary<string, string> universes = new Dictionary<string, string>();
        private readonly Dictionary<string, JObject> replays = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> templates = new Dictionary<string, JObject>();
        private readonly List<string> logs = new List<string>();
        private string latestUniverseVersion;

        private readonly HashSet<string> refusedGameEvents;

        public Server(IConfiguration configuration)
        {
            this.configuration = configuration;
            refusedGameEvents = new HashSet<string>((configuration["RefuseGameEvents"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public async Task Handle(HttpContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.Body))
            {
                body = await reader.ReadToEndAsync();
            }
            string path = context.Request.Path.Value ?? "";
            string[] segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Reply reply;
            lock (sync)
            {
                try
                {
                    reply = Dispatch(context.Request, segments, body);
                }
                catch (JsonException e)
                {
                    reply = Reply.Error(400, "unreadable_request", e.Message);
                }
            }
            Console.WriteLine(context.Request.Method + " " + path + " -> " + reply.status);
            if (reply.delayMs > 0)
            {
                await Task.Delay(reply.delayMs);
            }
            context.Response.StatusCode = reply.status;
            context.Response.ContentType = reply.contentType;
            await context.Response.WriteAsync(reply.body);
        }

        private static bool Matches(string[] segments, params string[] pattern)
        {
            if (segments.Length != pattern.Length) return false;
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] != "*" && pattern[i] != segments[i]) return false;
            }
            return true;
        }

        private Reply Dispatch(HttpRequest request, string[] s, string body)
        {
            if (Matches(s, "user", "appStart")) return AppStart(JObject.Parse(body));
            if (Matches(s, "user", "pgRegisterUser")) return PgRegisterUser(JObject.Parse(body));
            if (Matches(s, "user", "pgConnect")) return PgConnect(JObject.Parse(body));
            if (Matches(s, "user", "facebookConnect")) return FacebookConnect(JObject.Parse(body));
            if (Matches(s, "player", "player")) return OpenPlayerEvent(JObject.Parse(body));
            if (Matches(s, "player", "player", "userId", "*")) return NonSessionPlayerEvent(s[3], JObject.Parse(body));
            if (Matches(s, "player", "player", "userId", "*", "sessionId", "*"))
                return WithSession(s[3], s[5], user => SessionPlayerEvent(user, JObject.Parse(body)));
            if (Matches(s, "player", "player", "userId", "*", "sessionId", "*", "universeVersion", "*"))
                return WithSession(s[3], s[5], PlayerState);
            if (Matches(s, "game-event", "game", "userId", "*", "sessionId", "*"))
                return WithSession(s[3], s[5], user => GameEventBatch(user, JObject.Parse(body)));
            if (Matches(s, "debug", "universe", "version", "*"))
            {
                string universe;
                return universes.TryGetValue(s[3], out universe) ? Reply.Text(universe) : Reply.Error(404, "version_not_yet_on_server", s[3]);
            }
            if (Matches(s, "debug", "resetAll", "userId", "*", "universeVersion", "*")) return ResetAll(s[3]);
            if (Matches(s, "debug", "artificialDelay", "delayInMs", "*"))
            {
                var delayed = Reply.Text("delayed");
                delayed.delayMs = int.Parse(s[3]);
                return delayed;
            }
            if (s.Length > 0 && (s[0] == "admin" || s[0] == "log") && !HasBasicAuth(request))
            {
                return Reply.Error(401, "unauthorized", "basic authorization required");
            }
            if (Matches(s, "log", "storeClientLog", "userId", "*"))
            {
                logs.Add(body);
                Console.WriteLine("stored client log of " + s[3] + " (" + body.Length + " chars)");
                return Reply.Text("ok");
            }
            if (Matches(s, "log", "listAllGameReplays"))
                return Reply.Json(replays.Values.Select(r => new { replayId = (string)r["replayId"], replayHeaderData = (string)r["replayHeaderData"] }).ToList());
            if (Matches(s, "log", "getGameReplay", "replayId", "*"))
            {
                JObject replay;
                return replays.TryGetValue(s[3], out replay) ? Reply.Json(replay) : Reply.Error(404, "no_such_replay", s[3]);
            }
            if (Matches(s, "log", "saveGameReplay", "userId", "*"))
            {
                var replay = JObject.Parse(body);
                string replayId = Guid.NewGuid().ToString("N");
                replay["replayId"] = replayId;
                replay["userId"] = s[3];
                replays[replayId] = replay;
                return Reply.Json(new { replayId = replayId });
            }
            if (Matches(s, "log", "deleteGameReplay", "replayId", "*"))
            {
                return replays.Remove(s[3]) ? Reply.Text("deleted") : Reply.Error(404, "no_such_replay", s[3]);
            }
            if (Matches(s, "admin", "listPlayerTemplates"))
                return Reply.Json(new { playerTemplates = templates.Values.ToList() });
            if (Matches(s, "admin", "savePlayerTemplate")) return SavePlayerTemplate(JObject.Parse(body));
            if (Matches(s, "admin", "loadPlayerTemplate", "userId", "*", "playerTemplateId", "*")) return LoadPlayerTemplate(s[3], s[5]);
            if (Matches(s, "admin", "deletePlayerTemplate", "playerTemplateId", "*"))
            {
                return templates.Remove(s[3]) ? Reply.Text("deleted") : Reply.Error(404, "no_such_template", s[3]);
            }
            if (Matches(s, "admin", "updateUniverse", "universeVersion", "*"))
            {
                bool overwrite = string.Equals(request.Query["overwrite"], "true", StringComparison.OrdinalIgnoreCase);
                if (universes.ContainsKey(s[3]) && !overwrite)
                {
                    return Reply.Error(409, "universe_version_exists", s[3]);
                }
                universes[s[3]] = body;
                latestUniverseVersion = s[3];
                return Reply.Text("ok");
            }
            return Reply.Error(404, "not_found", request.Method + " " + string.Join("/", s));
        }

        private static bool HasBasicAuth(HttpRequest request)
        {
            string authorization = request.Headers["Authorization"];
            return authorization != null && authorization.StartsWith("Basic ", StringComparison.Ordinal);
        }

        private static string Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
        }

        private int Seed()
        {
            return random.Next(1, int.MaxValue);
        }

        private static bool IsOlder(string version, string than)
        {
            if (string.IsNullOrEmpty(than) || string.IsNullOrEmpty(version)) return false;
            Version a, b;
            if (Version.TryParse(version, out a) && Version.TryParse(than, out b)) return a < b;
            return string.CompareOrdinal(version, than) < 0;
        }

        private Reply AppStart(JObject request)
        {
            string appVersion = (string)request["appVersion"];
            string status = "ok";
            if (IsOlder(appVersion, configuration["MinAppVersion"])) status = "force_client_update";
            else if (IsOlder(appVersion, configuration["RecommendedAppVersion"])) status = "recommend_client_update";
            return Reply.Json(new
            {
                status = status,
                customMessage = configuration["CustomMessage"],
                serverTime = Now(),
                latestUniverseVersion = latestUniverseVersion ?? (string)request["universeVersion"]
            });
        }

        private static Reply PlayerEventResult(string eventType, object responseData)
        {
            return Reply.Json(new { eventResult = new { eventResultType = "SUCCESS", eventType = eventType, eventResponseData = responseData } });
        }

        private object NewSession(User user)
        {
            string sessionId = Guid.NewGuid().ToString("N");
            sessions[sessionId] = user.userId;
            return new { type = "ConnectResponse", userData = new { userId = user.userId, sessionId = sessionId } };
        }

        /// <summary>
        /// The calling user, or the error that refuses the call (null when it checks out).
        /// </summary>
        private Reply Caller(string userId, string clientSecret, out User user)
        {
            if (!users.TryGetValue(userId ?? "", out user)) return Reply.Error(404, "no_such_user", userId);
            if (user.secret != clientSecret) return Reply.Error(403, "wrong_client_secret", userId);
            return null;
        }

        private Reply OpenPlayerEvent(JObject envelope)
        {
            var playerEvent = envelope["playerEvent"];
            string type = (string)playerEvent["playerEventType"];
            if (type != "REGISTER_USER") return Reply.Error(400, "unknown_player_event", type);
            var user = new User { userId = Guid.NewGuid().ToString("N"), secret = (string)playerEvent["playerEventData"]["clientSecret"] };
            users[user.userId] = user;
            return PlayerEventResult(type, NewSession(user));
        }

        private Reply NonSessionPlayerEvent(string userId, JObject envelope)
        {
            var playerEvent = envelope["playerEvent"];
            string type = (string)playerEvent["playerEventType"];
            if (type != "CONNECT") return Reply.Error(400, "unknown_player_event", type);
            User user;
            return Caller(userId, (string)playerEvent["playerEventData"]["clientSecret"], out user) ?? PlayerEventResult(type, NewSession(user));
        }

        // The user service answers a sign-in with the ConnectResponse itself, not inside a player event's result.
        private Reply PgRegisterUser(JObject request)
        {
            User user;
            Reply refused = Caller((string)request["userId"], (string)request["clientSecret"], out user);
            if (refused != null) return refused;
            string username = (string)request["username"] ?? "";
            (string userId, string password) registered;
            if (userNames.TryGetValue(username, out registered) && registered.userId != user.userId) return Reply.Error(409, "username_taken", username);
            userNames[username] = (user.userId, (string)request["pgPassword"]);
            return Reply.Json(NewSession(user));
        }

        private Reply PgConnect(JObject request)
        {
            string username = (string)request["username"] ?? "";
            (string userId, string password) registered;
            if (!userNames.TryGetValue(username, out registered)) return Reply.Error(404, "no_such_user", username);
            if (registered.password != (string)request["pgPassword"]) return Reply.Error(403, "wrong_password", username);
            return Reply.Json(NewSession(users[registered.userId]));
        }

        private Reply FacebookConnect(JObject request)
        {
            string fbUserId = (string)request["fbUserId"] ?? "";
            string userId;
            User user;
            if (facebookUsers.TryGetValue(fbUserId, out userId)) return Reply.Json(NewSession(users[userId]));
            // First use of this Facebook user: it is linked to the calling user.
            Reply refused = Caller((string)request["userId"], (string)request["clientSecret"], out user);
            if (refused != null) return refused;
            facebookUsers[fbUserId] = user.userId;
            return Reply.Json(NewSession(user));
        }

        private Reply WithSession(string userId, string sessionId, Func<User, Reply> handler)
        {
            string owner;
            if (!sessions.TryGetValue(sessionId, out owner) || owner != userId)
            {
                return Reply.Error(401, "invalid_session", sessionId);
            }
            return handler(users[userId]);
        }

        private Reply SessionPlayerEvent(User user, JObject envelope)
        {
            var playerEvent = envelope["playerEvent"];
            string type = (string)playerEvent["playerEventType"];
            var data = playerEvent["playerEventData"];
            switch (type)
            {
                case "SET_PLAYER_DATA":
                    user.name = (string)data["name"];
                    user.avatar = (string)data["avatar"];
                    return PlayerEventResult(type, new { type = "SetPlayerDataResponse" });
                case "GET_PLAYER_INFO":
                    User requested;
                    if (!users.TryGetValue((string)data["requestedUserId"] ?? "", out requested)) return Reply.Error(404, "no_such_user", (string)data["requestedUserId"]);
                    return PlayerEventResult(type, new { type = "PlayerInfoResponse", heroInfo = Hero(requested) });
                default:
                    return Reply.Error(400, "unknown_player_event", type);
            }
        }

        /// <summary>
        /// What the server holds of a player's hero. Nothing tells it the hero's experience or a unit's rank, runes or
        /// statues, so those are left out, but for the rune and statue slots the client reads without a null check: empty.
        /// </summary>
        private static JObject Hero(User user)
        {
            return new JObject
            {
                ["name"] = user.name,
                ["avatar"] = user.avatar,
                ["lineup"] = new JObject { ["unitLineup"] = user.lineup.DeepClone() },
                ["units"] = new JObject
                {
                    ["units"] = new JArray(user.units.Select(u => new JObject { ["unitId"] = u, ["filledRuneSlots"] = new JArray(), ["statues"] = new JObject() }))
                }
            };
        }

        private Reply PlayerState(User user)
        {
            return Reply.Json(new { timestamp = Now(), hero = user.templateLoaded ? Hero(user) : null, dungeons = (object)null });
        }

        private Reply ResetAll(string userId)
        {
            User user;
            if (!users.TryGetValue(userId, out user)) return Reply.Error(404, "no_such_user", userId);
            var fresh = new User { userId = user.userId, secret = user.secret };
            users[userId] = fresh;
            return Reply.Text("reset");
        }

        private Reply GameEventBatch(User user, JObject queue)
        {
            var results = new List<object>();
            var types = new List<string>();
            foreach (JObject gameEvent in queue["gameEvents"] ?? new JArray())
            {
                string type = (string)gameEvent["gameEventType"];
                var data = gameEvent["eventData"] as JObject ?? new JObject();
                types.Add(type);
                object failure = null;
                if (refusedGameEvents.Contains(type))
                {
                    failure = new
                    {
                        failureType = "REFUSED",
                        failureData = new { type = "Refused", message = "This server refuses " + type + " events.", debugMessage = type }
                    };
                }
                else if ((type == "COMPLETE_LOCATION" || type == "FAIL_LOCATION") && !user.startedRounds.Contains((string)data["gameRoundId"] ?? ""))
                {
                    failure = new
                    {
                        failureType = "UNKNOWN_GAME_ROUND",
                        failureData = new { type = "UnknownGameRound", message = "No START_LOCATION began this game round.", debugMessage = (string)data["gameRoundId"] }
                    };
                }
                if (failure != null)
                {
                    results.Add(new { eventId = (string)gameEvent["eventId"], eventResultType = "FAILURE", failure = failure });
                    continue;
                }
                results.Add(new
                {
                    eventId = (string)gameEvent["eventId"],
                    eventResultType = "SUCCESS",
                    eventResponseData = ApplyGameEvent(user, type, data)
                });
            }
            Console.WriteLine("  game events: " + string.Join(", ", types));
            return Reply.Json(new { eventResults = results, events = new object[0], player = (object)null });
        }

        private JObject ApplyGameEvent(User user, string type, JObject data)
        {
            var response = new JObject();
            response["type"] = type;
            switch (type)
            {
                case "START_LOCATION":
                    user.startedRounds.Add((string)data["gameRoundId"] ?? "");
                    response["gameplaySeed"] = Seed();
                    response["unitLootSeed"] = Seed();
                    break;
                case "COMPLETE_LOCATION":
                    response["rewardSeed"] = Seed();
                    break;
                case "PURCHASE_PRODUCT":
                    response["productId"] = data["productId"];
                    response["rewardSeed"] = Seed();
                    break;
                case "CLAIM_QUEST":
                    response["questId"] = data["questId"];
                    response["rewardSeed"] = Seed();
                    break;
                case "CLAIM_SCHEDULED_REWARD":
                    string scheduleId = (string)data["rewardScheduleId"] ?? "";
                    int claimed;
                    user.claimedRewards.TryGetValue(scheduleId, out claimed);
                    user.claimedRewards[scheduleId] = claimed + 1;
                    response["rewardScheduleId"] = scheduleId;
                    response["numClaimedRewards"] = claimed + 1;
                    response["lastClaimedOn"] = Now();
                    break;
                case "RAID_LOCATION":
                    string locationId = (string)data["locationId"] ?? "";
                    JObject raidState;
                    if (!user.raidStates.TryGetValue(locationId, out raidState))
                    {
                        raidState = new JObject { ["numRaids"] = 0, ["numRestarts"] = 0, ["firstRaidedOn"] = Now() };
                        user.raidStates[locationId] = raidState;
                    }
                    raidState["numRaids"] = (int)raidState["numRaids"] + 1;
                    response["raidState"] = raidState.DeepClone();
                    response["rewardSeed"] = Seed();
                    break;
                case "UPDATE_LINEUP":
                    user.lineup[(string)data["unitElement"] ?? "NONE"] = data["unitId"];
                    break;
                case "UNLOCK_UNIT_SUMMON_STONE":
                    string unitId = (string)data["unitId"];
                    if (unitId != null && !user.units.Contains(unitId)) user.units.Add(unitId);
                    break;
                case "SET_AUTO_GENERATED_PLAYER_DATA":
                    user.name = (string)data["name"];
                    user.avatar = (string)data["avatar"];
                    break;
                case "CHEAT__RESET_ALL":
                    user.templateLoaded = false;
                    break;
            }
            return response;
        }

        private Reply SavePlayerTemplate(JObject request)
        {
            string templateId = (string)request["playerTemplateId"];
            if (templates.ContainsKey(templateId) && !(bool)request["overwrite"])
            {
                return Reply.Error(409, "template_exists", templateId);
            }
            User user;
            if (!users.TryGetValue((string)request["userId"] ?? "", out user)) return Reply.Error(404, "no_such_user", (string)request["userId"]);
            templates[templateId] = new JObject
            {
                ["playerTemplateId"] = templateId,
                ["description"] = request["description"],
                ["lastUpdatedOn"] = Now(),
                ["universeVersion"] = request["universeVersion"],
                ["hero"] = Hero(user)
            };
            return Reply.Text("saved");
        }

        private Reply LoadPlayerTemplate(string userId, string templateId)
        {
            User user;
            JObject template;
            if (!users.TryGetValue(userId, out user)) return Reply.Error(404, "no_such_user", userId);
            if (!templates.TryGetValue(templateId, out template)) return Reply.Error(404, "no_such_template", templateId);
            var hero = template["hero"];
            user.name = (string)hero["name"];
            user.avatar = (string)hero["avatar"];
            user.lineup = (JObject)hero["lineup"]["unitLineup"].DeepClone();
            user.units = hero["units"]["units"].Select(u => (string)u["unitId"]).ToList();
            user.templateLoaded = true;
            return Reply.Text("loaded");
        }
    }
}
