/*
 * When the component starts, fills the attached Text with the localised string for key.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicTextView : MonoBehaviour
{
  public string key;

  private void Start()
  {
    Text text = GetComponent<Text>();
    if (text != null)
    {
      text.text = LocalisationManager.Get(this.key);
    }
  }
}
