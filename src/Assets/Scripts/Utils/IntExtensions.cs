using System.Globalization;

public static class IntExtensions
{
	// A short form of the number: 1234 is "1.2K", 1234567 is "1.2M"; below 1000 it is written in full. One decimal, cut down, not rounded up.
	public static string ToKiloFormat(this int value)
	{
		if (value >= 1000000 || value <= -1000000)
		{
			return IntExtensions.Shorten(value / 1000000.0) + "M";
		}

		if (value >= 1000 || value <= -1000)
		{
			return IntExtensions.Shorten(value / 1000.0) + "K";
		}

		return value.ToString(CultureInfo.InvariantCulture);
	}

	private static string Shorten(double value)
	{
		return (System.Math.Truncate(value * 10.0) / 10.0).ToString("0.#", CultureInfo.InvariantCulture);
	}
}
