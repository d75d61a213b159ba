/*
 * Visibility is read-write, but the enabled state is only readable here and changes through
 * SetEnabled.
 */
namespace Classic.uiutils
{
    public interface IActionButton
    {
        bool IsVisible { get; set; }
        bool IsButtonEnabled { get; }
        void SetEnabled(bool enable);
    }
}
