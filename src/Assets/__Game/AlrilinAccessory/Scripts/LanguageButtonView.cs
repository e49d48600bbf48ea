using UnityEngine;
using UnityEngine.Assertions;

public class LanguageButtonView : MonoBehaviour
{
    public string languageId;

    void Start()
    {
        // A language with no model entry is hidden the same as an inactive one.
        SMLanguage m = AppModel.Instance.GetStaticModelObject<SMLanguage>(languageId);
        if (m == null || !m.active)
        {
            // Hide the button as the language is disabled
            base.gameObject.SetActive(false);
        }
    }
}
