/*
 * Lists the purchasable items in the shop view and drives the purchase UI. Init subscribes to item
 * taps and to the purchase result events that IAPManager dispatches, and OnDestroy removes them. A
 * tap disables the panel, and the shop scene root when one is set, then starts a purchase. Each
 * purchase outcome shows a prompt popup and enables them again. In panel mode, opening and closing
 * are logged with the time the panel was open.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPanel : MonoBehaviour
{
	public ShopPanelView view;
	public ShopSceneRoot shopSceneRoot;

	/// <summary>
	/// ShopSceneRoot passes false. True turns on the open and close analytics and skips the user
	/// bar refresh after a purchase.
	/// </summary>
	private bool panelMode = false;
	private float openTime;

	public void Init(bool panelMode)
	{
		this.panelMode = panelMode;
		
		if (panelMode) {
			openTime = Time.time;
			// The seconds since startup are logged as a whole number.
			AnalyticManager.LogEvent("IAP", "SHOP_PANEL_OPEN", (long) Time.realtimeSinceStartup);
		}
		
		EventManager.AddListener("ShopViewEvent.ITEM_TAP", OnShopViewItemTap);
		EventManager.AddListener("IAPEvent.PURCHASE_CANCELLED", OnIAPPurchaseCancelled);
		EventManager.AddListener("IAPEvent.PURCHASE_COMPLETE", OnIAPPurchaseComplete);
		EventManager.AddListener("IAPEvent.PURCHASE_DEFERRED", OnIAPPurchaseDeferred);
		EventManager.AddListener("IAPEvent.PURCHASE_FAILED", OnIAPPurchaseFailed);
		EventManager.AddListener("IAPEvent.PURCHASE_VALIDATION_FAILED", OnIAPPurchaseValidationFailed);

		InitUI();
	}
	
	private void InitUI()
	{
		view.Init(panelMode);
		InitItems();
	}

	private void InitItems()
	{
		Dictionary<string, SMIAPItem> iAPItems	= AppModel.Instance.GetStaticModel<SMIAPItem>();
		
		foreach (string iAPItemId in iAPItems.Keys) {
			SMIAPItem smIAPItem				= iAPItems[iAPItemId];
			PurchasableItem purchasableItem	= IAPManager.GetIAPItem(iAPItemId);
			
			// An item is shown only if the biller knows it, the static model marks it inStore, and
			// the biller says it can be bought.
			if (purchasableItem != null && smIAPItem.inStore && purchasableItem.AvailableToPurchase) {
				// Falls back to the static USD price; for example, a uSD of 4.99 gives "4.99USD".
				string priceString= string.IsNullOrEmpty(purchasableItem.localizedPriceString) ? string.Format("{0}{1}", smIAPItem.uSD, "USD") : purchasableItem.localizedPriceString;
				IAPItemView iAPItemView	= view.AddItemView(smIAPItem.Id, LocalisationManager.Get(smIAPItem._nameKey.Id), priceString,
				                                           smIAPItem._contentPacks[0].currencyQuantity, smIAPItem._storeImage.Id);
				// The static order sets the item's position among its siblings as it is added.
				iAPItemView.transform.SetSiblingIndex(smIAPItem.order);
			}
		}
	}

	private void Disable()
	{
		if (shopSceneRoot != null) {
			shopSceneRoot.Disable();
		}

		view.Disable();
	}
	
	private void Enable()
	{
		if (shopSceneRoot != null) {
			shopSceneRoot.Enable();
		}
		
		view.Enable();
	}
	
	private void Close()
	{
		EventManager.DispatchEvent(this, "ShopEvent.PANEL_CLOSE");
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (panelMode) {
			// The open time is measured with Time.time from Init and logged in whole seconds.
			AnalyticManager.LogEvent("IAP", "SHOP_PANEL_CLOSE", (long) (Time.time - openTime));
		}
		
		EventManager.RemoveListener("ShopViewEvent.ITEM_TAP", OnShopViewItemTap);
		EventManager.RemoveListener("IAPEvent.PURCHASE_CANCELLED", OnIAPPurchaseCancelled);
		EventManager.RemoveListener("IAPEvent.PURCHASE_COMPLETE", OnIAPPurchaseComplete);
		EventManager.RemoveListener("IAPEvent.PURCHASE_DEFERRED", OnIAPPurchaseDeferred);
		EventManager.RemoveListener("IAPEvent.PURCHASE_FAILED", OnIAPPurchaseFailed);
		EventManager.RemoveListener("IAPEvent.PURCHASE_VALIDATION_FAILED", OnIAPPurchaseValidationFailed);
	}

	private void OnShopViewItemTap(System.Object source, Dictionary<string, object> data)
	{
		// Stays disabled until one of the purchase result handlers enables it again.
		Disable();

		string iAPItemId		= data["iAPItemId"] as string;
		IAPManager.BuyIAPItem(iAPItemId);
	}

	private void OnIAPPurchaseCancelled(System.Object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseCancelledPromptPopUp", true, LocalisationManager.Get("shop_purchase_cancelled"), LocalisationManager.Get("ok"), true);
		Enable();
	}
	
	private void OnIAPPurchaseComplete(System.Object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseCompletePromptPopUp", true, LocalisationManager.Get("shop_purchase_complete"), LocalisationManager.Get("ok"), true);

		if (!panelMode) {
			// IAPManager has already parsed the updated user before it dispatched this event.
			UserBarView.Instance.Refresh();
		}
		
		Enable();
	}
	
	private void OnIAPPurchaseDeferred(System.Object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseDeferredPromptPopUp", true, LocalisationManager.Get("shop_purchase_deferred"), LocalisationManager.Get("ok"), true);
		Enable();
	}

	private void OnIAPPurchaseFailed(System.Object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseFailedPromptPopUp", true, LocalisationManager.Get("shop_purchase_failed"), LocalisationManager.Get("ok"), true);
		Enable();
	}
	
	private void OnIAPPurchaseValidationFailed(System.Object source, Dictionary<string, object> data)
	{
		ViewUtils.ShowPromptPopUp("IAPPurchaseValidationFailedPromptPopUp", true, LocalisationManager.Get("shop_purchase_validation_failed"), LocalisationManager.Get("ok"), true);
		Enable();
	}
	
	public void OnCloseButtonClick()
	{
		Disable();
		// Close dispatches PANEL_CLOSE and destroys the object; OnDestroy then removes the
		// listeners.
		Close();
	}
}
