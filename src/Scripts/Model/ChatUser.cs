/// <summary>
/// Holds one chat participant's id, name, numeric _Type and level, all fixed by the constructor.
/// </summary>
public class ChatUser
{
	public string UserId { get; private set; }
	public string Name { get; private set; }
	public int _Type { get; private set; }
	public int Level { get; private set; }
	
	public ChatUser(string userId, string name, int type, int level)
	{
		UserId = userId;
		Name = name;
		_Type = type;
		Level = level;
	}
}
