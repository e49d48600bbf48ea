/*
 * Shows the victory overlay with a random localised tip, fireworks, a sliding title, a tip box and
 * a fanfare; its OK button sends the same tips-close event as the defeat overlay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BattleVictoryView : MonoBehaviour
{
    public Text text;
    public Text textTip;
    public ParticleSystem fireworks;
    public RectTransform tipBox;

    void Start()
    {
        List<SMTip> tiplist = AppModel.Instance.GetStaticModel<SMTip>().Values.ToList();
        textTip.text = LocalisationManager.Get(tiplist[UnityEngine.Random.Range(0, tiplist.Count)]._locale.Id);

        // Subtracts the battle view's vertical camera offset, so a positive offset moves the
        // fireworks down in world space.
        fireworks.transform.position += new Vector3(0f, -BattleView.VerticalCameraOffset.y, 0f);

        text.rectTransform.anchoredPositionFrom(0.25f, new Vector2(-500f, 500f));
        tipBox.anchoredPositionFrom(1f, new Vector2(0f, -500f)).easeType = GoEaseType.ElasticOut;

        AudioManager.Instance.PlayEffect("sfx_victory_fanfare");
     }

    public void OnOkClick()
    {
        EventManager.DispatchEvent(this, "BattleEvent.ON_TIPS_CLOSE");
    }

}
