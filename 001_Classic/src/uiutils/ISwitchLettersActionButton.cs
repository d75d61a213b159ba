/*
 * An action button that also displays a letter count supplied by the caller.
 */
namespace Classic.uiutils
{
    public interface ISwitchLettersActionButton : IActionButton
    {
        void SetLettersNumber(int lettersNumber);
    }
}
