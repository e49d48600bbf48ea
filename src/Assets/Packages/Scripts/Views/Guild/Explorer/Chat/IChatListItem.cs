// Marks the list items of the guild chat.
public interface IChatListItem
{
}
