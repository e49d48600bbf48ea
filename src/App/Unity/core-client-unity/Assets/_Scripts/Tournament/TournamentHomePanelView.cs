/*
 * Shows the tournament home panel: a countdown to the participation's end date, the player's
 * score, and a scrollable column of reward tiers. Tier rows come from one of three prefabs chosen
 * by position. The list can jump or animate to a tier index. Init must run before the countdown is
 * meaningful, because endDateTime starts at its default.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class TournamentHomePanelView : MonoBehaviour {
	public Text textTimeLeft;
	public Text textScore;
	public ScrollRect rewardContainerScrollRect;
	public Transform rewardContainer;

	private DateTime endDateTime;
	private List<TournamentRewardView> rewardViews = new List<TournamentRewardView>();
	/// <summary>
	/// Starting at -1 makes the first Update refresh at once, since Time.time - (-1) is at least 1.
	/// </summary>
	private float lastUpdateTime = -1f;

	public void Init(Participation participation) {
		endDateTime = participation.EndDate;
	}

	public void SetTextScore(string scoreText) {
		textScore.text = scoreText;
	}

	public TournamentRewardView AddRewardView(SMTournamentReward reward, TournamentRewardView.TIER_POSITION position, float progress0, float progress1, bool animated) {
		string tierName = string.Empty;
		switch (position) {
		case TournamentRewardView.TIER_POSITION.TOP:
			tierName = "TournamentRewardTop";
			break;
		case TournamentRewardView.TIER_POSITION.MIDDLE:
			tierName = "TournamentReward";
			break;
		case TournamentRewardView.TIER_POSITION.BOTTOM:
			tierName = "TournamentRewardBottom";
			break;
		}

		// Each row is named after its reward tier and parented straight into the scroll content.
		GameObject gameObject = GameObjectUtils.InstantiatePrefab(string.Format("Tournament/{0}", tierName), string.Format("TournamentReward_{0}", reward.tier), rewardContainer);

		TournamentRewardView rewardView = gameObject.GetComponent<TournamentRewardView>();
		rewardView.Init(reward, position, progress0, progress1, animated);
		rewardViews.Add(rewardView);

		return rewardView;
	}

	public void ClearViews() {
		// Destroys every child of the container, not only the tracked reward views.
		GameObjectUtils.DestroyGameObjectChildren(rewardContainer);
		rewardViews.Clear();
	}

	public void SetScroll(int index) {
		rewardContainerScrollRect.verticalNormalizedPosition = GetScrollPositionFromIndex(index);
	}

	public GoTween SetScrollAnimated(int index) {
		GoTween scrollTween = Go.to(rewardContainerScrollRect, 0.5f, new GoTweenConfig().floatProp("verticalNormalizedPosition", GetScrollPositionFromIndex(index)).setEaseType(GoEaseType.QuadOut));
		return scrollTween;
	}

	/// <summary>
	/// Maps a tier index to a vertical normalized scroll position, where 0 is the bottom. Index 0
	/// gives 0 and index 1 gives 0.1. After that, each index adds 0.26: index 2 gives 0.36 and
	/// index 4 gives 0.88. Index 5 would give 1.14, which is clamped to 1.
	/// </summary>
	private float GetScrollPositionFromIndex(int index) {
		if (index == 0) {
			return 0f;
		} else if (index == 1) {
			return 0.1f;
		}

		float maxNormalized = 1f;
		float otherNormalized = 0.1f + 0.26f * (index - 1);
		return Mathf.Min(otherNormalized, maxNormalized);
	}

	private void Update() {
		// Refreshes the countdown at most once per second rather than every frame.
		if (Time.time - lastUpdateTime >= 1f) {
			DateTime now = DateTime.Now;
			TimeSpan diff = endDateTime - now;

			if (diff.TotalSeconds > 0) {
				// Days are folded into hours. For example, 1 day 3 h 5 min reads "27h:05m". Values
				// under 10 get a leading zero, and more than 99 hours shows three digits.
				int totalHours = diff.Days * 24 + diff.Hours;
				string hoursLeftStr = totalHours > 0 ? totalHours < 10 ? "0" + totalHours : totalHours.ToString() : "00";
				string minutesLeftStr = diff.Minutes > 0 ? (diff.Minutes < 10 ? ("0" + diff.Minutes) : diff.Minutes.ToString()) : "00";
				textTimeLeft.text = string.Format("{0}h:{1}m", hoursLeftStr, minutesLeftStr);
			} else {
				textTimeLeft.text = LocalisationManager.Get("tournament_finished");
			}

			lastUpdateTime = Time.time;
		}
	}
}
