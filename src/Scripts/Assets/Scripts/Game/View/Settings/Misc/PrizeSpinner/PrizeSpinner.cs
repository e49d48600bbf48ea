/*
 * Runs a slot-machine style prize reveal: each reel gets every ad reward sprite, with longer spin
 * times for later reels. Spin lands three random reels on the prize's index and the rest on random
 * ones. A coroutine then waits for every reel to stop, highlights the winning index, and after 1.5
 * s logs analytics and shows the win popup. Initialise must be called with a prize before Spin,
 * since it enables the button and sets prizeIndex and reward.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class PrizeSpinner : MonoBehaviour {
    #region SetupVariables
    const float SPIN_TIME = 4f;
    [SerializeField]
    List<Reel> reels;
    [SerializeField]
    Button spinButton;
    [SerializeField]
    PrizeSpinnerWinPopup winPopup;

    Dictionary<string, SMAdReward> adRewards;
    int prizeIndex;
    SMAdReward reward;
    Prize prize;
    #endregion
    #region Unity Methods

    void Awake()
    {
        adRewards = AppModel.Instance.GetStaticModel<SMAdReward>();
        spinButton.interactable = false;
        List<Sprite> spriteList = new List<Sprite>();
        foreach (KeyValuePair<string, SMAdReward> pair in adRewards)
        {
            // Sprites are added in dictionary enumeration order, the same order Initialise uses
            // for IndexOf, so a reward's index matches its sprite.
            spriteList.Add(TokenAssetManager.LoadAsset<Sprite>(pair.Value._image.Id));
        }
        float spinTime = SPIN_TIME;
        foreach(Reel reel in reels)
        {
            reel.Init(spinTime, spriteList);
            // Reels stop one after another: with three reels the spin times are 4, 5 and 6
            // seconds.
            spinTime++;
        }
    }
    #endregion
    #region Public Methods
    public void Reset()
    {
        foreach (Reel reel in reels)
        {
            reel.Reset();
        }
        winPopup.gameObject.SetActive(false);
    }

    public void Initialise(Prize prize)
    {
        spinButton.interactable = true;
        this.prize = prize;
        // A missing id leaves reward null and only logs an error; IndexOf then gives -1 for
        // prizeIndex.
        adRewards.TryGetValue(prize.AdRewardId, out reward);
        if (reward == null)
        {
            LogUtils.LogError(string.Format("Reward {0} not found in static model.",prize.AdRewardId),LogUtils.Categories.GENERAL);
        }
        prizeIndex = adRewards.Keys.ToList().IndexOf(prize.AdRewardId);
    }

    public void Spin()
    {
        spinButton.interactable = false;
        //choose my 3 lucky reels
        System.Random rnd = new System.Random();
        // Shuffles reel indices with random sort keys and keeps the first three; with fewer than
        // three reels every reel is lucky.
        List<int> luckyReels = Enumerable.Range(0, reels.Count).OrderBy(x => rnd.Next()).Take(3).ToList();
        for(int i =0; i< reels.Count ; i++)
        {
            if (luckyReels.Contains(i))
            {
                reels[i].Spin(prizeIndex);
            }
            else
            {
                // Non-lucky reels stop on any reward index from 0 to adRewards.Count - 1, which
                // can also match the prize.
                reels[i].Spin(UnityEngine.Random.Range(0, adRewards.Count));
            }
        }
        StartCoroutine(Spinning());
    }
    #endregion
    #region Private Methods
    IEnumerator Spinning()
    {
        foreach (Reel reel in reels)
        {
            // Reels are awaited in order, checking once per frame, so this ends only after the
            // slowest reel stops.
            while (reel.isSpinning)
            {
                yield return false;
            }
        }
        StartCoroutine(HighlightWins());
    }

    IEnumerator HighlightWins()
    {
        foreach (Reel reel in reels)
        {
            reel.HighLightWin(prizeIndex);
        }
        yield return new WaitForSeconds(1.5f);
        DisplayWin();
    }
    void DisplayWin()
    {
        // Logs the prize's type text and amount under the VIDEO_ADS category before the popup is
        // shown.
        AnalyticManager.LogEvent("VIDEO_ADS", "PRIZE_WON",
                   prize.prizeTypeTranslation, prize.prizeAmountWon);
        winPopup.Initialise(prize,reward);
        winPopup.gameObject.SetActive(true);
    }
    void OnDestroy()
    {
        // Stops the wait and highlight coroutines so DisplayWin cannot run on a destroyed spinner.
        StopAllCoroutines();
    }
    #endregion

}
