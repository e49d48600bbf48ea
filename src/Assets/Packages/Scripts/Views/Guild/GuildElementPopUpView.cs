/*
 * A pop-up for choosing a guild element from every SMElement in the static model, cycling through
 * them with previous and next buttons. Init records the current element, if any, and starts on
 * that element's index, or on a random index when none is given. The accept label shows the
 * admin-set change cost when an element exists and "0" otherwise. Accept stays disabled while the
 * shown element equals the initial one. Accepting dispatches the chosen element and destroys the
 * pop-up; closing, including a pointer-down, dispatches a close event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GuildElementPopUpView : MonoBehaviour
{
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button acceptButton;
    [SerializeField]
    private Text acceptButtonText;
    [SerializeField]
    private Image imageElement;
    [SerializeField]
    private Button prevElementButton;
    [SerializeField]
    private Button nextElementButton;

    public int Level { get; private set; }

    private SMElement initialElement;
    private List<SMElement> elements;
    private int elementIndex;

    public void Init(int level, SMElement element = null)
    {
        Level = level;
        initialElement = element;

        InitStaticModel();

        if (element != null)
        {
            // The given element is expected to be one of the entries loaded by InitStaticModel.
            elementIndex = elements.IndexOf (element);
        } 
        else 
        {
			// For example, with 5 elements a random value of 0.43 gives floor(2.15) = 2.
			elementIndex = Mathf.FloorToInt(Random.value * (float)elements.Count);
		}

        if (element == null)
        {
            acceptButtonText.text = "0";
        }
        else
        {
            acceptButtonText.text = AppModel.Instance.AdminModel.guildElementChangeCobaltCost.ToString();
        }

        UpdateElement();
    }

    private void InitStaticModel()
    {
        AppModel model = AppModel.Instance;

        elements = model.GetStaticModel<SMElement>().Values.ToList();
    }

    private void Disable()
    {
        ViewUtils.SetButtonInteractable(closeButton, false);
        ViewUtils.SetButtonInteractable(acceptButton, false);
        ViewUtils.SetButtonInteractable(prevElementButton, false);
        ViewUtils.SetButtonInteractable(nextElementButton, false);
    }

    private void Enable()
    {
        ViewUtils.SetButtonInteractable(closeButton, true);
        ViewUtils.SetButtonInteractable(acceptButton, true);
        ViewUtils.SetButtonInteractable(prevElementButton, true);
        ViewUtils.SetButtonInteractable(nextElementButton, true);
    }

    private void UpdateElement()
    {
        SMElement element = elements[elementIndex];

        imageElement.sprite = TokenAssetManager.LoadAsset<Sprite>(element._gameBoardImage.Id);
        // Showing the initial element again disables accept, so a change must pick a different
        // element.
        ViewUtils.SetButtonInteractable(acceptButton, element != initialElement);
    }

    private void Close()
    {
        Disable();
        EventManager.DispatchEvent(this, "GuildEvent.ELEMENT_POP_UP_CLOSE", null);
        Destroy(gameObject);
    }

    public void OnCloseButtonClick()
    {
        Close();
    }

    public void OnAcceptButtonClick()
    {
        // The buttons are locked before dispatching so that no second accept or close can follow.
        Disable();

        var eventParameters = new Dictionary<string, object>()
        {
            {"element", elements[elementIndex]}
        };

        EventManager.DispatchEvent(this, "GuildEvent.ELEMENT_POP_UP_ACCEPT", eventParameters);
        Destroy(gameObject);
    }

    public void OnPrevElementButtonClick()
    {
        // This wraps backwards, so with 4 elements index 0 goes to 3.
        elementIndex = elementIndex == 0 ? elements.Count - 1 : elementIndex - 1;
        UpdateElement();
    }

    public void OnNextElementButtonClick()
    {
        // This wraps forwards, so with 4 elements index 3 goes to 0.
        elementIndex = (elementIndex + 1) % elements.Count;
        UpdateElement();
    }

    public void OnPointerDown()
    {
        Close();
    }
}
