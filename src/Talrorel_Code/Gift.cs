using System;
using System.Collections.Generic;

// A guild gift waiting to be redeemed: its id, the static gift item it gives and when it was made.
public class Gift
{
	public string Id { get; private set; }

	public SMGiftItem GiftItem { get; private set; }

	public DateTime CreationDate { get; private set; }

	public void Parse(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_id"))
		{
			this.Id = data["_id"] as string;
		}

		if (data.ContainsKey("_giftItem"))
		{
			this.GiftItem = AppModel.Instance.GetStaticModelObject<SMGiftItem>(data["_giftItem"] as string);
		}

		if (data.ContainsKey("creationDate"))
		{
			this.CreationDate = TimeUtils.ParseTime(data["creationDate"] as string, "yyyy-MM-dd'T'HH:mm:ss.fff'Z'").Add(AppModel.Instance.TimeOffset);
		}
	}
}
