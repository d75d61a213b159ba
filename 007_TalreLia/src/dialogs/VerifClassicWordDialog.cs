/*
 * A dialog where a player types a contested word and checks it against the word list. Typed text
 * is uppercased and reduced to A–Z and '?' on every change, and each change resets the enter-key
 * counter, the background and the prompt. After a change, the first enter press only shows an
 * instruction. The second and later presses look up the word, then colour the layout green or red
 * and state the outcome.
 */
using System;
using System.Linq;
using TalreLia.dawg;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerifClassicWordDialog : EditTextDialog
    {
        
        public static double SearchLayoutHeightRequest => PlatformTool.IsMobile ? 40 : 45;

        public VerifClassicWordDialog(LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT) : base("Vérifier un mot", "", "verif_classic_word_dialog", true, displayToTheLeftOrRight)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the dialog, then runs Init to hook the text handler and reset state, and
        /// AdjustSize after that; the constructor alone does neither.
        /// </summary>
        public static VerifClassicWordDialog NewInstance(LeftOrRight displayToTheLeftOrRight = LeftOrRight.DEFAULT)
        {
            VerifClassicWordDialog dialog = new VerifClassicWordDialog(displayToTheLeftOrRight);
            dialog.Init();
            dialog.AdjustSize();

            return dialog;
        }

        private static Color CustomBackgroundColor => Color.FromArgb("FFFCBC");

        private void UpdateBackgroundColor(Color color) => MainDialogLayout.BackgroundColor = color;
        
        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init(basePage);

            BackgroundColor = utils.Colors.opacityVeryDarkFilterColor;

            Reset();
            MainEditText.FontSize = 30;
            MainEditText.TextChanged += MainEditTextOnTextChanged;
            // The keyboard only suggests capitals; the text handler still uppercases pasted or
            // otherwise entered text.
            MainEditText.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
        }

        /// <summary>
        /// Counts enter presses since the last text change or Init, because Reset sets it back to
        /// 0.
        /// </summary>
        private int EnterKeyPressedNumber {get;set;} = 0;
        
        public override void EnterKeyPressed()
        {
            base.EnterKeyPressed();

            EnterKeyPressedNumber ++;
            // Press 1 shows the instruction; presses 2, 3 and so on all re-run the lookup on the
            // current text.
            switch (EnterKeyPressedNumber)
            {
                case 1: ValidityLabelVar.Text = "Le joueur dont le mot est contesté doit vérifier le mot saisi et appuyer sur la touche entrée";
                    break;
                
                default: UpdateInfo(MainEditText.Text);
                    break;
            }
        }
        
        private void MainEditTextOnTextChanged(object sender, TextChangedEventArgs e)
        {
            Reset();
            
            string text = e.NewTextValue;
            
            // Example: "ab1" becomes "AB1" and then "AB". Assigning it raises this handler again
            // with "AB", which now matches, so the handler stops there.
            string newString = RemoveForbiddenChars(text.ToUpper());
            
            if(!newString.Equals(text))
                MainEditText.Text = newString;
        }

        private void UpdateInfo(string word)
        {
            // Empty text is skipped, so the label and background keep what Reset set.
            if (word.Any())
            {
                bool isValidWord = WordsList.DoesWordExist(word, utils.Constants.DefaultUsedOdsVersion);
            
                UpdateBackgroundColor(GetValidInvalidWordColor(isValidWord));

                string infoText = "Le mot " + word + " est "+(isValidWord ? "VALIDE" : "INVALIDE")+"\n\n";
                infoText += isValidWord ? "Le joueur qui a contesté reçoit une pénalité de 5 points" : "Le joueur contesté reprend le mot qu'il a posé sur la grille";
                ValidityLabelVar.Text = infoText;
            }
        }

        private void Reset()
        {
            EnterKeyPressedNumber = 0;
            UpdateBackgroundColor(CustomBackgroundColor);

            // The prompt only appears once the text has at least two characters.
            ValidityLabelVar.Text = MainEditText.Text.Length > 1 ? "Le joueur qui conteste doit appuyer sur la touche entrée" : "";
        }
        
        private static Color GetValidInvalidWordColor(bool isValid)
        {
            if (isValid)
                return Color.FromArgb("2DF454");
            
            return Color.FromArgb("FF5959");
        }
        
        private static string RemoveForbiddenChars(string text)
        {
            // Walks from the end so that removing a character never shifts the ones still to be
            // checked; "A1B" keeps 'B', drops '1' and returns "AB".
            for ( int i = text.Length - 1 ; i >= 0 ; i -- )
                if (!IsCharAllowed(text[i]))
                    text = text.Remove(i, 1);

            return text;
        }
        
        private static bool IsCharAllowed(char c) => (c >= 'A' && c <= 'Z') || c == '?';

        protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;
        
        protected override Grid MainDialogLayout => VerifClassicWordDialogMainLayoutVar;
        
        protected override CustomEntry MainEditText => VerifClassicWordDialogMainEditTextVar;
        
        protected override Label DialogTitleLabel => VerifClassicWordDialogTitleLabelVar;
        
        protected override Grid CrossToQuitLayout => VerifClassicWordDialogTitleLayoutVar;
    }
}
