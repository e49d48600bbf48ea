/// <summary>
/// A static model object: one entry of the game data (SMOutlaw, SMMission, ...), found by its id.
/// </summary>
public interface IStaticModel
{
	/// <summary>
	/// Key the entry is found by among the loaded game data.
	/// </summary>
	string Id { get; }
}
