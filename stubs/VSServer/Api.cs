// Stand-in for the game's VS server: the calls of the client's VS*Service classes (users, password reset,
// feedback, matchmaking, turn-based games, arena), answered from what is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VSServer
{
	internal sealed class User
	{
		public string Uuid, Name, UserUniq, Email, PasswordHash, TempPasswordHash, Secret, PushToken;
		public ulong? UserId;
		public double? Rating;
		public DateTime? FirstLoginAt, LastLoginAt;
		public string ArenaData, ArenaName;
		public long ArenaStrength;
	}

	internal sealed class Game
	{
		public string Uuid, UuidOne, UuidTwo, UuidTurn, UuidChallenge, Status, ShortData, Data;
		public long Turn;
		public DateTime FirstTurnAt, LastTurnAt, ChangedAt;
		public HashSet<string> Notify = new HashSet<string>();
	}

	internal sealed class ApiError : Exception
	{
		public readonly int Status;

		public ApiError(int status, string message) : base(message)
		{
			Status = status;
		}
	}

	internal sealed class Api
	{
		private const string DateFormat = "yyyy-MM-ddTHH:mm:ss.ffffff";
		private readonly object sync = new object();
		private readonly List<User> users = new List<User>();
		private readonly List<Game> games = new List<Game>();
		private readonly List<string> feedback = new List<string>();
		private readonly Random random = new Random();
		private readonly int port;
		private readonly Action<string> log;

		public Api(int port, Action<string> log)
		{
			this.port = port;
			this.log = log;
		}

		public static Response Error(int status, string message)
		{
			Response response = new Response { Status = status };
			response.Headers["X-Error"] = message;
			return response;
		}

		public Response Handle(Request r)
		{
			lock (sync)
			{
				try
				{
					return Route(r);
				}
				catch (ApiError e)
				{
					return Error(e.Status, e.Message);
				}
				catch (Exception e)
				{
					return Error(500, e.GetType().Name + ": " + e.Message.Replace('\r', ' ').Replace('\n', ' '));
				}
			}
		}

		private Response Route(Request r)
		{
			// "user/<uuid>/game/<gameUuid>/notify" becomes "user/*/game/*/notify".
			string[] shape = r.Path.ToArray();
			if (shape.Length > 1 && shape[0] == "user")
			{
				shape[1] = "*";
			}
			if (shape.Length > 3 && shape[0] == "user" && shape[2] == "game")
			{
				shape[3] = "*";
			}
			string u = shape.Length > 1 ? r.Path[1] : null;
			string g = shape.Length > 3 ? r.Path[3] : null;
			switch (r.Method + " " + string.Join("/", shape))
			{
				case "POST user": return CreateUser(r);
				case "PUT user": return PutUser(r, null);
				case "PUT user/*": return PutUser(r, u);
				case "GET user": return Ok(UserJson(Required(FindByQuery(r.Query)), false));
				case "GET user/*": return Ok(UserJson(Required(users.Find(x => x.Uuid == u)), false));
				case "GET users": return Ok(new JArray(users.Select(x => UserJson(x, false))));
				case "GET users/matchmaking": return Ok(new JArray(users.Where(x => WaitingGame(x) != null).Select(x => UserJson(x, false))));
				case "POST password": return ResetPassword(r);
				case "POST user/*/feedback": return Feedback(r, Authed(r, u));
				case "POST user/*/game": return PostGame(r, Authed(r, u));
				case "GET user/*/games": return GetGames(r, Authed(r, u));
				case "PUT user/*/game/*": return UpdateGame(r, Authed(r, u), g);
				case "POST user/*/game/*/notify": return NotifyGame(Authed(r, u), g);
				case "DELETE user/*/game/*": return DeleteGame(Authed(r, u), g);
				case "GET user/*/game/*/data": return new Response { ContentType = "text/plain", Body = OwnGame(Authed(r, u), g).Data ?? "" };
				case "POST user/*/arena": return Arena(r, Authed(r, u));
				default: throw new ApiError(404, "No such call: " + r.Method + " /" + r.App + "/" + string.Join("/", r.Path));
			}
		}

		// ---- users ----

		private Response CreateUser(Request r)
		{
			JObject body = Body(r);
			bool invited = body["Invited"] != null && body["Invited"].Type == JTokenType.Boolean && (bool)body["Invited"];
			if (invited)
			{
				Authed(r.Header("X-Referer-UserUuid"), r.Header("X-Referer-Secret"));
			}
			User user = new User { Uuid = Guid.NewGuid().ToString() };
			SetDetails(user, body);
			// A password the client chose (X-Password, already hashed), else one made here; an invited user gets none back.
			string password = r.Header("X-Password");
			user.PasswordHash = password != null ? password.ToLowerInvariant() : Md5Hex(Guid.NewGuid().ToString());
			users.Add(user);
			Response response = Ok(UserJson(user, true));
			if (!invited)
			{
				response.Headers["X-Password"] = user.PasswordHash;
			}
			return response;
		}

		// PUT /user[/<uuid>|?UserId=|?UserUniq=]: a login when X-Password is sent, else an update of the user holding X-Secret.
		private Response PutUser(Request r, string uuid)
		{
			string password = r.Header("X-Password");
			if (password == null)
			{
				if (uuid == null || r.Header("X-Secret") == null)
				{
					throw new ApiError(400, "Missing credentials");
				}
				User updated = Authed(r, uuid);
				SetDetails(updated, Body(r));
				return Ok(UserJson(updated, true));
			}
			User user = uuid != null ? users.Find(x => x.Uuid == uuid) : FindByQuery(r.Query);
			bool temporary = user != null && Same(password, user.TempPasswordHash);
			if (user == null || !(Same(password, user.PasswordHash) || temporary))
			{
				throw new ApiError(400, "Invalid credentials");
			}
			if (temporary)
			{
				user.PasswordHash = user.TempPasswordHash;
				user.Secret = null;
			}
			user.TempPasswordHash = null;
			JObject body = Body(r);
			user.PushToken = Str(body, "APNToken") ?? Str(body, "GCMToken") ?? user.PushToken;
			if (body["Rating"] != null)
			{
				user.Rating = Num(body, "Rating");
			}
			user.Secret = user.Secret ?? Guid.NewGuid().ToString("N");
			user.LastLoginAt = Now();
			user.FirstLoginAt = user.FirstLoginAt ?? user.LastLoginAt;
			Response response = Ok(UserJson(user, true));
			response.Headers["X-Secret"] = user.Secret;
			return response;
		}

		private void SetDetails(User user, JObject body)
		{
			string name = Str(body, "Name"), uniq = Str(body, "UserUniq"), email = Str(body, "Email");
			ulong? id = ULong(body, "UserId");
			if (uniq != null && users.Exists(x => x != user && x.UserUniq == uniq))
			{
				throw new ApiError(409, "UserUniq already taken");
			}
			if (id != null && users.Exists(x => x != user && x.UserId == id))
			{
				throw new ApiError(409, "UserId already taken");
			}
			user.Name = name ?? user.Name;
			user.UserUniq = uniq ?? user.UserUniq;
			user.Email = email ?? user.Email;
			user.UserId = id ?? user.UserId;
		}

		private Response ResetPassword(Request r)
		{
			User user = Required(FindByQuery(r.Query));
			if (string.IsNullOrEmpty(user.Email))
			{
				throw new ApiError(400, "User has no e-mail address");
			}
			// The real server e-mails a temporary password; here the "mail" goes to the log.
			string raw = Guid.NewGuid().ToString("N").Substring(0, 8);
			user.TempPasswordHash = Md5Hex(raw);
			log("mail to " + user.Email + ": your temporary password is " + raw);
			return Ok(new JObject());
		}

		private Response Feedback(Request r, User user)
		{
			string message = Str(Body(r), "Message");
			if (string.IsNullOrEmpty(message))
			{
				throw new ApiError(400, "Message required");
			}
			feedback.Add(user.Uuid + ": " + message);
			log("feedback from " + user.Uuid + ": " + message);
			return Ok(new JObject());
		}

		// ---- turn-based games ----

		// POST /user/<uuid>/game: with an opponent (Uuid, UserId or UserUniq) a new game; without one, matchmaking.
		private Response PostGame(Request r, User me)
		{
			JObject body = Body(r);
			string data = Str(body, "Data") ?? "";
			if (body["Uuid"] == null && body["UserId"] == null && body["UserUniq"] == null)
			{
				return Matchmake(r, me, data);
			}
			string uuid = Str(body, "Uuid"), uniq = Str(body, "UserUniq");
			ulong? id = ULong(body, "UserId");
			User other = users.Find(x => uuid != null ? x.Uuid == uuid : id != null ? x.UserId == id : x.UserUniq == uniq);
			if (other == null)
			{
				throw new ApiError(404, "No such opponent");
			}
			if (other == me)
			{
				throw new ApiError(400, "Cannot play against yourself");
			}
			string challenge = Str(body, "UuidChallenge");
			if (challenge != null)
			{
				OwnGame(me, challenge);
			}
			Game game = NewGame(me, data);
			game.UuidTwo = other.Uuid;
			game.UuidChallenge = challenge;
			game.ShortData = Str(body, "ShortData");
			game.Turn = 1;
			game.UuidTurn = other.Uuid;
			return Ok(GameJson(r, game, me));
		}

		// Joins the oldest game waiting for an opponent (Turn 0, the joiner's turn: the client reads Turn == 0 as
		// "has opponent"), else waits in a game of one's own (Turn -1, no opponent), made once.
		private Response Matchmake(Request r, User me, string data)
		{
			Game game = games.Find(x => x.UuidTwo == null && x.UuidOne != me.Uuid);
			if (game != null)
			{
				game.UuidTwo = me.Uuid;
				game.Turn = 0;
				game.UuidTurn = me.Uuid;
				game.LastTurnAt = game.ChangedAt = Now();
			}
			else if ((game = WaitingGame(me)) == null)
			{
				game = NewGame(me, data);
				game.Turn = -1;
			}
			return Ok(GameJson(r, game, me));
		}

		private Response GetGames(Request r, User me)
		{
			DateTime since = DateTime.MinValue;
			if (r.Query.TryGetValue("DateTime", out string text)
				&& !DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out since)
				&& !DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out since))
			{
				throw new ApiError(400, "Bad DateTime");
			}
			IEnumerable<Game> mine = games.Where(x => (x.UuidOne == me.Uuid || x.UuidTwo == me.Uuid) && x.ChangedAt > since);
			return Ok(new JArray(mine.Select(x => GameJson(r, x, me))));
		}

		// Any player of the game may update it; with an opponent, the turn passes to the other player.
		private Response UpdateGame(Request r, User me, string uuid)
		{
			Game game = OwnGame(me, uuid);
			JObject body = Body(r);
			string data = Str(body, "Data");
			if (data == null)
			{
				throw new ApiError(400, "Data required");
			}
			game.Data = data;
			game.Status = Str(body, "Status") ?? game.Status;
			game.ShortData = Str(body, "ShortData") ?? game.ShortData;
			game.Notify.Remove(me.Uuid);
			if (game.UuidTwo != null)
			{
				game.Turn++;
				game.UuidTurn = Other(game, me);
			}
			game.LastTurnAt = game.ChangedAt = Now();
			return Ok(GameJson(r, game, me));
		}

		// Nothing is pushed to a device here: the other player sees Notify true on the game until their next update.
		private Response NotifyGame(User me, string uuid)
		{
			Game game = OwnGame(me, uuid);
			if (game.UuidTwo == null)
			{
				throw new ApiError(409, "The game has no opponent yet");
			}
			game.Notify.Add(Other(game, me));
			game.ChangedAt = Now();
			return Ok(new JObject());
		}

		private Response DeleteGame(User me, string uuid)
		{
			games.Remove(OwnGame(me, uuid));
			return Ok(new JObject());
		}

		private Game NewGame(User me, string data)
		{
			Game game = new Game { Uuid = Guid.NewGuid().ToString(), UuidOne = me.Uuid, Data = data };
			game.FirstTurnAt = game.LastTurnAt = game.ChangedAt = Now();
			games.Add(game);
			return game;
		}

		private Game WaitingGame(User user)
		{
			return games.Find(x => x.UuidTwo == null && x.UuidOne == user.Uuid);
		}

		private Game OwnGame(User me, string uuid)
		{
			Game game = games.Find(x => x.Uuid == uuid);
			if (game == null || (game.UuidOne != me.Uuid && game.UuidTwo != me.Uuid))
			{
				throw new ApiError(404, "No such game");
			}
			return game;
		}

		private static string Other(Game game, User me)
		{
			return game.UuidOne == me.Uuid ? game.UuidTwo : game.UuidOne;
		}

		// ---- arena ----

		// Stores the caller's arena data, then answers three opponents among the players whose strength is nearest
		// (the caller's own data when no one else has uploaded any), easy to hard by strength.
		private Response Arena(Request r, User me)
		{
			JObject body = Body(r);
			string data = Str(body, "Data");
			if (!IsArenaData(data))
			{
				throw new ApiError(400, "Data must be a JSON object with Deck, Name and Tex");
			}
			me.ArenaData = data;
			me.ArenaName = Str(body, "Name");
			me.ArenaStrength = (long)Num(body, "Strength");
			List<User> pool = users.Where(x => x != me && x.ArenaData != null)
				.OrderBy(x => Math.Abs(x.ArenaStrength - me.ArenaStrength)).Take(10).ToList();
			if (pool.Count == 0)
			{
				pool.Add(me);
			}
			List<User> picked = pool.OrderBy(x => random.Next()).Take(3).OrderBy(x => x.ArenaStrength).ToList();
			return Ok(new JObject
			{
				["easy"] = Opponent(picked[0], me),
				["medium"] = Opponent(picked[picked.Count / 2], me),
				["hard"] = Opponent(picked[picked.Count - 1], me)
			});
		}

		// Reward: 25 nuts (the client's default) scaled by the opponent's strength against the caller's, 10 to 50.
		private static JObject Opponent(User opponent, User me)
		{
			long reward = 25;
			if (opponent.ArenaStrength > 0 && me.ArenaStrength > 0)
			{
				reward = Math.Clamp((long)Math.Round(25.0 * opponent.ArenaStrength / me.ArenaStrength), 10, 50);
			}
			return new JObject { ["Data"] = opponent.ArenaData, ["Name"] = opponent.ArenaName, ["Reward"] = reward };
		}

		// What ArenaModePanel.ReadOpponentData needs of an opponent's Data: Deck, Name, Tex as strings, PowerType a numeric string.
		private static bool IsArenaData(string data)
		{
			try
			{
				JObject o = data == null ? null : Parse(data);
				return o != null && new[] { "Deck", "Name", "Tex" }.All(k => o[k] != null && o[k].Type == JTokenType.String)
					&& (o["Combos"] == null || o["Combos"].Type == JTokenType.String)
					&& (o["PowerType"] == null || (o["PowerType"].Type == JTokenType.String && int.TryParse((string)o["PowerType"], out _)));
			}
			catch (JsonException)
			{
				return false;
			}
		}

		// ---- helpers ----

		private User Authed(Request r, string uuid)
		{
			return Authed(uuid, r.Header("X-Secret"));
		}

		private User Authed(string uuid, string secret)
		{
			User user = users.Find(x => x.Uuid == uuid);
			if (user == null || user.Secret == null || secret != user.Secret)
			{
				throw new ApiError(401, "Invalid secret");
			}
			return user;
		}

		private User FindByQuery(Dictionary<string, string> query)
		{
			if (query.TryGetValue("UserId", out string text))
			{
				return ulong.TryParse(text, out ulong id) ? users.Find(x => x.UserId == id) : null;
			}
			if (query.TryGetValue("UserUniq", out string uniq))
			{
				return users.Find(x => x.UserUniq == uniq);
			}
			throw new ApiError(400, "UserId or UserUniq required");
		}

		private static User Required(User user)
		{
			if (user == null)
			{
				throw new ApiError(404, "No such user");
			}
			return user;
		}

		// Email only to the user themself.
		private static JObject UserJson(User user, bool own)
		{
			JObject o = new JObject { ["Uuid"] = user.Uuid, ["Name"] = user.Name, ["UserUniq"] = user.UserUniq };
			if (own)
			{
				o["Email"] = user.Email;
			}
			if (user.UserId != null)
			{
				o["UserId"] = user.UserId.Value;
			}
			if (user.FirstLoginAt != null)
			{
				o["FirstLoginAt"] = Date(user.FirstLoginAt.Value);
				o["LastLoginAt"] = Date(user.LastLoginAt.Value);
			}
			return o;
		}

		// The game as the viewer sees it: Other* is the other player, Notify the viewer's flag, Url where the viewer gets Data.
		private JObject GameJson(Request r, Game game, User viewer)
		{
			JObject o = new JObject
			{
				["Uuid"] = game.Uuid, ["UuidOne"] = game.UuidOne, ["UuidTwo"] = game.UuidTwo, ["UuidTurn"] = game.UuidTurn,
				["Turn"] = game.Turn, ["Status"] = game.Status, ["ShortData"] = game.ShortData, ["UuidChallenge"] = game.UuidChallenge,
				["FirstTurnAt"] = Date(game.FirstTurnAt), ["LastTurnAt"] = Date(game.LastTurnAt),
				["Notify"] = game.Notify.Contains(viewer.Uuid),
				["Url"] = "http://127.0.0.1:" + port + "/" + Uri.EscapeDataString(r.App) + "/user/" + viewer.Uuid + "/game/" + game.Uuid + "/data"
			};
			User other = users.Find(x => x.Uuid == Other(game, viewer));
			if (other != null)
			{
				o["OtherUuid"] = other.Uuid;
				o["OtherName"] = other.Name;
				o["OtherUserUniq"] = other.UserUniq;
				if (other.UserId != null)
				{
					o["OtherUserId"] = other.UserId.Value;
				}
			}
			return o;
		}

		private static Response Ok(JToken body)
		{
			return new Response { Body = body.ToString(Formatting.None) };
		}

		private static JObject Body(Request r)
		{
			if (string.IsNullOrWhiteSpace(r.Body))
			{
				return new JObject();
			}
			try
			{
				return Parse(r.Body);
			}
			catch (JsonException)
			{
				throw new ApiError(400, "The body is not a JSON object");
			}
		}

		// Strings stay strings (no date guessing), so what the client sent is what is stored and answered.
		private static JObject Parse(string json)
		{
			return JObject.Load(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
		}

		private static string Str(JObject body, string key)
		{
			JToken token = body[key];
			if (token == null || token.Type == JTokenType.Null)
			{
				return null;
			}
			if (token.Type != JTokenType.String)
			{
				throw new ApiError(400, key + " must be a string");
			}
			return (string)token;
		}

		private static ulong? ULong(JObject body, string key)
		{
			JToken token = body[key];
			if (token == null || token.Type == JTokenType.Null)
			{
				return null;
			}
			if ((token.Type == JTokenType.Integer || token.Type == JTokenType.String) && ulong.TryParse(token.ToString(), out ulong value))
			{
				return value;
			}
			throw new ApiError(400, key + " must be a whole number");
		}

		private static double Num(JObject body, string key)
		{
			JToken token = body[key];
			if (token == null || token.Type == JTokenType.Null)
			{
				return 0;
			}
			if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
			{
				return (double)token;
			}
			if (token.Type == JTokenType.String && double.TryParse((string)token, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
			{
				return value;
			}
			throw new ApiError(400, key + " must be a number");
		}

		private static bool Same(string password, string hash)
		{
			return hash != null && string.Equals(password, hash, StringComparison.OrdinalIgnoreCase);
		}

		private static string Md5Hex(string raw)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(raw))).ToLowerInvariant();
		}

		// UTC to the microsecond, written without a zone so the client's DateTime.TryParse keeps the value.
		private static DateTime Now()
		{
			long ticks = DateTime.UtcNow.Ticks;
			return new DateTime(ticks - ticks % 10, DateTimeKind.Unspecified);
		}

		private static string Date(DateTime time)
		{
			return time.ToString(DateFormat, CultureInfo.InvariantCulture);
		}
	}
}
