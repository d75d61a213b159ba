namespace TalreLia.utils
{
    /// <summary>
    /// Stored rounds of a game played against the top, as the road map reads them.
    /// </summary>
    public interface IMovesHistory : IBaseMovesHistory
    {
        int FoundTopsNumber { get; }

        int GetFoundScrabblesNumber(int scrabbleLettersNumber);

        int GetTotalScrabblesNumber(int scrabbleLettersNumber);
    }
}
