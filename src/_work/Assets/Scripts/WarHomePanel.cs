/*
 * On each enable, lists the guilds of the user's current warfare in ranked order, pairing each
 * rank with that position's participant and MVP reward; without a warfare the view gets null.
 */
using System.Collections.Generic;

using UnityEngine;

public class WarHomePanel : GuildPanel {	
	public WarHomePanelView view;

	private void OnEnable() {
		view.ClearGuildViews();
		
		User user = AppModel.Instance._User;

		if (user.HasGuild && user.Guild.IsInWarfare) {
			Warfare warfare = user.Guild.Warfare;

			SMGiftItem[] participantRewards = warfare.Reward._participantReward;
			SMGiftItem[] mVPRewards = warfare.Reward._mVPReward;

			view.Init(warfare);
			
			List<WarfareGuild> guilds = warfare.RankedGuilds;

			for (int i = 0; i < guilds.Count; i++) {
				WarfareGuild guild = guilds[i];

				// Ranks beyond a reward array get null, e.g. rank index 2 with two rewards.
				view.AddGuildView(i, guild,
					i < participantRewards.Length ? participantRewards[i] : null,
					i < mVPRewards.Length? mVPRewards[i] : null
				);
			}
		} else {
			view.Init(null);
		}
	}

	public override void Init(object data) {
		RoosterManager.ClearRooster(RoosterCategory.WAR);
		OnPanePopulated();
	}
}
