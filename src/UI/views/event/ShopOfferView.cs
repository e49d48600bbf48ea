/*
 * A timed shop offer popup. Init loads the offer from the static model, computes its end time
 * shifted by the app's time offset, fills in the text and image, and subscribes to five IAP result
 * events, which OnDestroy removes. Buy disables the buttons and starts the purchase. A cancelled,
 * deferred, failed or validation-failed result shows a prompt and re-enables the buttons; a
 * completed one shows a prompt, refreshes the user bar and closes the view. Update redraws the
 * countdown about once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopOfferView : MonoBehaviour
{
	public Button closeButton;
	public Text textTimeLeft;
	public Text textName;
	public Text textDescription;
	public Button buyButton;
	public Image image;
	
	/// <summary>
	/// Deadline adjusted by AppModel's TimeOffset; Update compares it with DateTime.Now.
	/// </summary>
	private DateTime endDateTime;
	private SMOffer offer;
	
	/// <summary>
	/// Starting at -1 lets the first Update draw the countdown without waiting a full second, since
	/// Time.time minus -1 exceeds 1 once Time.time passes 0.
	/// </summary>
	private float lastUpdateTime = -1;
	
	public void Init(string offerId)
	{
		offer = AppModel.Instance.GetStaticModelObject<SMOffer>(offerId);
		SMIAPItem item = offer._item;
		// The date and time strings are joined with no separator, which is why the format has none
		// between dd and HH.
		endDateTime = TimeUtils.ParseTime(offer.endDate + offer.endTime, "yyyy-MM-ddHH:mm:ss");
		// Adjust timer value
		endDateTime = endDateTime.Add(AppModel.Instance.TimeOffset);
		
		textName.text = LocalisationManager.Get(item._offerNameKey.Id);
		textDescription.text = LocalisationManager.Get(item._offerDescKey.Id);
		image.sprite = TokenAssetManager.LoadAsset<Sprite>(item._offerImage.Id, false);
		// The image rect is sized to the sprite's pixel rect, so the offer art shows at its native
		// size.
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(image.sprite.rect.width, 
			image.sprite.rect.height);
		
		// These subscriptions stay active until OnDestroy removes them, so every purchase result
		// raised in the meantime reaches this view.
		EventManager.AddListener("IAPEvent.PURCHASE_CANCELLED", OnIAPPurchaseCancelled);
		EventManager.AddListener("IAPEvent.PURCHASE_COMPLETE", OnIAPPurchaseComplete);
		EventManager.AddListener("IAPEvent.PURCHASE_DEFERRED", OnIAPPurchaseDeferred);
		EventManager.AddListener("IAPEvent.PURCHASE_FAILED", OnIAPPurchaseFailed);
		EventManager.AddListener("IAPEvent.PURCHASE_VALIDATION_FAILED", OnIAPPurchaseValidationFailed);
	}
	
	private void Disable()
	{
		ViewUtils.SetButtonInteractable(closeButton, false, false);
		ViewUtils.SetButtonInteractable(buyButton, false, false);
	}
	
	private void Enable()
	{
		ViewUtils.SetButtonInteractable(closeButton, true, false);
		ViewUtils.SetButtonInteractable(buyButton, true, false);
	}
	
	private void Close()
	{
		Disable();
		
		Destroy(gameObject);
	}
	
	private void Buy()
	{
		IAPManager.BuyIAPItem(offer._item.Id);
	}

	private void Update()
	{
		// Throttles the countdown redraw to roughly once per second of game time.
		if (Time.time - lastUpdateTime > 1) 
		{
			DateTime currentDateTime = DateTime.Now;
			TimeSpan timeSpan = endDateTime - currentDateTime;
			if (timeSpan.TotalSeconds > 0) 
			{
				// Hours, minutes and seconds are zero-padded to two digits, but days are not. For
				// example, 1 day, 3 h, 5 min and 9 s left renders "1d::03:05:09". Once the span is
				// zero or negative, the label is blanked.
				string hours = timeSpan.Hours > 0 ? (timeSpan.Hours < 10 ? "0" + timeSpan.Hours.ToString() : timeSpan.Hours.ToString()) : "00";
				string minutes = timeSpan.Minutes > 0 ? (timeSpan.Minutes < 10 ? "0" + timeSpan.Minutes.ToString() : timeSpan.Minutes.ToString()) : "00";
				string seconds = timeSpan.Seconds > 0 ? (timeSpan.Seconds < 10 ? "0" + timeSpan.Seconds.ToString() : timeSpan.Seconds.ToString()) : "00";
				textTimeLeft.text = string.Format("{0}d::{1}:{2}:{3}", timeSpan.Days > 0 ? timeSpan.Days.ToString() : "0", hours, minutes, seconds);
			}
			else
			{
				textTimeLeft.text = string.Empty;
			}
			lastUpdateTime = Time.time;
		}
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener("IAPEvent.PURCHASE_CANCELLED", OnIAPPurchaseCancelled);
		EventManager.RemoveListener("IAPEvent.PURCHASE_COMPLETE", OnIAPPurchaseComplete);
		EventManager.RemoveListener("IAPEvent.PURCHASE_DEFERRED", OnIAPPurchaseDeferred);
		EventManager.RemoveListener("IAPEvent.PURCHASE_FAILED", OnIAPPurchaseFailed);
		EventManager.RemoveListener("IAPEvent.PURCHASE_VALIDATION_FAILED", OnIAPPurchaseValidationFailed);
	}

	#region EventManager callbacks

	private void OnIAPPurchaseCancelled(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseCancelledPromptPopUp", true, 
			LocalisationManager.Get("shop_purchase_cancelled"), LocalisationManager.Get("ok"), true);
		Enable();
	}

	private void OnIAPPurchaseComplete(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseCompletePromptPopUp", true,
			LocalisationManager.Get("shop_purchase_complete"), LocalisationManager.Get("ok"), true);
		// Only the complete result closes the view; every other result returns it to its
		// interactive state.
		UserBarView.Instance.Refresh();
		Close();
	}

	private void OnIAPPurchaseDeferred(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseDeferredPromptPopUp", true,
			LocalisationManager.Get("shop_purchase_deferred"), LocalisationManager.Get("ok"), true);
		Enable();
	}

	private void OnIAPPurchaseFailed(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseFailedPromptPopUp", true,
			LocalisationManager.Get("shop_purchase_failed"), LocalisationManager.Get("ok"), true);
		Enable();
	}

	private void OnIAPPurchaseValidationFailed(object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseValidationFailedPromptPopUp", true, 
			LocalisationManager.Get("shop_purchase_validation_failed"), LocalisationManager.Get("ok"), true);
		Enable();
	}

	#endregion

	#region Buttons callbacks

	/// <summary>
	/// The buttons stay disabled until one of the IAP result callbacks re-enables them or closes
	/// the view.
	/// </summary>
	public void OnBuyButtonClick()
	{
		Disable();
		Buy();
	}
	
	public void OnCloseButtonClick()
	{
		Close();
	}

	public void OnPointerDown()
	{
		Close();
	}

	#endregion
}
