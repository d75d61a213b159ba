/*
 * Clamps a value into min..max; when min exceeds max, max wins.
 */
namespace TalreLia.tools
{
	public static class MathTool
	{
		public static double MinMax(double min, double value, double max)
		{
			double valueLocalMax = System.Math.Max(min, value);
			return System.Math.Min(max, valueLocalMax);
		}
	}
}
