/*
 * Shows the shop either as a panel or as an embedded list, where Init(false) hides the backdrop
 * images and header. AddItemView instantiates one item prefab per product under the container,
 * initialises it and remembers it. Disable and Enable then lock or unlock the close button and
 * every remembered item together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopPanelView : MonoBehaviour
{

    public Image background;
    public Image panelBackground;
    public GameObject header;
    public Button closeButton;
    public Text textHeader;
    public GameObject itemContainer;
    List<IAPItemView> items = new List<IAPItemView>();

    public ShopPanelView()
    {
    }

    void Start()
    {
        textHeader.text = LocalisationManager.Get("shop_scene_header");
    }

    public void Init(bool panelMode)
    {
        if (!panelMode)
        {
            background.enabled = false;
            panelBackground.enabled = false;
            header.SetActive(false);
        }
    }

    public IAPItemView AddItemView(string iAPItemId, string name, string price, int currencyQuantity, string assetId)
    {
        // Each object is named ShopIAPItem_ plus the id, and the prefab must carry an IAPItemView.
        GameObject go = GameObjectUtils.InstantiatePrefab("Shop/ShopIAPItem", "ShopIAPItem_" + iAPItemId, itemContainer.transform);
        IAPItemView view = go.GetComponent<IAPItemView>();
        view.Init(iAPItemId, name, price, currencyQuantity, assetId);
        // Only items kept in this list are reached by Disable and Enable.
        items.Add(view);

        return view;
    }

    public void Disable()
    {
        ViewUtils.SetButtonInteractable(closeButton, false);
        foreach (IAPItemView item in items)
        {
            item.Disable();
        }
    }

    public void Enable()
    {
        ViewUtils.SetButtonInteractable(closeButton, true);
        foreach (IAPItemView item in items)
        {
            // This also re-enables an item that its own buy click disabled.
            item.Enable();
        }
    }
}
