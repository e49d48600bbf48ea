// Services of guilds, the player-rank leaderboard and chat (over HTTP and the chat WebSocket), on the guilds kept in the server state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStub
{
	// A guild kept by the server; its members are users of the state (their GuildId and GuildRole say so).
	public class GuildState
	{
		public string Id;
		public string PublicId;
		public string Name;
		public string Description = "";
		public string Web = "";
		public int MinRank;
		public bool Open = true;
		public DateTime CreationDate;
		public int Level = 1;
		public int Xp;
		public int Tokens;
		public int Infamy;
		public string ChatTopic = "";
		public string CreatorId;
		// Static-model ids of the flag: foreground, background, foreground colour, background colour.
		public string[] Flag = new string[4];
		// Element ids by the guild level whose slot holds them.
		public Dictionary<int, string> Elements = new Dictionary<int, string>();
		public List<UserState> Members = new List<UserState>();
		public List<GuildRequestState> Requests = new List<GuildRequestState>();
		public Dictionary<string, int> Donations = new Dictionary<string, int>();
		public List<ChatMessageState> Chat = new List<ChatMessageState>();
		public readonly List<ChatConnection> Connections = new List<ChatConnection>();
		// Whether it waits for war opponents, its warfare and its tournament participation (kept by the war services).
		public bool Match;
		public WarfareState Warfare;
		public ParticipationState Participation;
	}

	public class GuildRequestState
	{
		public string Id;
		public UserState User;
		public DateTime Date;
	}

	// A guild gift waiting for its user to redeem it.
	public class GiftState
	{
		public string Id;
		public string GiftItemId;
		public DateTime CreationDate;
	}

	public class ChatMessageState
	{
		public string UserId;
		public string Name;
		public int Level;
		public int Role;
		public string Text;
		public long Date;
	}

	// A chat WebSocket that has authenticated: its user and guild; whole text messages are sent one at a time.
	public class ChatConnection
	{
		public WebSocket Socket;
		public UserState User;
		public GuildState Guild;

		public void Send(Dictionary<string, object> message)
		{
			byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message));
			lock (this)
			{
				try
				{
					Socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				}
				catch (Exception)
				{
					// A closed socket is removed by its own reader.
				}
			}
		}
	}

	public static class GuildServices
	{
		public const int ROLE_BASIC = 1;
		public const int ROLE_ELITE = 2;
		public const int ROLE_OWNER = 4;

		// Conflict codes the game's ConflictErrors reads.
		private const int CONFLICT_GUILD_NOT_FOUND = 1;
		private const int CONFLICT_USER_HAS_NOT_GUILD = 2;

		private const int GUILDS_PER_PAGE = 20;

		public static void Register(GameServer server)
		{
			server.AddService("guild", Search);
			server.AddService("guild/recommended", Recommended);
			server.AddService("guild/data", Data);
			server.AddService("guild/create", Create);
			server.AddService("guild/edit", Edit);
			server.AddService("guild/element/edit", ElementEdit);
			server.AddService("guild/transfer", Transfer);
			server.AddService("guild/join", Join);
			server.AddService("guild/leave", Leave);
			server.AddService("guild/join/request", JoinRequest);
			server.AddService("guild/join/request/solve", JoinRequestSolve);
			server.AddService("guild/user/edit", UserEdit);
			server.AddService("guild/user/boot", UserBoot);
			server.AddService("guild/token/donate", TokenDonate);
			server.AddService("guild/level/upgrade", LevelUpgrade);
			server.AddService("guild/gift/list", GiftList);
			server.AddService("guild/gift/redeem", GiftRedeem);
			server.AddService("guild/chat/topic/update", ChatTopicUpdate);
			server.AddService("leaderboard/playerrank", PlayerRank);
			server.AddService("chat/message", ChatMessage);
			server.AddService("chat/poll", ChatPoll);
			server.AddWebSocket("chat", context => Task.Run(() => ServeChat(server.State, context)));
		}

		////////////////////
		// STATE
		////////////////////

		// A guild of the owner, with the static model's first flag parts.
		public static GuildState CreateGuild(ServerState state, UserState owner, string name, bool open)
		{
			GuildState guild = new GuildState();
			guild.Id = ServerState.NewId();
			guild.PublicId = guild.Id.Substring(0, 6);
			guild.Name = name;
			guild.Open = open;
			guild.CreationDate = state.Now;
			guild.CreatorId = owner.Id;
			string[] flagClasses = { "SMFlagForeground", "SMFlagBackground", "SMFlagColor", "SMFlagColor" };
			for (int i = 0; i < flagClasses.Length; i++)
			{
				guild.Flag[i] = state.StaticModel.All(flagClasses[i]).First().GetProperty("_id").GetString();
			}
			state.Guilds[guild.Id] = guild;
			AddMember(state, guild, owner, ROLE_OWNER);
			return guild;
		}

		public static void AddMember(ServerState state, GuildState guild, UserState user, int role)
		{
			guild.Members.Add(user);
			user.GuildId = guild.Id;
			user.GuildRole = role;
			user.GuildDate = state.Now;
		}

		public static void AddRequest(ServerState state, GuildState guild, UserState user)
		{
			guild.Requests.Add(new GuildRequestState { Id = ServerState.NewId(), User = user, Date = state.Now });
		}

		// The member leaves; an empty guild is gone, and an owner's guild passes to the longest member.
		private static void RemoveMember(ServerState state, GuildState guild, UserState user)
		{
			guild.Members.Remove(user);
			bool wasOwner = user.GuildRole == ROLE_OWNER;
			user.GuildId = null;
			user.GuildRole = 0;
			if (guild.Members.Count == 0)
			{
				state.Guilds.Remove(guild.Id);
			}
			else if (wasOwner)
			{
				guild.Members[0].GuildRole = ROLE_OWNER;
			}
		}

		private static UserState UserById(ServerState state, string id)
		{
			return state.Users.Values.FirstOrDefault(u => u.Id == id);
		}

		private static GuildState GuildOf(ServiceCall call)
		{
			GuildState guild;
			return call.User.GuildId != null && call.State.Guilds.TryGetValue(call.User.GuildId, out guild) ? guild : null;
		}

		private static JsonElement? GuildLevel(ServerState state, int level)
		{
			return state.StaticModel.All("SMGuildLevel").Cast<JsonElement?>().FirstOrDefault(l => StaticModel.Int(l.Value, "level") == level);
		}

		////////////////////
		// REPLIES
		////////////////////

		// The guild as Guild.Parse reads it; a full one also has its members, requests and donations.
		public static Dictionary<string, object> GuildJson(GuildState guild, bool full)
		{
			Dictionary<string, object> json = new Dictionary<string, object>
			{
				{ "_id", guild.Id },
				{ "publicId", guild.PublicId },
				{ "name", guild.Name },
				{ "description", guild.Description },
				{ "web", guild.Web },
				{ "minRank", guild.MinRank },
				{ "open", guild.Open },
				{ "creationDate", guild.CreationDate.ToString(ServerState.DATE_FORMAT) },
				{ "level", guild.Level },
				{ "xp", guild.Xp },
				{ "tokens", guild.Tokens },
				{ "infamy", guild.Infamy },
				{ "chatTopic", guild.ChatTopic },
				{ "memberCount", guild.Members.Count },
				{ "_flag", new Dictionary<string, object> { { "_foreground", guild.Flag[0] }, { "_background", guild.Flag[1] }, { "_foregroundColor", guild.Flag[2] }, { "_backgroundColor", guild.Flag[3] } } },
				{ "_elements", guild.Elements.Select(e => new Dictionary<string, object> { { "level", e.Key }, { "_element", e.Value } }).ToList() },
				{ "match", guild.Match },
				{ "warfaring", WarServices.IsActive(guild.Warfare) }
			};
			if (full)
			{
				json["_creator"] = guild.CreatorId;
				json["_users"] = guild.Members.Select(MemberJson).ToList();
				json["_requests"] = guild.Requests.Select(r => new Dictionary<string, object> { { "_id", r.Id }, { "_user", MemberJson(r.User) }, { "date", r.Date.ToString(ServerState.DATE_FORMAT) } }).ToList();
				json["_donations"] = guild.Donations.Select(d => new Dictionary<string, object> { { "_user", new Dictionary<string, object> { { "_id", d.Key } } }, { "tokens", d.Value } }).ToList();
			}
			return json;
		}

		// A user as GuildUser.Parse reads it: with the squad's outlaws.
		private static Dictionary<string, object> MemberJson(UserState user)
		{
			return new Dictionary<string, object>
			{
				{ "_id", user.Id },
				{ "publicId", user.PublicId },
				{ "name", user.Name },
				{ "level", user.Level },
				{ "guildRole", user.GuildRole },
				{ "guildDate", user.GuildDate.ToString(ServerState.DATE_FORMAT) },
				{ "_outlaws", user.Outlaws.Where(o => user.Squad.Contains(o.Id)).Select(o => o.ToJson()).ToList() },
				{ "_squad", user.Squad }
			};
		}

		private static Dictionary<string, object> Reply(GuildState guild, UserState user)
		{
			Dictionary<string, object> reply = new Dictionary<string, object>();
			if (guild != null)
			{
				reply["guild"] = GuildJson(guild, true);
			}
			if (user != null)
			{
				reply["user"] = user.ToJson();
			}
			return reply;
		}

		private static Dictionary<string, object> Conflict(int code)
		{
			return new Dictionary<string, object> { { "conflict", code } };
		}

		////////////////////
		// EXPLORER
		////////////////////

		// Guilds whose name holds the search text, a page at a time.
		private static object Search(ServiceCall call)
		{
			string search = call.String("search");
			return call.State.Guilds.Values
				.Where(g => g.Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderBy(g => g.Name)
				.Skip(call.Int("page") * GUILDS_PER_PAGE).Take(GUILDS_PER_PAGE)
				.Select(g => GuildJson(g, false)).ToList();
		}

		// Guilds with room for one more member, fullest first.
		private static object Recommended(ServiceCall call)
		{
			return call.State.Guilds.Values
				.Where(g => g.Members.Count < StaticModel.Int(GuildLevel(call.State, g.Level).Value, "members"))
				.OrderByDescending(g => g.Members.Count)
				.Take(GUILDS_PER_PAGE)
				.Select(g => GuildJson(g, false)).ToList();
		}

		// The guild of the id, or the user's own guild when no id is given, with its warfare and participation.
		private static object Data(ServiceCall call)
		{
			GuildState guild;
			if (!call.Has("guildId"))
			{
				guild = GuildOf(call);
				if (guild == null)
				{
					return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
				}
			}
			else if (!call.State.Guilds.TryGetValue(call.String("guildId"), out guild))
			{
				return Conflict(CONFLICT_GUILD_NOT_FOUND);
			}
			Dictionary<string, object> reply = Reply(guild, null);
			WarServices.AddGuildParts(call.State, guild.Id, reply);
			return reply;
		}

		////////////////////
		// CREATE AND EDIT
		////////////////////

		private static object Create(ServiceCall call)
		{
			if (GuildOf(call) != null)
			{
				throw new ServiceException(400, "already in a guild");
			}
			GuildState guild = CreateGuild(call.State, call.User, call.String("name"), call.Field("open").GetBoolean());
			ApplyEdit(call, guild);
			return Reply(guild, call.User);
		}

		private static object Edit(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			guild.Open = call.Field("open").GetBoolean();
			ApplyEdit(call, guild);
			return Reply(guild, null);
		}

		private static void ApplyEdit(ServiceCall call, GuildState guild)
		{
			guild.Description = call.String("description") ?? "";
			guild.Web = call.String("web") ?? "";
			guild.MinRank = call.Int("minRank");
			string[] flagFields = { "flagForegroundId", "flagBackgroundId", "flagForegroundColorId", "flagBackgroundColorId" };
			string[] flagClasses = { "SMFlagForeground", "SMFlagBackground", "SMFlagColor", "SMFlagColor" };
			for (int i = 0; i < flagFields.Length; i++)
			{
				string id = call.String(flagFields[i]);
				if (!call.State.StaticModel.Find(flagClasses[i], id).HasValue)
				{
					throw new ServiceException(400, "unknown flag part " + id);
				}
				guild.Flag[i] = id;
			}
		}

		// Sets the element of a level's slot; replacing an element costs the element change cobalt.
		private static object ElementEdit(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			int level = call.Int("level");
			string elementId = call.String("elementId");
			if (!call.State.StaticModel.Find("SMElement", elementId).HasValue || level > guild.Level)
			{
				throw new ServiceException(400, "no element slot " + level + " for " + elementId);
			}
			if (guild.Elements.ContainsKey(level))
			{
				call.User.SpendCobalt(call.State.StaticModel.Admin("guildElementChangeCobaltCost").GetInt32());
			}
			guild.Elements[level] = elementId;
			return Reply(guild, call.User);
		}

		////////////////////
		// MEMBERS
		////////////////////

		private static object Join(ServiceCall call)
		{
			GuildState guild;
			if (!call.State.Guilds.TryGetValue(call.String("guildId"), out guild))
			{
				return Conflict(CONFLICT_GUILD_NOT_FOUND);
			}
			if (!guild.Open || GuildOf(call) != null)
			{
				throw new ServiceException(400, "cannot join " + guild.Name);
			}
			AddMember(call.State, guild, call.User, ROLE_BASIC);
			guild.Requests.RemoveAll(r => r.User == call.User);
			return Reply(guild, call.User);
		}

		private static object Leave(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			RemoveMember(call.State, guild, call.User);
			return Reply(null, call.User);
		}

		private static object JoinRequest(ServiceCall call)
		{
			GuildState guild;
			if (!call.State.Guilds.TryGetValue(call.String("guildId"), out guild))
			{
				return Conflict(CONFLICT_GUILD_NOT_FOUND);
			}
			if (!guild.Requests.Any(r => r.User == call.User))
			{
				AddRequest(call.State, guild, call.User);
			}
			return new Dictionary<string, object>();
		}

		// Accepting makes the asking user a basic member, unless another guild took them first; the request goes either way.
		private static object JoinRequestSolve(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			GuildRequestState request = guild.Requests.FirstOrDefault(r => r.User.Id == call.String("requestUserId"));
			if (request == null)
			{
				throw new ServiceException(400, "no request of " + call.String("requestUserId"));
			}
			guild.Requests.Remove(request);
			if (call.Field("accept").GetBoolean() && request.User.GuildId == null)
			{
				AddMember(call.State, guild, request.User, ROLE_BASIC);
			}
			return Reply(guild, null);
		}

		// "promote" makes a basic member elite, "demote" an elite member basic.
		private static object UserEdit(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			UserState member = FindMember(guild, call.String("editedUserId"));
			switch (call.String("action"))
			{
				case "promote":
					member.GuildRole = ROLE_ELITE;
					break;
				case "demote":
					member.GuildRole = ROLE_BASIC;
					break;
				default:
					throw new ServiceException(400, "unknown action " + call.String("action"));
			}
			return Reply(guild, null);
		}

		private static object UserBoot(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			RemoveMember(call.State, guild, FindMember(guild, call.String("bootedUserId")));
			return Reply(guild, null);
		}

		// The new owner takes the guild; the old owner becomes a basic member.
		private static object Transfer(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			FindMember(guild, call.String("newOwnerUserId")).GuildRole = ROLE_OWNER;
			call.User.GuildRole = ROLE_BASIC;
			return Reply(guild, call.User);
		}

		private static UserState FindMember(GuildState guild, string userId)
		{
			UserState member = guild.Members.FirstOrDefault(u => u.Id == userId);
			if (member == null)
			{
				throw new ServiceException(400, "not a member: " + userId);
			}
			return member;
		}

		////////////////////
		// TOKENS AND LEVEL
		////////////////////

		private static object TokenDonate(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			int tokens = call.Int("guildTokens");
			if (tokens <= 0 || tokens > call.User.GuildTokens)
			{
				throw new ServiceException(400, "cannot donate " + tokens);
			}
			call.User.GuildTokens -= tokens;
			guild.Tokens += tokens;
			guild.Xp += tokens;
			int donated;
			guild.Donations.TryGetValue(call.User.Id, out donated);
			guild.Donations[call.User.Id] = donated + tokens;
			return Reply(guild, call.User);
		}

		// The next static guild level, paid with the tokens between its xPRequired and the current level's.
		private static object LevelUpgrade(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			JsonElement? current = GuildLevel(call.State, guild.Level);
			JsonElement? next = GuildLevel(call.State, guild.Level + 1);
			int cost = next.HasValue ? StaticModel.Int(next.Value, "xPRequired") - StaticModel.Int(current.Value, "xPRequired") : 0;
			if (!next.HasValue || guild.Tokens < cost)
			{
				throw new ServiceException(400, "guild cannot upgrade");
			}
			guild.Tokens -= cost;
			guild.Level++;
			return Reply(guild, null);
		}

		////////////////////
		// GIFTS
		////////////////////

		// A gift of the static gift item for the user to redeem, made now.
		public static void GiveGift(ServerState state, UserState user, string giftItemId)
		{
			user.Gifts.Add(new GiftState { Id = ServerState.NewId(), GiftItemId = giftItemId, CreationDate = state.Now });
		}

		private static object GiftList(ServiceCall call)
		{
			return call.User.Gifts.Select(g => new Dictionary<string, object> { { "_id", g.Id }, { "_giftItem", g.GiftItemId }, { "creationDate", g.CreationDate.ToString(ServerState.DATE_FORMAT) } }).ToList();
		}

		// Gives the user the content packs of the gift's static item.
		private static object GiftRedeem(ServiceCall call)
		{
			UserState user = call.User;
			GiftState gift = user.Gifts.FirstOrDefault(g => g.Id == call.String("giftId"));
			if (gift == null)
			{
				throw new ServiceException(400, "no gift " + call.String("giftId"));
			}
			JsonElement giftItem = call.State.StaticModel.Find("SMGiftItem", gift.GiftItemId).Value;
			foreach (JsonElement packId in giftItem.GetProperty("_contentPacks").EnumerateArray())
			{
				JsonElement pack = call.State.StaticModel.Find("SMIAPContent", packId.GetString()).Value;
				JsonElement value;
				if (pack.TryGetProperty("currency", out value))
				{
					int quantity = StaticModel.Int(pack, "currencyQuantity");
					switch (value.GetString())
					{
						case "Cobalt": user.Cobalt += quantity; break;
						case "Oil": user.Oil += quantity; break;
						case "GuildToken": user.GuildTokens += quantity; break;
					}
				}
				if (pack.TryGetProperty("_outlaw", out value))
				{
					for (int i = 0; i < StaticModel.Int(pack, "outlawQuantity"); i++)
					{
						call.State.AwardOutlaw(user, value.GetString());
					}
				}
				if (pack.TryGetProperty("energyRefill", out value) && value.GetBoolean())
				{
					user.Energy = call.State.MaxEnergy(user);
				}
			}
			user.Gifts.Remove(gift);
			return Reply(null, user);
		}

		////////////////////
		// LEADERBOARD
		////////////////////

		// Every user by level then XP, a page at a time, with the calling user's index in the whole list.
		private static object PlayerRank(ServiceCall call)
		{
			int perPage = call.State.StaticModel.ConfigInt("leaderboardEntryPerPage");
			List<UserState> ranked = call.State.Users.Values.OrderByDescending(u => u.Level).ThenByDescending(u => u.Xp).ThenBy(u => u.Name).ToList();
			List<object> entries = new List<object>();
			foreach (UserState user in ranked.Skip(call.Int("page") * perPage).Take(perPage))
			{
				Dictionary<string, object> entry = MemberJson(user);
				GuildState guild;
				if (user.GuildId != null && call.State.Guilds.TryGetValue(user.GuildId, out guild))
				{
					entry["_guild"] = GuildJson(guild, false);
				}
				entries.Add(entry);
			}
			return new Dictionary<string, object> { { "entries", entries }, { "index", ranked.IndexOf(call.User) } };
		}

		////////////////////
		// CHAT
		////////////////////

		private static object ChatTopicUpdate(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			guild.ChatTopic = call.String("chatTopic");
			return Reply(guild, null);
		}

		private static object ChatMessage(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			ChatMessageState message = Post(call.State, guild, call.User, call.String("message"), null, -1);
			return new Dictionary<string, object> { { "date", message.Date } };
		}

		// The guild's messages after the date (ms since the Unix epoch), oldest first.
		private static object ChatPoll(ServiceCall call)
		{
			GuildState guild = GuildOf(call);
			if (guild == null)
			{
				return Conflict(CONFLICT_USER_HAS_NOT_GUILD);
			}
			long date = call.Long("date");
			return guild.Chat.Where(m => m.Date > date).Select(m => MessageJson(m, -1)).ToList();
		}

		// Another member's message, as if sent from their device.
		public static void PostChatMessage(ServerState state, GuildState guild, UserState user, string text)
		{
			lock (state)
			{
				Post(state, guild, user, text, null, -1);
			}
		}

		// Keeps the message and sends it to the guild's open chats; the sender's own chat gets back the index it gave.
		private static ChatMessageState Post(ServerState state, GuildState guild, UserState user, string text, ChatConnection sender, int index)
		{
			long date = new DateTimeOffset(state.Now).ToUnixTimeMilliseconds();
			if (guild.Chat.Count > 0)
			{
				date = Math.Max(date, guild.Chat[guild.Chat.Count - 1].Date + 1);
			}
			ChatMessageState message = new ChatMessageState { UserId = user.Id, Name = user.Name, Level = user.Level, Role = user.GuildRole, Text = text, Date = date };
			guild.Chat.Add(message);
			foreach (ChatConnection connection in guild.Connections)
			{
				connection.Send(MessageJson(message, connection == sender ? index : -1));
			}
			return message;
		}

		private static Dictionary<string, object> MessageJson(ChatMessageState message, int index)
		{
			Dictionary<string, object> json = new Dictionary<string, object>
			{
				{ "cmd", "msg" },
				{ "userId", message.UserId },
				{ "name", message.Name },
				{ "level", message.Level },
				{ "guildRole", message.Role },
				{ "chatMessage", message.Text },
				{ "date", message.Date }
			};
			if (index >= 0)
			{
				json["index"] = index;
			}
			return json;
		}

		private static Dictionary<string, object> UserEventJson(string cmd, UserState user)
		{
			return new Dictionary<string, object> { { "cmd", cmd }, { "userId", user.Id }, { "name", user.Name }, { "level", user.Level }, { "guildRole", user.GuildRole } };
		}

		// One chat WebSocket: "aut" {privateId} joins the user's guild chat and answers its history ("his"), the others hear "joi";
		// "msg" {chatMessage, index} posts a message; when the socket closes the others hear "lve".
		private static async Task ServeChat(ServerState state, HttpListenerContext context)
		{
			ChatConnection connection = null;
			try
			{
				WebSocket socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
				byte[] buffer = new byte[16384];
				while (true)
				{
					string text = await ReceiveText(socket, buffer);
					if (text == null)
					{
						break;
					}
					using (JsonDocument document = JsonDocument.Parse(text))
					{
						JsonElement command = document.RootElement;
						lock (state)
						{
							switch (command.GetProperty("cmd").GetString())
							{
								case "aut":
									connection = JoinChat(state, socket, command.GetProperty("privateId").GetString());
									break;
								case "msg":
									if (connection != null)
									{
										Post(state, connection.Guild, connection.User, command.GetProperty("chatMessage").GetString(), connection, command.GetProperty("index").GetInt32());
									}
									break;
							}
						}
					}
				}
				await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
			}
			catch (Exception)
			{
				// The client went away.
			}
			if (connection != null)
			{
				lock (state)
				{
					connection.Guild.Connections.Remove(connection);
					foreach (ChatConnection other in connection.Guild.Connections)
					{
						other.Send(UserEventJson("lve", connection.User));
					}
				}
			}
		}

		private static ChatConnection JoinChat(ServerState state, WebSocket socket, string privateId)
		{
			UserState user;
			GuildState guild;
			if (!state.Users.TryGetValue(privateId ?? string.Empty, out user) || user.GuildId == null || !state.Guilds.TryGetValue(user.GuildId, out guild))
			{
				throw new ServiceException(401, "no guild chat for " + privateId);
			}
			ChatConnection connection = new ChatConnection { Socket = socket, User = user, Guild = guild };
			connection.Send(new Dictionary<string, object> { { "cmd", "his" }, { "messages", guild.Chat.Select(m => MessageJson(m, -1)).ToList() } });
			foreach (ChatConnection other in guild.Connections)
			{
				other.Send(UserEventJson("joi", user));
			}
			guild.Connections.Add(connection);
			return connection;
		}

		// A whole text message, or null once the client closes.
		private static async Task<string> ReceiveText(WebSocket socket, byte[] buffer)
		{
			StringBuilder text = new StringBuilder();
			while (true)
			{
				WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					return null;
				}
				text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
				if (result.EndOfMessage)
				{
					return text.ToString();
				}
			}
		}
	}
}
