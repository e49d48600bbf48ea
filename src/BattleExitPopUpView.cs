/*
 * Runs the confirmation pop-up for leaving a battle. Init fills the texts and spawns one coffin
 * per dropped outlaw; accepting halts running work and requests leaving the mission and the scene,
 * while cancelling only reports it. The static IsOpen flag lets only the first click act.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleExitPopUpView : MonoBehaviour {
    public static bool IsOpen { get; private set; }

    public Button acceptButton;
    public Button cancelButton;
    public Button closeButton;
    public Text textAcceptButton;
    public Text textCancelButton;
    public Text textHeader;
    public Text textContent;
    public Text textSubcontent;
    public Transform coffinContainer;

	public void Init(string acceptText, string cancelText, string headerText, string contentText, string subcontentText, Mission mission) {
        IsOpen = true;
		textAcceptButton.text = acceptText;
		textCancelButton.text = cancelText;
		textHeader.text = headerText;
		textContent.text = contentText;
		textSubcontent.text = subcontentText;
		// For each encounter, each stored index selects an entry of that encounter's drop pool,
		// and one coffin is added for it.
		Dictionary<string, List<int>>.Enumerator encounterIdIndicesEnumerator = mission.DroppedOutlaws.GetEnumerator();
		while (encounterIdIndicesEnumerator.MoveNext()) {
			string encounterId = encounterIdIndicesEnumerator.Current.Key;
			List<SMDropPoolOutlaw> dropPoolOutlaws = mission.GetDropPoolOutlaws(encounterId);
			List<int> indices = encounterIdIndicesEnumerator.Current.Value;
			for (int i = 0; i < indices.Count; i++) {
				int index = indices[i];
				SMDropPoolOutlaw dropPoolOutlaw = dropPoolOutlaws[index];

				GameObject coffinObject = GameObjectUtils.InstantiatePrefab("Battle/BattleExitCoffin", "BattleExitCoffin", coffinContainer);
				BattleExitCoffinView coffinView = coffinObject.GetComponent<BattleExitCoffinView>();
				coffinView.Init(dropPoolOutlaw._outlaw.rarity);
			}
		}
	}

	/// <summary>
	/// Buttons are disabled first; all coroutines and tweens are stopped and updates restarted
	/// before the leave service is called and the exit events are sent.
	/// </summary>
	private void Accept() {
		Disable();
        CoroutineManager.Instance.ExternalStopAllCoroutines();
        Go.killAllTweens();
        UpdateManager.Restart();
        ServiceManager.CallBattleMissionLeaveService();
        EventManager.DispatchEvent(this, "BattleViewEvent.EXIT_POP_UP_ACCEPT");
        EventManager.DispatchEvent(this, "AppEvent.EXIT_SCENE_REQUEST");
        Destroy(gameObject);
    }

    private void Cancel() {
        Disable();
        EventManager.DispatchEvent(this, "BattleViewEvent.EXIT_POP_UP_CANCEL");
        Destroy(gameObject);
    }

    private void Disable() {
        ViewUtils.SetButtonInteractable(acceptButton, false, false);
        ViewUtils.SetButtonInteractable(cancelButton, false, false);
        ViewUtils.SetButtonInteractable(closeButton, false, false);
    }

    /// <summary>
    /// IsOpen is cleared before acting, so a second click on any button does nothing.
    /// </summary>
    public void OnAcceptButtonClick() {
        if (IsOpen) {
            IsOpen = false;
            Accept();
        }
    }

    public void OnCancelButtonClick() {
        if (IsOpen) {
            IsOpen = false;
            Cancel();
        }
    }

    /// <summary>
    /// A pointer press routed here counts as cancel, under the same single-use guard.
    /// </summary>
    public void OnPointerDown() {
        if (IsOpen) {
            IsOpen = false;
            Cancel();
        }
    }
}
