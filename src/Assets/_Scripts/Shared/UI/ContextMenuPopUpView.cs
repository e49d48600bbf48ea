/*
 * Builds a context menu from parallel arrays. For each button id it instantiates a button prefab
 * chosen by colour, sets the label, and then either wires the click to OnButtonClick or disables
 * the button. Choosing an option raises OnOptionSelected, and tapping outside raises OnCancel.
 * Either way the matching app event is dispatched and the pop-up is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContextMenuPopUpView : MonoBehaviour {
  //Inspector variables
  public Transform innerPanel;
  public UnityEngine.UI.Image background;
  public UnityEngine.UI.Text textHeader;
  public UnityEngine.UI.Image imageHeader;
  public OutlawCardView outlawCardView;

  //Public variables
  public delegate void ContextMenuPopUpOptionSelectedEventHandler(ContextMenuPopUpView source, string optionId);
  public event ContextMenuPopUpOptionSelectedEventHandler OnOptionSelected;

  public delegate void ContextMenuPopUpCancelEventHandler(ContextMenuPopUpView source);
  public event ContextMenuPopUpCancelEventHandler OnCancel;

  //Properties
  public string Id {
    get;
    private set;
  }

  public object CustomData {
    get;
    set;
  }

  public enum ButtonColor { GREY, GREEN, RED, BLUE };

  //Public methods
  public void Init(string id, string headerText, Sprite headerImage, string[] buttonIds, string[] buttonTexts, ButtonColor[] buttonColors, bool[] buttonEnabled, bool darkBackground) {
    this.Id = id;
    this.textHeader.text = headerText;

    if (headerImage != null) {
      this.imageHeader.sprite = headerImage;
      this.imageHeader.gameObject.SetActive(true);
    }

    // buttonTexts, buttonColors and buttonEnabled are indexed by i, so each must be at least as
    // long as buttonIds.
    for (int i = 0; i < buttonIds.Length; i++) {
      string buttonId = buttonIds[i];
      // A colour outside the four cases leaves this empty, which produces the base prefab path;
      // GREEN gives "App/UI/AppContextMenuPopUpButtonGreen".
      string buttonColor = string.Empty;

      switch (buttonColors[i]) {
        case ButtonColor.GREY: buttonColor = "Grey"; break;
        case ButtonColor.GREEN: buttonColor = "Green"; break;
        case ButtonColor.RED: buttonColor = "Red"; break;
        case ButtonColor.BLUE: buttonColor = "Blue"; break;
      }

      GameObject buttonGameObject = GameObjectUtils.InstantiatePrefab(string.Format("App/UI/AppContextMenuPopUpButton{0}", buttonColor), buttonId, this.innerPanel);

      buttonGameObject.GetComponent<ContextMenuPopUpButtonView>().Init(buttonId, buttonTexts[i]);

      if (buttonEnabled[i] == true) {
        // buttonId is declared inside the loop, so each lambda captures its own button's id.
        buttonGameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => {
          this.OnButtonClick(buttonId);
        });
      } else {
        ViewUtils.SetButtonInteractable(buttonGameObject.GetComponent<UnityEngine.UI.Button>(), false);
      }
    }

    // Without a dark background the backdrop becomes fully transparent but stays in place.
    if (darkBackground == false) {
      this.background.color = Color.clear;
    }

    // The outlaw card stays hidden unless SetOutlaw is called after Init.
    this.outlawCardView.gameObject.SetActive(false);
  }

  public void SetOutlaw(SMOutlaw outlaw) {
    SMElement element = outlaw._element;
    this.outlawCardView.Init(outlaw._image.Id,
                             element._minicardBackgroundImage.Id,
                             element._minicardForegroundImage.Id,
                             outlaw.portraitZoom,
                             outlaw.portraitReg);
    this.outlawCardView.Disable();
    this.outlawCardView.gameObject.SetActive(true);
  }

  // Private methods
  private void OnDestroy() {
    this.CustomData = null;
  }

  // View component events
  public void OnButtonClick(string id) {

    if (this.OnOptionSelected != null) {
      this.OnOptionSelected(this, id);
    }
    // Listeners read the chosen option from the "optionId" key.
    EventManager.DispatchEvent(this, "AppViewEvent.CONTEXT_MENU_OPTION_SELECTED", new Dictionary<string, object>(){ {"optionId", id} });

    Object.Destroy(this.gameObject);
  }

  public void OnPointerDown() {
    if (this.OnCancel != null) {
      this.OnCancel(this);
    }
    EventManager.DispatchEvent(this, "AppViewEvent.CONTEXT_MENU_CANCEL");

    Object.Destroy(this.gameObject);
  }
}
