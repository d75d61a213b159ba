/*
 * Gives each thread its own Random, seeded from a shared one under a lock; both upper bounds are
 * inclusive, so GetInt(1, 6) returns 1 to 6.
 */
using System;

namespace TalreLia.utils;

public class ThreadSafeRandom {
	static readonly Random GlobalRandom = new Random();

	[ThreadStatic] static Random _local;

	public static int GetInt(int minValue, int maxValue) {
		TryInit();

		return _local.Next(minValue, maxValue + 1);
	}

	public static int GetInt(int maxValue) {
		TryInit();

		return _local.Next(maxValue + 1);
	}

	static void TryInit() {
		if (_local == null) {
			lock (GlobalRandom) {
				_local ??= new Random(GlobalRandom.Next());
			}
		}
	}
}
