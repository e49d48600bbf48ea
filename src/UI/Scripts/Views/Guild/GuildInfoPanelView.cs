/*
 * Extends the guild info panel with back, join and apply buttons. Join and apply are shown one at
 * a time by their Enable methods. Disable hides both buttons in addition to disabling the member
 * rows in the base class. AddGuildUserView only forwards to the base and returns the same row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildInfoPanelView : GuildInfoPanelViewBase
{
    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button joinButton;

    [SerializeField]
    private Button applyButton;


    public override GuildUserListItem AddGuildUserView(string id, string userNameText, string levelText, string infamyText, string donationText, UserOutlaw leaderOutlaw, GuildUserType userType, bool isFacebookFriend, bool inWarfare)
    {
        GuildUserListItem infoPanelGuildUserItem = base.AddGuildUserView(id, userNameText, levelText, infamyText, donationText, leaderOutlaw, userType, isFacebookFriend, inWarfare);

        return infoPanelGuildUserItem;
    }


    public override void Disable()
    {
        // The base call disables the member rows first; the join and apply buttons are then
        // hidden.
        base.Disable();

        DisableButtons();
    }

    public void DisableButtons()
    {
        // The buttons are hidden rather than locked, and the base Enable doesn't show them again,
        // so one of the Enable methods here has to be called.
        joinButton.gameObject.SetActive(false);
        applyButton.gameObject.SetActive(false);
    }

    public void EnableJoinButton()
    {
        joinButton.gameObject.SetActive(true);
        applyButton.gameObject.SetActive(false);
    }

    public void EnableApplyButton()
    {
        joinButton.gameObject.SetActive(false);
        applyButton.gameObject.SetActive(true);
    }
}
