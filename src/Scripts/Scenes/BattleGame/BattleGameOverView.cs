/*
 * Shows the defeat overlay with a random localised tip, fades a black backdrop to 60% opacity,
 * springs the tip box up from 500 units below, and turns the OK button into a tips-close event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BattleGameOverView : MonoBehaviour
{
    public Text text;
    public Text textTip;
    public Image blackBG;
    public RectTransform tipBox;

    void Start()
    {
        List<SMTip> tiplist = AppModel.Instance.GetStaticModel<SMTip>().Values.ToList();
        // Random.Range with ints excludes the upper bound, so the index stays within the list, but
        // the tip table must hold at least one entry.
        textTip.text = LocalisationManager.Get(tiplist[UnityEngine.Random.Range(0, tiplist.Count)]._locale.Id);

        Go.to(blackBG, 1f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.6f)));
        tipBox.anchoredPositionFrom(1f, new Vector2(0f, -500f)).easeType = GoEaseType.ElasticOut;
    }

    public void OnOkClick()
    {
        EventManager.DispatchEvent(this, "BattleEvent.ON_TIPS_CLOSE");
    }
}
