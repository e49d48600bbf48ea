/*
 * Grid tile for an outlaw reward: a minicard built from the first outlaw's portrait and element
 * images, shown enabled or disabled by the collected state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardOutlawGridItem : DailyRewardGridItem 
{
    [SerializeField] OutlawCardView cardView;

    public override void Init (SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        // base.Init calls Enable or Disable before the card is initialized below, so ShowEnabled
        // or ShowDisabled runs on the card first.
        base.Init(reward, hasBeenCollected, isActiveItem);
        // This tile is made only for rewards with a non-empty _outlaws, so index 0 exists.
        var outlaw = reward._outlaws[0];
        cardView.Init(outlaw._image.Id, 
                      outlaw._element._minicardBackgroundImage.Id, 
                      outlaw._element._minicardForegroundImage.Id, 
                      outlaw.portraitZoom, 
                      outlaw.portraitReg);
        cardView.Disable();
    }

    public override void Disable()
    {
        cardView.ShowDisabled();
    }

    public override void Enable()
    {
        cardView.ShowEnabled();
    }
}
