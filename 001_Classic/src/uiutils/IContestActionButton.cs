/*
 * An action button that also shows time text in a given color and can reset its timer.
 */
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public interface IContestActionButton : IActionButton
    {
        void SetTime(string timeText, Color textColor);
        void ResetTimer();
    }
}
