/*
 * Wraps the Unibiller in-app purchase library in static methods and app events. Init subscribes to
 * the biller callbacks and starts the biller, and OnBillerReady then sets the two status flags and
 * dispatches an init event. A completed purchase is stored as pending in the persistent model and
 * saved before it is sent to the shop/iap/buy service. A successful response removes it by
 * receipt, updates the user and dispatches PURCHASE_COMPLETE. ValidatePendingIAPPurchases resends
 * stored pending purchases one at a time, and service errors are routed by service name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPManager
{
	/// <summary>
	/// True while the pending list is being worked through; OnServiceError reads it to decide
	/// whether a shop/iap/buy error ends that run or reports a single failed validation.
	/// </summary>
	private static bool validatingPendingIAPPurchases	= false;

	/// <summary>
	/// Becomes true once the biller has answered, even when it failed; InitFailed tells those two
	/// outcomes apart.
	/// </summary>
	public static bool Initialised		{ get; private set; }
	public static bool InitFailed		{ get; private set; }

	public static void Init()
	{
		// Both flags are reset so that callers reading them wait for OnBillerReady.
		Initialised = false;
		InitFailed = false;
		
		//registered event handlers
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onPurchaseCompleteEvent += OnPurchaseCompleteEvent;
		Unibiller.onPurchaseDeferred += OnPurchaseDeferred;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;
		
		//initialise the biller
		Unibiller.Initialise();
		// Lets errors from the buy services reach OnServiceError.
		EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
	}
	
	public static void BuyIAPItem(string iAPItemId)
	{
		// The result arrives later through the complete, deferred or failed handlers subscribed in
		// Init.
		Unibiller.initiatePurchase(iAPItemId);
	}

	public static void ValidatePendingIAPPurchases()
	{
		EventManager.AddListener("AppEvent.SERVICE_ERROR", OnServiceError);
		// The error listener is added before the first request is sent.
		ValidateNextPendingIAPPurchase();
	}

	private static void ValidateNextPendingIAPPurchase()
	{
		// Set again on every step, so the flag stays true for the whole chain of requests.
		validatingPendingIAPPurchases = true;
		if (PersistentModelManager.persistentModel.ArePendingIAPPurchases) {
			// Always takes the first entry; a successful response removes that entry by receipt
			// before the next step runs.
			PendingIAPPurchase pendingIAPPurchase = PersistentModelManager.persistentModel.pendingIAPPurchases[0];
			
			ServiceManager.CallShopIAPBuyService(delegate(IServiceRequest request, IServiceResponse response, object responseData, object customData) {
				Dictionary<string, object> params_ = responseData as Dictionary<string, object>;
				
				if (params_ != null) {
					string receipt	= (string) params_["receipt"];
					
					PersistentModelManager.persistentModel.RemovePendingPurchaseByReceipt(receipt);
					PersistentModelManager.Save();
					
					User user = AppModel.Instance._User;
					user.Parse(params_["user"] as Dictionary<string, object>);
					
					AnalyticManager.LogEvent("IAP", "PENDING_IAP_VALIDATED");
				}
				
				// The next request starts from inside this callback, so only one validation
				// request is in flight at a time.
				ValidateNextPendingIAPPurchase();
			}, pendingIAPPurchase.IAPItemId, pendingIAPPurchase.Receipt);
		} else {
			validatingPendingIAPPurchases = false;
			// Also dispatched straight away when there was nothing pending.
			EventManager.DispatchEvent(null, "IAPEvent.VALITE_PENDING_PURCHASE_COMPLETE");
		}
	}

	/// <summary>
	/// ShopPanel treats a null result as an item it should not show.
	/// </summary>
	public static PurchasableItem GetIAPItem(string iAPItemId)
	{
		return Unibiller.GetPurchasableItemById(iAPItemId);
	}
	
	private static void ValidateIAPPurchase(string iAPItemId, string receipt)
	{
		ServiceManager.CallShopIAPBuyService(OnCallShopIAPBuyServiceResponse, iAPItemId, receipt);
	}
	
	/// <summary>
	/// Sends the same item id, currency and price both to the numbered custom dimensions and metric
	/// of the analytics hit and to an Omniata custom event.
	/// </summary>
	private static void LogAnalyticEvent(string category, string action, PurchasableItem item)
	{
		EventHitBuilder eventHitBuilder = AnalyticManager.GetPopulatedEventHitBuilder(category, action);
		eventHitBuilder.SetCustomDimension(21, item.Id);
		eventHitBuilder.SetCustomDimension(22, item.isoCurrencySymbol);
		eventHitBuilder.SetCustomMetric(18, item.priceInLocalCurrency.ToString());
		AnalyticManager.LogEventWithEventHitBuilder(eventHitBuilder);

		Dictionary<string, string> eventData = new Dictionary<string, string>();
		eventData["iap_item"]					= item.Id;
		eventData["iap_currency"]				= item.isoCurrencySymbol;
		eventData["iap_price"]					= item.priceInLocalCurrency.ToString();
		OmniataManager.TrackCustomEvent(category, action, eventData);
	}
	
	private static void OnBillerReady(UnibillState state)
	{
		// SUCCESS_WITH_ERRORS still counts as a working biller; its errors are only logged.
		if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS) {
			//log an analytic event if the biller initialised AND there were at least one problematic purchase pending in the app
			if (state == UnibillState.SUCCESS_WITH_ERRORS) {
				ProcessErrors();
				AnalyticManager.LogEvent("IAP", "IAP_MANAGER_SUCCESS_WITH_ERRORS");
			} else {
				AnalyticManager.LogEvent("IAP", "IAP_MANAGER_SUCCESS");
			}
			Initialised = true;
			InitFailed = false;
			EventManager.DispatchEvent(null, "AppEvent.IAP_INIT_COMPLETE");
		} else {
			ProcessErrors();
			LogUtils.LogError("IAPManager.OnBilleryReady error :: Biller initialisation error", LogUtils.Categories.GENERAL);
			AnalyticManager.LogEvent("IAP", "IAP_MANAGER_CRITICAL_ERROR");
			// Initialised is set even on failure, because it means that the biller has answered;
			// InitFailed carries the failure.
			Initialised = true;
			InitFailed = true;
			EventManager.DispatchEvent(null, "AppEvent.IAP_INIT_ERROR");
		}
	}
	
	private static void OnPurchaseCompleteEvent(Unibill.PurchaseEvent evt)
	{
		// Stored and saved before the server call. If validation never completes, the purchase
		// stays in the pending list and ValidatePendingIAPPurchases can send it again later.
		PersistentModelManager.persistentModel.AddPendingIAPPurchase(evt.PurchasedItem.Id, evt.Receipt);
		PersistentModelManager.Save();
		ValidateIAPPurchase(evt.PurchasedItem.Id, evt.Receipt);
		LogAnalyticEvent("IAP", "IAP_COMPLETE", evt.PurchasedItem);
		
		AdjustManager.TrackEvent("IAP_COMPLETE",new Dictionary<string, string> {
            { "item",		evt.PurchasedItem.Id },
            { "price",		evt.PurchasedItem.priceInLocalCurrency.ToString()},
            { "currency",	evt.PurchasedItem.isoCurrencySymbol } } );
        
		// Adjust takes the price as a double.
		AdjustManager.TrackRevenue((double) evt.PurchasedItem.priceInLocalCurrency, "IAP_COMPLETE", null);
	}

	private static void OnPurchaseDeferred(PurchasableItem item)
	{
		// Deferred purchases are kept in their own list and are not sent for validation here.
		PersistentModelManager.persistentModel.AddDeferredIAPPurchase(item.Id);
		PersistentModelManager.Save();
		
		EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_DEFERRED", new Dictionary<string, object>() { { "item", item } });
		
		LogAnalyticEvent("IAP", "IAP_DEFERRED", item);
	}
	
	private static void OnPurchaseFailed(Unibill.PurchaseFailedEvent purchaseFailedEvent)
	{
		// A cancellation gets its own event and no error processing. Every other reason shares
		// PURCHASE_FAILED.
		if (purchaseFailedEvent.Reason == Unibill.PurchaseFailureReason.USER_CANCELLED) {
			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_CANCELLED", new Dictionary<string, object>() { { "item", purchaseFailedEvent.PurchasedItem } });
			LogAnalyticEvent("IAP", "IAP_CANCELLED", purchaseFailedEvent.PurchasedItem);
		} else {
			// Stays empty for a reason that has no case, which gives the action "IAP_FAILED_".
			string analyticAction = string.Empty;

			switch (purchaseFailedEvent.Reason) {
				case Unibill.PurchaseFailureReason.BILLER_NOT_READY :
					analyticAction = "BILLER_NOT_READY";
					break;
				case Unibill.PurchaseFailureReason.BILLING_UNAVAILABLE :
					analyticAction = "BILLING_UNAVAILABLE";
					break;
				case Unibill.PurchaseFailureReason.CANNOT_REPURCHASE_NON_CONSUMABLE :
					analyticAction = "CANNOT_REPURCHASE_NON_CONSUMABLE";
					break;
				case Unibill.PurchaseFailureReason.ITEM_UNAVAILABLE :
					analyticAction = "ITEM_UNAVAILABLE";
					break;
				case Unibill.PurchaseFailureReason.PAYMENT_DECLINED :
					analyticAction = "PAYMENT_DECLINED";
					break;
				case Unibill.PurchaseFailureReason.SIGNATURE_INVALID :
					analyticAction = "SIGNATURE_INVALID";
					break;
				case Unibill.PurchaseFailureReason.UNKNOWN :
					analyticAction = "UNKNOWN";
					break;
				case Unibill.PurchaseFailureReason.USER_CANCELLED : 
					analyticAction = "USER_CANCELLED";
					break;
			}

			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_FAILED", new Dictionary<string, object>() { { "item", purchaseFailedEvent.PurchasedItem } });
			// For example, PAYMENT_DECLINED produces the action "IAP_FAILED_PAYMENT_DECLINED".
			LogAnalyticEvent("IAP", string.Format("{0}_{1}", "IAP_FAILED", analyticAction), purchaseFailedEvent.PurchasedItem);
			// Logs every current biller error together with this item's details.
			ProcessErrors(purchaseFailedEvent.PurchasedItem);
		}
	}

	private static void OnCallAdminUserIAPBuyServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> params_ = responseData as Dictionary<string, object>;

		if (params_ != null) {		
			User user = AppModel.Instance._User;
			user.Parse(params_["user"] as Dictionary<string, object>);
			
			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_COMPLETE");
			
			AnalyticManager.LogEvent("IAP", "IAP_VALIDATED");
		} else {
			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_FAILED");
			AnalyticManager.LogEvent("IAP", "IAP_VALIDATION_FAILED");
		}
	}
	
	/// <summary>
	/// Handles the response for both a fresh purchase and, through ValidateIAPPurchase, nothing
	/// else; the receipt the server returns is used to find the pending entry to remove.
	/// </summary>
	private static void OnCallShopIAPBuyServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData)
	{
		Dictionary<string, object> params_ = responseData as Dictionary<string, object>;
		
		if (params_ != null) {
			string receipt	= (string) params_["receipt"];

			PersistentModelManager.persistentModel.RemovePendingPurchaseByReceipt(receipt);
			PersistentModelManager.Save();
			
			User user = AppModel.Instance._User;
			user.Parse(params_["user"] as Dictionary<string, object>);
			
			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_COMPLETE");
			
			AnalyticManager.LogEvent("IAP", "IAP_VALIDATED");
		} else {
			// Nothing is removed here, so the purchase stays pending and a later
			// ValidatePendingIAPPurchases run sends it again.
			EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_VALIDATION_FAILED");
			AnalyticManager.LogEvent("IAP", "IAP_VALIDATION_FAILED");
		}
	}

	/// <summary>
	/// With an item, each error goes through LogAnalyticEvent with the item's details; without one,
	/// it is logged as a plain event. In both cases the error text is used as the action name.
	/// </summary>
	private static void ProcessErrors(PurchasableItem item = null)
	{
		UnibillError[] errors = Unibiller.Errors;
		
		foreach (UnibillError error in errors) {
			LogUtils.LogError(string.Format("IAPManager.ProcessErrors error :: {0}", error.ToString()), LogUtils.Categories.GENERAL);
			if (item != null) {
				LogAnalyticEvent("IAP", error.ToString(), item);
			} else {
				AnalyticManager.LogEvent("IAP", error.ToString());
			}
		}
	}
	
	/// <summary>
	/// Only the two buy services are handled; errors from any other service are ignored here.
	/// </summary>
	private static void OnServiceError(System.Object source, Dictionary<string, object> data)
	{
		// Expects the dispatched data to hold a ServiceError under "error".
		ServiceError error	= data["error"] as ServiceError;
		
		switch (error.ServiceName) {
			case "admin/user/iap/buy" :
				EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_FAILED");
				AnalyticManager.LogEvent("IAP", "IAP_FAILED_SERVICE_ERROR");
				break;
			case "shop/iap/buy" :
				if (validatingPendingIAPPurchases) {
					validatingPendingIAPPurchases = false;
					EventManager.DispatchEvent(null, "IAPEvent.VALITE_PENDING_PURCHASE_COMPLETE");
					AnalyticManager.LogEvent("IAP", "PENDING_IAP_VALIDATION_FAILED");
				} else {
					EventManager.DispatchEvent(null, "IAPEvent.PURCHASE_VALIDATION_FAILED");
					AnalyticManager.LogEvent("IAP", "IAP_VALIDATION_FAILED");
				}
				break;
		}
	}
}
