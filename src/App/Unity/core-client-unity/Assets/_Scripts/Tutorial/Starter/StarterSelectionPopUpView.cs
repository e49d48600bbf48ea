/*
 * Builds the tutorial starter picker from the comma-separated "starters" config value, one button
 * per id, each tagged with its position in that list. Picking a starter disables every button,
 * then calls the starter service with that index. When the service responds, the user is re-parsed
 * if user data came back, STARTER_SELECTED is dispatched, and the pop-up destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StarterSelectionPopUpView : MonoBehaviour {
	public VerticalLayoutGroup outlawGroup;

	private string[] starterIds;

	private List<StarterSelectionButton> starterSelectionButtons = new List<StarterSelectionButton>();

	public void Init() {
		InitOutlawButtons();
	}

	private void InitOutlawButtons() {
		string starters = AppModel.Instance.GetConfigObject("starters") as string;
		starterIds = starters.Split(',');

		AppModel appModel = AppModel.Instance;
		for (int i = 0; i < starterIds.Length; ++i) {
			string starterOutlawId = starterIds[i];
			SMStarterOutlaw starterOutlaw = appModel.GetStaticModelObject<SMStarterOutlaw>(starterOutlawId);

			GameObject gameObject = GameObjectUtils.InstantiatePrefab("Tutorial/TutorialStarterSelectionButton", string.Format("TutorialStarterSelectionButton_{0}", starterOutlawId), outlawGroup.transform);
			StarterSelectionButton starterSelectionButton = gameObject.GetComponent<StarterSelectionButton>();
			// The index, not the id, is what reaches the service, so button order must match the
			// config order.
			starterSelectionButton.Init(i, starterOutlaw, OnOutlawSelected);
			starterSelectionButtons.Add(starterSelectionButton);
		}
	}

	private void Disable() {
		foreach (StarterSelectionButton starterSelectionButton in starterSelectionButtons) {
			starterSelectionButton.Disable();
		}
	}

	private void OnOutlawSelected(int starterIndex) {
		// All buttons are disabled before the request, so only one selection is sent.
		Disable();

		ServiceManager.CallTutorialStarterService(OnCallTutorialStarterServiceResponse, starterIndex);
	}

    private void OnCallTutorialStarterServiceResponse(IServiceRequest serviceRequest, IServiceResponse response, object responseData, object customData) {

		Dictionary<string, object> responseDict = responseData as Dictionary<string, object>;
		// The event is dispatched and the pop-up destroyed even when the response is not a
		// dictionary and no user data is parsed.
		if (responseDict != null) {
			AppModel.Instance._User.Parse(responseDict["user"] as Dictionary<string, object>);
		}

		EventManager.DispatchEvent(this, "AppEvent.STARTER_SELECTED");
		Destroy(gameObject);
	}
}
