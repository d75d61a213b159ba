/*
 * Paths type that adds no members to BasePaths.
 */
using TalreLia.utils;

namespace Classic.utils
{
	public class ClassicPaths : BasePaths
	{
		public ClassicPaths() {}
	}
}
