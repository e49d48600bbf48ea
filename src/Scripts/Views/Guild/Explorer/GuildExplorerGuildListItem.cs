/*
 * A guild row in the explorer list. Init stores the guild id, fills the name, member and infamy
 * texts, initialises the child flag view and shows the Facebook icon only when
 * containsFacebookFriend is true. A click plays the action sound and dispatches a guild-menu tap
 * event with no parameters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuildExplorerGuildListItem : AlternatingListItem, IPointerClickHandler
{
    [SerializeField]
    private Text textName;
    [SerializeField]
    private Text membersText;
    [SerializeField]
    private Text infamyText;
    [SerializeField]
    private Image facebookIcon;

    public string Id { get; private set; }
    private GuildFlagView flagView;

    public void Init(string id, string guildName, GuildFlag flag, string members, string infamy, bool containsFacebookFriend)
    {
        Id = id;
        textName.text = guildName;
        infamyText.text = infamy;
        membersText.text = members;

        // The flag view is searched for among the children, inactive ones included.
        flagView = gameObject.GetComponentInChildren<GuildFlagView>(true);
        flagView.Init(flag);

        facebookIcon.enabled = containsFacebookFriend;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.Instance.PlayEffect("sfx_action", false);
        EventManager.DispatchEvent(this, "GuildViewEvent.GUILD_MENU_BUTTON_TAP", null);
    }
}
