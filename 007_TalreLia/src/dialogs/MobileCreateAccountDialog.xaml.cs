/*
 * Shows a full-screen account-creation form that collects civility, last and first name, country,
 * email and a password entered twice. It checks these locally, then asks the user to accept that
 * full names are shown in game before it starts the server task that creates the account.
 * NewInstance builds the dialog and wires its back and create buttons. It then calls Init, which
 * sets up the text entries and both pickers, and only after that calls AdjustSize. Both the create
 * button and the last entry's return key go through TryCreateAccount. Dismiss releases focus from
 * every entry before the base dialog closes.
 */
using System;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.connection.serverbackup;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TalreLia.dialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileCreateAccountDialog : MobileFullScreenBaseAskDialog
    {

        
        public const String DIALOG_ID = "mobile_create_account_dialog";

        /// <summary>
        /// This order is the picker's item order. EMPTY comes first, so index 0 is the unset choice
        /// that TryCreateAccount rejects.
        /// </summary>
        private static readonly List<Civility> CivilityItems = new List<Civility>
        {
            Civility.EMPTY,
            Civility.M,
            Civility.MME,
            Civility.OTHER
        };
        
        /// <summary>
        /// Enum.GetValues returns the members sorted by their underlying value. List position
        /// therefore equals the value when the values run 0, 1, 2 without gaps, and
        /// InitCountryPicker selects an item by casting the value to an index.
        /// </summary>
        private static readonly List<Country> CountryItems = Enum.GetValues(typeof(Country)).Cast<Country>().ToList();

        public MobileCreateAccountDialog() : base("Connexion", GetMessage, DIALOG_ID, false, false, false)
        {
            InitializeComponent();
        }

        private static String GetMessage => "Créez votre compte pour jouer contre d\'autres joueurs en ligne, dans des parties en direct ou en différé.";

        /// <summary>
        /// On the back button, cancelAction runs before the dialog closes. When it is null, the
        /// button only closes the dialog.
        /// </summary>
        public static MobileCreateAccountDialog NewInstance(Action cancelAction = null)
        {
            MobileCreateAccountDialog dialog = new MobileCreateAccountDialog();
            dialog.SetButton(ButtonType.NEGATIVE, "Retour", () =>
            {
                cancelAction?.Invoke();
                dialog.Dismiss();
            }, false);
            dialog.SetButton(ButtonType.POSITIVE, "Créer le compte", dialog.TryCreateAccount, false);

            // Init runs before AdjustSize so that the entries and pickers already have their sizes
            // and items when the dialog measures itself.
            dialog.Init();
            dialog.AdjustSize();
            return dialog;
        }

        private void InitCivilityPicker()
        {
            CivilityPickerVar.HeightRequest = 35;
            CivilityPickerVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            
            foreach (Civility item in CivilityItems)
            {
                String text = CivilityHelper.GetStrFromCivility(item);
                CivilityPickerVar.Items.Add(text);
            }
            // Preselects the EMPTY entry, so the user has to choose a civility before the account
            // can be created.
            CivilityPickerVar.SelectedIndex = 0;
        }

        private Civility GetPickerCivilityValue()
        {
            // Maps the displayed text back to a Civility, so GetCivilityFromStr must accept
            // exactly the strings GetStrFromCivility produced.
            String str = CivilityPickerVar.SelectedItem.ToString();
            return CivilityHelper.GetCivilityFromStr(str);
        }

        private void InitCountryPicker()
        {
            CountryPickerVar.HeightRequest = 35;
            CountryPickerVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            
            foreach (Country item in CountryItems)
            {
                String text = CountryHelper.GetStrFromCountry(item);
                CountryPickerVar.Items.Add(text);
            }
            RegionInfo region = RegionInfo.CurrentRegion;
            // The current region is mapped to a Country and its integer value becomes the index.
            // For example, a Country with value 3 selects the fourth item.
            CountryPickerVar.SelectedIndex = (int) CountryHelper.GetCountryFromRegion(region);
        }

        private Country GetPickerCountryValue()
        {
            String str = CountryPickerVar.SelectedItem.ToString();
            return CountryHelper.GetCountryFromStr(str);
        }

        private void InitEntries()
        {
            LastNameEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            FirstNameEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            EmailEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            PasswordEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            ConfirmPasswordEntryVar.FontSize = PlatformTool.IsMobile ? 15 : 19;
            
            // On mobile only, entries get a fixed height and the return keys form a chain. Each
            // return key moves focus to the next entry, and the last one submits the form.
            if (PlatformTool.IsMobile)
            {
                LastNameEntryVar.HeightRequest = 35;
                FirstNameEntryVar.HeightRequest = 35;
                EmailEntryVar.HeightRequest = 35;
                PasswordEntryVar.HeightRequest = 35;
                ConfirmPasswordEntryVar.HeightRequest = 35;

                ConfirmPasswordEntryVar.ReturnType = ReturnType.Done;

                // iOS hooks the Completed event, while Android sets the entries'
                // ReturnButtonAction.
                if (PlatformTool.IsIos)
                {
                    LastNameEntryVar.Completed += (sender, args) => FirstNameEntryVar.Focus();
                    FirstNameEntryVar.Completed += (sender, args) => EmailEntryVar.Focus();
                    EmailEntryVar.Completed += (sender, args) => PasswordEntryVar.Focus();
                    PasswordEntryVar.Completed += (sender, args) => ConfirmPasswordEntryVar.Focus();
                    ConfirmPasswordEntryVar.Completed += (sender, args) =>
                    {
                        // Focus is released before submitting, ahead of any toast or follow-up
                        // dialog that TryCreateAccount shows.
                        ConfirmPasswordEntryVar.Unfocus();
                        TryCreateAccount();
                    };
                }
                else if (PlatformTool.IsAndroid)
                {
                    LastNameEntryVar.ReturnButtonAction = () => FirstNameEntryVar.Focus();
                    FirstNameEntryVar.ReturnButtonAction = () => EmailEntryVar.Focus();
                    EmailEntryVar.ReturnButtonAction = () => PasswordEntryVar.Focus();
                    PasswordEntryVar.ReturnButtonAction = () => ConfirmPasswordEntryVar.Focus();
                    ConfirmPasswordEntryVar.ReturnButtonAction = () =>
                    {
                        ConfirmPasswordEntryVar.Unfocus();
                        TryCreateAccount();
                    };
                }
            }
        }
        
        /// <summary>
        /// The base setup runs first, then the entries and the two pickers are configured.
        /// </summary>
        protected override void Init(TalreLia.pages.BasePage basePage = null)
        {
            base.Init(basePage);
            
            InitEntries();
            InitCivilityPicker();
            InitCountryPicker();
        }

        /// <summary>
        /// The fields are read once, then checked in a fixed order. The first failing check shows
        /// its toast and returns, so each attempt shows at most one message. For example, an empty
        /// last name together with a bad password only reports the name.
        /// </summary>
        private void TryCreateAccount()
        {
            Civility civility = GetPickerCivilityValue();
            String lastName = LastNameEntryVar.Text;
            String firstName = FirstNameEntryVar.Text;
            Country country = GetPickerCountryValue();
            String email = EmailEntryVar.Text;
            String password = PasswordEntryVar.Text;
            String confirmPassword = ConfirmPasswordEntryVar.Text;

            if (civility == Civility.EMPTY)
            {
                ShowToast("La civilité doit être spécifiée");
                return;
            }
            if (country == Country.EMPTY)
            {
                ShowToast("Le pays doit être spécifié");
                return;
            }
            if (String.IsNullOrWhiteSpace(lastName))
            {
                ShowToast("Le nom doit être spécifié");
                return;
            }
            if (String.IsNullOrWhiteSpace(firstName))
            {
                ShowToast("Le prénom doit être spécifié");
                return;
            }
            if (String.IsNullOrWhiteSpace(email))
            {
                ShowToast("L\'email doit être spécifié");
                return;
            }
            if (String.IsNullOrWhiteSpace(password))
            {
                ShowToast("Le mot de passe doit être spécifié");
                return;
            }
            if (String.IsNullOrWhiteSpace(confirmPassword))
            {
                ShowToast("Vous devez confirmer votre mot de passe.");
                return;
            }
            // Equals here is an ordinal, case-sensitive comparison, so "Secret" and "secret" are
            // rejected as different.
            if (!password.Equals(confirmPassword))
            {
                ShowToast("Les deux mots de passe ne correspondent pas.");
                return;
            }

            // Passing the checks does not create the account yet. The server task runs only from
            // this notice's Continuer button.
            BaseAskDialog dialog = SimpleAskDialog.NewInstanceCrossToQuit(BasePage, "Affichage du nom",
                "Dans le but de réduire les litiges et les incivilités lors des parties, le nom complet des joueurs sera affiché en jeu.",
                "complete_name_displayed_dialog", true);
            dialog.SetButton(ButtonType.POSITIVE, "Continuer", () =>
            {
                // The lambda captures the values checked above. Edits made to the form while the
                // notice is open are not sent.
                AccountServerTask.RunCreateAccountTask(civility, lastName, firstName, country, email, password);
            }, false);
            BasePage.ShowDialog(dialog);
        }

        /// <summary>
        /// Every entry drops focus before the base class closes the dialog.
        /// </summary>
        public override void Dismiss(BasePage page = null)
        {
            LastNameEntryVar.Unfocus();
            FirstNameEntryVar.Unfocus();
            EmailEntryVar.Unfocus();
            PasswordEntryVar.Unfocus();
            ConfirmPasswordEntryVar.Unfocus();
            
            base.Dismiss(page);
        }

        /// <summary>
        /// These overrides give the base dialog the elements declared in the XAML. The base uses
        /// them for the layout, title, buttons, message and scrolling.
        /// </summary>
        protected override Grid MainDialogLayout => MainDialogLayoutVar;
        protected override Label DialogTitleLabel => DialogTitleLabelVar;
        protected override Grid ButtonsGrid => ButtonsGridVar;
        protected override CustomSpannableLabel MessageLabel => MessageLabelVar;
        protected override ScrollView MainScrollView => MainScrollViewVar;
    }
}
