/*
 * Exposes a popup's height and the position of its arrow's center, both as doubles.
 */
namespace Classic.dialogs
{
    public interface IPopup
    {
        double ArrowCenter { get; }
        double PopupHeight { get; }
    }
}
