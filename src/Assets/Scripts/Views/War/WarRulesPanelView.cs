/*
 * Shows the war's rules as one localised "war_rules" string, or empty text when no war is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarRulesPanelView : MonoBehaviour
{
    [SerializeField]
    private Text ruleInformationText;

    public void Init(SMWar war)
    {
        if (war == null)
        {
            ruleInformationText.text = string.Empty;
            return;
        }

        // Arguments are the war's localised name, duration divided by 60, guild count and mission
        // area count.
        ruleInformationText.text = LocalisationManager.Format("war_rules", LocalisationManager.Get(war._nameKey.Id), war.duration / 60, war.guildCount, war.missionAreaCount);
    }
}
