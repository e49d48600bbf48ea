/*
 * Turns one message record from a data dictionary into typed properties and acts on it. The
 * constructor keeps the raw dictionary and parses it once, resolving static-model references
 * through AppModel at that point. The title, content and action texts are looked up on each read,
 * so they follow the current language. Run fires whichever of a scene load, an event dispatch and
 * a DLS call are configured, and the two image methods fill a UI Image from either a bundled asset
 * or a URL built from admin settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TokenMessage
{
	/// <summary>
	/// Kept after parsing because the text properties read language-specific keys from it on
	/// demand.
	/// </summary>
	private Dictionary<string, object> data;

	public TokenMessage(Dictionary<string, object> data)
	{
		this.data = data;
		
		Parse(data);
	}

	public string Id { get; private set; }
	public int Order { get; private set; }
	public DateTime StartTime { get; private set; }
	public DateTime EndTime { get; private set; }
	public SMGroup Group { get; private set; }
	public int TargetScene { get; private set; }
	public Dictionary<string, object> TargetScenParam { get; private set; }
	public string DispatchedEvent { get; private set; }
	public Dictionary<string, object> DispatchedEventParam { get; private set; }
	public DLSCall _DLSCall { get; private set; }
	public SMAsset StaticModelImage { get; private set; }
	public string _Image { get; private set; }
	public SMAsset StaticModelThumbnail { get; private set; }
	public string Thumbnail { get; private set; }
	public bool UseTitleInThumbnail { get; private set; }
	public SMLocale StaticModelTitleText { get; private set; }
	public SMLocale StaticModelContentText { get; private set; }
	public SMLocale StaticModelActionText { get; private set; }

	public bool IsInGroup
	{
		get
		{
			return (Group != null);
		}
	}

	/// <summary>
	/// A static locale entry takes precedence; otherwise the key is titleText_ plus the lowercased
	/// current language id, and an absent key gives an empty string.
	/// </summary>
	public string TitleText
	{
		get
		{
			if(StaticModelTitleText != null)
			{
				return LocalisationManager.Get(StaticModelTitleText.Id);
			}
			else
			{
				var key = string.Format("titleText_{0}", LocalisationManager.CurrentLanguageId.ToLower());

				if(data.ContainsKey(key))
				{
					return data[key] as string;
				}

				return string.Empty;
			}
		}
	}

	public string ContentText
	{
		get
		{
			if (StaticModelContentText != null)
			{
				return LocalisationManager.Get(StaticModelContentText.Id);
			}
			else
			{
				var key = string.Format("contentText_{0}", LocalisationManager.CurrentLanguageId.ToLower());
				
				if(data.ContainsKey(key))
				{
					return data[key] as string;
				}
				
				return string.Empty;
			}
		}
	}

	public string ActionText
	{
		get
		{
			if (StaticModelActionText != null)
			{
				return LocalisationManager.Get(StaticModelActionText.Id);
			}
			else
			{
				// Unlike title and content, a missing key falls back to the shared run-button
				// label rather than empty text.
				var key = string.Format("actionText_{0}", LocalisationManager.CurrentLanguageId.ToLower());
				
				if(data.ContainsKey(key))
				{
					return data[key] as string;
				}
				
				return LocalisationManager.Get("message_center_run_button_label");
			}
		}
	}

	public bool CanRun
	{
		get
		{
			// Mirrors the three checks in Run: true when at least one action would fire.
			return TargetScene != -1 || !string.IsNullOrEmpty(DispatchedEvent) || _DLSCall != null;
		}
	}

	private void Parse(Dictionary<string, object> data)
	{
		AppModel appModel = AppModel.Instance;

		if(data.ContainsKey("_id"))
		{
			Id = data["_id"] as string;
		}

		if(data.ContainsKey("order"))
		{
			Order = Convert.ToInt32(data["order"]);
		}

		if(data.ContainsKey("startDate") && data.ContainsKey("startTime"))
		{
			// Date and time strings are joined with no separator to match the format, which has
			// none between day and hour.
			StartTime = TimeUtils.ParseTime((data["startDate"] as string) + (data["startTime"] as string), "yyyy-MM-ddHH:mm:ss");
		}

		if(data.ContainsKey("endDate") && data.ContainsKey("endTime"))
		{
			EndTime = TimeUtils.ParseTime((data["endDate"] as string) + (data["endTime"] as string), "yyyy-MM-ddHH:mm:ss");
		}

		if(data.ContainsKey("group"))
		{
			Group = appModel.GetStaticModelObject<SMGroup>(data["group"] as string);
		}

		if(data.ContainsKey("targetScene"))
		{
			this.TargetScene = Convert.ToInt32(data["targetScene"]);
		}
		else
		{
			// -1 marks no target scene; Run and CanRun test for it.
			this.TargetScene = -1;
		}

		if(data.ContainsKey("targetSceneParam"))
		{
			var param = data["targetSceneParam"] as string;
			// Expected form is name,value,typeName: "count,3,System.Int32" becomes { count: 3 }.
			// Only the first three parts are read, so there is one pair per message. Type.GetType
			// needs an assembly-qualified name for types outside the core library and this
			// assembly.
			var splits = param.Split(new char[]{','});

			this.TargetScenParam = new Dictionary<string, object>();

			object value = Convert.ChangeType(splits[1], Type.GetType(splits[2]));
			this.TargetScenParam[splits[0]] = value;
		}	

		if(data.ContainsKey("dispatchedEvent"))
		{
			this.DispatchedEvent = data["dispatchedEvent"] as string;
		}

		if(data.ContainsKey("dispatchedEventParam"))
		{
			var param = data["dispatchedEventParam"] as string;
			var splits = param.Split(new char[]{','});
			
			this.DispatchedEventParam = new Dictionary<string, object>();
			
			object value = Convert.ChangeType(splits[1], Type.GetType(splits[2]));
			this.DispatchedEventParam[splits[0]] = value;
		}

		if(data.ContainsKey("dLSCall"))
		{
			ParseDLSCall(data["dLSCall"] as string);
		}

		if(data.ContainsKey("_staticModelImage"))
		{
			this.StaticModelImage = appModel.GetStaticModelObject<SMAsset>(data["_staticModelImage"] as string);
		}

		if(data.ContainsKey("image"))
		{
			this._Image = data["image"] as string;
		}

		if(data.ContainsKey("_staticModelThumbnail"))
		{
			this.StaticModelThumbnail = appModel.GetStaticModelObject<SMAsset>(data["_staticModelThumbnail"] as string);
		}

		if(data.ContainsKey("thumbnail"))
		{
			this.Thumbnail = data["thumbnail"] as string;
		}

		if(data.ContainsKey("useTitleInThumbnail"))
		{
			// Direct cast, so the stored value must be a real boolean, not a string or number.
			this.UseTitleInThumbnail = (bool)data["useTitleInThumbnail"];
		}

		if(data.ContainsKey("_staticModelTitleText"))
		{
			this.StaticModelTitleText = appModel.GetStaticModelObject<SMLocale>(data["_staticModelTitleText"] as string);
		}

		if(data.ContainsKey("_staticModelContentText"))
		{
			this.StaticModelContentText = appModel.GetStaticModelObject<SMLocale>(data["_staticModelContentText"] as string);
		}

		if(data.ContainsKey("_staticModelActionText"))
		{
			this.StaticModelActionText = appModel.GetStaticModelObject<SMLocale>(data["_staticModelActionText"] as string);
		}
	}

	private void ParseDLSCall(string dLSCallJSON)
	{
		// Expects a JSON object with act; prm, flag and dly are optional and default to null, an
		// empty string and 0. Example: {"act":"a","dly":2} builds DLSCall("a", null, "", 2f).
		var serialisedData = MiniJSON.Json.Deserialize(dLSCallJSON) as Dictionary<string, object>;

		string action = serialisedData["act"] as string;
		object[] parameters = null;

		if(serialisedData.ContainsKey("prm"))
		{
			parameters = (serialisedData["prm"] as List<object>).ToArray();
		}

		string flag = serialisedData.ContainsKey("flag") ? serialisedData["flag"] as string : string.Empty;
		float delay = serialisedData.ContainsKey("dly") ? Convert.ToSingle(serialisedData["dly"]) : 0.0f;

		this._DLSCall = new DLSCall(action, parameters, flag, delay);
	}

	/// <summary>
	/// The checks are independent, so one Run can load a scene, dispatch its event and make its DLS
	/// call, in that order.
	/// </summary>
	public void Run()
	{
		if(this.TargetScene != -1)
		{
            App.Instance.TryLoadSceneRequestDispatch((Scene)this.TargetScene, this.TargetScenParam);
		}

		if(!string.IsNullOrEmpty(this.DispatchedEvent))
		{
			// Sent with a null sender; DispatchedEventParam stays null when no parameter was
			// configured.
			EventManager.DispatchEvent(null, this.DispatchedEvent, this.DispatchedEventParam);
		}

		if(this._DLSCall != null)
		{
			this._DLSCall.Call(null);
		}
	}

	/// <summary>
	/// Returns true only when the URL load was handed to TokenAssetManager. The bundled-asset path
	/// sets the sprite and sizes the rect to it at once, ignores callback and adoptSize, and
	/// returns false, as does an empty thumbnail name.
	/// </summary>
	public bool SetThumbnail(Image targetImage, Action<bool> callback = null, bool adoptSize = false)
	{
		if(StaticModelThumbnail != null)
		{
			var sprite = TokenAssetManager.LoadAsset<Sprite>(StaticModelThumbnail.Id, false);
			targetImage.sprite = sprite;
			targetImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			
			return false;
		}
		else
		{
			if(string.IsNullOrEmpty(Thumbnail))
			{
				return false;
			}

			var adminModel = AppModel.Instance.AdminModel;		
			// The URL is the static base, then the message path, then the file name, with no
			// separator added.
			var url = string.Format("{0}{1}{2}", adminModel.GetStaticBaseURL(false), adminModel.messagePath, Thumbnail);

            TokenAssetManager.LoadAndSetImage(url, targetImage, callback, 1.0f, adoptSize);
			
			return true;
		}
	}



	/// <summary>
	/// Same flow and return rule as SetThumbnail, using the image asset and name.
	/// </summary>
	public bool SetImage(Image targetImage, Action<bool> callback = null, bool adoptSize = false)
	{
		if(StaticModelImage != null)
		{
            Sprite sprite = TokenAssetManager.LoadAsset<Sprite>(StaticModelImage.Id, false);
			targetImage.sprite = sprite;
			targetImage.GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			
			return false;
		}
		else
		{
			if(string.IsNullOrEmpty(_Image))
			{
				return false;
			}

			var adminModel = AppModel.Instance.AdminModel;		
			var url = string.Format("{0}{1}{2}", adminModel.GetStaticBaseURL(false), adminModel.messagePath, _Image);

            TokenAssetManager.LoadAndSetImage(url, targetImage, callback, 1.0f, adoptSize);
			
			return true;
		}
	}

	/// <summary>
	/// Multi-line dump of every parsed property, one per line.
	/// </summary>
	public override string ToString()
	{
		return string.Format("Id: {0}\n" +
		                     "Order: {1}\n" +
		                     "StartTime: {2}\n" +
		                     "EndTime: {3}\n" +
		                     "Group: {4}\n" +
		                     "TargetScene: {5}\n" +
		                     "TargetSceneParam: {6}\n" +
		                     "DispatchedEvent: {7}\n" +
		                     "DispatchedEventParam: {8}\n" +
		                     "DLSCall: {9}\n" +
		                     "StaticModelImage: {10}\n" +
		                     "Image: {11}\n" +
		                     "StaticModelThumbnail: {12}\n" +
		                     ":Thumbnail: {13}\n" +
		                     "UseTitleInThumbnail: {14}\n" +
		                     "StaticModelTitleText: {15}\n" +
		                     "StaticModelContentText: {16}\n" +
		                     "StaticModelActionText: {17}\n",
		                     Id, Order, StartTime, EndTime, Group, TargetScene, TargetScenParam, DispatchedEvent, DispatchedEventParam, _DLSCall, StaticModelImage, _Image, StaticModelThumbnail, Thumbnail, UseTitleInThumbnail, StaticModelTitleText, StaticModelContentText, StaticModelActionText);
	}
}
