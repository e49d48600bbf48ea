/*
 * The level-up section of the victory screen. Hide records the panel's height, collapses it to
 * zero and deactivates it. Init reactivates the panel and tweens its height back to the recorded
 * value over 0.5 s, raising OnComplete when the tween finishes. Init also compares the level rows
 * for the previous and current user levels, adding one text line per stat that grew and one for a
 * currency reward. Hide must run before Init, otherwise the target height is 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VictoryLevelUpView : MonoBehaviour
{

    public event Action OnComplete;

    [SerializeField]
    private Text levelUpTitle = null;

    [SerializeField]
    private Transform levelUpRewardContainer = null;

    [SerializeField]
    private GameObject levelUpEntryPrefab = null;

    /// <summary>
    /// This is set only by Hide and is the height Init animates back to.
    /// </summary>
    private float height;
    private GoTween heightTween;

    private void OnDestroy()
    {
        if(heightTween != null)
        {
            heightTween.destroy();
        }
    }

    public void Init(BattleVictory battleVictory)
    {
        this.gameObject.SetActive(true);
        RectTransform rect = this.GetComponent<RectTransform>();

        heightTween = Go.to(rect, 0.5f, new GoTweenConfig()
            .vector2Prop("sizeDelta", new Vector2(rect.sizeDelta.x, height))
        );
        heightTween.easeType = GoEaseType.BackOut;
        // The handler destroys the tween and clears the field before raising OnComplete, so
        // OnDestroy will not destroy it again.
        heightTween.setOnCompleteHandler(OnTweenComplete);
        heightTween.play();

        //Get change between last and current levels
        User user = AppModel.Instance._User;
        SMUserLevel oldLevel = StaticModelUtils.GetUserLevelByLevel(battleVictory.PreviousUserLevel);
        SMUserLevel newLevel = StaticModelUtils.GetUserLevelByLevel(user.Level);
        
        // Example: a space cost cap of 50 at the old level and 55 at the new one gives a delta of
        // 5, and the line shows (5, 55). A delta of zero or less adds no line.
        int maxOutlawSpaceDelta = newLevel.maxOutlawSpaceCost - oldLevel.maxOutlawSpaceCost;
        int shownLeadersDelta = newLevel.shownLeaders - oldLevel.shownLeaders;
        int energyDelta = newLevel.energyTotal - oldLevel.energyTotal;

        // The currency reward comes from the new level's row alone; it is not a difference between
        // levels.
        int reward = newLevel.reward;
        string currency = newLevel.currency;

        levelUpTitle.text = user.Level.ToString();
        if(maxOutlawSpaceDelta > 0)
        {
            this.AddOutlawCostReward(maxOutlawSpaceDelta, newLevel.maxOutlawSpaceCost);
        }
        if(shownLeadersDelta > 0)
        {
            this.AddShownLeadersReward(shownLeadersDelta, newLevel.shownLeaders);
        }
        if (energyDelta > 0)
        {
            this.AddEnergyReward(energyDelta, newLevel.energyTotal);
        }
        if (reward > 0)
        {
            this.AddCurrencyReward(reward, currency);
        }
    }

    private void OnTweenComplete(AbstractGoTween obj)
    {
        heightTween.destroy();
        heightTween = null;

        if(this.OnComplete != null)
        {
            this.OnComplete();
        }
    }

    public void Hide()
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        Vector2 sizeDelta = rect.sizeDelta;
        height = sizeDelta.y; //Store this to know the height to animate to.
        sizeDelta.y = 0;
        rect.sizeDelta = (sizeDelta);

        this.gameObject.SetActive(false);
    }

    private void AddOutlawCostReward(int maxOutlawSpaceCostDelta, int maxOutlawSpaceCost)
    {
        Text entry = this.CreateTextEntry();
        entry.text = LocalisationManager.Format("battle_victory_level_up_cost", maxOutlawSpaceCostDelta, maxOutlawSpaceCost);
    }

    private void AddShownLeadersReward(int shownLeadersDelta, int shownLeaders)
    {
        Text entry = this.CreateTextEntry();
        entry.text = LocalisationManager.Format("battle_victory_level_up_leader", shownLeadersDelta, shownLeaders);
    }

    private void AddEnergyReward(int energyDelta, int energyTotal)
    {
        Text entry = this.CreateTextEntry();
        entry.text = LocalisationManager.Format("battle_victory_level_up_energy", energyDelta, energyTotal);
    }

    private void AddCurrencyReward(int currencyAmount, string currencyType)
    {
        Text entry = this.CreateTextEntry();
        entry.text = LocalisationManager.Format("battle_victory_level_up_currency", currencyAmount, currencyType);
    }

    private Text CreateTextEntry()
    {
        // Each call instantiates the entry prefab as "entry" under the container; nothing in this
        // class removes earlier entries.
        return GameObjectUtils.InstantiatePrefab<Text>(levelUpEntryPrefab, "entry", levelUpRewardContainer);
    }
}
