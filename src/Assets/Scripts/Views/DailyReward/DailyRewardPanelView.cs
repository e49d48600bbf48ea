/*
 * Runs the daily reward screen. Init fills a grid with one tile per static daily reward, marking
 * earlier ones as collected and the given one as active. The popup for the active reward is then
 * scheduled through DelayCall. The reward's content picks a RewardFactory that ties a tile prefab
 * to a popup method. When the popup raises OnRewardCollect, the panel reveals the active tile and
 * enables OK. OK, or any LOAD_GUILD_PANEL_REQUEST, destroys the panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class DailyRewardPanelView : MonoBehaviour 
{
    [SerializeField] private GridLayoutGroup rewardGrid;
    [SerializeField] ParticleSystem glowParticleSystem;
    [SerializeField] Camera camera3D;

    [SerializeField] DailyRewardGiftGridItem giftGridItemPrefab;
    [SerializeField] DailyRewardCurrencyGridItem currencyGridItemPrefab;
	[SerializeField] DailyRewardXPGridItem xpGridItemPrefab;
    [SerializeField] DailyRewardOutlawGridItem outlawGridItemPrefab;

    [SerializeField] DailyRewardCanPopUp canPopUp;
    [SerializeField] DailyRewardGiftPopUp giftPopUp;
    [SerializeField] DailyRewardCoffinPopUp coffinPopUp;

    [SerializeField] Button okButton;

    /// <summary>
    /// Holds only the tiles that got a factory; rewards with no supported type add nothing.
    /// </summary>
    private List<DailyRewardGridItem> gridItems;

    /// <summary>
    /// Ties a reward type's grid tile prefab to the method that opens its popup.
    /// GetRewardFactoryFor creates a new one on each call.
    /// </summary>
    private class RewardFactory
    {
        private readonly GameObject itemPrefab;
        private readonly Action<SMDailyReward> popUpCreationMethod;

        public RewardFactory(GameObject itemPrefab, Action<SMDailyReward> popUpCreationMethod)
        {
            this.itemPrefab = itemPrefab;
            this.popUpCreationMethod = popUpCreationMethod;
        }

        public void GetReward(SMDailyReward activeReward)
        {
            popUpCreationMethod(activeReward);
        }

        public DailyRewardGridItem InstantiateItem(string rewardId, Transform parent)
        {
            return GameObjectUtils.InstantiatePrefab<DailyRewardGridItem>(itemPrefab, "RewardItem_" + rewardId, parent);
        }
    }

	void OnDestroy() 
	{
		EventManager.RemoveListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", OnLoadGuildPanelRequest);
	}

    void Awake()
    { 
        // Everything starts off: OK cannot be pressed before a reward is collected, the popups are
        // hidden until their Init activates them, and the 3D camera and glow wait for a can or
        // coffin popup.
        this.gridItems = new List<DailyRewardGridItem>();

        okButton.interactable = false;
        
        coffinPopUp.Hide();
        giftPopUp.Hide();
        canPopUp.Hide();
        glowParticleSystem.gameObject.SetActive(false);
        camera3D.gameObject.SetActive(false);

		// Lets any LOAD_GUILD_PANEL_REQUEST, such as the gift popup's, close this panel; OnDestroy
		// removes the listener.
		EventManager.AddListener("AppEvent.LOAD_GUILD_PANEL_REQUEST", OnLoadGuildPanelRequest);
    }

    public void Init(string rewardId)
    {
        var smDailyRewards = AppModel.Instance.GetStaticModel<SMDailyReward>();
        // Indexing the model by rewardId means the id must exist in it.
        var activeReward = smDailyRewards[rewardId];

        foreach (var reward in smDailyRewards.Values)
        {
            // Collected state comes from index order: with active index 3, indices 0 to 2 are
            // collected, 3 is active and the rest are neither. Tiles are added in the model's
            // Values order.
            AddRewardItem(reward, reward.index < activeReward.index, reward.index == activeReward.index);
        }

        // The popup opens through DelayCall with 0.5f rather than at once.
        CoroutineManager.Instance.DelayCall<SMDailyReward>(ShowRewardFor, 0.5f, activeReward);
    }

    void ShowRewardFor(SMDailyReward activeReward)
	{
        // Get a factory for the current active reward item
        var factory = GetRewardFactoryFor(activeReward);

        // Factories can be null if the reward is not supported
        if (factory != null)
        {
            // Show the reward
            factory.GetReward(activeReward);
        }
	}

	void ShowXpCanReward(SMDailyReward smDailyReward)
	{
		// Can and coffin rewards turn on the 3D camera and glow; the gift path does not.
		camera3D.gameObject.SetActive(true);
        glowParticleSystem.gameObject.SetActive(true);

		// The can type is fixed to "XP" and the amount comes from xP, not currencyAmount.
		canPopUp.Init("XP", smDailyReward.xP);
        canPopUp.OnRewardCollect += OnRewardCollect;
	}

    void ShowCanReward(SMDailyReward smDailyReward)
    {
        camera3D.gameObject.SetActive(true);
        glowParticleSystem.gameObject.SetActive(true);

        canPopUp.Init(smDailyReward);
        canPopUp.OnRewardCollect += OnRewardCollect;
    }

    void ShowOutlawReward(SMDailyReward smDailyReward)
    {
        camera3D.gameObject.SetActive(true);
        glowParticleSystem.gameObject.SetActive(true);

        coffinPopUp.Init(smDailyReward);
        coffinPopUp.OnRewardCollect += OnRewardCollect;
    }

    void ShowGiftReward(SMDailyReward smDailyReward)
    {
        giftPopUp.Init(smDailyReward);
        giftPopUp.OnRewardCollect += OnRewardCollect;
    }

    void RevealActiveReward()
    {
        // First throws if no tile is active. It is only reached from a popup, and a popup exists
        // only when the same factory check also added the active tile.
        var activeItem = gridItems.First(i => i.IsActiveItem);
        activeItem.Reveal();
    }

    DailyRewardGridItem AddRewardItem(SMDailyReward reward, bool hasBeenCollected, bool isActiveItem)
    {
        var factory = GetRewardFactoryFor(reward);
        if (factory != null)
        {
            var item = factory.InstantiateItem(reward.Id, rewardGrid.transform);
            item.Init(reward, hasBeenCollected, isActiveItem);
            gridItems.Add(item);
            return item;
        }
        else
        {
            Debug.LogWarning(string.Format("SMReward is not a proper reward: {0}", reward.Id));
            return null;
        }
    }

    /// <summary>
    /// Checks run in a fixed order, so the first match wins. For example, a reward with both
    /// currency and xP above 0 gets a can tile and the currency popup. A reward matching none gives
    /// null and is skipped.
    /// </summary>
    private RewardFactory GetRewardFactoryFor(SMDailyReward reward)
    {
        if (reward._gifts != null && reward._gifts.Length > 0)
        {
            return new RewardFactory(giftGridItemPrefab.gameObject, ShowGiftReward);
        }
        
        if (reward.currency != null && reward.currencyAmount > 0)
        {
            return new RewardFactory(currencyGridItemPrefab.gameObject, ShowCanReward);
        }
        
        if (reward._outlaws != null && reward._outlaws.Length > 0)
        {
            return new RewardFactory(outlawGridItemPrefab.gameObject, ShowOutlawReward);
        }

        if (reward.xP > 0)
		{
			return new RewardFactory(xpGridItemPrefab.gameObject, ShowXpCanReward);
		}

        return null;
    }

    void OnRewardCollect(DailyRewardPopUpBase target)
    {
        // Unsubscribes so a later collect from the same popup is not handled twice.
        target.OnRewardCollect -= OnRewardCollect;
        okButton.interactable = true;

        RevealActiveReward();
    }

	void OnLoadGuildPanelRequest(object source, Dictionary<string, object> data)
	{
		Close();
	}
 
    private void Close()
    {
        Destroy(gameObject);
    }

    public void OnOkClick()
    {
        Close();
    }
}
