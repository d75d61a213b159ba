using TalreLia.dialogs;
using TalreLia.platformspecificservices;
using TalreLia.uiutils;
using TalreLia.pages;
using TalreLia.messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalreLia.messages.rating;
using TalreLia.messages.identify;
using TalreLia.messages.classicgames;
using TalreLia.services;
using TalreLia.tools;
using TalreLia.services.exception;
using TalreLia.pages.dialogs;
using TalreLia.messages.activationkeys;
using TalreLia.features;
using TalreLia.resources;


namespace Classic.pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassicMenuPage : MenuPage, IConnectedMenuPage, IGameStartDialogPage {
        /// <summary>
        /// Keep this above the width fields: static initializers run in textual order, so placing
        /// it lower would leave every width at zero.
        /// </summary>
        private static readonly double MobileLogosScale = PlatformTool.IsMobile ? 0.6 : 1;

        public static double FFSC_LOGO_WIDTH = 75 * MobileLogosScale;
        public static double FISF_LOGO_WIDTH = 50 * MobileLogosScale;
        /// <summary>
        /// On mobile this column is 183 * 0.6 = 109.8 wide; elsewhere 183.
        /// </summary>
        public static double LOGOS_COL_WIDTH = 183 * MobileLogosScale;

        /// <summary>
        /// The player state is changed before the UI update that reflects it.
        /// </summary>
        private void ToggleSpecificState() {
            SetNotFreePlayerAnymore();
            UpdatePlayerStateChangeUi();
        }

        private void OnClickAboutButton() {
            ClickOnAboutButton(false);
        }

        private void OnClickServerButton() {
            ClickOnServerButton(false);
        }
    }
}
