/*
 * Shows a dialog that lets the player pick a local bot, listing one button per level from the
 * strongest down to level 1. During free games the two strongest levels stay disabled. Clicking a
 * button passes the level to the menu page's ChooseBot and then closes the dialog. Any other way
 * of closing it disconnects from the local server, and a flag set on the button path is what tells
 * the two cases apart.
 */
using Classic.pages;
using Classic.uiutils;
using TalreLia.connection.clientserver;
using TalreLia.dialogs;
using TalreLia.pages;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseBotDialog : BaseDialogWithTitle
    {
        protected override Grid MainDialogLayout => ChooseBotDialogMainLayoutVar;
        protected override Label DialogTitleLabel => ChooseBotDialogTitleLabelVar;
        protected override StackLayout CrossToQuitStackLayout => TitleLayoutVar;
        private StackLayout BotButtonsLayout => ChooseBotDialogBotsLayoutVar;

        /// <summary>
        /// Static, so each new dialog overwrites the page held by earlier ones; it is the fallback
        /// when BasePage is not a ClassicMenuPage.
        /// </summary>
        private static ClassicMenuPage ClassicMenuPage { get; set; }
        private bool PreventDestroyServer { get; set; }

        public ChooseBotDialog(ClassicMenuPage classicMenuPage) : base("Choix du robot", "choose_bot_dialog_id", true, LeftOrRight.RIGHT, true)
        {
            InitializeComponent();
            ClassicMenuPage = classicMenuPage;
        }

        public static ChooseBotDialog NewInstance(ClassicMenuPage classicMenuPage)
        {
            // Init fills the label and the buttons before AdjustSize runs, so the sizing sees the
            // final content.
            ChooseBotDialog chooseBotDialog = new ChooseBotDialog(classicMenuPage);
            chooseBotDialog.Init();
            chooseBotDialog.AdjustSize();
            return chooseBotDialog;
        }

        protected override void Init(BasePage basePage = null)
        {
            base.Init();
            InitText();
            UpdateLayout();
        }

        private void InitText()
        {
            MessageLabelVar.FontSize = GetMessageFontSize();
            string messageText = "Choisissez le robot contre lequel vous voulez jouer.";
            if (BasePage.Connector.IsPlayingFreeGames)
            {
                messageText += "\n\nVous aurez accès aux deux robots les plus forts en débloquant ClassiJeu.";
            }
            MessageLabelVar.Text = messageText;
        }

        private void UpdateLayout()
        {
            for (int botLevel = BasePage.Connector.MaxLocalBotLevel; botLevel >= 1; botLevel--)
            {
                // For example, with MaxLocalBotLevel 6 in free games, levels 1 to 4 are enabled
                // and levels 5 and 6 are disabled.
                bool isButtonEnabled = !BasePage.Connector.IsPlayingFreeGames || botLevel <= BasePage.Connector.MaxLocalBotLevel - 2;
                LocalBotButton botButton = CreateBotButton(botLevel, isButtonEnabled);
                BotButtonsLayout.Children.Add(botButton);
            }
        }

        private LocalBotButton CreateBotButton(int botLevel, bool isButtonEnabled)
        {
            string botName = "//" + OnlineBotHelper.GetBotName(true, botLevel) + " (série " + OnlineBotHelper.GetLocalBotSeries(botLevel) + ")//";
            string buttonText = ClassicMenuPage.GetLocalBotButtonText(botLevel);
            var localBotButton = new LocalBotButton(botName, buttonText, isButtonEnabled);
            localBotButton.Clicked += (sender, args) => ChooseBotButton_OnClicked(botLevel);
            bool isRank = !string.IsNullOrWhiteSpace(buttonText);
            // The height is 60 when the button has rank text and 40 when it does not.
            localBotButton.HeightRequest = 40 * (isRank ? 1.5f : 1f);
            localBotButton.Margin = new Thickness(0, 5);
            return localBotButton;
        }

        private void ChooseBotButton_OnClicked(int botLevel)
        {
            // Uses the static page passed to the constructor when BasePage is of another type, and
            // logs that mismatch below.
            ClassicMenuPage classicMenuPage = BasePage as ClassicMenuPage ?? ClassicMenuPage;

            if (!(BasePage is ClassicMenuPage))
            {
                Logger.Log("ChooseBotButton_OnClicked error: BasePage is " + BasePage.GetType());
            }
            classicMenuPage.ChooseBot(botLevel);

            // This must be set before Dismiss, otherwise the override would disconnect from the
            // local server the chosen bot needs.
            PreventDestroyServer = true;
            Dismiss(">ChooseBot");
        }

        /// <summary>
        /// Every close path goes through here, so the server is torn down unless a bot was chosen.
        /// </summary>
        public override void Dismiss(BasePage page = null)
        {
            if (!PreventDestroyServer)
            {
                BasePage.Connector.DisconnectFromLocalServer();
            }
            base.Dismiss(page);
        }
    }
}
