/*
 * Lists the two board directions and maps each to the other one.
 */
namespace TalreLia.board;

public static class DirectionHelper
{
    public enum Direction
    {
        HORIZONTAL,
        VERTICAL,
    }

    public static Direction GetOrthogDirection(Direction direction)
    {
        return direction == Direction.VERTICAL ? Direction.HORIZONTAL : Direction.VERTICAL;
    }
}
