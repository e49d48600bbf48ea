/*
 * Runs the guild bonus panel: level and token counter, the XP bar, and a list of bonus rows that
 * together form one totaliser pipe. SetupUI sets bar and text at once from the current and next
 * guild level; UpdateGuildStatus then animates tokens and bar, and when a level is crossed it
 * plays two phases and advances currentLevel and nextLevel between them. UpdateTotaliser fills
 * rows up to the latest reached upgrade, sharing TotalUpgradeDuration among the rows that change,
 * and remembers the reached count and last row so the next call can detect an upgrade. Rows are
 * kept in adding order, which AddBonusItemView and GetFurthestReachedItem rely on.
 */
using Pellabex.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuildBonusPanelView : MonoBehaviour
{
    /// <summary>
    /// Seconds shared out across the segments of one XP or totaliser animation, in proportion to
    /// how much each must fill.
    /// </summary>
    public const float TotalUpgradeDuration = 4f;


    #region Exposed to editor
    [SerializeField]
    private Text textGuildTokens;
    [SerializeField]
    private RectTransform itemPanelContainer;
    [SerializeField]
    private ScrollRect itemScrollRect;
    [SerializeField]
    private Button openDonatePopUpButton;
    [SerializeField]
    private Text guildLevelText;
    [SerializeField]
    private Image xpBar;
    #endregion

    #region Private Variables
    /// <summary>
    /// Reached count from the previous UpdateTotaliser call; a different value means an upgrade
    /// happened since.
    /// </summary>
    private int prevNumUpgradesReached;
    private readonly List<GuildBonusItemViewBase> guildItems = new List<GuildBonusItemViewBase>();
    /// <summary>
    /// Row that held the partial fill last time; after an upgrade it is topped up to full first.
    /// </summary>
    private GuildBonusItemViewBase prevLastUpgradeItem;
    /// <summary>
    /// Chain built by UpdateTotaliser; destroyed in OnChainTweenComplete or OnDestroy.
    /// </summary>
    private GoTweenChain totaliserTween;
    /// <summary>
    /// Created on first play and reused afterwards; stopped when a totaliser chain ends and
    /// disposed in OnDestroy.
    /// </summary>
    private LoopedEffect counterLoop;
    private AbstractGoTweenCollection updateTween;

    /// <summary>
    /// Level pair whose xPRequired difference is the token span used for text and bar; advanced
    /// mid-animation by UpdateLevels.
    /// </summary>
    private SMGuildLevel currentLevel;
    private SMGuildLevel nextLevel;
    #endregion

    #region Public properties

    /// <summary>
    /// Public with a setter because the token tween drives it by the name string "CurrentTokens";
    /// renaming it breaks that tween.
    /// </summary>
    public int CurrentTokens { get; set; }
    #endregion

    #region Unity methods
    void OnDestroy()
    {
        // Kill any running tween instances.
        if (totaliserTween != null)
        {
            totaliserTween.destroy();
        }
        if (counterLoop != null)
        {
            counterLoop.Dispose();
        }
    }
    #endregion

    #region Setup, création and initialization methodes

    public void Clear()
    {
        foreach (var item in guildItems)
        {
            // Destroys each row's GameObject before the list is emptied.
            GameObject.Destroy(item.gameObject);
        }
        guildItems.Clear();
    }

    public void SetupUI(Guild guild, SMGuildLevel nextLevel, SMGuildLevel currentLevel)
    {
        // With no next level, the current level stands in, which makes the span zero.
        if (nextLevel == null) nextLevel = currentLevel;

        var xpToNextLevel = nextLevel.xPRequired - currentLevel.xPRequired;
        this.currentLevel = currentLevel;
        this.nextLevel = nextLevel;
        SetGuildLevelText(guild.Level);
        SetGuildTokensText(guild.Tokens, xpToNextLevel);
        // guild.Tokens is taken as progress within the level. Example: xPRequired 1000 and 1500
        // give a span of 500, so 250 tokens show 250/500 and a half-full bar.
        SetXPBarProgress((float)guild.Tokens/(float)xpToNextLevel);

    }

    public void UpdateGuildStatus(int newTokens, int previousTokens, int currentGuildLevel, SMGuildLevel newNextLevel)
    {
        // The level-up check uses the stored currentLevel, so SetupUI must have run first.
        bool levelJustIncreased = currentGuildLevel > currentLevel.level;
        if (levelJustIncreased)
        {
            int prevXPToNextLevel = nextLevel.xPRequired - currentLevel.xPRequired;
            // Handles one level crossing: the second span runs from the old nextLevel to
            // newNextLevel.
            int newXPToNextLevel = newNextLevel.xPRequired - nextLevel.xPRequired;
            GoTweenChain tweenChain = new GoTweenChain();
            float progressToThNextLevel = previousTokens/(float)prevXPToNextLevel; //The remainder of bar to get upgrade
            float progressToFinish = newTokens/(float)newXPToNextLevel;
            // Phase weights. Example: previousTokens 250 of 500 gives 0.5 and newTokens 250 of
            // 1000 gives 0.25; total 0.75, so phase one takes 0.5/0.75*4 ≈ 2.67 s and phase two ≈
            // 1.33 s.
            float totalProgress = progressToThNextLevel + progressToFinish;

            //Create upgrade part
            var tweenUpgrade = GetXPAnimation(progressToThNextLevel/totalProgress*TotalUpgradeDuration, progressToThNextLevel, 1f, previousTokens, prevXPToNextLevel, () =>
            {
                //Update curr/nextLevel state after first part of the animation
                UpdateLevels(newNextLevel);
                // Runs between the phases so the phase-two token text divides by the new span.
                SetGuildLevelText(currentGuildLevel);
            });
            tweenChain.append(tweenUpgrade);

            //Create finish animation
            var tweenFinish = GetXPAnimation(progressToFinish / totalProgress * TotalUpgradeDuration, 0, progressToFinish, 0, newTokens);
            tweenChain.append(tweenFinish);
            updateTween = tweenChain;
        }
        else
        {
            var xpToNextLevel = nextLevel.xPRequired - currentLevel.xPRequired;

            float progressToThisLevel = previousTokens / (float)xpToNextLevel;
            float progressToNewLevel = newTokens / (float)xpToNextLevel;
            // No level crossed: one flow over the full duration within the same span.
            updateTween = GetXPAnimation(TotalUpgradeDuration, progressToThisLevel, progressToNewLevel, previousTokens, newTokens);
        }
        updateTween.setOnCompleteHandler(OnUpdateTweenComplete);
        updateTween.play();
    }

    private void OnUpdateTweenComplete(AbstractGoTween obj)
    {
        // Dropped once finished so no stale reference remains.
        updateTween.destroy();
        updateTween = null;
    }

    private void UpdateLevels(SMGuildLevel newNextLevel)
    {
        currentLevel = nextLevel;
        nextLevel = newNextLevel;
    }

    private GoTweenFlow GetXPAnimation(float duration, float fromBarProgress, float toBarProgress, int fromTokens, int toTokens, System.Action onComplete = null)
    {
        GoTweenFlow xpTweenFlow = new GoTweenFlow();
        // Both tweens are inserted at time 0, so bar and counter move together for the same
        // duration.
        xpTweenFlow.insert(0f, GetXPBarAnimation(duration, fromBarProgress, toBarProgress));
        xpTweenFlow.insert(0f, GetTokenAnimation(duration, fromTokens, toTokens));
        xpTweenFlow.setOnCompleteHandler(t =>
        {
            if (onComplete != null)
                onComplete();
        });
        return xpTweenFlow;
    }

    private AbstractGoTween GetTokenAnimation(float duration, int fromTokens, int toTokens)
    {
        var tokenTween = Go.to(this, duration, new GoTweenConfig().intProp("CurrentTokens", toTokens));
        tokenTween.setOnInitHandler((t) =>
        {
            // The start value is set when the tween initialises, not when it is built, so each
            // phase of a chain starts from its own value.
            CurrentTokens = fromTokens;
        });
        tokenTween.setOnUpdateHandler((t) =>
        {
            // Re-reads the level pair on every update, picking up UpdateLevels mid-chain.
            SetGuildTokensText(CurrentTokens, nextLevel.xPRequired - currentLevel.xPRequired);
        });
        return tokenTween;
    }

    private AbstractGoTween GetXPBarAnimation(float duration, float fromProgress, float toProgress)
    {
        var tween = xpBar.fillTo(duration, toProgress);
        tween.setOnInitHandler((t) =>
        {
            // The bar jumps to fromProgress when this tween starts, which resets it to 0 after
            // phase one leaves it full.
            xpBar.fillAmount = fromProgress;
        });
        return tween;
    }

    private void SetXPBarProgress(float progress)
    {
        xpBar.fillAmount = progress;
    }

    private void SetGuildLevelText(int level)
    {
        guildLevelText.text = level.ToString();
    }

    public void SetGuildTokensText(int amount, int xpToNextLevel)
    {
        // Shows amount/span, both passed through ToKiloFormat.
        textGuildTokens.text = string.Format("{0}/{1}", amount.ToKiloFormat(), xpToNextLevel.ToKiloFormat());
    }

    public void AddBonusElementItemView(int level, string levelText, string name, string description, bool reached, SMElement element)
    {
        // Element rows are named by level; elite and member rows below are named by levelText.
        var itemView = GameObjectUtils.InstantiatePrefab<GuildBonusElementItemView>("Guild/GuildBonusElementItem",
            string.Format("GuildBonusElementItem_{0}", level), itemPanelContainer.transform);
        itemView.Init(level, levelText, name, description, reached, element);
        AddBonusItemView(itemView);
    }

    public void AddBonusEliteItemView(int level, string levelText, string name, string description, bool reached)
    {
        var itemView = GameObjectUtils.InstantiatePrefab<GuildBonusEliteItemView>("Guild/GuildBonusEliteItem",
            string.Format("GuildBonusEliteItem_{0}", levelText), itemPanelContainer.transform);
        itemView.Init(level, levelText, name, description, reached);
        AddBonusItemView(itemView);
    }

    public void AddBonusMemberItemView(int level, string levelText, string name, string description, bool reached)
    {
        var itemView = GameObjectUtils.InstantiatePrefab<GuildBonusMemberItemView>("Guild/GuildBonusMemberItem",
            string.Format("GuildBonusMemberItem_{0}", levelText), itemPanelContainer.transform);
        itemView.Init(level, levelText, name, description, reached);
        AddBonusItemView(itemView);
    }

    public void StopScrolling()
    {
        itemScrollRect.StopMovement();
    }

    public void Disable()
    {
        foreach (var item in guildItems)
        {
            // Each row's Disable and Enable do nothing in the base class unless a subclass
            // overrides them.
            item.Disable();
        }

        openDonatePopUpButton.interactable = false;
    }

    public void Enable()
    {
        foreach (var item in guildItems)
        {
            item.Enable();
        }

        openDonatePopUpButton.interactable = true;
    }

    public void ScrollToItem(GuildBonusItemViewBase item, bool animate)
    {
        if (animate)
        {
            itemScrollRect.AnimateToItem(item, 1);
        }
        else
        {
            itemScrollRect.ScrollToItem(item);
        }
    }

    public void DisableDonateButton()
    {
        openDonatePopUpButton.interactable = false;
    }

    public void UpdateTotaliser(int numUpgradesReached, int lastUpgradeXP, int nextUpgradeXP, int totalGuildXP, bool animate)
    {
        // Calculate how much greater the nextUpgradeXP is from the lastUpgradeXP value.
        var xpBetweenTotaliserElements = nextUpgradeXP - lastUpgradeXP;

        // Calculate how much progress towards the nextUpgradeXP the totalGuildXP value has.
        var gradient = (totalGuildXP - lastUpgradeXP) / (float)xpBetweenTotaliserElements;
        // 0/0, when both thresholds equal the total, counts as fully through; a non-zero total
        // over a zero span gives an infinity, which Clamp01 below turns into 0 or 1.
        if (float.IsNaN(gradient))
        {
            gradient = 1f;
        }

        GuildBonusItemViewBase lastUpgradeItem = null;
        GuildBonusItemViewBase nextUpgradeItem = null;

        float lastUpgradeProgress = 0;
        float nextUpgradeProgress = 0;
        // Setup to progress of each of the upgrade elements.
        for (int i = 0; i < guildItems.Count; i++)
        {
            var item = guildItems[i];

            // Set any lower levels to be full on.
            if (item.Level < numUpgradesReached)
            {
                item.SetProgress(1);
            }
            // Set the ratio to the last upgrade item.
            if (item.Level == numUpgradesReached)
            {
                lastUpgradeItem = item;
                // The gap between two upgrades is drawn as the upper half of the last row plus the
                // lower half of the next. With gradient 0.7 the last row gets Clamp01(1.2) = 1.
                lastUpgradeProgress = Mathf.Clamp01(0.5f + gradient);
            }
            // Set the ratio to the next upgrade item.
            if (item.Level == numUpgradesReached + 1)
            {
                nextUpgradeItem = item;
                // With gradient 0.7 the next row gets 0.2, so its lower pipe is 0.4 full and its
                // lamp stays off.
                nextUpgradeProgress = Mathf.Clamp01(gradient - 0.5f);
            }
        }

        // If it's animated...
        if (animate)
        {
            // If an upgrade isn't detected...
            if (numUpgradesReached == prevNumUpgradesReached)
            {
                // Play the counter sfx.
                PlayCounterSfx();

                // Create a new tween chain.
                totaliserTween = new GoTweenChain();
                totaliserTween.setOnCompleteHandler(OnChainTweenComplete);

                // Rows already within 0.001 of their target are skipped and add no time.
                bool lastItemNeedsUpdate = lastUpgradeItem != null && lastUpgradeItem.CanUpdateProgress(lastUpgradeProgress);
                bool nextItemNeedsUpdate = nextUpgradeItem != null && nextUpgradeItem.CanUpdateProgress(nextUpgradeProgress);

                // Go through each if the totaliser elements that requires an update, and determine the time it should take to fill them.
                float totalFillRequired = 0;
                // Weights are the target ratios themselves. Example: targets 1.0 and 0.2 give 1.2,
                // so the last row gets 1/1.2*4 ≈ 3.33 s and the next row ≈ 0.67 s.
                if (lastItemNeedsUpdate)
                {
                    totalFillRequired += lastUpgradeProgress;
                }
                if (nextItemNeedsUpdate)
                {
                    totalFillRequired += nextUpgradeProgress;
                }

                // If the last element requires an update...
                if (lastItemNeedsUpdate)
                {
                    // Get the tween to update the progress.
                    var tween = lastUpgradeItem.UpdateProgress((lastUpgradeProgress / totalFillRequired) * TotalUpgradeDuration, lastUpgradeProgress);
                    // Chained, so the lower row finishes before the next one starts.
                    totaliserTween.append(tween);
                }
                // If the next element requires an update...
                if (nextItemNeedsUpdate)
                {
                    // Get the tween to update the progress.
                    var tween = nextUpgradeItem.UpdateProgress((nextUpgradeProgress / totalFillRequired) * TotalUpgradeDuration, nextUpgradeProgress);
                    totaliserTween.append(tween);
                }

                totaliserTween.play();
            }
            else
            {
                // Play the counter SFX.
                PlayCounterSfx();

                // Otherwise create a new tween chain.
                totaliserTween = new GoTweenChain();
                totaliserTween.setOnCompleteHandler(OnChainTweenComplete);

                // Remaining fill on the row that was partial before the upgrade; 0 if there was
                // none.
                var leftOverOfLastUpgrade = prevLastUpgradeItem != null ? 1 - prevLastUpgradeItem.Progress : 0f;

                bool prevLastItemNeedsUpdate = prevLastUpgradeItem != null && prevLastUpgradeItem.Progress < 1 && prevLastUpgradeItem.CanUpdateProgress(leftOverOfLastUpgrade);
                bool lastItemNeedsUpdate = lastUpgradeItem != null && lastUpgradeItem.CanUpdateProgress(lastUpgradeProgress);
                bool nextItemNeedsUpdate = nextUpgradeItem != null && nextUpgradeItem.CanUpdateProgress(nextUpgradeProgress);

                // Go through each if the totaliser elements that requires an update, and determine the time it should take to fill them.
                float totalFillRequired = 0;
                if (prevLastItemNeedsUpdate)
                {
                    totalFillRequired += leftOverOfLastUpgrade;
                }
                if (lastItemNeedsUpdate)
                {
                    totalFillRequired += lastUpgradeProgress;
                }
                if (nextItemNeedsUpdate)
                {
                    totalFillRequired += nextUpgradeProgress;
                }

                // If the previously updated element requires updating to full...
                if (prevLastItemNeedsUpdate)
                {
                    // Get the tween.
                    var tween = prevLastUpgradeItem.UpdateProgress((leftOverOfLastUpgrade / totalFillRequired) * TotalUpgradeDuration, 1f);
                    // Chain order is the old partial row to full, then the new last row, then the
                    // next row, so the pipe fills bottom-up across the upgrade.
                    totaliserTween.append(tween);
                }

                // If the last element requires an update...
                if (lastItemNeedsUpdate)
                {
                    // Get the tween to update it.
                    var tween = lastUpgradeItem.UpdateProgress((lastUpgradeProgress / totalFillRequired) * TotalUpgradeDuration, lastUpgradeProgress);
                    totaliserTween.append(tween);
                }

                // If the next element requires an update...
                if (nextItemNeedsUpdate)
                {
                    // Get the tween to update it.
                    var tween = nextUpgradeItem.UpdateProgress((nextUpgradeProgress / totalFillRequired) * TotalUpgradeDuration, nextUpgradeProgress);
                    totaliserTween.append(tween);
                }

                totaliserTween.play();
            }
        }
        else
        {
            // Otherwise update the elements without animation.
            if (lastUpgradeItem != null)
            {
                // Without animation only these two rows are set; rows below were set full in the
                // loop, and rows above keep their fill.
                lastUpgradeItem.SetProgress(lastUpgradeProgress);
            }

            if (nextUpgradeItem != null)
            {
                nextUpgradeItem.SetProgress(nextUpgradeProgress);
            }
        }

        // Keep track of any values.
        prevLastUpgradeItem = lastUpgradeItem;
        // Stored on both paths so the next call compares against this one.
        prevNumUpgradesReached = numUpgradesReached;
    }

    public void UpdateItemStatus(int level, bool levelReached)
    {
        // A row with this level must exist, or Find returns null and the call throws. Only the
        // flag changes, not the fill.
        guildItems.Find((i) => i.Level == level).SetReached(levelReached);
    }

    public GuildBonusItemViewBase GetFurthestReachedItem()
    {

        // An empty list makes Last throw. Falls back to the last row when no unreached row follows
        // a reached one.
        var result = guildItems.Last();
        for (int i = 0; i < guildItems.Count; i++)
        {
            var item = guildItems[i];
            if (item.IsReached) continue;

            // if there is no item in the list before this one the member just got the first guild will have no total guild xp so returned item should be the first one iin the list
            if (i > 0 && guildItems[i - 1].IsReached)
            {
                // Picks the first unreached row whose predecessor is reached. Example: reached,
                // reached, not, not gives index 2; all reached or none reached gives the last row.
                result = item;
                break;
            }
        }
        return result;
    }

    private void AddBonusItemView(GuildBonusItemViewBase itemViewBase)
    {
        // Each new row becomes the first sibling, so later rows sit above earlier ones while
        // guildItems keeps adding order.
        itemViewBase.transform.SetAsFirstSibling();

        var prev = guildItems.LastOrDefault();
        if (itemViewBase.IsReached)
        {
            // A reached row is lit at halfway; if the row added just before is also reached, the
            // pipe between them is full, so that row is set to 1.
            itemViewBase.SetProgress(0.5f);

            if (prev != null && prev.IsReached)
            {
                prev.SetProgress(1);
            }
        }


        guildItems.Add(itemViewBase);
    }

    void OnChainTweenComplete(AbstractGoTween obj)
    {
        totaliserTween.destroy();
        totaliserTween = null;
        // The loop is stopped, not disposed, so PlayCounterSfx can replay it.
        StopCounterSfx();
    }

    private void PlayCounterSfx()
    {
        // No sound, and no loop is created, while effect audio is off.
        if (!AudioManager.Instance.IsAudioEnabledForLevel(AudioManager.EnabledAudioLevel.EFFECTS))
        {
            return;
        }

        if (counterLoop == null)
        {
            counterLoop = new LoopedEffect(AudioChannel.Effects, "sfx_counter");
            AudioManager.Instance.Execute(counterLoop);
        }
        else
        {
            counterLoop.Play();
        }
    }

    private void StopCounterSfx()
    {
        if (counterLoop != null)
        {
            counterLoop.Stop();
        }
    }

    #endregion

    #region Event responses
    public void OnOpenDonatePopupClick()
    {
        // The sender is this panel, with no payload.
        EventManager.DispatchEvent(this, "GuildViewEvent.BONUS_DONATE_POPUP_BUTTON_CLICK", null);
    }

    public void UpdateItemElement(int level, SMElement element)
    {
        var item = GetItemByLevel(level) as GuildBonusElementItemView;
        // Unity's bool check is false for null, so rows that are not element rows, or levels with
        // no row, are ignored.
        if (item)
        {
            item.SetElement(element);
        }
    }

    private GuildBonusItemViewBase GetItemByLevel(int level)
    {
        // First row with that level, or null.
        return guildItems.Find( (i) => i.Level == level);
    }
    #endregion
}
