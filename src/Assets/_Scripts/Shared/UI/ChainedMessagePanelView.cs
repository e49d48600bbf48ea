/*
 * Shows a list of messages one at a time through the base MessagePanelView. Each tap, while no
 * animation is playing, takes the first message and shows it, and the panel hides once the list is
 * empty. Only the first message animates unless animated is true. With overrideFinalButton set,
 * the last message swaps the continue object for the finish object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChainedMessagePanelView : MessagePanelView {
  public GameObject continueGO;
  public GameObject finishGO;

  private List<string> messages;

  private bool isFirst = true;
  private bool pause;
  private string layoutType;
  private bool animated;
  private string assetId;
  private bool useFinalButton = false;

  public ChainedMessagePanelView() { }

  public void Init(string id, List<string> messages, bool pause = false, string layoutType = "", bool animated = false, string assetId = "", bool overrideFinalButton = false) {
    this.id = id;
    // The list is consumed in place by RemoveAt, so the caller's list is emptied as messages are
    // shown.
    this.messages = messages;
    this.pause = pause;
    this.layoutType = layoutType;
    this.animated = animated;
    this.assetId = assetId;
    this.useFinalButton = overrideFinalButton;

    this.TryNextMessage();
  }

  public void TryNextMessage() {
    if (this.messages.Count > 0) {
      string message = this.messages[0];
      this.messages.RemoveAt(0);

      // Calls the base Init overload for the single message; isFirst forces animation on the first
      // one only.
      this.Init(this.id, message, 0f, this.layoutType, this.assetId, true, isFirst || this.animated, this.pause);

      if (this.useFinalButton && this.messages.Count <= 0) {
        continueGO.SetActive(false);
        finishGO.SetActive(true);
      }
      isFirst = false;
    } else {
      this.Hide();
    }
  }

  public override void OnPointerDown() {
    if (!this.isAnimating) {
      this.TryNextMessage();
    }
  }
}
