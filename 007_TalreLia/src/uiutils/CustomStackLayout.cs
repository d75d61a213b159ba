/*
 * Stack layout whose constructor sets the spacing between children to zero.
 */
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils
{
    public class CustomStackLayout : StackLayout
    {
        public CustomStackLayout() : base()
        {
            Spacing = 0;
        }
    }
}
