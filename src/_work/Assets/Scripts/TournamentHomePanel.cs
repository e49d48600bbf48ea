/*
 * Rebuilds the tournament reward ladder on every enable and animates only the progress made since
 * it was last shown. Rewards of the participation's tournament are sorted highest first, each tier
 * gets a fill from the score, and tiers above the score kept in static fields are chained into one
 * tween sequence. Those statics outlive the panel, and a new participation id resets the
 * remembered score to zero.
 */
using System.Collections.Generic;

using UnityEngine;

public class TournamentHomePanel : GuildPanel {
	public TournamentHomePanelView view;

	private static string lastParticipationId = null;
	private static int lastScore;

	private Participation participation;

	private void OnEnable() {
		// First init to fill the header before reward panel animation starts
		view.Init(AppModel.Instance._User.Guild.Participation);
		
		AppModel model = AppModel.Instance;
		participation = model._User.Guild.Participation;

		if (participation.Id != TournamentHomePanel.lastParticipationId) {
			TournamentHomePanel.lastParticipationId = participation.Id;
			TournamentHomePanel.lastScore = 0;
		}

		view.SetTextScore(participation.Score.ToString());

		Dictionary<string, SMTournamentReward> rewards = model.GetStaticModel<SMTournamentReward>();
		List<SMTournamentReward> activeRewards = new List<SMTournamentReward>();

		foreach (SMTournamentReward reward in rewards.Values) {
			if (reward._tournament == participation.Tournament) {
				activeRewards.Add(reward);
			}
		}

		activeRewards.Sort((SMTournamentReward r1, SMTournamentReward r2) => {
			return r2.score - r1.score;
		});

		view.ClearViews();

		float score = participation.Score;
		GoTweenChain chain = new GoTweenChain();
		int count = activeRewards.Count;
		float[] tierFills = new float[count];

		// Fill of each tier within the score range between it and the next lower tier
		for (int i = 0; i < count; i++) {
			SMTournamentReward reward = activeRewards[i];
			float fill;

			// With tiers 300, 200, 100 and score 250, tier 300 gets (250-200)/100 = 0.5, tier 200
			// gets 150/100 clamped to 1, and the lowest tier measures from zero: 250/100 clamped
			// to 1.
			if (i == count - 1) {
				fill = Mathf.Clamp01(score / reward.score);
			} else {
				float lowerScore = activeRewards[i + 1].score;
				float range = reward.score - lowerScore;
				fill = Mathf.Clamp01((score - lowerScore) / range);
			}

			tierFills[i] = fill;
		}

		int scrollIndex = 0;

		for (int i = 0; i < count; i++) {
			SMTournamentReward reward = activeRewards[i];
			TournamentRewardView.TIER_POSITION tier;

			float currentFill = 0;
			float linkFill = 0;

			if (i == 0) {
				tier = TournamentRewardView.TIER_POSITION.TOP;
				currentFill = Mathf.Clamp01(tierFills[i]);

				if (currentFill == 1) {
					linkFill = 1;
				}
			} else if (i == count - 1) {
				tier = TournamentRewardView.TIER_POSITION.BOTTOM;
				currentFill = tierFills[i];
				linkFill = Mathf.Clamp01(tierFills[i - 1] * 2);
			} else {
				tier = TournamentRewardView.TIER_POSITION.MIDDLE;
				// Each gap between tiers is split in half: the lower half fills the link above the
				// lower tier and the upper half fills a middle tier's bar; in the example tier 200
				// gets current (1-0.5)*2 = 1 and link 0.5*2 = 1.
				currentFill = Mathf.Clamp01((tierFills[i] - 0.5f) * 2);
				linkFill = Mathf.Clamp01(tierFills[i - 1] * 2);
			}

			TournamentRewardView rewardView = view.AddRewardView(reward, tier, currentFill, linkFill, reward.score > TournamentHomePanel.lastScore);

			// Only tiers above the last shown score that show some fill are animated.
			if (reward.score > TournamentHomePanel.lastScore) {
				if (currentFill > 0 || linkFill > 0) {
					// index counts up from the bottom tier; scrollIndex ends at the smallest
					// animated index, with 0 doubling as unset.
					int index = count - i - 1;

					if (scrollIndex == 0 || index < scrollIndex) {
						scrollIndex = index;
					}

					AbstractGoTween tween = rewardView.GetInitTween();
					tween.customData = index;
					tween.setOnInitHandler(this.OnRewardViewTweenChainInit);
					// Prepending while walking top-down makes the bottom tier play first.
					chain.prepend(tween);
				}
			}
		}

		// Save state for animation playback cases
		TournamentHomePanel.lastScore = participation.Score;

		// Don't show tween chain if there is nothing to animate
		if (chain.duration > 0) {
			// Final order: a one second delay, the scroll to scrollIndex, then the tier tweens.
			chain.prepend(view.SetScrollAnimated(scrollIndex));
			chain.prependDelay(1);
			chain.setOnCompleteHandler(this.OnTweenChainComplete);
			chain.play();
		} else {
			chain.destroy();
		}
	}

	public override void Init(object data) {
		RoosterManager.ClearRooster(RoosterCategory.TOURNAMENT);
		OnPanePopulated();
	}

	private void OnRewardViewTweenChainInit(AbstractGoTween tween) {
		int index = (int)tween.customData;

		AudioManager.Instance.PlayEffect("sfx_counter", false);

		if (index == 0) {
			return;
		}

		view.SetScrollAnimated(index);
	}

	private void OnTweenChainComplete(AbstractGoTween tween) {
		tween.destroy();
	}
}
