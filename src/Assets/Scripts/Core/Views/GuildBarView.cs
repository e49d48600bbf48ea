using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuildBarView : MonoBehaviour
{
	public Button chatButton;
	public Button memberButton;
	public Button miscButton;
	public Button warButton;

	private Dictionary<string, Text> guildBarLabels;

	// Use this for initialization
	void Start () 
	{
		// The dictionary exists only after Start; the Enable and Disable methods need it.
		InitButtonDictionary();
		InitButtonLabels();
	}

	private void InitButtonDictionary()
	{
		//Init all button text and labels
		guildBarLabels = new Dictionary<string, Text> ();
		// Keys are the pane names matched in InitButtonLabels and DisableAllLabelsBut. Add throws
		// on a repeated key.
		guildBarLabels.Add("chat", GetButtonLabel(chatButton));
		guildBarLabels.Add("member_tabs", GetButtonLabel(memberButton));
		guildBarLabels.Add("leaderboard_tabs", GetButtonLabel(miscButton));
		guildBarLabels.Add("war_panel", GetButtonLabel(warButton));
	}

	private void InitButtonLabels()
	{
		//Set text for each button
		foreach (KeyValuePair<string, Text> guildBarLabel in guildBarLabels)
		{
			// A key with no case keeps its existing label text.
			switch(guildBarLabel.Key)
			{
				case "chat":
					guildBarLabel.Value.text = LocalisationManager.Get("guild_button_title_chat");
					break;
				case "member_tabs":
					guildBarLabel.Value.text = LocalisationManager.Get("guild_button_title_guild");
					break;
				case "leaderboard_tabs":
					guildBarLabel.Value.text = LocalisationManager.Get("guild_button_title_misc");
					break;
				case "war_panel":
					guildBarLabel.Value.text = LocalisationManager.Get("guild_button_title_wars");
					break;
			}
		}
	}
	
	//Set all guild bar buttons text to enabled
	public void EnableAllLabels()
	{
		foreach(Text buttonText in guildBarLabels.Values)
		{
			buttonText.color = ViewUtils.ENABLED_BUTTON_COLOR;
		}
	}
	
	//Set all guild bar buttons text to disabled
	public void DisableAllLabels()
	{
		foreach(Text buttonText in guildBarLabels.Values)
		{
			buttonText.color = ViewUtils.DISABLED_BUTTON_COLOR;
		}
	}

	//Disable all buttons except the buttons with labels in string[]
	//This is used when transition panes
	public void DisableAllLabelsBut(params string[] buttonLabels)
	{
		//Disable all button text
		DisableAllLabels();
		//Enable pane buttons
		for(int i = 0; i < buttonLabels.Length; i++)
		{
			string label = buttonLabels[i];
			Text buttonText;
			// Unknown names are ignored, and an empty list leaves every label disabled.
			if (guildBarLabels.TryGetValue(label, out buttonText))
			{
				buttonText.color = ViewUtils.ENABLED_BUTTON_COLOR;
			}
		}
	}
	
	//Grab button component given a button object
	private Text GetButtonLabel(Button targetButton)
	{
		// Each button needs a child named "ButtonTitle" carrying a Text.
		return	targetButton.gameObject.transform.FindChild("ButtonTitle").GetComponent<Text>();
	}
}
