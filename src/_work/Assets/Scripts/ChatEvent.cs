/// <summary>
/// String keys for chat service events, dispatched through EventManager.
/// </summary>
public class ChatEvent {
	public const string SERVICE_CLOSE = "ChatEvent.SERVICE_CLOSE";
	public const string SERVICE_ERROR = "ChatEvent.SERVICE_ERROR";
}
