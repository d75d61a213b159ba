/*
 * Round chat button built from the "mobile_tchat_icon" resource and the classic round-button
 * colors. EnableNewMessageIndicator toggles the new-item indicator on its background view.
 */
using Microsoft.Maui.Controls;
using Classic.uiutils;
using Classic.utils;
using TalreLia.uiutils;
using TalreLia.utils;

namespace Classic.uiutils
{
    public class TchatNewRoundButton : NewRoundButton
    {
		public TchatNewRoundButton() : base(
			"mobile_tchat_icon",
			ClassicColors.newRoundButtonsBackgroundColor,
			ClassicColors.newRoundButtonsClickedColor)
		{
		}
        
	    public void EnableNewMessageIndicator(bool enable)
	    {
		    BackgroundView.EnableNewIndicator(enable);
	    }
	}
}
