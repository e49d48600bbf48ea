/*
 * Extends the UI Button with plain state properties for a user bar entry, plus a label setter that
 * writes into the child named ButtonTitle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserBarButton : Button {

	private bool disabled = false;
	public bool Disabled {
		get{return disabled;}
		set{disabled = value;}
	}

	private bool locked = false;
	public bool Locked {
		get{return locked;}
		set{locked = value;}
	}

	private RoosterView rooster;
	public RoosterView Rooster {
		get{return rooster;}
		set{rooster = value;}
	}

	private string buttonName;
	public string ButtonName {
		get{return buttonName;}
		set{buttonName = value;}
	}

	private string buttonLabel = null;
	public string ButtonLabel {
		get {
			return buttonLabel;
		}
		set {
			buttonLabel = value;
			// Needs a child named ButtonTitle with a Text component; FindChild returns null
			// otherwise, and the GetComponent call then throws.
			gameObject.transform.FindChild ("ButtonTitle").GetComponent<Text> ().text = buttonLabel;
		}
	}
}
