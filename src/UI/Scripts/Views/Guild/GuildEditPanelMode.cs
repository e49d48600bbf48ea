// Whether the guild edit panel creates a guild or edits the user's own.
public enum GuildEditPanelMode
{
	EDIT,
	CREATE
}
