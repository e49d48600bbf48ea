// Where the guild window is in its open and close animation.
public enum GuildViewState
{
	Closed,
	/// <summary>
	/// While Opening or Closing, switch requests are ignored and load requests are held.
	/// </summary>
	Opening,
	Open,
	Closing
}
