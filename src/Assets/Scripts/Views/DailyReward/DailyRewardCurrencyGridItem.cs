/*
 * Grid tile for a currency reward: it shows the reward image and the amount in kilo format,
 * darkened to 0.2 grey until collected and white once collected.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardCurrencyGridItem : DailyRewardGridItem 
{
    [SerializeField] Image currencyImage;
    [SerializeField] Text currencyAmountText;

    public override void Init (SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        base.Init(reward, hasBeenCollected, isActiveItem);

        // If the reward has no _image, the sprite from the prefab stays.
        ApplyImage(currencyImage, reward._image);

        currencyAmountText.text = reward.currencyAmount.ToKiloFormat();
    }

    public override void Disable()
    {
        currencyImage.color = new Color(0.2f,0.2f,0.2f);
    }

    public override void Enable()
    {
        currencyImage.color = Color.white;
    }
}
