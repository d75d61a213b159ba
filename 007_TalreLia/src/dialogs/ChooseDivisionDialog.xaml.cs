/*
 * Shows a non-cancelable dialog listing the divisions a player may enter, based on the player's
 * main ranking. NewInstance constructs it, which builds the XAML elements, then calls Init, which
 * fills the list, and then sizes it. When the player selects one row, the dialog dismisses itself
 * and passes that division number to the current page, read as a ToppingTournamentMenuPage.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.Generic;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;

namespace TalreLia.dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChooseDivisionDialog : BaseDialogWithTitle
    {
        protected ChooseDivisionDialog(int playerMainRanking)
            : base("Choisissez votre division", "choose_division_dialog", false, LeftOrRight.DEFAULT, true)
        {
            PlayerMainRanking = playerMainRanking;
            InitializeComponent();
            SetCancelable(false);
        }

        /// <summary>
        /// The cast throws if the current BasePage is any other page type when a division is
        /// picked.
        /// </summary>
        private static ToppingTournamentMenuPage ToppingTournamentMenuPage =>
            (ToppingTournamentMenuPage)BasePage;

        int PlayerMainRanking { get; }

        // ---------------- NewInstance ----------------

        public static ChooseDivisionDialog NewInstance(int playerMainRanking)
        {
            ChooseDivisionDialog newDialog = new ChooseDivisionDialog(playerMainRanking);
            // Init runs after the constructor's InitializeComponent, so DivisionsListViewVar
            // already exists when the list is filled.
            newDialog.Init();
            newDialog.AdjustSize();
            return newDialog;
        }

        // ---------------- Init ----------------

        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init(basePage);
            InitLayout();
        }

        private void InitLayout()
        {
            InitDivisionsListView();
        }

        private void InitDivisionsListView()
        {
            // Division 1 is always offered, and each threshold passed adds the next division and
            // makes it the default. For ranking 4, the checks >1 and >3 pass and >4 fails, giving
            // {1,2,3} with default 3. Ranking 3 gives {1,2}.
            List<int> divisions = new List<int>() { 1 };
            int defaultDivisionNumber = 1;

            if (PlayerMainRanking > 1)
            {
                divisions.Add(2);
                defaultDivisionNumber = 2;
            }
            if (PlayerMainRanking > 3)
            {
                divisions.Add(3);
                defaultDivisionNumber = 3;
            }
            if (PlayerMainRanking > 4)
            {
                divisions.Add(4);
                defaultDivisionNumber = 4;
            }

            DivisionsListViewVar.SelectionChanged += DivisionsListView_OnItemTapped;
            DivisionsListViewVar.ItemTemplate = new DataTemplate(DivisionsListViewCell.GetDivisionsListViewCell);
            DivisionsListViewVar.ItemsSource = DivisionsListSource.NewInstance(divisions, defaultDivisionNumber);
            int divisionEntrySeparatorHeight = BasePage.PlatformDependant.ListViewSeparatorHeight;
            // Each row takes 30 plus the platform separator height. With 3 divisions and a 1-unit
            // separator, the height is 3*31+4 = 97.
            DivisionsListViewVar.HeightRequest = divisions.Count * (
                    30 + divisionEntrySeparatorHeight
                   )
                   + 4; // 2 separators + 2 lines
        }

        private void DivisionsListView_OnItemTapped(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection also raises this event, with zero items, and is ignored here.
            if (e.CurrentSelection.Count == 1)
            {
                DivisionsListViewItemViewModel viewModel = e.CurrentSelection[0] as DivisionsListViewItemViewModel;
                AssertTool.AssertNotNull(viewModel);
                Dismiss(">DivisionsListView_OnItemTapped");
                ToppingTournamentMenuPage.DivisionChosen(viewModel.DivisionNumber);
            }
        }

        // ---------------- Accessors ----------------

        protected override Grid MainDialogLayout => ChooseDivisionDialogMainLayoutVar;
        protected override Label DialogTitleLabel => ChooseDivisionDialogTitleLabelVar;

	}
}
