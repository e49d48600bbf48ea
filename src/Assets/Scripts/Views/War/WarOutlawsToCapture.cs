/*
 * Collapsible war panel listing the outlaws the user can capture in the current war. Each one is
 * marked captured if it appears in the user's kill list for the current distribution. Init fills
 * the WantedOutlawsView, and any null war or empty list resets the panel to the collapsed
 * position. SwitchPanel animates between the expanded and collapsed anchored positions.
 */
using UnityEngine;

using System.Collections.Generic;
using UnityEngine.UI;

public class WarOutlawsToCapture : WarInformationComponent
{
    public WantedOutlawsView scrollingcards;
    /// <summary>
    /// Count of available outlaws from the last Init. SwitchPanel refuses to expand when it is 0.
    /// </summary>
    private int OutlawsWanted;

    private const float COLLAPSED_BOTTOM_PANEL_POSITION_Y = 586.53f;
    private const float EXPANDED_BOTTOM_PANEL_POSITION_Y = 361.18f;

    public bool IsPanelExpanded { get; private set; }

    private void Awake()
    {
        // Starts expanded. Reset and CollapsePanel set it to false.
        IsPanelExpanded = true;
    }

    public override void Init(Warfare warfare, User user)
    {
        if (warfare == null)
        {
            Reset();
            return;
        }

		var capturedStateDic = new Dictionary<SMDropPoolOutlaw, bool>();

		var capturedOutlawsList = warfare.GetOutlawsKilledByUserInCurrentDistribution(user);
        OutlawsWanted = warfare.GetWarOutlawsAvailableForUser(user).Count;

		if (OutlawsWanted == 0)
        {
            Reset();
            return;
        }

		foreach (SMDropPoolOutlaw outlaw in warfare.GetWarOutlawsAvailableForUser(user))
        {
			// Matching is by Id, so a captured entry counts even if it is a different object
			// instance.
			if(capturedOutlawsList.FindIndex(f=>(f.Id == outlaw.Id)) >= 0)
			{
				capturedStateDic.Add(outlaw, true);
				// AddOutlawCardView replaces cards with the same Id, so running Init again
				// refreshes cards instead of duplicating them.
				scrollingcards.AddOutlawCardView(outlaw, true);
			}
			else
			{
				capturedStateDic.Add(outlaw, false);
				scrollingcards.AddOutlawCardView(outlaw, false);
			}
        }

        // Called after all cards are added so the virtualised list lays them out in one pass.
        scrollingcards.virtualisedScrollRect.UpdateItems();

        // The base call comes last so that a complete war with the hide flag set hides the panel
        // after it has been filled.
        base.Init(warfare, user);
    }

    public void SwitchPanel()
    {
        var user = AppModel.Instance._User;
        // Expands only during an unfinished war with wanted outlaws while collapsed. Otherwise, if
        // the panel is expanded, it collapses.
        if (user != null && user.HasGuild && user.Guild.IsInWarfare && !user.Guild.Warfare.HasComplete && !IsPanelExpanded && OutlawsWanted > 0)
        {
            ExpandPanel();
        }
        else if (IsPanelExpanded)
        {
            CollapsePanel();
        }
    }

	public void CollapsePanel()
	{
		IsPanelExpanded = false;

        // Tweens anchoredPosition over 0.2 seconds with a bounce. ExpandPanel uses a quad ease.
        GoTween tween = Go.to(transform, 0.2f, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, COLLAPSED_BOTTOM_PANEL_POSITION_Y)));
        tween.easeType = GoEaseType.BounceOut;
	}

	public void ExpandPanel()
	{
		IsPanelExpanded = true;

        GoTween tween = Go.to(transform, 0.2f, new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0, EXPANDED_BOTTOM_PANEL_POSITION_Y)));
        tween.easeType = GoEaseType.QuadOut;
    }

    public override void Reset()
    {
        // Reset snaps to the collapsed position without a tween. The cast needs the object to have
        // a RectTransform.
        RectTransform rectTransform = (RectTransform)transform;
        Vector2 pos = rectTransform.anchoredPosition;
        
        pos.y = COLLAPSED_BOTTOM_PANEL_POSITION_Y;
        rectTransform.anchoredPosition = pos;

        IsPanelExpanded = false;
    }
}
