// Services of machines, shop purchases and video ads, and the daily reward the init reply announces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServerStub
{
	public static class LotteryServices
	{
		public static void Register(GameServer server)
		{
			server.AddService("lottery/machine/basic", MachineBasic);
			server.AddService("lottery/machine/premium", MachinePremium);
			server.AddService("shop/iap/buy", ShopIAPBuy);
			server.AddService("ads/play", AdsPlay);
		}

		// Plays the spins asked for at basicMachineGuildTokenCost guild tokens each; one drop a spin, by the drops' basic (or, before the tutorial ends, tutorial) weights.
		private static object MachineBasic(ServiceCall call)
		{
			UserState user = call.User;
			int spins = call.Int("spins");
			int cost = spins * call.State.StaticModel.Admin("basicMachineGuildTokenCost").GetInt32();
			if (spins < 1 || user.GuildTokens < cost)
			{
				throw new ServiceException(400, "not enough guild tokens");
			}
			user.GuildTokens -= cost;
			return MachineReply(call.State, user, "basic", user.TutorialComplete ? "basicWeight" : "tutorialWeight", spins);
		}

		// One play for premiumMachineCobaltCost cobalt; one drop by the drops' premium weights.
		private static object MachinePremium(ServiceCall call)
		{
			UserState user = call.User;
			user.SpendCobalt(call.State.StaticModel.Admin("premiumMachineCobaltCost").GetInt32());
			return MachineReply(call.State, user, "premium", "premWeight", 1);
		}

		// Picks the drops from SMMachineDrop and gives them: currency, or outlaws of the drop's rarity that the machine holds.
		private static object MachineReply(ServerState state, UserState user, string machine, string weightField, int count)
		{
			List<JsonElement> machineDrops = state.StaticModel.All("SMMachineDrop").ToList();
			List<object> drops = new List<object>();
			for (int i = 0; i < count; i++)
			{
				JsonElement drop = Pick(machineDrops, d => StaticModel.Int(d, weightField));
				string type = drop.GetProperty("type").GetString();
				string subtype = drop.GetProperty("subtype").GetString();
				int quality = StaticModel.Int(drop, "quality");
				int quantity = StaticModel.Int(drop, "quantity");
				Dictionary<string, object> dropReply = new Dictionary<string, object>
				{
					{ "type", type },
					{ "subtype", subtype },
					{ "quality", quality },
					{ "quantity", quantity }
				};
				if (type == "Currency")
				{
					AddCurrency(user, subtype, quantity);
				}
				else if (type == "Outlaw" && subtype == "Rarity")
				{
					List<JsonElement> pool = state.StaticModel.All("SMOutlaw").Where(o => StaticModel.Int(o, "rarity") == quality
						&& o.GetProperty("machines").EnumerateArray().Any(m => m.GetString() == machine)).ToList();
					List<string> outlawIds = new List<string>();
					for (int n = 0; n < quantity && pool.Count > 0; n++)
					{
						string outlawId = pool[Random.Shared.Next(pool.Count)].GetProperty("_id").GetString();
						state.AwardOutlaw(user, outlawId);
						outlawIds.Add(outlawId);
					}
					dropReply["outlawIds"] = outlawIds;
				}
				drops.Add(dropReply);
			}
			return new Dictionary<string, object> { { "user", user.ToJson() }, { "drops", drops } };
		}

		// Validates a store purchase by its receipt (a receipt counts once) and gives the IAP item's content packs; each of its
		// guild gifts, with its probability, goes to every member of the buyer's guild.
		private static object ShopIAPBuy(ServiceCall call)
		{
			string iAPItemId = call.String("iAPItemId");
			string receipt = call.String("receipt");
			JsonElement? item = call.State.StaticModel.Find("SMIAPItem", iAPItemId);
			if (!item.HasValue || string.IsNullOrEmpty(receipt) || !call.State.IAPReceipts.Add(receipt))
			{
				throw new ServiceException(400, "purchase not valid");
			}
			foreach (JsonElement packId in item.Value.GetProperty("_contentPacks").EnumerateArray())
			{
				GiveContent(call.State, call.User, call.State.StaticModel.Find("SMIAPContent", packId.GetString()).Value);
			}
			GuildState guild = WarServices.GuildOf(call.State, call.User);
			JsonElement guildGifts;
			if (guild != null && item.Value.TryGetProperty("_guildGifts", out guildGifts))
			{
				List<JsonElement> probabilities = item.Value.GetProperty("guildGiftProbability").EnumerateArray().ToList();
				int i = 0;
				foreach (JsonElement giftId in guildGifts.EnumerateArray())
				{
					if (Random.Shared.NextDouble() < probabilities[i++].GetDouble())
					{
						guild.Members.ForEach(member => GuildServices.GiveGift(call.State, member, giftId.GetString()));
					}
				}
			}
			return new Dictionary<string, object> { { "receipt", receipt }, { "user", call.User.ToJson() } };
		}

		// The prize of a watched video: an SMAdReward by weight, its amount between the reward's base and max.
		private static object AdsPlay(ServiceCall call)
		{
			UserState user = call.User;
			JsonElement reward = Pick(call.State.StaticModel.All("SMAdReward").ToList(), r => StaticModel.Int(r, "weight"));
			Dictionary<string, object> reply = new Dictionary<string, object> { { "adRewardId", reward.GetProperty("_id").GetString() } };
			if (reward.TryGetProperty("oilBase", out _))
			{
				int oil = Between(reward, "oil");
				user.Oil += oil;
				reply["oil"] = oil;
			}
			else if (reward.TryGetProperty("cobaltBase", out _))
			{
				int cobalt = Between(reward, "cobalt");
				user.Cobalt += cobalt;
				reply["cobalt"] = cobalt;
			}
			else if (reward.TryGetProperty("energyBase", out _))
			{
				int energy = Between(reward, "energy");
				user.Energy += energy;
				reply["energy"] = energy;
			}
			else if (reward.TryGetProperty("_gifts", out JsonElement gifts))
			{
				reply["gifts"] = gifts.EnumerateArray().Select(g => (object)new Dictionary<string, object>
				{
					{ "_id", ServerState.NewId() },
					{ "_giftItem", g.GetString() },
					{ "creationDate", call.State.Now.ToString(ServerState.DATE_FORMAT) }
				}).ToList();
			}
			reply["user"] = user.ToJson();
			return reply;
		}

		// The init reply's daily reward: at the first init of a day of the server's clock after the user's last reward day, the
		// SMDailyReward after the last one given by index (after the last, the first again) is given (currency, XP, outlaws,
		// gifts) and announced (dailyRewardId), the user written anew.
		public static void AddDailyReward(ServerState state, UserState user, Dictionary<string, object> reply)
		{
			List<JsonElement> rewards = state.StaticModel.All("SMDailyReward").OrderBy(r => StaticModel.Int(r, "index")).ToList();
			if (state.Now.Date <= user.DailyRewardDay || rewards.Count == 0)
			{
				return;
			}
			JsonElement reward = rewards.FirstOrDefault(r => StaticModel.Int(r, "index") > user.DailyRewardIndex);
			reward = reward.ValueKind == JsonValueKind.Undefined ? rewards[0] : reward;
			user.DailyRewardIndex = StaticModel.Int(reward, "index");
			user.DailyRewardDay = state.Now.Date;

			JsonElement field;
			if (reward.TryGetProperty("currency", out field))
			{
				AddCurrency(user, field.GetString(), StaticModel.Int(reward, "currencyAmount"));
			}
			BattleServices.AddXp(state, user, StaticModel.Int(reward, "xP"));
			if (reward.TryGetProperty("_outlaws", out field))
			{
				foreach (JsonElement outlawId in field.EnumerateArray())
				{
					state.AwardOutlaw(user, outlawId.GetString());
				}
			}
			if (reward.TryGetProperty("_gifts", out field))
			{
				foreach (JsonElement giftId in field.EnumerateArray())
				{
					GuildServices.GiveGift(state, user, giftId.GetString());
				}
			}
			reply["user"] = user.ToJson();
			reply["dailyRewardId"] = reward.GetProperty("_id").GetString();
		}

		private static void GiveContent(ServerState state, UserState user, JsonElement content)
		{
			JsonElement field;
			if (content.TryGetProperty("currency", out field))
			{
				AddCurrency(user, field.GetString(), StaticModel.Int(content, "currencyQuantity"));
			}
			if (content.TryGetProperty("_outlaw", out field))
			{
				for (int i = 0; i < StaticModel.Int(content, "outlawQuantity"); i++)
				{
					state.AwardOutlaw(user, field.GetString());
				}
			}
			if (content.TryGetProperty("energyRefill", out field) && field.GetBoolean())
			{
				user.Energy = Math.Max(user.Energy, state.MaxEnergy(user));
			}
		}

		private static void AddCurrency(UserState user, string currency, int amount)
		{
			switch (currency)
			{
				case "Oil":
					user.Oil += amount;
					break;
				case "Cobalt":
					user.Cobalt += amount;
					break;
				case "GuildToken":
					user.GuildTokens += amount;
					break;
			}
		}

		private static JsonElement Pick(List<JsonElement> choices, Func<JsonElement, int> weight)
		{
			int roll = Random.Shared.Next(Math.Max(1, choices.Sum(weight)));
			foreach (JsonElement choice in choices)
			{
				roll -= weight(choice);
				if (roll < 0)
				{
					return choice;
				}
			}
			return choices[0];
		}

		private static int Between(JsonElement reward, string prefix)
		{
			int min = (int)reward.GetProperty(prefix + "Base").GetDouble();
			int max = (int)reward.GetProperty(prefix + "Max").GetDouble();
			return Random.Shared.Next(min, max + 1);
		}
	}
}
