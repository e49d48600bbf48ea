/*
 * Builds a DLSCall from a JSON string set in the inspector when the component starts, then runs it
 * whenever the attached Button is clicked. After the call it can also lock the button and destroy
 * an object.
 */
using System;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DLSButton : MonoBehaviour
{
  public string dLSCallJSON;
  public bool autoDisableButton;
  public bool autoDestroy;
  public GameObject destroyedParent;
  public DLSCall dLSCall;
  private Button button;

  private void Start()
  {
    // The "act" key must be present. "prm" is optional and becomes an array, "flag" defaults to
    // empty and "dly" defaults to 0.
    var json = Json.Deserialize(dLSCallJSON) as Dictionary<string, object>;
    var act = json["act"] as string;
    object[] prm = null;
    if (json.ContainsKey("prm"))
    {
      prm = (json["prm"] as List<object>).ToArray();
    }
    var flag = json.ContainsKey("flag") ? json["flag"] as string : string.Empty;
    var dly = json.ContainsKey("dly") ? Convert.ToSingle(json["dly"]) : 0.0f;
    dLSCall = new DLSCall(act, prm, flag, dly);

    button = GetComponent<Button>();
    // Without a Button component no click listener is added, and the call is built but never
    // triggered here.
    if (button != null)
    {
      button.onClick.AddListener(OnButtonClick);
    }
  }

  private void OnButtonClick()
  {
    if (this.autoDisableButton)
    {
      ViewUtils.SetButtonInteractable(this.button, false);
    }

    // The call receives null as its argument.
    this.dLSCall.Call(null);

    if (this.autoDestroy)
    {
      // What object to destroy - if destroyedParent was not set, destroy the gameobject that houses this script.
      Destroy(this.destroyedParent != null ? this.destroyedParent : this.gameObject);
    }
  }
}
