namespace TalreLia.utils
{
    /// <summary>
    /// Vocabulary level, from the youngest to the full word list; comparisons rely on this order.
    /// T4YEARS, the default value, is never offered in the pickers nor given a display name.
    /// </summary>
    public enum VocLevel
    {
        T4YEARS,
        CHILD,
        TEENAGER,
        ADULT
    }
}
