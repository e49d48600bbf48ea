/*
 * Popup for a gift reward. It shows the reward image at its native size. The button then asks for
 * the guild panel's gifts page and completes the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DailyRewardGiftPopUp : DailyRewardPopUpBase
{
    [SerializeField] private Image giftImage;

	public override void Init (SMDailyReward smDailyReward)
	{
        base.Init();
        // With no _image, the sprite already in the prefab stays and its size is left alone.
        if (smDailyReward._image != null)
        {
            var sprite = TokenAssetManager.LoadAsset<Sprite>(smDailyReward._image.Id);

            giftImage.sprite = sprite;
            giftImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
	}

    public void OnGiftButtonClick()
    {
        // DailyRewardPanelView listens for this event and closes itself. Unity defers Destroy, so
        // PopUpComplete below still runs and can notify the panel.
        EventManager.DispatchEvent(this, "AppEvent.LOAD_GUILD_PANEL_REQUEST", new Dictionary<string, object>
	    {
	        { "panelId",  "gifts" }
        });

        PopUpComplete();
    }
}
