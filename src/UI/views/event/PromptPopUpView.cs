/*
 * A modal prompt with an accept button, an optional cancel button and an optional close button. A
 * caller sets it up through one of the two Init overloads. Pressing any button disables all
 * buttons, raises the matching C# event, dispatches a named app event through EventManager and
 * then destroys the popup. The data put in CustomData is released when the popup is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PromptPopUpView : MonoBehaviour
{
	public Image background;
	public Button closeButton;
	public Button acceptButton;
	public Button cancelButton;
	public Text textAcceptButton;
	public Text textCancelButton;
	public Text textContent;
	
	public string Id { get; private set; }
	public object CustomData { get; set; }

	public event PromptPopUpAcceptEventHandler OnAccept;
	public event PromptPopUpCancelEventHandler OnCancel;
	public event PromptPopUpCloseEventHandler OnClose;
	public delegate void PromptPopUpAcceptEventHandler(PromptPopUpView source);
	public delegate void PromptPopUpCancelEventHandler(PromptPopUpView source);
	public delegate void PromptPopUpCloseEventHandler(PromptPopUpView source);

	/// <summary>
	/// Single-button form. Cancel is hidden and accept's local x is set to 0 so it sits centred.
	/// With darkBackground false the background is made fully transparent; otherwise its alpha is
	/// snapped to 0 and faded to 1 over half a second.
	/// </summary>
	public void Init(string id, bool showCloseButton, string contentText, string acceptButtonText, 
		bool darkBackground)
	{
		Id = id;
		closeButton.gameObject.SetActive(showCloseButton);
		cancelButton.gameObject.SetActive(false);
		textAcceptButton.text = acceptButtonText;
		Vector3 auxPosition;
		auxPosition = acceptButton.GetComponent<RectTransform>().localPosition;
		auxPosition.x = 0;
		acceptButton.GetComponent<RectTransform>().localPosition = auxPosition;
		textContent.text = contentText;
		if (!darkBackground)
		{
			background.color = Color.clear;
		}
		else
		{
			background.CrossFadeAlpha(0, 0, false);
			background.CrossFadeAlpha(1, 0.5f, false);
		}
	}

	/// <summary>
	/// Two-button form. It neither reactivates cancelButton nor moves acceptButton, so both keep
	/// the layout they already have.
	/// </summary>
	public void Init(string id, bool showCloseButton, string contentText, string acceptButtonText, 
		string cancelButtonText, bool darkBackground)
	{
		Id = id;
		closeButton.gameObject.SetActive(showCloseButton);
		textAcceptButton.text = acceptButtonText;
		textCancelButton.text = cancelButtonText;
		textContent.text = contentText;
		if (!darkBackground)
		{
			background.color = Color.clear;
		}
		else
		{
			background.CrossFadeAlpha(0, 0, false);
			background.CrossFadeAlpha(1, 0.5f, false);
		}
	}
	
	/// <summary>
	/// Every button is made non-interactable first, so the popup stops taking clicks while it is
	/// being torn down.
	/// </summary>
	private void Disable()
	{
		ViewUtils.SetButtonInteractable(closeButton, false, false);
		ViewUtils.SetButtonInteractable(acceptButton, false, false);
		ViewUtils.SetButtonInteractable(cancelButton, false, false);
	}
	
	private void Accept()
	{
		Disable();
		
		if (OnAccept != null)
		{
			OnAccept(this);
		}

		// Subscribers to OnAccept run before the app-wide event is dispatched. Unity defers
		// Destroy to the end of the frame, so both still see a live view.
		EventManager.DispatchEvent(this, "AppViewEvent.PROMPT_ACCEPT", null);
		
		Destroy(gameObject);
	}

	private void Cancel()
	{
		Disable();
		
		if (OnCancel != null)
		{
			OnCancel(this);
		}

		EventManager.DispatchEvent(this, "AppViewEvent.PROMPT_CANCEL", null);
		
		Destroy(gameObject);
	}
	
	private void Close()
	{
		Disable();
		
		if (OnClose != null)
		{
			OnClose(this);
		}

		EventManager.DispatchEvent(this, "AppViewEvent.PROMPT_CLOSE", null);
		
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		CustomData = null;
	}

	#region Buttons callbacks

	public void OnAcceptButtonClick()
	{
		Accept();
	}
	
	public void OnCancelButtonClick()
	{
		Cancel();
	}

	public void OnCloseButtonClick()
	{
		Close();
	}

	/// <summary>
	/// A pointer press is treated as a close, so it raises OnClose and PROMPT_CLOSE rather than a
	/// cancel.
	/// </summary>
	public void OnPointerDown()
	{
		Close();
	}

	#endregion
}
