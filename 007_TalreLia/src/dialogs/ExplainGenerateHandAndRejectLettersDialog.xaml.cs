/*
 * Builds a French explanation dialog about drawing letters. The constructor gives BaseAskDialog
 * the title, the main text and a dialog key. Init adds a second message about the reject-letters
 * button, styled like the main message. The overridden properties point the base class at this
 * dialog's XAML elements.
 */
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using EventHandler = System.EventHandler;
using Image = Microsoft.Maui.Controls.Image;
using Label = Microsoft.Maui.Controls.Label;
using Grid = Microsoft.Maui.Controls.Grid;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExplainGenerateHandAndRejectLettersDialog : BaseAskDialog
    {
        /// <summary>
        /// This is a static property so the text is available inside the constructor's base
        /// initializer. The //...// markers stay in the string as it is passed to the base.
        /// </summary>
        private static string MainText => "Même lorsque vous sélectionnez vous-même les lettres dans une partie, vous pouvez appuyer sur le bouton avec ce symbole pour //compléter automatiquement la main//.";

        public ExplainGenerateHandAndRejectLettersDialog(ExplanationDialogType explanationDialogType) : base("Tirage des lettres", MainText, "explain_generate_hand_and_reject_letters_dialog", true, true, false, explanationDialogType)
        {
            InitializeComponent();
        }

        /// <summary>
        /// This hides the base NewInstance and always uses SET_TRAINING_HAND_DIALOG. Init runs
        /// before AdjustSize, so sizing works on the reject label text and margin that Init has
        /// already set.
        /// </summary>
        public static new ExplainGenerateHandAndRejectLettersDialog NewInstance()
        {
            var view = new ExplainGenerateHandAndRejectLettersDialog(ExplanationDialogType.SET_TRAINING_HAND_DIALOG);
            view.Init();
            view.AdjustSize();
            return view;
        }

        protected override void Init(BasePage basePage = null)
        {
            base.Init(basePage);
            // base.Init runs first. The reject label then reuses GetMessageFontSize and
            // MessageLabelMargin so that it matches the main message, and FontSize is set on the
            // label as well as on the formatted text.
            RejectHandLabelVar.FormattedText = TextTool.MakeBold("Appuyez sur le bouton avec ce symbole pour //rejeter les lettres//.", GetMessageFontSize());
            RejectHandLabelVar.FontSize = GetMessageFontSize();
            RejectHandLabelVar.Margin = MessageLabelMargin;
        }

        /// <summary>
        /// These overrides give the base dialog this page's XAML-named layout grid, scroll view,
        /// title label, message label and buttons grid.
        /// </summary>
        protected override Grid MainDialogLayout => ExplainGenerateHandAndRejectLettersDialogMainLayoutVar;
        protected override ScrollView DialogMainScrollView => ExplainGenerateHandAndRejectLettersDialogMainScrollViewVar;
        protected override Label DialogTitleLabel => ExplainGenerateHandAndRejectLettersDialogTitleLabelVar;
        protected override CustomSpannableLabel MessageLabel => ExplainGenerateHandAndRejectLettersDialogMessageLabelVar;
        protected override Grid ButtonsGrid => ExplainGenerateHandAndRejectLettersDialogButtonsGridVar;
    }
}
