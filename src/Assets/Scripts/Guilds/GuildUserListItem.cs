/*
 * One guild member row that shows name, level, infamy, donations, rank icon, Facebook marker and,
 * when given, the member's outlaw card. Taps call OnPressed with the row's Id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuildUserListItem : AlternatingListItem, IPointerClickHandler
{
	[SerializeField] private OutlawCardView		outlawCardView;
	[SerializeField] private Text				textUserName;
	[SerializeField] private Text				textLevel;
	[SerializeField] private Text				textInfamy;
	[SerializeField] private Text				textDonations;
	[SerializeField] private GuildUserRankIconView	rankIconView;
	[SerializeField] private Image				facebookIcon;
	[SerializeField] private Image				infamyIcon;

	/// <summary>
	/// Set by the list's owner; it gets the row Id when the row is tapped.
	/// </summary>
	public Action<string>						OnPressed;
	
	public String								Id { get; private set; }

	public void Init(string id, string userNameText, string leveltText, string infamyText, string donationText,
	                 UserOutlaw externalOutlaw, GuildUserType userType, bool isFacebookFriend, bool inWarfare)
	{
		Id =							id;
		textUserName.text =				userNameText;
		textLevel.text =				leveltText;
		textInfamy.text =				infamyText;
        textDonations.text =			donationText;
		rankIconView.SetUserType(userType);

		// Infamy text and its icon are shown only while inWarfare is true and hidden otherwise.
		if (inWarfare == true)
		{
			textInfamy.gameObject.SetActive(true);
			infamyIcon.gameObject.SetActive(true);
		}
		
		else
		{
			textInfamy.gameObject.SetActive(false);
			infamyIcon.gameObject.SetActive(false);
		}

		// With no outlaw given, the card is left as it was; otherwise it gets the outlaw's art,
		// level and data. A hold on the card raises the event named below.
		if (externalOutlaw != null)
		{
			var smOutlaw = 				externalOutlaw.Outlaw;
		
			outlawCardView.Init(
				smOutlaw._image.Id, 
				smOutlaw._element._minicardBackgroundImage.Id, 
				smOutlaw._element._minicardForegroundImage.Id,
				smOutlaw.portraitZoom, smOutlaw.portraitReg
			);
		
			outlawCardView.SetTextLevel(externalOutlaw.Level);
			outlawCardView.SetCustomData(externalOutlaw);
			outlawCardView.holdEvent = 	"AppEvent.OUTLAW_CARD_HOLD";
		}

		// Only the Image component is turned off, so its GameObject stays active.
		facebookIcon.enabled =			isFacebookFriend;
	}

	public void SetUserType(GuildUserType type)
	{
		rankIconView.SetUserType(type);
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		// Nothing happens unless a callback is set and the inherited isEnabled flag is true.
		if (OnPressed != null && isEnabled)
		{
			AudioManager.Instance.PlayEffect("sfx_action");
			OnPressed(Id);
		}
	}
}
