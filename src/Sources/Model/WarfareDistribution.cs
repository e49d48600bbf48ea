/// <summary>
/// Pairs an encounter with the drop-pool outlaw assigned to it, and Warfare stores these by
/// encounter id.
/// </summary>
public class WarfareDistribution
{
	public WarfareDistribution(SMEncounter encounter, SMDropPoolOutlaw outlaw)
	{
		Encounter = encounter;
		Outlaw = outlaw;
	}

	public SMEncounter Encounter { get; private set; }
	public SMDropPoolOutlaw Outlaw { get; private set; }
}
