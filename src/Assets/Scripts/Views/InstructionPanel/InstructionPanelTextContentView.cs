/*
 * Content row with plain text, set either directly or from a locale id.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanelTextContentView : MonoBehaviour
{
    public Text text;

    public void InitWithText(string contentText)
    {
        text.text = contentText;
    }

    public void InitWithLocalisedText(string localeId)
    {
        text.text = LocalisationManager.Get(localeId);
    }
}
