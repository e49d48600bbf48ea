/*
 * Serializable record pairing an IAP item id with its receipt string, both set once by the
 * constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class PendingIAPPurchase
{
    public PendingIAPPurchase(string iAPItemId, string receipt)
    {
        IAPItemId = iAPItemId;
        Receipt = receipt;
    }

    public string IAPItemId { get; private set; }
    public string Receipt { get; private set; }
}
