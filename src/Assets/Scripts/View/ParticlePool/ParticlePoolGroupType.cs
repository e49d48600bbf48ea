// The group of pooled particle systems a scene or panel uses.
public enum ParticlePoolGroupType
{
	Battle,
	VictoryPanel,
	Machine,
	DailyReward
}
