/*
 * Wraps two seeded Mersenne Twister streams and Unity's own generator behind static accessors;
 * Init must run before any Value or ExtraValue call, since both generators start out null.
 */
using UnityEngine;

public class RandomUtils {
	private static MersenneTwister mersenne;
	private static MersenneTwister extraMersenne;
	
	public static void Init(int seed) {
		mersenne = new MersenneTwister(seed);
		
		// The extra seed comes from the first double drawn from the main stream, scaled by 100 and
		// truncated, so both streams follow from the one seed and the main stream has already
		// advanced one draw.
		int xtraSeed = (int) System.Math.Floor(System.Math.Truncate(mersenne.NextDouble() * 100));
		extraMersenne = new MersenneTwister(xtraSeed);
	}
	
	public static float ValueSingle() {
		return mersenne.NextSingle();
	}
	
	public static double ValueDouble() {
		return mersenne.NextDouble();
	}
	
	public static int ValueInt() {
		return mersenne.Next();
	}
	
	public static float ExtraValueFloat() {
		return extraMersenne.NextSingle();
	}
	
	public static double ExtraValueDouble() {
		return extraMersenne.NextDouble();
	}
	
	public static int ExtraValueInt() {
		return extraMersenne.Next();
	}
	
	/// <summary>
	/// Reads Unity's global generator, which is independent of the seed passed to Init.
	/// </summary>
	public static float NativeValueSingle() {
		return Random.value;
	}
}
