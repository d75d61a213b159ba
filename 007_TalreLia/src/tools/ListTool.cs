namespace TalreLia.tools
{
	public static class ListTool
	{
		/// <summary>
		/// Fisher–Yates shuffle in place; lists of 0 or 1 items are left untouched.
		/// </summary>
		public static void Shuffle<T>(IList<T> array)
		{
			int n = array.Count;
			while (n > 1)
			{
				n--;
				// Swaps position n with one of 0..n (GetInt(n) includes n).
				int k = utils.ThreadSafeRandom.GetInt(n);
				T value = array[k];
				array[k] = array[n];
				array[n] = value;
			}
		}
	}
}
