/*
 * Exposes only Invalidate, so callers can mark the view for redrawing.
 */
namespace TalreLia.uiutils
{
    public interface IWindowResizeView
    {
        void Invalidate();
    }
}
