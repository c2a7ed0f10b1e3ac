/*
 * Random values. Rand and RandInt differ at each call; GetFloat and GetRange depend only on the
 * seed given to InitNoise and on the key, so a table id gives the same table on every run.
 */
using System;

public static class Utils {
	static Random random = new Random();
	static ulong noiseSeed;

	public static float Rand(float min, float max) {
		return min+(float)random.NextDouble()*(max-min);
	}

	// max is excluded
	public static int RandInt(int min, int max) {
		return random.Next(min, max);
	}

	public static void InitNoise(int seed) {
		noiseSeed = (ulong)seed;
	}

	// in [0, 1)
	public static float GetFloat(string key) {
		ulong h = 14695981039346656037UL ^ noiseSeed;
		foreach(char c in key) {
			h = (h ^ c) * 1099511628211UL;
		}
		h ^= h >> 33;
		h *= 0xff51afd7ed558ccdUL;
		h ^= h >> 33;
		return (h >> 40) / (float)(1 << 24);
	}

	// max is excluded
	public static int GetRange(string key, int min, int max) {
		return Math.Min(min+(int)(GetFloat(key)*(max-min)), max-1);
	}
}
