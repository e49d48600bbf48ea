/*
 * Holds a request id, the GuildUser who made it and its date. Parse sets only keys present, builds
 * the user from the nested "_user" dictionary, and reads "date" as ISO text with milliseconds and
 * a literal Z.
 */
using System;
using System.Collections.Generic;

public class GuildRequest 
{
    public GuildRequest() {

    }

	public string Id {get; private set;}
	public GuildUser User {get; private set;}
	public DateTime Date {get; private set;}
	
	public void Parse(Dictionary<string, object> data) {
		if (data.ContainsKey("_id")) this.Id = data["_id"] as string;
		if (data.ContainsKey("_user")) {
			this.User = new GuildUser();
			this.User.Parse(data["_user"] as Dictionary<string, object>);
		}
		if (data.ContainsKey("date")) this.Date = TimeUtils.ParseTime(data["date"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
	}
}
