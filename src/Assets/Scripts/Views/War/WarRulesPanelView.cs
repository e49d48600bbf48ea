using UnityEngine;
using UnityEngine.UI;

public class WarRulesPanelView : MonoBehaviour
{
    [SerializeField]
    private Text ruleInformationText;
}
