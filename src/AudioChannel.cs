// The channel a sound plays on; each has its own volume and mute setting.
public enum AudioChannel
{
	Music,
	Effects
}
