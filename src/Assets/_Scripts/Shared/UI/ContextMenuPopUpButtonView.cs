/*
 * Holds the option id for one context-menu button and sets its label when a Text component is
 * assigned.
 */
using UnityEngine;

public class ContextMenuPopUpButtonView : MonoBehaviour {
  public UnityEngine.UI.Text text;

  public string Id {
    get;
    private set;
  }

  // Core methods
  private void Start() {
  }

  // Public Methods
  public void Init(string id, string text) {
    this.Id = id;

    if (this.text != null) {
      this.text.text = text;
    }
  }
}
