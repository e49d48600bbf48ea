/// <summary>
/// Single string key for an invite-friends event, dispatched through EventManager.
/// </summary>
public class FacebookEvent {
	public const string INVITE_FRIENDS = "FacebookEvent.INVITE_FRIENDS";
}
