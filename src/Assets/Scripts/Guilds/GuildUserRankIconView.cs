/*
 * Sets the rank icon sprite for a guild user type and resizes it to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildUserRankIconView : MonoBehaviour 
{
	[SerializeField] private Image rankIcon;
	/// <summary>
	/// Sprites in order basic, elite, owner, indexed 0 to 2 below.
	/// </summary>
	[SerializeField] private Sprite[] rankIconImages;

	public void SetUserType(GuildUserType type)
	{
		// A type with no case here leaves the current sprite, but the icon is still resized below.
		switch(type)
		{
			case GuildUserType.GUILD_USER_TYPE_BASIC: rankIcon.sprite = rankIconImages[0];
				break;
			case GuildUserType.GUILD_USER_TYPE_ELITE: rankIcon.sprite = rankIconImages[1];
				break;
			case GuildUserType.GUILD_USER_TYPE_OWNER: rankIcon.sprite = rankIconImages[2];
				break;
		}
		
		rankIcon.SetNativeSize();
	}
}
