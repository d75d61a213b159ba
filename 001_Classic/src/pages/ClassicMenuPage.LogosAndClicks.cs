/*
 * Sizes the menu's logo widths by platform and forwards the about, server and player-state actions
 * to shared menu methods.
 */
using TalreLia.dialogs;
using TalreLia.uiutils;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.tools;


namespace Classic.pages
{
    public partial class ClassicMenuPage : MenuPage, IConnectedMenuPage, IGameStartDialogPage {
        /// <summary>
        /// On mobile platforms every logo dimension below shrinks to 60 percent; for example, the
        /// 75 logo width becomes 45.
        /// </summary>
        private static readonly double MobileLogosScale = PlatformTool.IsMobile ? 0.6 : 1;

        public static double RENNETO_LOGO_WIDTH = 75 * MobileLogosScale;
        public static double OBVORA_LOGO_WIDTH = 50 * MobileLogosScale;
        public static double LOGOS_COL_WIDTH = 183 * MobileLogosScale;

        private void ToggleSpecificState() {
            // Runs before the UI update so that the refresh reflects the changed player state.
            SetNotUnsubscribedPlayerAnymore();
            UpdatePlayerStateChangeUi();
        }

        private void OnClickAboutButton() {
            ClickOnAboutButton(false);
        }

        private void OnClickServerButton() {
            ClickOnServerButton();
        }
    }
}
