/*
 * Builds a scrollable instruction panel from a list of prefixed strings, turning each into a text,
 * image, text-with-image, bulleted or prefab row under the container. Init parses the items and
 * logs an open event. When scroll-to-dismiss is requested, it also disables the accept button and
 * bounces a down arrow until OnScrollValueChanged sees the list scrolled near its bottom. Close,
 * reached from the accept button or a pointer press, logs how long the panel was open, dispatches
 * a close event and destroys the panel; OnDestroy then stops the arrow tween.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InstructionPanelView : MonoBehaviour
{
	public Text textHeader;
	public Button acceptButton;
	public Transform container;
	public ScrollRect scrollRect;
	public Text okButtonText;
	public Image downArrow;

	private GoTween downArrowTween;

	/// <summary>
	/// Every prefix is exactly four characters, which Init relies on when it splits each item with
	/// Substring(0, 4).
	/// </summary>
	private const string ITEM_TYPE_PREFIX_TEXT = "{T}:";
	private const string ITEM_TYPE_PREFIX_LOCALISED_TEXT = "{L}:";
	private const string ITEM_TYPE_PREFIX_ASSET_IMAGE = "{A}:";
	private const string ITEM_TYPE_PREFIX_LOADED_IMAGE = "{I}:";
	private const string ITEM_TYPE_PREFIX_BULLETED_TEXT = "{B}:";
	private const string ITEM_TYPE_PREFIX_TEXT_IMAGE = "{X}:";
	private const string ITEM_TYPE_PREFIX_PREFAB = "{P}:";
	private float openTime;

	public string Id
	{
		get ;
		private set ;
	}

	public void Init(string id, string headerText, List<string> items, bool scrollToDismiss)
	{
		Id = id;
		textHeader.text = headerText;
		okButtonText.text = LocalisationManager.Get("ok");
		foreach (string item in items)
		{
			// Example: "{T}:Hello" gives itemType "{T}:" and itemContent "Hello". An item whose
			// prefix matches no case adds no row.
			string itemType = item.Substring(0, 4);
			string itemContent = item.Substring(4);

			switch (itemType)
			{
				case ITEM_TYPE_PREFIX_TEXT:
				case ITEM_TYPE_PREFIX_LOCALISED_TEXT:
					InitPanelTextContent(itemType, itemContent);
					break;

				case ITEM_TYPE_PREFIX_TEXT_IMAGE:
					InitPanelTextImageContent(itemContent);
					break;

				case ITEM_TYPE_PREFIX_BULLETED_TEXT:
					InitBulletedTextContent(itemContent);
					break;

				case ITEM_TYPE_PREFIX_PREFAB:
					InitPrefabContent(itemContent);
					break;

				case ITEM_TYPE_PREFIX_ASSET_IMAGE:
				case ITEM_TYPE_PREFIX_LOADED_IMAGE:
					InitPanelImageContent(itemType, itemContent);
					break;
			}
		}

		// Stored so Close can report the open duration in whole seconds.
		openTime = Time.time;
		AnalyticManager.LogEvent("INSTRUCTION_PANEL", "IP_OPEN", id);

		if (scrollToDismiss)
		{
			downArrow.gameObject.SetActive(true);

			// A relative move of 30 units down, repeated forever (-1 iterations) and played
			// ping-pong, so the arrow bobs between its start and that offset every 0.7 seconds.
			GoTweenConfig tweenConfig = new GoTweenConfig().vector2Prop("anchoredPosition", new Vector2(0f, -30f), true).setIterations(-1).setEaseType(GoEaseType.QuadInOut);
			tweenConfig.loopType = GoLoopType.PingPong;
			downArrowTween = Go.to(downArrow.rectTransform, 0.7f, tweenConfig);
			downArrowTween.play();

			// The accept button stays off until the user scrolls near the bottom. Without
			// scrollToDismiss its interactable state is left untouched.
			Disable();
		}
	}

	private void InitPanelTextContent(string prefix, string content)
	{
		GameObject obj = GameObjectUtils.InstantiatePrefab("App/UI/AppInstructionPanelTextContent", "AppInstructionPanelTextContent", container);

		if (prefix == ITEM_TYPE_PREFIX_TEXT)
		{
			obj.GetComponent<InstructionPanelTextContentView>().InitWithText(content);
		}
		else
		{
			obj.GetComponent<InstructionPanelTextContentView>().InitWithLocalisedText(content);
		}
	}

	private void InitPanelImageContent(string prefix, string content)
	{
		GameObject obj = GameObjectUtils.InstantiatePrefab("App/UI/AppInstructionPanelImageContent", "AppInstructionPanelImageContent", container);

		if (prefix == ITEM_TYPE_PREFIX_ASSET_IMAGE)
		{
			obj.GetComponent<InstructionPanelImageContentView>().InitWithAssetImage(content);
		}
		else
		{
			obj.GetComponent<InstructionPanelImageContentView>().InitWithLoadedImage(content);
		}
	}

	private void InitPanelTextImageContent(string content)
	{
		// Content is "text, image", and the image starts two characters after the comma, skipping
		// the comma and one space. Example: "Tap here, hand_icon" gives index 8, text "Tap here"
		// and image "hand_icon".
		int index = content.IndexOf(',');
		int size = index;
		index = index + 2;
		string text = content.Substring(0, size);
		string image = content.Substring(index);
		GameObject obj = GameObjectUtils.InstantiatePrefab("App/UI/AppInstructionPanelTextImageContent", "AppInstructionPanelTextImageContent", container);
		obj.GetComponent<InstructionPanelTextImageContentView>().Init(text, image, Vector2.zero, Vector2.zero);
	}

	private void InitBulletedTextContent(string content)
	{
		// Same "text, image" split as InitPanelTextImageContent. With no comma, the whole content
		// is the text and the default bullet image is used.
		int index = content.IndexOf(',');
		string text;
		string image;

		if (index != -1)
		{
			int size = index;
			index = index + 2;
			text = content.Substring(0, size);
			image = content.Substring(index);
		}
		else
		{
			text = content;
			image = "decoration_bullethole";
		}

		GameObject obj = GameObjectUtils.InstantiatePrefab("App/UI/AppInstructionPanelTextImageContent", "AppInstructionPanelTextImageContent", container);
		obj.GetComponent<InstructionPanelTextImageContentView>().InitBulleted(text, image);
	}

	private void InitPrefabContent(string prefabPath)
	{
		GameObjectUtils.InstantiatePrefab(prefabPath, "InstructionPanelPrefabItem", container);
	}

	private void Disable()
	{
		ViewUtils.SetButtonInteractable(acceptButton, false);
	}

	private void Enable()
	{
		ViewUtils.SetButtonInteractable(acceptButton, true);
	}

	private void Close()
	{
		Disable();
		// The cast truncates, so a panel open for 4.8 seconds is logged as 4.
		AnalyticManager.LogEvent("INSTRUCTION_PANEL", "IP_CLOSE", Id, (long)(Time.time - openTime));
		EventManager.DispatchEvent(this, "AppViewEvent.INSTRUCTION_PANEL_CLOSE", null);
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		if (downArrowTween != null)
		{
			downArrowTween.destroy();
		}
	}

	public void OnScrollValueChanged(Vector2 value)
	{
		// A ScrollRect's vertical normalized position is 1 at the top and 0 at the bottom, so 0.1
		// or less means the last tenth of the list is reached. The interactable check makes the
		// unlock run only once.
		if (value.y <= 0.1f && !acceptButton.IsInteractable())
		{
			Enable();
			downArrow.gameObject.SetActive(false);
		}
	}

	public void OnAcceptButtonClick()
	{
		Close();
	}

	/// <summary>
	/// Closes without checking whether the accept button is interactable.
	/// </summary>
	public void OnPointerDown()
	{
		Close();
	}
}
