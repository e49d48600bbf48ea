/*
 * Shows the end-of-war result popup. It fills one row per ranked guild and decides whether the
 * accept button should lead to the guild gifts panel. It records whether the user was their
 * guild's top contributor, so a prompt can be shown once the popup has appeared. The popup starts
 * transparent and fades in after its inner panel finishes scaling.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class WarEndedPopUpView : EpicPanelView 
{
	#region Serializable Classes

	/// <summary>
	/// One ranked row. Each Init call spawns a fresh flag view through the spawner.
	/// </summary>
	[Serializable]
	private class WarEndedGuildItem
	{
		[SerializeField]
		private PrefabSpawner guildFlagSpawner;

		[SerializeField]
		private Text guildNameText;

		[SerializeField]
		private Text infamyValueText;

		[SerializeField]
		private GameObject container;

		public void Init(string guildName, GuildFlag guildFlag, int infamy)
		{
			guildNameText.text = guildName;

			var guildFlagView = guildFlagSpawner.Spawn<GuildFlagView>();
			guildFlagView.Init(guildFlag);

			infamyValueText.text = infamy.ToString();
		}

		public void Hide()
		{
			container.SetActive(false);
		}
	}

	#endregion

	[SerializeField]
	private List<WarEndedGuildItem> guildItems;

	[SerializeField]
	private Button acceptButton;

	[SerializeField]
	private CanvasGroup canvasGroup;

	/// <summary>
	/// Set during Init and read in OnAppearComplete, so Init must run before the appear animation
	/// finishes.
	/// </summary>
	private bool isMVP = false;

	/// <summary>
	/// Exposed as a property so the Go tween can animate it by the name "CanvasGroupAlpha".
	/// </summary>
	public float CanvasGroupAlpha
	{
		get { return canvasGroup.alpha; }
		set { canvasGroup.alpha = value; }
	}

	public override void Awake()
	{
		base.Awake();
		// The popup stays invisible and ignores input until the inner panel's scale tween
		// completes.
		canvasGroup.alpha = 0f;
		canvasGroup.interactable = false;
	}

	public void Init(Warfare warfare)
	{
		List<WarfareGuild> rankedGuilds = warfare.RankedGuilds;

		// With 3 rows and 2 ranked guilds, the third row is hidden. Guilds beyond the number of
		// rows are not shown.
		for(int i = 0; i < guildItems.Count; i++)
		{
			WarEndedGuildItem item = guildItems[i];
			if(i >= rankedGuilds.Count)
			{
				item.Hide();
				continue;
			}

			WarfareGuild warfareGuild = rankedGuilds[i];
			item.Init(warfareGuild.Name, warfareGuild.Flag, warfareGuild.Infamy);
		}

		User user = AppModel.Instance._User;
		
		bool containsRewards = false;
		bool hasGifts = false;

		// A 0-based rank i earns a participant reward when i is less than this length, so a length
		// of 2 covers ranks 0 and 1.
		int participantRewardCount = warfare.Reward._participantReward.Length;

		List<WarfareGuild> warWinnersOrderedList = warfare.RankedGuilds;

		for(int i = 0; i < warWinnersOrderedList.Count; i++)
		{
			if(warWinnersOrderedList[i].Id == user.Guild.Id)
			{
				// Check if user has gifts in top2
				if(i < participantRewardCount)
				{
					containsRewards = true;
				}

				if(i == 0)
				{
					// User won the current war
					PlatformSocialManager.CompleteAchievement("WinAGuildWar");
				}

				var guildTopContribution = warWinnersOrderedList[i];
				var guildContributions = guildTopContribution.Contributions;
				// hasGifts becomes true if the user has any contribution in their guild.
				foreach(var contribution in guildContributions.Values)
				{
					if(contribution.UserId == user.Id)
					{
						hasGifts = true;
						break;
					}
				}

				WarfareContribution topContribution = guildTopContribution.TopContribution;
				// MVP status is set for any rank, but the MVP reward counts only when the rank is
				// within the MVP reward array.
				if(topContribution != null && topContribution.UserId == user.Id)
				{
					isMVP = true;
					if(i < warfare.Reward._mVPReward.Length)
					{
						containsRewards = true;
					}
				}
			}
		}

		// The accept button appears only when the rank earns a reward and the user contributed.
		if(containsRewards && hasGifts)
			acceptButton.gameObject.SetActive(true);
		else
			acceptButton.gameObject.SetActive(false);

		// Achievements tracking - Finished a guild war
		PlatformSocialManager.IncrementEvent("YOUR_ACHIEVEMENT_ID", 1);
	}

	private void Close()
	{
		Destroy(gameObject);
	}

	protected override void OnInnerPanelScaleTweenComplete(AbstractGoTween tween)
	{
		canvasGroup.interactable = true;
		// Input is allowed first, then alpha tweens from 0 to 1 over half a second.
		Go.to(this, 0.5f, new GoTweenConfig().floatProp("CanvasGroupAlpha", 1f, false));
	}

	protected override void OnAppearComplete()
	{
		if(isMVP)
		{
			ViewUtils.ShowPromptPopUp(true, LocalisationManager.Get("war_ended_pop_up_mvp_message"), LocalisationManager.Get("ok"), false);
		}
	}

	public void OnAcceptButtonClick()
	{
		// The popup is destroyed before the gifts panel request is dispatched with panelId
		// "gifts".
		Close();
		EventManager.DispatchEvent(this, "AppEvent.LOAD_GUILD_PANEL_REQUEST", new Dictionary<string, object>() { {"panelId", "gifts"} });
	}

	public void OnCloseButtonClick()
	{
		Close();
	}
}
