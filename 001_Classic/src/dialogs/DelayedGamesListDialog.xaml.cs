/*
 * Shows a list of in-progress delayed games. The constructor builds the XAML view and gives its
 * empty-state label and list layout to a DelayedGamesListManager that excludes ended games. It
 * then fills the list once, and Update refreshes it from the current client's match id.
 */
using TalreLia.connection;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Classic.uiutils.delayedgames;
using Classic.connection;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelayedGamesListDialog : BaseDialogWithTitle
    {
        /// <summary>
        /// Hides the inherited DIALOG_ID so this dialog passes its own identifier to the base
        /// constructor.
        /// </summary>
        public new const string DIALOG_ID = "dg_list_dialog";

        private DelayedGamesListManager DelayedGamesListManager { get; }

        public DelayedGamesListDialog() : base("Parties en différé en cours", DIALOG_ID, true, BaseDialog.LeftOrRight.RIGHT, true)
        {
            InitializeComponent();

            // The named XAML elements are only assigned by InitializeComponent, so the manager
            // must be created after it.
            DelayedGamesListManager = new DelayedGamesListManager(null, NoDelayedGamesLabelVar, DelayedGamesLayoutVar, endedGames: false);
            Update();
        }

        protected override TalreLia.dialogs.DialogManager.DialogWidth DialogWidth
        {
            get
            {
                return TalreLia.dialogs.DialogManager.DialogWidth.NORMAL;
            }
        }


        /// <summary>
        /// Use this rather than the bare constructor, which does not call Init or AdjustSize.
        /// </summary>
        public static DelayedGamesListDialog NewInstance()
        {
            DelayedGamesListDialog dialog = new DelayedGamesListDialog();

            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        public void Update()
        {
            // With no current client, nothing is refreshed. Otherwise the client must be a
            // ClassicClient, or the cast throws.
            if (BasePage.CurrentClient != null)
                DelayedGamesListManager.Update(((ClassicClient) BasePage.CurrentClient).MatchId);
        }

        /// <summary>
        /// These overrides point the base dialog at this view's named XAML elements.
        /// </summary>
        protected override Grid MainDialogLayout => DelayedGamesListDialogMainLayoutVar;
        protected override Label DialogTitleLabel => DelayedGamesListDialogTitleLabelVar;
        protected override StackLayout CrossToQuitStackLayout => DelayedGamesListDialogTitleLayoutVar;
    }
}
