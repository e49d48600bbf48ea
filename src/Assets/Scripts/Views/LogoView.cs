/*
 * Keeps one reachable instance of the logo object and shows or hides it by activating its
 * GameObject.
 */
using UnityEngine;

public class LogoView : MonoBehaviour {

	public GameObject startPrompt;

	public static LogoView Instance { get; private set; }

	// Use this for initialization
	public void SetupUI () {
		// Instance stays null until SetupUI runs.
		Instance = this;

	}

	public void Show () {
        // Unity's overloaded bool is false once the object is destroyed, so a stale Instance does
        // nothing here.
        if(this) {
            gameObject.SetActive(true);
        }
	}

	public void Hide () {
        if (this) {
            gameObject.SetActive(false);
        }
	}
}
