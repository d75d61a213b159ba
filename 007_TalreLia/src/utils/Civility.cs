/*
 * Enumerates civility values; EMPTY is 0, so it is the default.
 */
namespace TalreLia.utils
{
    public enum Civility
    {
        EMPTY,
        M,
        MME,
        OTHER
    }
}
