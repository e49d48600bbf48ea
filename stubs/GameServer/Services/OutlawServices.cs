// Services of outlaws: slots, selling, squad, forge, evolution.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServerStub
{
	public static class OutlawServices
	{
		public static void Register(GameServer server)
		{
			server.AddService("management/slot/buy", SlotBuy);
			server.AddService("management/outlaw/sell", OutlawSell);
			server.AddService("squad/set", SquadSet);
			server.AddService("forge/outlaw/build", OutlawBuild);
			server.AddService("evolution/outlaw/evolve", OutlawEvolve);
		}

		private static object UserReply(UserState user)
		{
			return new Dictionary<string, object> { { "user", user.ToJson() } };
		}

		// The next SMOutlawSlot (the smallest slotNumber above the user's slots), paid in its currency; answers the costs paid.
		private static object SlotBuy(ServiceCall call)
		{
			UserState user = call.User;
			JsonElement? next = null;
			foreach (JsonElement slot in call.State.StaticModel.All("SMOutlawSlot"))
			{
				int number = StaticModel.Int(slot, "slotNumber");
				if (number > user.Slots && (!next.HasValue || number < StaticModel.Int(next.Value, "slotNumber")))
				{
					next = slot;
				}
			}
			if (!next.HasValue || !next.Value.GetProperty("purchasable").GetBoolean())
			{
				throw new ServiceException(400, "no slot to buy");
			}

			int cost = StaticModel.Int(next.Value, "cost");
			bool cobalt = next.Value.GetProperty("currency").GetString() == "Cobalt";
			if ((cobalt ? user.Cobalt : user.Oil) < cost)
			{
				throw new ServiceException(400, "not enough currency");
			}
			if (cobalt)
			{
				user.Cobalt -= cost;
			}
			else
			{
				user.Oil -= cost;
			}
			user.Slots = StaticModel.Int(next.Value, "slotNumber");

			return new Dictionary<string, object>
			{
				{ "oilCost", cobalt ? 0 : cost },
				{ "cobaltCost", cobalt ? cost : 0 }
			};
		}

		// Removes an outlaw outside the squad and gives its oil value (oilValueBase times its level).
		private static object OutlawSell(ServiceCall call)
		{
			UserState user = call.User;
			UserOutlawState outlaw = SpendableOutlaw(user, call.String("userOutlawId"));
			user.Oil += StaticModel.Int(SMOutlaw(call, outlaw), "oilValueBase") * outlaw.Level;
			user.Outlaws.Remove(outlaw);
			return UserReply(user);
		}

		// The squad in the order given (leader first): one to five distinct outlaws of the user.
		private static object SquadSet(ServiceCall call)
		{
			UserState user = call.User;
			List<string> squad = new List<string>();
			foreach (JsonElement id in call.Field("squadUserOutlawIds").EnumerateArray())
			{
				UserOutlawState outlaw = FindOutlaw(user, id.GetString());
				if (squad.Contains(outlaw.Id))
				{
					throw new ServiceException(400, "outlaw twice in the squad");
				}
				squad.Add(outlaw.Id);
			}
			if (squad.Count == 0 || squad.Count > 5)
			{
				throw new ServiceException(400, "a squad has one to five outlaws");
			}
			user.Squad = squad;
			user.FirstSquadSet = true;
			return UserReply(user);
		}

		// Spends outlaws outside the squad on another: their XP worth (xPWorthBase times level) goes to it, its level follows
		// its XP up to its levelCap; the oil paid is the forge's (oilCostPerSpentOutlaw per level of the built outlaw and
		// spent outlaw, less multipleBuildOutlawOilDiscount for each spent outlaw after the first).
		private static object OutlawBuild(ServiceCall call)
		{
			UserState user = call.User;
			StaticModel model = call.State.StaticModel;
			UserOutlawState built = FindOutlaw(user, call.String("userOutlawId"));
			List<UserOutlawState> spent = SpentOutlaws(user, call.Field("spentUserOutlawIds"), built);
			if (spent.Count == 0)
			{
				throw new ServiceException(400, "nothing to spend");
			}

			float discount = float.Parse(model.Find("SMConfig", "multipleBuildOutlawOilDiscount").Value.GetProperty("value").GetString(), System.Globalization.CultureInfo.InvariantCulture);
			int oil = (int)Math.Ceiling(built.Level * model.ConfigInt("oilCostPerSpentOutlaw") * spent.Count * (1.0f - discount * (spent.Count - 1)));
			if (user.Oil < oil)
			{
				throw new ServiceException(400, "not enough oil");
			}

			foreach (UserOutlawState outlaw in spent)
			{
				built.Xp += StaticModel.Int(SMOutlaw(call, outlaw), "xPWorthBase") * outlaw.Level;
				user.Outlaws.Remove(outlaw);
			}
			JsonElement smBuilt = SMOutlaw(call, built);
			built.Level = Math.Min(OutlawCurve.LevelFromXP(model, built.Xp, smBuilt.GetProperty("maxXPTier").GetSingle()), StaticModel.Int(smBuilt, "levelCap"));
			user.Oil -= oil;
			user.FirstOutlawBuilt = true;
			return UserReply(user);
		}

		// Replaces an outlaw and the outlaws its product requires (_evolveProd's _evolveReq, spent from outside the squad)
		// by the product at its base level; the evolved outlaw keeps its id and its place in the squad.
		private static object OutlawEvolve(ServiceCall call)
		{
			UserState user = call.User;
			UserOutlawState evolved = FindOutlaw(user, call.String("userOutlawId"));
			JsonElement prodId;
			if (!SMOutlaw(call, evolved).TryGetProperty("_evolveProd", out prodId))
			{
				throw new ServiceException(400, "outlaw does not evolve");
			}
			JsonElement product = call.State.StaticModel.Find("SMOutlaw", prodId.GetString()).Value;

			List<string> required = new List<string>();
			foreach (JsonElement id in product.GetProperty("_evolveReq").EnumerateArray())
			{
				required.Add(id.GetString());
			}
			foreach (UserOutlawState outlaw in SpentOutlaws(user, call.Field("srcUserOutlawIds"), evolved))
			{
				if (!required.Remove(outlaw.OutlawId))
				{
					throw new ServiceException(400, "outlaw not required " + outlaw.Id);
				}
				user.Outlaws.Remove(outlaw);
			}
			if (required.Count > 0)
			{
				throw new ServiceException(400, "required outlaws missing");
			}

			evolved.OutlawId = prodId.GetString();
			evolved.Level = StaticModel.Int(product, "levelBase");
			evolved.Xp = 0;
			return UserReply(user);
		}

		private static UserOutlawState FindOutlaw(UserState user, string id)
		{
			UserOutlawState outlaw = user.Outlaws.Find(o => o.Id == id);
			if (outlaw == null)
			{
				throw new ServiceException(400, "unknown user outlaw " + id);
			}
			return outlaw;
		}

		// An outlaw that may be sold or spent: the user's, outside the squad.
		private static UserOutlawState SpendableOutlaw(UserState user, string id)
		{
			UserOutlawState outlaw = FindOutlaw(user, id);
			if (user.Squad.Contains(id))
			{
				throw new ServiceException(400, "outlaw in the squad " + id);
			}
			return outlaw;
		}

		private static List<UserOutlawState> SpentOutlaws(UserState user, JsonElement ids, UserOutlawState target)
		{
			List<UserOutlawState> spent = new List<UserOutlawState>();
			foreach (JsonElement id in ids.EnumerateArray())
			{
				UserOutlawState outlaw = SpendableOutlaw(user, id.GetString());
				if (outlaw == target || spent.Contains(outlaw))
				{
					throw new ServiceException(400, "outlaw spent twice " + outlaw.Id);
				}
				spent.Add(outlaw);
			}
			return spent;
		}

		private static JsonElement SMOutlaw(ServiceCall call, UserOutlawState outlaw)
		{
			return call.State.StaticModel.Find("SMOutlaw", outlaw.OutlawId).Value;
		}

		// The game's outlaw level curve, with the values of the admin settings it ships beside the static model.
		private static class OutlawCurve
		{
			public static int LevelFromXP(StaticModel model, int xp, float maxXPTier)
			{
				int level = 0;
				while (RequiredXP(model, level + 1, maxXPTier) <= xp)
				{
					level++;
				}
				return level;
			}

			private static int RequiredXP(StaticModel model, int level, float maxXPTier)
			{
				float maxXP = model.Admin("maxXPTierMultiplierFactor").GetSingle() * maxXPTier;
				float normalizedLevel = (level - 1.0f) / (model.Admin("outlawLevelCap").GetSingle() - 1.0f);
				float xpFromCurve = maxXP * (float)Math.Pow(normalizedLevel, model.Admin("outlawLevelCurveFactor").GetSingle());
				float xpFromBase = (level - 1.0f) * model.Admin("outlawBaseLevel").GetSingle();
				return (int)Math.Round(Math.Max(xpFromCurve, xpFromBase), MidpointRounding.ToEven);
			}
		}
	}
}
