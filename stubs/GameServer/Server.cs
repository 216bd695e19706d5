// Stand-in for the game's own server (saves, tuning data, versions, receipts, gifts, tournaments,
// the quest list, spins drawn for each theme added to it, in Spins.cs):
// a plain HTTP server on 127.0.0.1 that answers each request the game's RemoteSaves makes, in the
// form RemoteSaves reads, and keeps in memory what is sent to it (saves, which device and social
// id belong to which guid, tournament scores, user errors). It makes no tuning of its
// own: it hands out the tuning data it is given, with the server time. Receipts are refused
// unless the caller (a test) sets AcceptReceipts. The server's URL goes into the game's
// GAME_SERVER_URL setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		class Player
		{
			public string guid;
			public string deviceId;
			public string save;
			public int saveVersion;
			public string variant;
			public string pushToken;
			public readonly HashSet<string> claimedGifts = new HashSet<string>();
		}

		readonly HttpListener _listener = new HttpListener();
		readonly object _lock = new object();
		readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
		readonly Dictionary<string, string> _deviceGuids = new Dictionary<string, string>();
		readonly Dictionary<string, string> _socialGuids = new Dictionary<string, string>();
		double _promoHoursOffset;

		public string Url { get; private set; }

		/// <summary>
		/// The tuning data (a JSON object) handed out with a save's answer; serverTime is set on it.
		/// </summary>
		public string TuningJson = "{}";
		/// <summary>
		/// The quest list handed out with a save's answer that asks for it: one quest a line, as
		/// Quest.ParseQuest reads it, # for a comment. This server has no quests.
		/// </summary>
		public string QuestList = "# no quests\n";
		/// <summary>
		/// The promos (a JSON array: store packages, sales, subscriptions) handed out with the
		/// tuning data and with a save that asks for them; none while empty.
		/// </summary>
		public string PromosJson;
		public int RequiredVersion;
		public int OptionalVersion;
		/// <summary>
		/// Receipts are checked as not valid unless this is set.
		/// </summary>
		public bool AcceptReceipts;

		public readonly List<string> UserErrors = new List<string>();

		Server()
		{
		}

		/// <summary>
		/// Starts a server on a free port of 127.0.0.1.
		/// </summary>
		public static Server Start()
		{
			var server = new Server();
			int port = FreePort();
			server.Url = "http://127.0.0.1:" + port;
			server._listener.Prefixes.Add(server.Url + "/");
			server._listener.Start();
			Task.Run(server.Listen);
			return server;
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			try
			{
				_listener.Stop();
				_listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// The save kept for a guid (encrypted, as the game sent it), or null.
		/// </summary>
		public string GetSave(string guid)
		{
			lock (_lock)
			{
				Player player;
				return _players.TryGetValue(guid ?? "", out player) ? player.save : null;
			}
		}

		async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Reply(context, 500, e.Message);
				}
			}
		}

		void Handle(HttpListenerContext context)
		{
			Dictionary<string, string> form = ReadForm(context.Request);
			foreach (string key in context.Request.QueryString.AllKeys)
			{
				if (key != null)
				{
					form[key] = context.Request.QueryString[key];
				}
			}

			// The first part of the path names the server (prod, dev, stage, local): all are this one.
			string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			string route = string.Join("/", parts.Skip(1));
			string answer;
			lock (_lock)
			{
				answer = Answer(route, form);
			}
			if (answer == null)
			{
				Reply(context, 404, "not found: " + route);
			}
			else
			{
				Reply(context, 200, answer);
			}
		}

		string Answer(string route, Dictionary<string, string> form)
		{
			switch (route)
			{
				case "Ping":
				case "Invite":
					return "ok";
				case "files/version":
					return Json(new JObject { ["required"] = RequiredVersion, ["optional"] = OptionalVersion });
				case "Save":
					return Save(form);
				case "RegisterGuid":
					GetPlayer(form, true).deviceId = Decode(form, "_deviceId");
					_deviceGuids[Decode(form, "_deviceId")] = Decode(form, "_guid");
					return "ok";
				case "RegisterSocialNetwork":
					return RegisterSocialNetwork(form);
				case "PushToken":
					GetPlayer(form, true).pushToken = Field(form, "token");
					return "ok";
				case "Variant":
					GetPlayer(form, true).variant = Field(form, "forcePromo");
					return "ok";
				case "Dau":
				case "LogDump":
					return "ok";
				case "UserErrors":
					UserErrors.Add(Field(form, "_json"));
					return "ok";
				case "Tracking/user":
				case "Subscriptions":
				case "Tracking/event3":
					return "0";
				case "ClaimGift":
					GetPlayer(form, true).claimedGifts.Add(Decode(form, "_giftGuid"));
					return "ok";
				case "ClaimActionLink":
					return Json(new JObject { ["freeGifts"] = new JArray() });
				case "WinNotifications":
					return "[]";
				case "Tournaments/List":
				case "Tournaments/Payouts":
				case "Tournaments/Results":
				case "Tournaments/PostScore":
				case "Tournaments/PostProgressiveScore":
					return Tournaments(route, form);
				case "VerifyReceipt":
					return VerifyReceipt(form);
				case "PersonalPromo/AddDateHourOffset":
					_promoHoursOffset = form.ContainsKey("reset") ? 0 : _promoHoursOffset + double.Parse(Field(form, "hours"));
					return _promoHoursOffset.ToString("R");
				default:
					return null;
			}
		}

		#region Saves and guids

		/// <summary>
		/// Keeps the save under its guid. A save without a guid gets the guid this device played
		/// with (and its save, when it registers the device), or a new one.
		/// </summary>
		string Save(Dictionary<string, string> form)
		{
			string guid = Decode(form, "_guid");
			string deviceId = Decode(form, "_deviceId");
			bool registerDevice = Field(form, "registerDevice") == "1";
			int rid = Int(form, "rid");
			var response = new JObject();

			Player player;
			string knownGuid;
			if (string.IsNullOrEmpty(guid) && registerDevice && _deviceGuids.TryGetValue(deviceId, out knownGuid)
				&& _players.TryGetValue(knownGuid, out player) && player.save != null)
			{
				// This device played before: its save goes back instead of this new one.
				response["gr"] = GuidResponse(player.guid, true, player.deviceId, player.save, rid);
			}
			else
			{
				if (string.IsNullOrEmpty(guid))
				{
					guid = Guid.NewGuid().ToString("N");
				}
				if (!_players.TryGetValue(guid, out player))
				{
					player = new Player { guid = guid, deviceId = deviceId };
					_players[guid] = player;
				}
				if (registerDevice)
				{
					_deviceGuids[deviceId] = guid;
				}
				player.save = Field(form, "_json");
				player.saveVersion++;
				response["gr"] = GuidResponse(guid, false, player.deviceId, null, rid);
				response["saveVersion"] = player.saveVersion;
			}

			response["deviceId"] = deviceId;
			JObject tuning = JObject.Parse(string.IsNullOrEmpty(TuningJson) ? "{}" : TuningJson);
			if (Field(form, "tuning") == "1")
			{
				tuning["serverTime"] = DateTime.UtcNow.ToString("o");
				response["t"] = tuning;
			}
			// The promos come with the tuning data, and with a save that asks for them.
			if ((Field(form, "tuning") == "1" || Field(form, "promos") == "1") && !string.IsNullOrEmpty(PromosJson))
			{
				response["p"] = JArray.Parse(PromosJson);
			}
			// The piggy bank's level (its price, VIP points, base and caps), which the game takes
			// from each save's answer: the tuning data's b.
			if (tuning["b"] != null)
			{
				response["b"] = tuning["b"];
			}
			if (!string.IsNullOrEmpty(Field(form, "spins")))
			{
				response["s"] = Spins(Field(form, "spins"));
			}
			if (Field(form, "quests") == "1" && QuestList != null)
			{
				response["ql"] = QuestList;
			}
			if (Field(form, "gifts") == "1")
			{
				response["gi"] = Gifts(player);
			}
			return Json(response);
		}

		static JObject GuidResponse(string guid, bool hasData, string deviceId, string pdJson, int rid)
		{
			return Hashed(new global::GuidResponse { guid = guid, hasData = hasData, deviceId = deviceId, pdJson = pdJson, rid = rid });
		}

		/// <summary>
		/// A hashed answer is the game's own message, hashed and written as its client hashes and
		/// reads it.
		/// </summary>
		static JObject Hashed(ValidatingMessage message)
		{
			message.SetHash();
			return JObject.Parse(JsonFx.Json.JsonWriter.Serialize(message));
		}

		/// <summary>
		/// A social id already linked to another guid answers that guid and its save; else it is
		/// linked to the caller's guid.
		/// </summary>
		string RegisterSocialNetwork(Dictionary<string, string> form)
		{
			string key = Field(form, "snType") + ":" + Decode(form, "_snId");
			string guid = Decode(form, "_guid");
			int rid = Int(form, "rid");
			string linkedGuid;
			Player player;
			if (_socialGuids.TryGetValue(key, out linkedGuid) && linkedGuid != guid && _players.TryGetValue(linkedGuid, out player))
			{
				return Json(GuidResponse(player.guid, player.save != null, player.deviceId, player.save, rid));
			}
			player = GetPlayer(form, true);
			_socialGuids[key] = guid;
			return Json(GuidResponse(guid, false, player.deviceId, null, rid));
		}

		Player GetPlayer(Dictionary<string, string> form, bool create)
		{
			string guid = Decode(form, "_guid") ?? "";
			Player player;
			if (!_players.TryGetValue(guid, out player) && create)
			{
				player = new Player { guid = guid, deviceId = Decode(form, "_deviceId") };
				_players[guid] = player;
			}
			return player;
		}

		#endregion

		string VerifyReceipt(Dictionary<string, string> form)
		{
			JObject receipt = JObject.Parse(Field(form, "receipt") ?? "{}");
			string receiptId = (string)receipt["txId"];
			string guid = Decode(form, "_guid");
			string deviceId = Decode(form, "_deviceId");
			int rid = Int(form, "rid");
			return Json(Hashed(new ReceiptVerificationResponse { guid = guid, valid = AcceptReceipts, deviceId = deviceId, receiptId = receiptId, rid = rid }));
		}

		#region Http

		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			var form = new Dictionary<string, string>();
			if (!request.HasEntityBody)
			{
				return form;
			}
			string body;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			if (request.ContentType == null || !request.ContentType.StartsWith("application/x-www-form-urlencoded"))
			{
				return form;
			}
			foreach (string pair in body.Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			return form;
		}

		static string Field(Dictionary<string, string> form, string name)
		{
			string value;
			return form.TryGetValue(name, out value) ? value : null;
		}

		static int Int(Dictionary<string, string> form, string name)
		{
			int value;
			return int.TryParse(Field(form, name), out value) ? value : 0;
		}

		/// <summary>
		/// The game sends ids in Base64 of their UTF-16 text.
		/// </summary>
		static string Decode(Dictionary<string, string> form, string name)
		{
			string value = Field(form, name);
			return value == null ? null : Encoding.Unicode.GetString(Convert.FromBase64String(value));
		}

		static string Json(JToken token)
		{
			return token.ToString(Formatting.None);
		}

		static void Reply(HttpListenerContext context, int status, string text)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				context.Response.StatusCode = status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
