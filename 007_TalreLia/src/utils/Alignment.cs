/*
 * Three alignment positions: start, center and end.
 */
namespace TalreLia.utils
{
    public enum Alignment
    {
        START,
        CENTER,
        END
    }
}
