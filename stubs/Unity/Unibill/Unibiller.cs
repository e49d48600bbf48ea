// Stand-in for the Unibill billing plug-in: the store answers unpaid; CompletePurchaseForTest is called by tests only.
using System;
using Unibill;

public enum UnibillState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}

// Errors found while the biller starts; this store never reports any.
public enum UnibillError
{
}

public class PurchasableItem
{
	internal PurchasableItem(string id)
	{
		Id = id;
		AvailableToPurchase = true;
		localizedPriceString = string.Empty;
		priceInLocalCurrency = 0m;
		isoCurrencySymbol = "USD";
	}

	public string Id { get; private set; }
	public bool AvailableToPurchase { get; private set; }
	public string localizedPriceString { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public string isoCurrencySymbol { get; private set; }
}

public static class Unibiller
{
	private static bool ready;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;

	public static UnibillError[] Errors
	{
		get { return new UnibillError[0]; }
	}

	public static void Initialise()
	{
		ready = true;
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	// Every product id is on sale, with no price known.
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		return new PurchasableItem(id);
	}

	// Nobody pays: the purchase fails as cancelled, or as not ready before Initialise.
	public static void initiatePurchase(string productId)
	{
		PurchaseFailureReason reason = ready ? PurchaseFailureReason.USER_CANCELLED : PurchaseFailureReason.BILLER_NOT_READY;
		if (onPurchaseFailed != null)
		{
			onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(productId), reason));
		}
	}

	// Tests only: completes a purchase of the item with the given receipt.
	public static void CompletePurchaseForTest(string itemId, string receipt)
	{
		if (onPurchaseCompleteEvent != null)
		{
			onPurchaseCompleteEvent(new PurchaseEvent(GetPurchasableItemById(itemId), receipt));
		}
	}
}

namespace Unibill
{
	public enum PurchaseFailureReason
	{
		ITEM_UNAVAILABLE,
		PAYMENT_DECLINED,
		BILLER_NOT_READY,
		BILLING_UNAVAILABLE,
		CANNOT_REPURCHASE_NON_CONSUMABLE,
		SIGNATURE_INVALID,
		UNKNOWN,
		USER_CANCELLED
	}

	public class PurchaseEvent
	{
		internal PurchaseEvent(PurchasableItem purchasedItem, string receipt)
		{
			PurchasedItem = purchasedItem;
			Receipt = receipt;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
	}

	public class PurchaseFailedEvent
	{
		internal PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
		{
			PurchasedItem = purchasedItem;
			Reason = reason;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
	}
}
