/*
 * Grid tile for an XP reward: it shows the reward image, dark grey (0.2) while not collected and
 * white once collected or revealed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardXPGridItem : DailyRewardGridItem 
{
	[SerializeField] Image xpImage;

    public override void Init (SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        base.Init(reward, hasBeenCollected, isActiveItem);

        ApplyImage(xpImage, reward._image);
    }

    public override void Disable()
    {
        xpImage.color = new Color(0.2f,0.2f,0.2f);
    }

    public override void Enable()
    {
        xpImage.color = Color.white;
    }
}
