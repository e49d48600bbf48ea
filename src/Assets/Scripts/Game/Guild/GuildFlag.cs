/*
 * Describes a flag as four static model picks: a foreground, a background and a colour for each.
 * The parameterless constructor draws every pick at random from AppModel's full static model
 * lists, so those models must be loaded before it runs. The other constructor takes the picks as
 * given. Parse then replaces only the picks whose keys appear, resolving each id string through
 * the static model.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class GuildFlag 
{
    public GuildFlag() {
        AppModel appModel = AppModel.Instance;
        List<SMFlagForeground> foregrounds = appModel.GetStaticModel<SMFlagForeground>().Values.ToList();
        List<SMFlagBackground> backgrounds = appModel.GetStaticModel<SMFlagBackground>().Values.ToList();
        List<SMFlagColor> colors = appModel.GetStaticModel<SMFlagColor>().Values.ToList();

        // Scales a random value by the list size and floors it to an index; with 5 foregrounds, a
        // value of 0.63 gives floor(3.15) = index 3.
        Foreground = foregrounds[Mathf.FloorToInt(UnityEngine.Random.value * foregrounds.Count)];
        Background = backgrounds[Mathf.FloorToInt(UnityEngine.Random.value * backgrounds.Count)];
        // The two colours are drawn independently from the same list, so foreground and background
        // colour can be the same entry.
        ForegroundColor = colors[Mathf.FloorToInt(UnityEngine.Random.value * colors.Count)];
        BackgroundColor = colors[Mathf.FloorToInt(UnityEngine.Random.value * colors.Count)];
    }

    public GuildFlag(SMFlagForeground foreground, SMFlagBackground background, SMFlagColor foregroundColor, SMFlagColor backgroundColor) {
        Foreground = foreground;
        Background = background;
        ForegroundColor = foregroundColor;
        BackgroundColor = backgroundColor;
    }

    public SMFlagForeground Foreground { get; private set; }
    public SMFlagBackground Background { get; private set; }
    public SMFlagColor ForegroundColor { get; private set; }
    public SMFlagColor BackgroundColor { get; private set; }

    public void Parse(Dictionary<string, object> data) {
		AppModel appModel = AppModel.Instance;

		if (data.ContainsKey("_foreground")) {
			this.Foreground = appModel.GetStaticModelObject<SMFlagForeground>(data["_foreground"] as string);
		}
		if (data.ContainsKey("_background")) {
			this.Background = appModel.GetStaticModelObject<SMFlagBackground>(data["_background"] as string);
		}
		if (data.ContainsKey("_foregroundColor")) {
			this.ForegroundColor = appModel.GetStaticModelObject<SMFlagColor>(data["_foregroundColor"] as string);
		}
		if (data.ContainsKey("_backgroundColor")) {
			this.BackgroundColor = appModel.GetStaticModelObject<SMFlagColor>(data["_backgroundColor"] as string);
		}
    }
}
