using System.Linq;
using System.Collections.Generic;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using TalreLia.board;
using Classic.pages;
using System;
using TalreLia.dialogs;
using Classic.uiutils.tilelayout;
using TalreLia.utils;
using TalreLia.tools;

namespace Classic.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchHandLettersDialog : BaseAskDialog, IRowOrKeyboardDialog
    {

        public const string DIALOG_ID = "switch_hand_letters_dialog";

        #region PAGE

        /// <summary>
        /// The cast throws unless the current page is a ClassicPage.
        /// </summary>
        private static ClassicPage ClassicPage => (ClassicPage)BasePage;

        #endregion PAGE


        #region FIELDS

        private List<int> LettersIndicesToSwitch { get; } = new List<int>();

        internal static Thickness handLettersRowMargin = new Thickness(0, 10);
        internal const double HAND_LETTERS_LABEL_HEIGHT = 30;

        #endregion FIELDS


        #region NEW INSTANCE

        protected SwitchHandLettersDialog(HandLetters handLetters) : base("Échanger des lettres", "Cliquez sur les lettres à échanger", DIALOG_ID, true)
        {

            InitializeComponent();
            HandLetters = new HandLetters(handLetters);
        }

        public double TileSide => RowTileSide;

        public static SwitchHandLettersDialog NewInstance(HandLetters handLetters)
        {
            SwitchHandLettersDialog dialog = new SwitchHandLettersDialog(handLetters);
            // Init builds the tiles before AdjustSize runs and before the buttons are set.
            dialog.Init();
            dialog.AdjustSize();
            dialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler", () => dialog.Dismiss(">CancelButton"));
            dialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Échanger", dialog.AskValidateLettersToSwitch);
            return dialog;
        }
        #endregion NEW INSTANCE


        #region FIELDS (GET/SET)

        private HandLetters HandLetters { get; }

        private int RowTilesNumber => HandLetters.MaxLettersNumber;

        /// <summary>
        /// One tile's share of the variable height. For example, 7 tiles give 1/7, about 0.143.
        /// </summary>
        private double VariableItemsHeightRatio => 1d / RowTilesNumber;

        /// <summary>
        /// This is recomputed on every read, so it follows the current dialog size.
        /// </summary>
        public int RowTileSide => GetLettersRowTileSide(KeyboardDialog.ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight));

        /// <summary>
        /// The fixed part is the label (30), the row margin (10 + 10 = 20), a fixed 40 and the
        /// vertical margin of the buttons grid.
        /// </summary>
        private static double AdditionalItemsFixedHeight => HAND_LETTERS_LABEL_HEIGHT + handLettersRowMargin.VerticalThickness + 40d + buttonsGridMargin.VerticalThickness;
        #endregion FIELDS


        #region INIT

        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init();
            UpdateLayout(true);
        }

        #endregion INIT

        #region UPDATE LAYOUT

        private void UpdateLayout(bool isFirstTime)
        {
            UpdateRowLayout(isFirstTime);
        }

        public override void OnConfigurationChanged()
        {
            base.OnConfigurationChanged();
            UpdateRowLayout(false);
        }

        #endregion UPDATE LAYOUT


        #region UPDATE ROW

        private void UpdateRowLayout(bool isFirstTime)
        {
            double availableWidth = KeyboardDialog.ComputeVariableItemWidth(VariableItemsHeightRatio, AdditionalItemsFixedHeight);
            RowTilesLayout.WidthRequest = availableWidth;
            InitRowLetters(isFirstTime, availableWidth);
        }

        /// <summary>
        /// The tile side is an even share of the width, rounded. For example, 350 / 7 = 50.
        /// </summary>
        private int GetLettersRowTileSide(double availableWidth) => (int)Math.Round(availableWidth / RowTilesNumber);

        private void InitRowLetters(bool isFirstTime, double availableWidth)
        {
            int rowTileSide = GetLettersRowTileSide(availableWidth);
            for (int rowTileIndex = 0; rowTileIndex < RowTilesNumber; rowTileIndex++)
            {
                IHandTileLayout handTileLayout;
                if (isFirstTime)
                {
                    // Tiles and their Clicked handlers are created only on the first pass. Another
                    // pass with true would add duplicate tiles.
                    handTileLayout = InstantiateHandTile(rowTileIndex);
                    RowTilesLayout.Children.Add((View)handTileLayout);
                }
                else
                {
                    // Later passes reuse the tiles by position, so Children must still hold
                    // exactly RowTilesNumber tiles in their original order.
                    handTileLayout = (IHandTileLayout)RowTilesLayout.Children[rowTileIndex];

                }
                ((View)handTileLayout).WidthRequest = rowTileSide;
                ((View)handTileLayout).HeightRequest = rowTileSide;
                InitRowTile(handTileLayout);
            }
        }

        private IHandTileLayout InstantiateHandTile(int rowTileIndex)
        {
            ISwitchHandLettersDialogHandTileLayout handTileLayout = new SwitchHandLettersDialogHandTileLayout(this);
            UpdateHandTile(handTileLayout, rowTileIndex);
            // rowTileIndex is a parameter of this method, so each tile's handler keeps its own
            // index rather than sharing a loop variable.
            handTileLayout.Clicked += (sender, e) => SwitchLetter(rowTileIndex);
            return handTileLayout;
        }

        private void SwitchLetter(int rowTileIndex)
        {
            // Toggling keeps each index in the list at most once, so Remove clears the whole
            // selection of that tile.
            if (IsTileSelected(rowTileIndex))
            {
                LettersIndicesToSwitch.Remove(rowTileIndex);
            }
            else
            {
                LettersIndicesToSwitch.Add(rowTileIndex);
            }
            // Every tile is redrawn, not just the tapped one.
            UpdateHandTiles();
        }

        private void UpdateHandTiles()
        {
            for (int rowTileIndex = 0; rowTileIndex < RowTilesNumber; rowTileIndex++)
            {
                ISwitchHandLettersDialogHandTileLayout handTileLayout = (ISwitchHandLettersDialogHandTileLayout)RowTilesLayout.Children[rowTileIndex];
                UpdateHandTile(handTileLayout, rowTileIndex);
            }
        }

        private void UpdateHandTile(ISwitchHandLettersDialogHandTileLayout handTileLayout, int rowTileIndex)
        {
            char? letter = HandLetters.GetLetterAt(rowTileIndex);
            if (letter == null)
            {
                handTileLayout.SetIsEmpty();
            }
            else if (IsTileSelected(rowTileIndex))
            {
                handTileLayout.SetIsSelected(letter.Value);
            }
            else
            {
                handTileLayout.SetIsUnselected(letter.Value);
            }
        }

        private bool IsTileSelected(int rowTileIndex) => LettersIndicesToSwitch.Contains(rowTileIndex);

        private static void InitRowTile(IBaseTileLayout tileLayout)
        {
            tileLayout.UpdateTileLayout();
        }

        private void AskValidateLettersToSwitch()
        {
            if (LettersIndicesToSwitch.Any())
            {
                // Empty slots can also be toggled into the selection, so null letters are dropped
                // here. ToList takes a snapshot in selection order, not hand order, so later
                // toggles do not change what the confirmation sends.
                IEnumerable<char> lettersToSwitch = LettersIndicesToSwitch.Where(index => HandLetters.GetLetterAt(index) != null).Select(index => HandLetters.GetLetterAt(index).Value).ToList();
                // Spaces in the selected letters are shown as '?' in the prompt.
                BaseAskDialog askSwitchLettersDialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous échanger les lettres //" + string.Join("", lettersToSwitch).Replace(' ', '?') + "// ?", "ask_switch_letters_dialog");
                askSwitchLettersDialog.SetButton(BaseAskDialog.ButtonType.NEGATIVE, "Annuler");
                askSwitchLettersDialog.SetButton(BaseAskDialog.ButtonType.POSITIVE, "Échanger", () => ValidateLettersToSwitch(lettersToSwitch));
                BasePage.ShowDialog(askSwitchLettersDialog);
            }
            else
            {
                // Nothing is selected, so the player is told to select letters first and no round
                // is skipped.
                BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Vous devez sélectionner des lettres de votre main pour les échanger.", "letters_must_be_selected_to_switch_dialog"));
            }
        }

        private void ValidateLettersToSwitch(IEnumerable<char> lettersToSwitch)
        {
            // The round is skipped with the confirmed letters before this dialog is dismissed.
            ClassicPage.SkipRound(lettersToSwitch);

            Dismiss(">TrySwitchLetters");
        }

        #endregion UPDATE ROW


        #region GET CHILDREN

        protected override Grid MainDialogLayout => SwitchHandLettersDialogMainLayoutVar;

        protected override Label DialogTitleLabel => SwitchHandLettersDialogTitleLabelVar;

        protected override CustomSpannableLabel MessageLabel => SwitchHandLettersDialogMessageLabelVar;

        private CustomStackLayout RowTilesLayout => SwitchHandLettersDialogHandLettersRowLayoutVar;

        protected override Grid ButtonsGrid => SwitchHandLettersDialogButtonsGridVar;

        #endregion GET CHILDREN
    }
}
