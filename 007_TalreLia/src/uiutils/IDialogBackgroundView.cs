/*
 * Lets a dialog's background view be recoloured to a given colour.
 */
namespace TalreLia.uiutils
{
    public interface IDialogBackgroundView
    {
        void UpdateBackgroundColor(Color color);
    }
}
