/// <summary>
/// Names the events raised by view code, used as string keys for EventManager. The "AppViewEvent."
/// prefix keeps OUTLAW_CARD_HOLD here distinct from AppEvent's constant of the same name.
/// PROMPT_ACCEPT and PROMPT_CANCEL carry no pop-up identity of their own, so handlers such as
/// WarDeclarationPanel's compare the source pop-up's Id before acting.
/// </summary>
public class AppViewEvent {	
	public const string LOADING_PANEL_CLOSE = "AppViewEvent.LOADING_PANEL_CLOSE";
	public const string PROMPT_CANCEL = "AppViewEvent.PROMPT_CANCEL";
	public const string PROMPT_ACCEPT = "AppViewEvent.PROMPT_ACCEPT";
	public const string PROMPT_CLOSE = "AppViewEvent.PROMPT_CLOSE";
	public const string CONTEXT_MENU_CANCEL = "AppViewEvent.CONTEXT_MENU_CANCEL";
	public const string CONTEXT_MENU_OPTION_SELECTED = "AppViewEvent.CONTEXT_MENU_OPTION_SELECTED";
	public const string OUTLAW_CARD_HOLD = "AppViewEvent.OUTLAW_CARD_HOLD";
	public const string OUTLAW_CARD_TAP = "AppViewEvent.OUTLAW_CARD_TAP";
	public const string OUTLAW_INFO_PANEL_CLOSE = "AppViewEvent.OUTLAW_INFO_PANEL_CLOSE";
	public const string DEVICE_BACK_BUTTON_CLICK = "AppViewEvent.DEVICE_BACK_BUTTON_CLICK";
	public const string MESSAGE_CENTER_CLOSE = "AppViewEvent.MESSAGE_CENTER_CLOSE";
	public const string MESSAGE_PREVIEW_TAP = "AppViewEvent.MESSAGE_PREVIEW_TAP";
	public const string BOUNTY_HUNTER_FOLD = "AppViewEvent.BOUNTY_HUNTER_FOLD";
	public const string MESSAGE_PANEL_CLOSE = "AppViewEvent.MESSAGE_PANEL_CLOSE";
	public const string INSTRUCTION_PANEL_CLOSE = "AppViewEvent.INSTRUCTION_PANEL_CLOSE";
}
