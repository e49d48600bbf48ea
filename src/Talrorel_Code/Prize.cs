/*
 * Reads a prize from a parsed data dictionary, taking each optional currency amount, an ad reward
 * id and a list of gifts.
 */
using System;
using System.Collections.Generic;

public class Prize
{
	public int Xp;
	public int Energy;
	public int Oil;
	public int Cobalt;
	public int GuildTokens;
	public string AdRewardId;
	public List<Gift> Gifts = new List<Gift>();

	public int prizeAmountWon { get; private set; }
	public string prizeTypeTranslation { get; private set; }

	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("adRewardId"))
		{
			this.AdRewardId = Convert.ToString(data["adRewardId"]);
		}

		// Each currency present overwrites prizeAmountWon and the label, so the last one in the
		// order xp, energy, oil, cobalt, guild tokens wins: xp 50 plus oil 200 reports 200 with
		// the oil label.
		if (data.ContainsKey("xp"))
		{
			Xp = Convert.ToInt32(data["xp"]);
			prizeAmountWon = Xp;
			prizeTypeTranslation = LocalisationManager.Get("xp_reward");
		}

		if (data.ContainsKey("energy"))
		{
			Energy = Convert.ToInt32(data["energy"]);
			prizeAmountWon = Energy;
			prizeTypeTranslation = LocalisationManager.Get("energy_reward");
		}

		if (data.ContainsKey("oil"))
		{
			Oil = Convert.ToInt32(data["oil"]);
			prizeAmountWon = Oil;
			prizeTypeTranslation = LocalisationManager.Get("oil_reward");
		}

		if (data.ContainsKey("cobalt"))
		{
			Cobalt = Convert.ToInt32(data["cobalt"]);
			prizeAmountWon = Cobalt;
			prizeTypeTranslation = LocalisationManager.Get("cobalt_reward");
		}

		if (data.ContainsKey("guildTokens"))
		{
			this.GuildTokens = Convert.ToInt32(data["guildTokens"]);
			prizeAmountWon = GuildTokens;
			prizeTypeTranslation = LocalisationManager.Get("guild_tokens_reward");
		}

		if (data.ContainsKey("gifts"))
		{
			// Each entry must be a dictionary; gifts are appended, so parsing the same Prize twice
			// doubles the list.
			List<object> giftsData = data["gifts"] as List<object>;
			
			for(int i = 0; i < giftsData.Count; i++)
			{
				Dictionary<string, object> giftData = giftsData[i] as Dictionary<string, object>;
				Gift gift = new Gift();
				gift.Parse(giftData);
				Gifts.Add(gift);
			}
		}
	}
}
