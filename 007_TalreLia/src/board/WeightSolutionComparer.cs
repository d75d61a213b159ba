/*
 * Sorts WeightedSolution values by delegating to one of two comparison methods on the first
 * argument, chosen once by the constructor flag.
 */
using TalreLia.utils;

namespace TalreLia.board;

public class WeightSolutionComparer : IComparer<WeightedSolution>
{
    public WeightSolutionComparer(bool weightFirst)
    {
        WeightFirst = weightFirst;
    }

    private bool WeightFirst { get; }

    /// <summary>
    /// Compare in descending order.
    /// </summary>
    public int Compare(WeightedSolution? ws1, WeightedSolution? ws2)
    {
        return WeightFirst ? ws1!.CompareToWeightFirst(ws2) : ws1!.CompareToWordPointsFirst(ws2);
    }
}
