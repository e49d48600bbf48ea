/*
 * Shows a guild's player rank leaderboard plus a summary of the viewing user's own rank. Positions
 * 1, 2 and 3 use gold, silver and bronze row prefabs, and every other position falls back to the
 * base class's userListItemPrefab. Rows for the top three and for the current user are
 * instantiated directly, while other rows come from the base class's pool.
 */
using UnityEngine;
using UnityEngine.UI;


public class GuildLeaderboardPlayerRankView : GuildLeaderboardViewBase<PlayerRankLeaderboardEntry, GuildLeaderboardPlayerRankListItem>
{
    [SerializeField]
	private Text userNameText;

    [SerializeField]
	private Text userLevelText;

	[SerializeField]
	private Text positionText;

    [SerializeField]
    private GameObject goldUserListItem;

    [SerializeField]
    private GameObject silverUserListItem;

    [SerializeField]
    private GameObject bronzeUserListItem;


	public void SetUserEntry(int position, User user)
	{
		userNameText.text = user.Name;
        userLevelText.text = user.Level.ToString();

		positionText.text = position.ToString();

		// The summary container stays hidden until a user entry is set, and Reset hides it again.
		userDataContainer.SetActive(true);
	}

    public override void Reset()
    {
        base.Reset();

        userDataContainer.SetActive(false);
    }    


    protected override GameObject GetPrefabForPosition(int position)
    {
        GameObject prefab;
        switch (position)
        {
            case 1:
                prefab = goldUserListItem;
                break;

            case 2:
                prefab = silverUserListItem;
                break;

            case 3:
                prefab = bronzeUserListItem;
                break;

            default:
                // Any position outside 1 to 3, including 0 or negative values, gets the plain row
                // prefab.
                prefab = userListItemPrefab;
                break;
        }

        return prefab;
    }

    protected override GuildLeaderboardPlayerRankListItem CreateListItem(PlayerRankLeaderboardEntry entry)
    {
        GuildLeaderboardPlayerRankListItem item = null;
        
        // Positions below 4 and the current user's entry go through InstantiateUserListItem;
        // another user at position 12, for example, gets a row from ListItemPool.
        if (entry.IsCurrentUser || entry.Position < 4)
        {
            item = InstantiateUserListItem(entry.Position);
        }
        else
        {
            item = ListItemPool.Get();
        }

        return item;
    }
}
