/*
 * Fills a container with guild gift rows built from a prefab, keyed by gift id so that a single
 * gift can be removed later. Shadow and no-gift entries share the container but aren't tracked, so
 * only ClearGiftViews removes them.
 */
using UnityEngine;
using Pellabex.Utils;
using System.Collections.Generic;
using UnityEngine.UI;

public class GuildGiftPanelView : MonoBehaviour
{
    [SerializeField]
    private Transform giftContainer;

    [SerializeField]
    private GameObject giftItemPrefab;

    [SerializeField]
    private GameObject shadowPrefab;

    /// <summary>
    /// Index by gift id; Add throws if the same id is added twice.
    /// </summary>
    Dictionary<string, GuildGiftView> giftViews = new Dictionary<string, GuildGiftView>();
    
    public void AddGiftView(int index, Gift gift)
    {
        GameObject giftObject = GameObjectUtils.InstantiatePrefab(giftItemPrefab, string.Format("GuildGift_{0}", gift.Id), giftContainer);
        GuildGiftView giftView = giftObject.GetComponent<GuildGiftView>();
        // The caller's index is passed to the row unchanged and isn't checked against the
        // dictionary.
        giftView.Init(index, gift);
        giftViews.Add(gift.Id, giftView);
    }

	public void RemoveGiftView(string giftId)
	{
        if(giftViews.ContainsKey(giftId))
        {
            Destroy(giftViews[giftId].gameObject);
            giftViews.Remove(giftId);
        }
	}

    public void AddShadow()
    {
        GameObject shadow = GameObjectUtils.InstantiatePrefab(shadowPrefab, "shadow", giftContainer);
    }

	public void ClearGiftViews()
	{
		GameObjectUtils.DestroyGameObjectChildren(giftContainer);
        giftViews.Clear();
	}

	public void AddNoGiftView()
	{
		// This overload takes a prefab path string instead of a serialized prefab reference.
		GameObjectUtils.InstantiatePrefab("Guild/GuildNoGifts", "GuildNoGifts", giftContainer);
	}
}
