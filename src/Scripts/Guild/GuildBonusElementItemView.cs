/*
 * Bonus row for a guild element bonus: it shows the chosen element's board image and an edit
 * button. Pressing edit sends an event. The button is usable only once the bonus is reached or the
 * row is turned on.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildBonusElementItemView : GuildBonusItemViewBase
{
  [SerializeField]
  private Button editButton;
  [SerializeField]
  private Image elementImage;

  public void Init(int level, string levelText, string name, string description, bool reached, SMElement element)
  {
    Init(level, levelText, name, description, reached);
    // Editing is allowed only for a reached bonus.
    this.editButton.interactable = reached;
    SetElement(element);
  }

  public void SetElement(SMElement element)
  {
    // A null element hides the image instead of clearing it.
    if (element != null)
    {
      this.elementImage.sprite = TokenAssetManager.LoadAsset<Sprite>(element._gameBoardImage.Id);
      RectTransform transform = elementImage.GetComponent<RectTransform>();
      float maxSize = Mathf.Max(transform.sizeDelta.x, transform.sizeDelta.y);
      // Scales the current size so that its longer side is 85 while keeping the aspect ratio: 100
      // by 50 becomes 85 by 42.5.
      transform.sizeDelta = new Vector2(transform.sizeDelta.x / maxSize * 85f, transform.sizeDelta.y / maxSize * 85f);
      this.elementImage.gameObject.SetActive(true);
    }
    else
    {
      this.elementImage.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Turning the row on or off also turns the edit button on or off.
  /// </summary>
  protected override void TurnOn()
  {
    base.TurnOn();
    this.editButton.interactable = true;
  }

  protected override void TurnOff()
  {
    base.TurnOff();
    this.editButton.interactable = false;
  }

  public void OnEditButtonClick()
  {
    EventManager.DispatchEvent(this, "GuildViewEvent.BONUS_ELEMENT_ITEM_EDIT_ELEMENT_BUTTON_TAP");
  }
}
