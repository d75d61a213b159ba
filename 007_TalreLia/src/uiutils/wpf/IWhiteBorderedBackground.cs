
namespace TalreLia.uiutils.wpf
{
    public interface IWhiteBorderedBackground
    {
        void EnableNewIndicator(bool enable);

        /// <summary>
        /// Both colours are nullable, so callers may pass null for either.
        /// </summary>
        void UpdateBackgroundColor(Color? backgroundColor, Color? clickedColor);
    }
}
