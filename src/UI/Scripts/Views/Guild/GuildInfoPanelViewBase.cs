/*
 * Base for guild info panels. It shows the guild's name, description, website, stats and flag, and
 * keeps a list of member rows built from a prefab under userPanelContainer. The flag view is
 * looked up among the panel's children in Awake, and again when SetFlag finds it missing. Member
 * rows are kept in insertion order, which sets their alternating style and the order of the linear
 * search by user id. Disable, Enable and ClearAllData act on that list, and subclasses override
 * the virtual members to add their own controls.
 */
using System.Collections.Generic;
using Pellabex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GuildInfoPanelViewBase : MonoBehaviour
{
    [SerializeField]
    private Text textName;

    [SerializeField]
    private Text textDescription;

    [SerializeField]
    private Text textWebsite;

    [SerializeField]
    protected Transform userPanelContainer;

    [SerializeField]
    private GameObject guildUserListItemPrefab;

    [SerializeField]
    private Text infamyDataText;

    [SerializeField]
    private Text guildMemberDataText;

    [SerializeField]
    private Text guildTypeDataText;

    [SerializeField]
    private Text minLevelDataText;

    [SerializeField]
    private GameObject shadowListItemPrefab;

    private GuildFlagView flagView;

    /// <summary>
    /// Kept in the same order as the rows were added; the count drives alternation and
    /// GetGuildUserView searches it.
    /// </summary>
    private List<GuildUserListItem> guildUsers = new List<GuildUserListItem>();



    private void Awake()
    {
        GetFlagView();
    }

    public void SetTextName(string name)
    {
        textName.text = name;
    }
    
    public void SetTextDescription(string description)
    {
        // Null or empty text shows a localised placeholder at half opacity. Real text restores
        // full alpha, so the placeholder style doesn't carry over to a later call.
        if(string.IsNullOrEmpty(description))
        {
            Color textColor = textDescription.color;
            textColor.a = 0.5f;
            textDescription.color = textColor;
            textDescription.text = LocalisationManager.Get("guild_info_no_description");
        }
        else
        {
            Color textColor = textDescription.color;
            textColor.a = 1f;
            textDescription.color = textColor;
            textDescription.text = description;
        }
    }

    public void SetTextWebsite(string website)
    {
        // Same rule as the description: the placeholder at alpha 0.5, real text at alpha 1.
        if (string.IsNullOrEmpty(website))
        {
            Color textColor = textWebsite.color;
            textColor.a = 0.5f;
            textWebsite.color = textColor;
            textWebsite.text = LocalisationManager.Get("guild_info_no_website");
        }
        else
        {
            Color textColor = textWebsite.color;
            textColor.a = 1f;
            textWebsite.color = textColor;
            textWebsite.text = website;
        }
    }

    public void SetFlag(GuildFlag flag)
    {
        // Looks again in case no flag view was found in Awake; if there is still none, the flag is
        // skipped.
        if (flagView == null)
        {
            GetFlagView();
        }

        if (flagView != null)
        {
            // A null flag makes GuildFlagView hide itself, which is how ClearAllData removes the
            // flag.
            flagView.Init(flag);
        }
    }

    public virtual GuildUserListItem AddGuildUserView(string id, string userNameText, string levelText, string infamyText, string donationText, UserOutlaw leaderOutlaw, GuildUserType userType, bool isFacebookFriend, bool inWarfare)
    {
        GameObject guildUserObject = GameObjectUtils.InstantiatePrefab(guildUserListItemPrefab, string.Format("GuildUser_{0}", id), userPanelContainer);
        GuildUserListItem guildUserView = guildUserObject.GetComponent<GuildUserListItem>();
        guildUserView.Init(id, userNameText, levelText, infamyText, donationText, leaderOutlaw, userType, isFacebookFriend, inWarfare);
        // The first row (count 0) is normal, the second is alternative, the third is normal again.
        guildUserView.IsAlternative = !(guildUsers.Count % 2 == 0);
		guildUsers.Add(guildUserView);
        return guildUserView;
    }

    public GuildUserListItem GetGuildUserView(string userId)
    {
        // A linear search: with duplicate ids the first match in insertion order wins, and an
        // unknown id returns null.
        foreach(GuildUserListItem guildUser in guildUsers)
        {
            if(guildUser.Id == userId)
            {
                return guildUser;
            }
        }

        return null;
    }

    public void RemoveGuildUserView(string userId)
	{
		GuildUserListItem guildUser = GetGuildUserView(userId);
		// Both the GameObject and the list entry are removed, so the list keeps matching the rows
		// in the container.
		Destroy(guildUser.gameObject);
		guildUsers.Remove(guildUser);
	}

	public void DisableGuildUsers()
	{
		foreach (GuildUserListItem guildUser in guildUsers)
		{
			guildUser.Disable();
		}
	}

    public void EnableGuildUsers()
    {
        foreach (GuildUserListItem guildUser in guildUsers)
        {
            guildUser.Enable();
        }
    }

	public void HideGuildUserMenuButtons()
	{
		foreach (GuildUserListItem guildUser in guildUsers)
		{
			guildUser.Disable();
		}
	}

    public virtual void SetupUI(bool isGuildUser, bool isGuildOwner)
    {
    }

	public virtual void Disable()
	{
		DisableGuildUsers();
	}
	
	public virtual void Enable()
	{
        EnableGuildUsers();
    }

    public virtual void ClearAllData()
    {
        // Emptying the list restarts the alternation, so the next added row is normal. Shadow
        // items go with the other children.
        guildUsers.Clear();
        userPanelContainer.RemoveAllChildren();

        SetTextName(string.Empty);
        // The empty strings go through the setters, so the description and website show their
        // placeholders instead of blank text.
        SetTextDescription(string.Empty);
        SetTextWebsite(string.Empty);
        SetFlag(null);
    }

    public void AddShadowListItem()
    {
        GameObject shadowListItem = GameObjectUtils.InstantiatePrefab(shadowListItemPrefab, "shadow", userPanelContainer);
    }

    private void GetFlagView()
    {
        flagView = GameObjectExtensions.GetComponentInChildren<GuildFlagView>(gameObject, true);
    }

    public void SetInfamyData(string infamyData)
    {
        infamyDataText.text = infamyData;
    }

    public void SetMemberData(string memberData)
    {
        guildMemberDataText.text = memberData;
    }

    public void SetGuildTypeData(string guildType)
    {
        guildTypeDataText.text = guildType;
    }

    public void SetMinLevelData(string minLevelData)
    {
        minLevelDataText.text = minLevelData;
    }
}
