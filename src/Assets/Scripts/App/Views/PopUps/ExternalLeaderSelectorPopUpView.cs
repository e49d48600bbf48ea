/*
 * Shows a pop-up listing external leaders, one row per outlaw. After one frame, the panel is sized
 * to fit as many rows as the canvas allows and is scrollable only when more remain. Rows get
 * Facebook friend status from the user's cached friend ids, which are fetched once if absent. A
 * leader tap event destroys the pop-up, while the close button or a pointer press dispatches a
 * close event first; the tap listener added in Init is removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Pellabex.Social.Facebook;
using UnityEngine;
using UnityEngine.UI;

public class ExternalLeaderSelectorPopUpView : MonoBehaviour
{
	private const float INNER_PANEL_MIN_HEIGHT = 75;

	public RectTransform innerPanelRectTransform;
	public Text textHeader;
	public ScrollRect scrollRect;
	public Transform container;
	public Button closeButton;

	private List<ExternalLeaderView> externalLeaderViews;

	public void Init(ExternalOutlaw[] externalOutlaws)
	{
		externalLeaderViews = new List<ExternalLeaderView>();
		textHeader.text = LocalisationManager.Get("leader_prompt_header");

		EventManager.AddListener("AreaViewEvent.LEADER_TAP", OnLeaderTap);

		float itemHeight = 0;
		foreach (ExternalOutlaw externalOutlaw in externalOutlaws)
		{
			GameObject obj = GameObjectUtils.InstantiatePrefab("Area/AreaExternalLeader", string.Format("AreaExternalLeader_{0}", externalOutlaw._UserOutlaw.Id), container);
			ExternalLeaderView externalLeaderView = obj.GetComponent<ExternalLeaderView>();
			externalLeaderView.Init(externalOutlaw);

			if (itemHeight == 0)
			{
				// All rows are treated as the same height, so the first row's preferred height
				// sizes the panel.
				itemHeight = externalLeaderView.GetComponent<LayoutElement>().preferredHeight;
			}

			externalLeaderViews.Add(externalLeaderView);
		}

		// Runs on the shared CoroutineManager rather than on this component.
		CoroutineManager.Instance.StartCoroutine(UpdateInnerPanel(itemHeight, externalOutlaws));
		CheckAndApplyFacebookFriends();
	}

	private IEnumerator UpdateInnerPanel(float itemHeight, ExternalOutlaw[] externalOutlaws)
	{
		// Waits one frame before reading the canvas size.
		yield return null;

		float canvasHeight = GameObject.Find("Root/Canvas").GetComponent<RectTransform>().sizeDelta.y;
		// Example: canvas height 600 and item height 100 give floor(525 / 100) = 5 rows. With 7
		// outlaws, scrolling is on and the panel height is 75 + 500 - 50 = 525, so half a row
		// hints there is more.
		int maxItems = Mathf.FloorToInt((canvasHeight - INNER_PANEL_MIN_HEIGHT) / itemHeight);

		scrollRect.enabled = externalOutlaws.Length > maxItems;

		int itemCount = Mathf.Min(externalOutlaws.Length, maxItems);

		float innerPanelRectTransformHeight = INNER_PANEL_MIN_HEIGHT + (itemHeight * itemCount);

		if (scrollRect.enabled)
		{
			innerPanelRectTransformHeight -= itemHeight / 2;
		}

		innerPanelRectTransform.sizeDelta = new Vector2(innerPanelRectTransform.sizeDelta.x, innerPanelRectTransformHeight);
	}

	private void CheckAndApplyFacebookFriends()
	{
		User user = AppModel.Instance._User;
		// Fetched ids are stored on the user, so later pop-ups reuse them without another request.
		// The views are updated only when the request succeeds.
		if (user.FacebookFriendIds == null)
		{
			FacebookAPI.GetFriendsWithAppInstalled((bool success, object data) =>
				{
					if (success)
					{
						FacebookUtils.ProcessFriendIds(data, out user.FacebookFriendIds);
						UpdateFacebookStatusForAllViews(user.FacebookFriendIds);
					}
				}).CallWithoutLogin();
		}
		else
		{
			UpdateFacebookStatusForAllViews(user.FacebookFriendIds);
		}
	}

	private void UpdateFacebookStatusForAllViews(List<string> friendIds)
	{
		foreach (ExternalLeaderView externalLeaderView in externalLeaderViews)
		{
			externalLeaderView.UpdateFacebookStatus(friendIds);
		}
	}

	/// <summary>
	/// Destroys the pop-up without dispatching the close event that Close sends.
	/// </summary>
	private void OnLeaderTap(object source, Dictionary<string, object> data)
	{
		Destroy(gameObject);
	}

	private void Close()
	{
		EventManager.DispatchEvent(this, "AreaViewEvent.EXTERNAL_LEADER_SELECTOR_CLOSE", null);
		Destroy(gameObject);
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener("AreaViewEvent.LEADER_TAP", OnLeaderTap);
	}

	public void OnCloseButtonClick()
	{
		Close();
	}

	public void OnPointerDown()
	{
		Close();
	}
}
