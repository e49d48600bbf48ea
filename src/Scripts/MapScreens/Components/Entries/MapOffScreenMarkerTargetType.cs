// What an off-screen marker points at: a point or the bounds of an object.
public enum MapOffScreenMarkerTargetType
{
	Point,
	Bounds
}
