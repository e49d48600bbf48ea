/*
 * Describes another user's outlaw as this player sees it: the owner's name, level, tokens, guild
 * flag and optional Facebook id, plus the outlaw itself. It is filled either by the constructor or
 * by Parse from a key–value dictionary. Parse sets each field only when its key is present, so
 * absent keys keep earlier values.
 */
using System;
using System.Collections.Generic;

public class ExternalOutlaw
{
	public ExternalOutlaw() {}
	
	public ExternalOutlaw(string userName, int userLevel, int tokens, UserOutlaw userOutlaw)
	{
		UserName = userName;
		UserLevel = userLevel;
		Tokens = tokens;
		_UserOutlaw = userOutlaw;
	}

	public string UserName { get; private set; }
	public int UserLevel { get; private set; }
	public bool IsGuildUser { get; private set; }
	public int Tokens { get; private set; }
	public UserOutlaw _UserOutlaw { get; private set; }
	public string FacebookUserId { get; private set; }

	public bool IsFacebookUser { get { return !string.IsNullOrEmpty(FacebookUserId); } }

	public void Parse(Dictionary<string,object> data)
	{
		if(data.ContainsKey("userName"))
		{
			UserName = data["userName"] as string;
		}
		
		if(data.ContainsKey("userLevel"))
		{
			// Convert.ToInt32 accepts any convertible boxed number, such as long or double, and
			// throws if the value cannot be converted.
			UserLevel = Convert.ToInt32(data["userLevel"]);
		}
		
		if(data.ContainsKey("isGuildUser"))
		{
			IsGuildUser = Convert.ToBoolean(data["isGuildUser"]);
		}
		
		if(data.ContainsKey("tokens"))
		{
			Tokens = Convert.ToInt32(data["tokens"]);
		}
		
		if(data.ContainsKey("userOutlaw"))
		{
			// A fresh UserOutlaw replaces any previous one before the nested dictionary is parsed.
			_UserOutlaw = new UserOutlaw();
			_UserOutlaw.Parse(data["userOutlaw"] as Dictionary<string,object>);
		}
		
		if(data.ContainsKey("fbId"))
		{
			FacebookUserId = data["fbId"] as string;
		}
	}
	
	public void SetTokens(int tokens)
	{
		Tokens = tokens;
	}
}
