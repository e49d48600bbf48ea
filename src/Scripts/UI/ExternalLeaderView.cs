/*
 * Shows one external leader entry. Init fills the outlaw card, user name, level and token bonus
 * from an ExternalOutlaw, and turns the guild icon on for guild users. A tap disables the button,
 * raises OnTap with this view and then dispatches the leader tap event. UpdateFacebookStatus must
 * follow Init because it reads Outlaw. When the user's id is in the given list, it replaces the
 * token bonus with the configured friend bonus and lights the icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Pellabex.UI;
using System;

public class ExternalLeaderView : MonoBehaviour 
{
	// Public Delegates
	public delegate void ExternalLeaderTapEventHandler( ExternalLeaderView source );

	// Public Events
	public event ExternalLeaderTapEventHandler OnTap;

	// Public Properties
	public ExternalOutlaw Outlaw { get; private set; }

	// Public Fields
	public OutlawCardView outlawCardView;
	public Text textUserName;
	public Text textUserLevel;
	public Text textToken;
	public Image guildIcon;
	public Image facebookIcon;

	public Sprite guildFriendIconOn;
	public Sprite guildFriendIconOff;
	public Sprite facebookFriendIconOn;
	public Sprite facebookFriendIconOff;

	// Methods
	public void Init( ExternalOutlaw externalOutlaw )
	{
		this.Outlaw = externalOutlaw;

		SMOutlaw smOutlaw = this.Outlaw._UserOutlaw.Outlaw;
		outlawCardView.Init( smOutlaw._image.Id, smOutlaw._element._minicardBackgroundImage.Id,
			smOutlaw._element._minicardForegroundImage.Id, smOutlaw.portraitZoom, smOutlaw.portraitReg );
		
		outlawCardView.SetTextLevel( externalOutlaw._UserOutlaw.Level );
		outlawCardView.SetCustomData( this.Outlaw._UserOutlaw );

		textUserName.text = this.Outlaw.UserName;
		textUserLevel.text = this.Outlaw.UserLevel.ToString();
		SetTokenText( externalOutlaw.Tokens );

		// Non-guild users keep whatever sprite the icon already has.
		if( externalOutlaw.IsGuildUser == true )
		{
			guildIcon.sprite = guildFriendIconOn;
		}
	}

	// UI Methods
	public void OnPointerClick()
	{
		// The button is disabled before any handler runs, so a repeated tap cannot fire the events
		// again.
		ViewUtils.SetButtonInteractable( GetComponent<Button>(), false, false );

		if( OnTap != null ) 
			OnTap( this );

		EventManager.DispatchEvent( this, "AreaViewEvent.LEADER_TAP", null );
	}

	private void SetTokenText( int value )
	{
		// Prefixes a plus sign, so 25 shows as +25.
		textToken.text = string.Format( "{0}{1}", '+', value.ToString () );
	}

	public void UpdateFacebookStatus( List<string> facebookFriendList )
	{
		if( facebookFriendList.Contains( Outlaw.FacebookUserId )==true )
		{
			// Convert.ToInt32 throws if the config value cannot be read as an int.
			SetTokenText( Convert.ToInt32( AppModel.Instance.GetConfigObject( "fBFriendLeaderTokens" ) ) );
			facebookIcon.sprite = facebookFriendIconOn;
		}
	}
}
