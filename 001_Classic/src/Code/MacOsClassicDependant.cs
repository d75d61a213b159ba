using Classic.pages;
using Classic.utils;
using TalreLia.Code;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

#nullable enable

namespace Classic.MacOS
{
    /// <summary>
    /// Supplies Classic-specific names, versions, colours and paths to the shared macOS platform
    /// layer. Every member reads from ClassicOptions, ClassicColors or the bundle.
    /// </summary>
    public class MacOSClassicDependant : MacOsDependant
    {
        protected override AppType AppTypeOfApp => AppType.CLASSIJEU;

        public override string ContractedAppName => ClassicOptions.ContractedAppName;

        public override string OnlineModeVersion => ClassicOptions.ClassicVersion;

        /// <summary>
        /// Falls back to an empty string when the bundle has no CFBundleVersion entry.
        /// </summary>
        public override string AppVersion => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleVersion"]?.ToString() ?? "";

        public override string AppVersionString => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();

        /// <summary>
        /// The format is "-test", then "_server" only when the connector is a server, then "_" and
        /// the online version. For a server with version "V", this gives "-test_server_V".
        /// </summary>
        private string ClassicVersionStr => "-test" + (BasePage.Connector.IsServer ? "_server": "") + "_" + OnlineModeVersion;

        /// <summary>
        /// The subscription is bought from the store (the Mac App Store's in-app purchase).
        /// </summary>
        public override void AskPurchaseAnnualSubscription(BasePage basePage) => Classic.tools.StoreBillingTool.Purchase(basePage);

        protected override string AppNameOfApp => ClassicOptions.AppName;

        public override Color PrimaryColor => ClassicColors.primaryColor;

        public override Color SecondaryColor => ClassicColors.secondaryColor;

        public override Color SecondaryColorBitTransparent => ClassicColors.secondaryColorBitTransparent;

        public override Color SecondaryColorTransparent => ClassicColors.secondaryColorTransparent;

        public override Color SecondaryColorVeryTransparent => ClassicColors.secondaryColorVeryTransparent;

        public override Color EntryBackgroundColor => ClassicColors.entryBackgroundColor;

        public override Color TchatBackgroundColor => ClassicColors.tchatBackgroundColor;

        public override Color RoomItemListBackgroundColor => ClassicColors.roomItemListBackgroundColor;

        /// <summary>
        /// The disabling filter takes the Classic bit-transparent green.
        /// </summary>
        public override Color DisablingFilterColor => ClassicColors.bitTransparentGreen;

        public override Color HandReliquateBackgroundColor => ClassicColors.handReliquateBackgroundColor;

        public override Color GameEndedLayoutHoverColor => ClassicColors.gameEndedLayoutHoverColor;

        public override Color GameEndedLayoutClickedColor => ClassicColors.gameEndedLayoutClickedColor;

        public override Color SpectateLayoutSelectedTabColor => ClassicColors.spectateSelectedTabColor;

        public override Color WordInsertionIndicatorColor => Microsoft.Maui.Graphics.Colors.Black;

        public override Color JokerTileBackgroundColor => ClassicColors.JokerTileBackgroundColor;

        public override Color ReliquateDialogStillNumberTextColor => ClassicColors.ReliquateDialogStillNumberTextColor;
    }
}
