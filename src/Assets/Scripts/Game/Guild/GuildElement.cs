/*
 * Pairs a level with an SMElement, set by the constructor or by Parse, which changes only keys
 * present: "level" via Convert.ToInt32, and "_element" as an id string looked up in AppModel's
 * static model.
 */
using System;
using System.Collections.Generic;

public class GuildElement 
{
    public GuildElement() {

    }

    public GuildElement(int level, SMElement element) {
        Level = level;
        Element = element;
    }

	public int Level {get; private set;}
	public SMElement Element {get; private set;}

	public void Parse(Dictionary<string, object> data) {
		if (data.ContainsKey("level")) {
			this.Level = Convert.ToInt32(data["level"]);
		}
		if (data.ContainsKey("_element")) {
			this.Element = AppModel.Instance.GetStaticModelObject<SMElement>(data["_element"] as string);
		}
	}
}
