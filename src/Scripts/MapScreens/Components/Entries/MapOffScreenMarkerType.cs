// What an off-screen marker stands for.
public enum MapOffScreenMarkerType
{
	War,
	CurrentMission
}
