/*
 * Serializable record holding only an IAP item id, set once by the constructor.
 */
using System;

[Serializable]
public class DeferredIAPPurchase
{
    public DeferredIAPPurchase(string iAPItemId)
    {
        IAPItemId = iAPItemId;
    }

    public string IAPItemId { get; private set; }
}
