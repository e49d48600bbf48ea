/*
 * Fills one purchasable shop entry from an id, name, price, quantity and asset, and reports taps.
 * A buy click dispatches ShopViewEvent.ITEM_TAP carrying the stored id.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class IAPItemView : MonoBehaviour
{

    string iAPItemId;
    public Image image;
    public Text textBuyButton;
    public Text textName;
    public Text textQuantity;
    public Text textPrice;
    public Button buyButton;

    public IAPItemView()
    {
    }

    public void Init(string iAPItemId, string name, string price, int currencyQuantity, string assetId)
    {
        this.iAPItemId = iAPItemId;
        image.sprite = TokenAssetManager.LoadAsset<Sprite>(assetId, cache: false);
        // Sizes the image rect to the sprite's pixel rect, so a 128x64 sprite gives a 128x64
        // image.
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, image.sprite.rect.height);
        textBuyButton.text = LocalisationManager.Get("buy_button_label");
        textName.text = name;
        textQuantity.text = currencyQuantity.ToString();
        textPrice.text = price;
    }

    public void Disable()
    {
        ViewUtils.SetButtonInteractable(buyButton, false);
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(buyButton, true);
    }

    public void OnBuyButtonClick()
    {
        // Disabling first stops repeat taps while the event is handled, and the button stays
        // locked until Enable is called.
        Disable();
        EventManager.DispatchEvent(this, "ShopViewEvent.ITEM_TAP", new Dictionary<string, object>() { { "iAPItemId", iAPItemId } });
    }

}
