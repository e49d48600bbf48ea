/*
 * Fills one gift row with its picture, localized name and description, and creation date and time,
 * and reports taps as a gift event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GuildGiftView : MonoBehaviour
{
	public String							GiftId { get; private set; }
	
	public Image							background;
	public Image							image;
	public Text								textName;
	public Text								textDescription;
	public Text								textDate;
	
	public Sprite							giftBackgroundAlt;

	public void Init(int index, Gift gift)
	{
		GiftId = gift.Id;
		
		// Odd rows get the alternate background sprite, and even rows keep the one set on the
		// prefab.
		if (index % 2 == 1)
			background.sprite = giftBackgroundAlt;
		
		// With no image set, the icon keeps whatever sprite the prefab has; otherwise it is sized
		// to the sprite's pixel rect.
		if (gift.GiftItem._image != null)
		{
			image.sprite = TokenAssetManager.LoadAsset<Sprite>(gift.GiftItem._image.Id);
			image.GetComponent<RectTransform>().sizeDelta =
				new Vector2(image.sprite.rect.width, image.sprite.rect.height);
		}
		
		textName.text = LocalisationManager.Get(gift.GiftItem._nameKey.Id);
		textDescription.text = LocalisationManager.Get(gift.GiftItem._descKey.Id);
		textDate.text = string.Format("{0} - {1}", gift.CreationDate.ToShortDateString(),
		                              gift.CreationDate.ToLongTimeString());
	}
	
	public void OnClick()
	{
		// Sends no payload; GiftId is the only gift data this row keeps.
		EventManager.DispatchEvent(this, "GuildViewEvent.GIFT_TAP", null);
	}
}
