/*
 * Lists the user's guild gifts and redeems one after the user confirms a prompt. Init clears the
 * gift views and requests the gift list. The response parses each entry into a Gift at its list
 * index, then adds a no-gift placeholder for an empty list or a shadow otherwise. A gift tap
 * stores that gift's id and shows the prompt. Accepting the prompt sends the redeem call with the
 * stored id. A successful redeem re-parses the user, removes that gift's view and refreshes the
 * user bar.
 */
using System.Collections.Generic;

public class GuildGiftPanel : GuildPanel {

	private const string REDEEM_GIFT_CONFIRMATION_PROMPT_POP_UP_ID = "RedeemGiftConfirmationPromptPopUp";

	public GuildGiftPanelView view;

	/// <summary>
	/// Carries the tapped gift's id from the tap to the prompt accept and into the redeem response.
	/// It is reset to empty after every redeem response, even one with no data.
	/// </summary>
	private string tempGiftId;

	public GuildGiftPanel() {
	}

	private void OnEnable() {
		AddListener("GuildViewEvent.GIFT_TAP", OnGiftTap);
		AddListener("AppViewEvent.PROMPT_ACCEPT", OnPromptPopUpAccept);
	}

	public override void Init(object data) {
		view.ClearGiftViews();

		ServiceManager.CallGuildGiftListService(OnCallGuildGiftListServiceResponse);
	}

	private void OnCallGuildGiftListServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData) {
		OnListDataResponse(responseData, delegate(List<object> data) {
			for (int i = 0; i < data.Count; i++) {
				Dictionary<string, object> gd = data[i] as Dictionary<string, object>;
				Gift gift = new Gift();
				gift.Parse(gd);
				view.AddGiftView(i, gift);
			}

			if (data.Count == 0) {
				view.AddNoGiftView();
			} else {
				view.AddShadow();
			}

			OnPanePopulated();
		}, null);
	}

	private void OnGiftTap(object source, Dictionary<string, object> requestData) {
		tempGiftId = (source as GuildGiftView).GiftId;
		ViewUtils.ShowPromptPopUp(REDEEM_GIFT_CONFIRMATION_PROMPT_POP_UP_ID, true, LocalisationManager.Get("redeem_gift_prompt"), LocalisationManager.Get("yes"), LocalisationManager.Get("no"), true);
	}

	private void OnPromptPopUpAccept(object source, Dictionary<string, object> data) {
		PromptPopUpView popUp = source as PromptPopUpView;
		// The accept event is shared by all prompts, so only the prompt opened by this panel's
		// gift tap may start a redeem.
		if (popUp.Id == REDEEM_GIFT_CONFIRMATION_PROMPT_POP_UP_ID) {
			ServiceManager.CallGuildGiftRedeemService(OnCallGuildGiftRedeemServiceResponse, tempGiftId);
		}
	}

	private void OnCallGuildGiftRedeemServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData) {
		Dictionary<string, object> data = responseData as Dictionary<string, object>;

		if (data != null) {

			User user = AppModel.Instance._User;
			user.Parse(data["user"] as Dictionary<string, object>);

			view.RemoveGiftView(tempGiftId);
			UserBarView.Instance.Refresh();
		}

		tempGiftId = string.Empty;
	}
}
