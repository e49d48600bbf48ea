/*
 * Grid tile for a gift reward: it shows the reward image, dark grey (0.2) while not collected and
 * full white when collected or revealed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardGiftGridItem : DailyRewardGridItem 
{
    [SerializeField] Image giftImage;

    public override void Init (SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        base.Init(reward, hasBeenCollected, isActiveItem);

        ApplyImage(giftImage, reward._image);
    }

    public override void Disable()
    {
        giftImage.color = new Color(0.2f,0.2f,0.2f);
    }

    public override void Enable()
    {
        giftImage.color = Color.white;
    }
}
