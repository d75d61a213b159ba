/*
 * Shows a modal listing the player's saved matches, with one reconnect button per match, or a
 * single placeholder label when there are none. NewInstance builds the dialog, runs Init to fill
 * the games layout, then calls AdjustSize on the filled dialog. Buttons for canceled matches are
 * created disabled. A click first asks the current menu page whether maintenance blocks the
 * action, and only then asks that page to retrieve the match by its id.
 */
using System.Collections.Generic;
using System.Linq;
using Classic.connection.serverbackup;
using Classic.pages;
using Classic.uiutils;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace Classic.dialogs {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetrievedMatchsListDialog : TalreLia.dialogs.BaseDialogWithTitle {

        public const string DIALOG_ID = "retrieved_matchs_list_dialog";

        /// <summary>
        /// The cast runs on every access, so it throws an InvalidCastException if the current page
        /// is not a ClassicMenuPage when a button is clicked.
        /// </summary>
        private static ClassicMenuPage ClassicMenuPage => (ClassicMenuPage) PlatformDependant.CurrentPage;

        public RetrievedMatchsListDialog(
            List<IRetrievedBaseClassicMatchInfo> matchsList) : base("Vos matchs enregistrés", DIALOG_ID, true) {

            InitializeComponent();
            MatchsList = matchsList;
            SetCancelable(false);
        }

        private List<IRetrievedBaseClassicMatchInfo> MatchsList { get; }

        protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.SMALL;

        protected override Grid MainDialogLayout => RetrievedMatchsListDialogMainLayoutVar;

        protected override Label DialogTitleLabel => RetrievedMatchsListDialogTitleLabelVar;

        protected override StackLayout CrossToQuitStackLayout => RetrievedMatchsListDialogTitleLayoutVar;

        public static RetrievedMatchsListDialog NewInstance(
            List<IRetrievedBaseClassicMatchInfo> matchsList) {

            RetrievedMatchsListDialog dialog = new RetrievedMatchsListDialog(matchsList);

            // Init adds the rows before AdjustSize runs, so the size adjustment sees the final
            // content.
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        protected override void Init(BasePage basePage = null) {

            base.Init();

            // An empty list adds one placeholder label instead of buttons; a null list would throw
            // here.
            if (MatchsList.Any()) {

                foreach (IRetrievedBaseClassicMatchInfo match in MatchsList) {
                    
                    // Only a match whose state is CANCELED gets a disabled button; every other
                    // state is clickable.
                    GamesLayoutVar.Children.Add(CreateReconnectButton(match, match.MatchId, match.State != MatchState.CANCELED));
                }
            }
            else {

                CustomRegularLabel label = new CustomRegularLabel {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "Aucun match enregistré",
                    Margin = new Thickness(40, 0, 0, 20),
                    FontSize = BasePage.ScreenTool.IsTinyScreen() ? 18 : 20,
                    TextColor = Colors.defaultTextColor
                };

                GamesLayoutVar.Children.Add(label);
            }
        }

        private static View CreateReconnectButton(IRetrievedBaseClassicMatchInfo match, int matchId, bool enabled) {

            ReconnectToGameButton button = new ReconnectToGameButton(match, enabled);

            // The lambda captures this match's id and object, so each button retrieves its own
            // match, and IsRanked is read at click time.
            button.Clicked += (sender, args) => ReconnectButton_OnClicked(matchId, match.IsRanked);

            return button;
        }

        private static void ReconnectButton_OnClicked(int matchId, bool isRanked) {

            // Si pas de maintenance
            if (ClassicMenuPage.TryDisplayMaintenanceMessage(isRanked, BasePage.GlobalMatchAction.STOP_RECEIVING, false)) {

                // On récupère la partie en cours
                ClassicMenuPage.RetrieveMatch(matchId);
            }
        }
    }
}
