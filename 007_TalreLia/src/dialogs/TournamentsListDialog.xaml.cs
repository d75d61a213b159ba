/*
 * Shows a player the online tournaments they can download, with one row per entry. Each row has a
 * name label with a state suffix, an info button and a play button. A play click never opens
 * anything directly. It first calls MenuPage.RetrieveTournamentsList with this dialog and the
 * chosen entry. UpdateListAndTryOpen then swaps in a new list, rebuilds the rows and runs
 * TryOpenTournament with refreshedYet set to true. That check chain ends in a blocking message, in
 * continuing a local session, or in a fair-play reminder that retrieves the tournament. The player
 * and password kept at construction are passed along to every one of these calls.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
using System.Collections.Generic;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

public partial class TournamentsListDialog: BaseAskDialog
{
    /// <summary>
    /// The header message depends only on whether the list has at least one entry, so an empty list
    /// shows the "none available" text and no rows.
    /// </summary>
    public TournamentsListDialog(List<DownloadedTournamentInfo> tournamentsList, TournamentPlayer player, string password) : base(
        "Tournois disponibles",
        GetMessage(tournamentsList.Any()),
        "available_tournaments_dialog",
        false,
        false,
        true)
    {
        InitializeComponent();

        // The rows are not built here: Init reads these values, and NewInstance calls it only
        // after the buttons are set.
        TournamentsList = tournamentsList;
        Player = player;
        Password = password;
    }

    /// <summary>
    /// Casts the shared static BasePage, so every use requires the current page to be a
    /// TalreLiaMenuPage, or the cast throws.
    /// </summary>
    private static TalreLiaMenuPage MenuPage => (TalreLiaMenuPage)BasePage;
    /// <summary>
    /// Settable because UpdateListAndTryOpen replaces the whole list after a refresh, while Player
    /// and Password stay fixed for the dialog's lifetime.
    /// </summary>
    private List<DownloadedTournamentInfo> TournamentsList { get; set; }
    private TournamentPlayer Player { get; }
    private string Password { get; }
    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.MID_WIDE;


    /// <summary>
    /// The order matters: the buttons are registered before Init builds the content, and AdjustSize
    /// runs last so it sizes the dialog with the rows already in place.
    /// </summary>
    public static TournamentsListDialog NewInstance(BasePage basePage, List<DownloadedTournamentInfo> tournamentsList, TournamentPlayer player, string password)
    {
        TournamentsListDialog dialog = new(tournamentsList, player, password);

        // The import path skips the list entirely and hands this dialog and the player to the menu
        // page to start a session from a file.
        dialog.SetButton(ButtonType.NEGATIVE, "Importer un fichier", () => MenuPage.CreateNewTournamentSession(dialog, player));

        dialog.SetButton(ButtonType.NEUTRAL, "Inscription", ShowInscriptionDialog);

        dialog.Init();

        dialog.AdjustSize();

        return dialog;
    }

    /// <summary>
    /// Static because it only needs the shared BasePage; the positive button opens the federation
    /// profile page built from the server base URL.
    /// </summary>
    private static void ShowInscriptionDialog()
    {
        BaseAskDialog inscriptionAskDialog = SimpleAskDialog.NewInstance(BasePage,
            "Vous pouvez vous inscrire à des e‑tournois via l'espace \"Ma Fiche\" sur le site de la Fédération, " +
            "grâce à l'encart \"Inscriptions en ligne\" sur la gauche.",
            "tournament_inscription_dialog", true);

        inscriptionAskDialog.SetButton(ButtonType.NEGATIVE, "Retour");

        inscriptionAskDialog.SetButton(ButtonType.POSITIVE, "Accéder à \"Ma Fiche\"",
            () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl + "mafiche.php"));

        MenuPage.ShowDialog(inscriptionAskDialog);
    }


    /// <summary>
    /// Runs the base setup first, then fills the second message and builds the rows from the
    /// current TournamentsList.
    /// </summary>
    protected override void Init(BasePage? basePage = null)
    {
        base.Init(basePage);

        SecondMessageLabelVar.FontSize = GetMessageFontSize();

        // Text between the double-slash pairs is the part MakeBold styles, at the same font size
        // as the label.
        SecondMessageLabelVar.FormattedText = (
            "Si vous possédez //un fichier de e‑tournoi//, vous pouvez l'importer à l'aide du bouton \"Importer un fichier\".\n" +
            "Pour vous inscrire à un //prochain e-tournoi//, cliquez sur \"Inscription\".").MakeBold(GetMessageFontSize());

        UpdateTournamentsListLayout();
    }

    private void UpdateTournamentsListLayout()
    {
        // Clearing first lets UpdateListAndTryOpen rebuild from a new list without stacking
        // duplicate rows under the old ones.
        TournamentsLayoutVar.Children.Clear();

        foreach (DownloadedTournamentInfo tournamentInfo in TournamentsList)
        {
            CustomStackLayout tournamentNameInfoButtonLayout = new()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                Margin = new(10, 5, 0, 0)
            };

            // On phones three of the suffixes are empty to save width, but the in-progress suffix
            // is kept on every platform.
            string alreadyValidatedText = PlatformTool.IsPhone ? "" : "\n(résultats validés)";
            string resultsToSendText = PlatformTool.IsPhone ? "" : "\n(résultats à envoyer)";
            string playedOnAnotherDeviceText = PlatformTool.IsPhone ? "" : "\n(joué par un autre joueur)";
            string stillInProgressText = "\n(en cours)";

            // The first match wins: another player, then results validated online, then not
            // started (no suffix), then ended (results to send), else in progress. For example,
            // Started true and Ended false with neither of the other flags gives "(en cours)",
            // even on a phone.
            string tournamentStateOnLogin = tournamentInfo.PlayedByAnotherPlayer ? playedOnAnotherDeviceText
                : tournamentInfo.OnlineResultsStored ? alreadyValidatedText
                : !tournamentInfo.Started ? ""
                : tournamentInfo.Ended ? resultsToSendText
                : stillInProgressText;
            // The name is cropped by GetCroppedName(38) and wrapped in bold markers; the state
            // suffix after it stays unbolded.
            Label tournamentNameLabel = new CustomSpannableLabel()
            {
                FontSize = GetMessageFontSize(),
                FormattedText = $"//{tournamentInfo.GetCroppedName(38)}//{tournamentStateOnLogin}".MakeBold(GetMessageFontSize()),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            CustomImageGridButton tournamentInfoButton = new()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 45,
                HeightRequest = 45,
                ImagePadding = 10,
                ImageSourceName = "information_button_background",
                HoverColor = BasePage.PlatformDependant.SecondaryColorVeryTransparent,
                ClickColor = BasePage.PlatformDependant.SecondaryColorTransparent,
                Margin = new Thickness(5, 0)
            };
            // The foreach variable is fresh on each iteration, so each info button's lambda keeps
            // its own tournament rather than the last one in the list.
            tournamentInfoButton.Clicked += (sender, args) => InfoButtonOnClicked(sender, args, tournamentInfo);

            tournamentNameInfoButtonLayout.Children.Add(tournamentNameLabel);
            tournamentNameInfoButtonLayout.Children.Add(tournamentInfoButton);
            // The row order is name, info, then play; the label fills the remaining width and the
            // two buttons keep fixed widths.
            tournamentNameInfoButtonLayout.Children.Add(CreatePlayButton(tournamentInfo));

            TournamentsLayoutVar.Children.Add(tournamentNameInfoButtonLayout);
        }
    }

    /// <summary>
    /// Builds a multi-line summary and shows it in an OK dialog; nothing here changes state. The
    /// status checks run in a different order from the row label: validated results are tested
    /// before another player.
    /// </summary>
    private void InfoButtonOnClicked(object sender, EventArgs e, DownloadedTournamentInfo tournamentInfo)
    {
        bool tournamentSessionFileExistsYet = BasePage.FileTool.TournamentSessionFileExistsYet(tournamentInfo.InternalId);

        string message = $"Tournoi : //{tournamentInfo.Name}//\n";
        message += "\n";
        message += $"Nombre de partie(s) : //{tournamentInfo.GamesNumber}//\n";
        // A null date prints "non spécifiée" instead of being formatted, so missing dates never
        // reach DateToString.
        message += $"Date de début : //{(tournamentInfo.StartDate == null ? "non spécifiée" : DateTools.DateToString(tournamentInfo.StartDate.Value, "dd/MM/yyyy à HH'h'mm"))}//\n";
        message += $"Date de fin : //{(tournamentInfo.EndDate == null ? "non spécifiée" : DateTools.DateToString(tournamentInfo.EndDate.Value, "dd/MM/yyyy à HH'h'mm"))}//\n";
        message += "\n";

        if (tournamentInfo.OnlineResultsStored)
        {
            message += "//Vous avez terminé ce tournoi.//";
        }
        else if (tournamentInfo.PlayedByAnotherPlayer)
        {
            message +=
                "//Vous ne pouvez pas jouer ce tournoi sur cet appareil car un autre joueur l'a déjà téléchargé ici.//";
        }
        else if (!tournamentInfo.Started)
        {
            // A not-started tournament that was downloaded but has no local session file counts as
            // downloaded on another device. Otherwise the subscription state is shown.
            if (tournamentSessionFileExistsYet || !tournamentInfo.DownloadedYet)
            {
                message += $"Inscription : //{(!tournamentInfo.IsSubscriptionRequired ? "pas d'inscription requise" : tournamentInfo.IsSubscribed ? "vous êtes inscrit à ce tournoi" : "vous n'êtes pas inscrit à ce tournoi")}//";
                // The payment line appears only when no subscription is required or the player is
                // subscribed. Example: subscription required and not subscribed shows "not
                // subscribed" and no payment line at all.
                if (!tournamentInfo.IsSubscriptionRequired || tournamentInfo.IsSubscribed)
                {
                    message += $"\nPaiement : //{(!tournamentInfo.IsPaymentRequired ? "pas de paiement requis" : tournamentInfo.IsPaid ? "vous avez réglé le paiement pour ce tournoi" : "vous n'avez pas réglé le paiement pour ce tournoi")}//";
                }
            }
            else
            {
                message += "//Vous avez téléchargé ce tournoi sur un autre appareil.//";
            }
        }
        else if (tournamentInfo.Ended)
        {
            message += "//Vous avez terminé ce tournoi mais les résultats n'ont pas été envoyés.//";
        }
        else
        {
            message += $"//Vous avez commencé ce tournoi.//";
        }

        BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Information du tournoi", message, "tournament_info_dialog"));
    }

    private static string GetMessage(bool areAvailableTournaments)
    {
        return areAvailableTournaments ? "Voici la liste des e‑tournois disponibles." :
            "Aucun e‑tournoi n'est disponible.";
    }
    /// <summary>
    /// Only the text colour is greyed out when another player holds the tournament and results
    /// aren't stored. The button still raises Clicked, and that click goes through the refresh and
    /// then the checks in TryOpenTournament.
    /// </summary>
    private View CreatePlayButton(DownloadedTournamentInfo tournamentInfo)
    {
        bool isGreyedOut = tournamentInfo.PlayedByAnotherPlayer && !tournamentInfo.OnlineResultsStored;
        SimpleLabelButton playButton = new(
            hasWhiteBackground: true,
            isBold: false,
            drawBorder: true
        )
        {
            Text = tournamentInfo.PlayedByAnotherPlayer ? ((tournamentInfo.CanPlayTournament == DownloadGameTool.CanPlayTournament.TOO_LATE) ? "Clôturé" : (tournamentInfo.CanPlayTournament == DownloadGameTool.CanPlayTournament.YES) ? "Jouer" : "À venir")
            : tournamentInfo.OnlineResultsStored || tournamentInfo.Ended ? $"Ouvrir{(PlatformTool.IsPhone ? "" : " le tournoi")}"
            : tournamentInfo.Started ? "Continuer"
            : ((tournamentInfo.CanPlayTournament == DownloadGameTool.CanPlayTournament.TOO_LATE) ? "Clôturé" : (tournamentInfo.CanPlayTournament == DownloadGameTool.CanPlayTournament.YES) ? "Jouer" : "À venir"),
            WidthRequest = PlatformTool.IsPhone ? 120 : 180,
            TextColor = isGreyedOut ? Colors.disabledTextColor : Colors.defaultTextColor,
            Margin = new(2, 0),
            FontSize = GetMessageFontSize(),
            HorizontalTextAlignment = TextAlignment.Center
        };

        // Clicking never opens directly; it goes through TryOpenTournament with refreshedYet
        // false, which asks for a fresh list first.
        playButton.Clicked += (sender, args) => PlayTournamentButton_OnClicked(tournamentInfo);

        return playButton;
    }

    /// <summary>
    /// Rebuilds the rows from the new list, then looks up the wanted tournament by InternalId,
    /// because the passed object may come from the old list. The fresh entry is used so the checks
    /// see current flags.
    /// </summary>
    public void UpdateListAndTryOpen(List<DownloadedTournamentInfo> tournamentsList, DownloadedTournamentInfo tournamentToOpenInfo)
    {
        TournamentsList = tournamentsList;
        UpdateTournamentsListLayout();

        bool tournamentStillExists = TournamentsList.Any(tournamentInfo => tournamentInfo.InternalId == tournamentToOpenInfo.InternalId);
        // A tournament missing from the new list stops here with a message; the rows stay rebuilt.
        if (!tournamentStillExists)
        {
            BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, $"Le tournoi //{tournamentToOpenInfo.Name}// n'est plus disponible.", "tournament_not_available_anymore_dialog", true));
            return;
        }

        // Passes refreshedYet as true so the checks run now instead of requesting another refresh.
        TryOpenTournament(Player, Password, this, TournamentsList.First(tournamentInfo => tournamentInfo.InternalId == tournamentToOpenInfo.InternalId), true);
    }

    private void PlayTournamentButton_OnClicked(DownloadedTournamentInfo tournamentInfo)
    {
        TryOpenTournament(Player, Password, this, tournamentInfo, false);
    }

    /// <summary>
    /// Static, with the dialog passed in explicitly so the nested reminder can dismiss it. With
    /// refreshedYet false it only starts a list retrieval that carries this dialog and the
    /// tournament.
    /// </summary>
    private static void TryOpenTournament(TournamentPlayer player, string password, TournamentsListDialog tournamentsListDialog, DownloadedTournamentInfo tournamentInfo, bool refreshedYet)
    {
        if (!refreshedYet)
        {
            TalreLia.pages.MenuPage.RetrieveTournamentsList(null, player, password, tournamentsListDialog, tournamentInfo);
        }
        else
        {
            // Computed up front but read only in the DownloadedYet branch, to tell a local session
            // from a download made elsewhere.
            bool tournamentSessionFileExistsYet = BasePage.FileTool.TournamentSessionFileExistsYet(tournamentInfo.InternalId);

            // The first failing check wins: subscription, payment, another player on this device,
            // an earlier download, the download right, then the warning text. Payment is never
            // mentioned to an unsubscribed player.
            if (tournamentInfo.IsSubscriptionRequired && !tournamentInfo.IsSubscribed)
            {
                BaseAskDialog notSubscribedDialog = SimpleAskDialog.NewInstance(BasePage, "Vous n'êtes pas inscrit à ce tournoi.\nVous pouvez vous inscrire depuis l'espace \"Ma Fiche\" sur le site de la Fédération.", "tournament_not_subscribed_dialog", true);
                notSubscribedDialog.SetButton(ButtonType.NEGATIVE, "Retour");
                notSubscribedDialog.SetButton(ButtonType.POSITIVE, "Accéder à \"Ma Fiche\"",
                    () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl +
                                                                 "mafiche.php?auth_action=ma_fiche"));
                BasePage.ShowDialog(notSubscribedDialog);
            }
            else if (tournamentInfo.IsPaymentRequired && !tournamentInfo.IsPaid)
            {
                BaseAskDialog notPaidDialog = SimpleAskDialog.NewInstance(BasePage, "Vous n'avez pas réglé l'inscription pour ce tournoi.\nVous pouvez effectuer le paiement depuis l'espace \"Ma Fiche\" sur le site de la Fédération.", "tournament_not_paid_dialog", true);
                notPaidDialog.SetButton(ButtonType.NEGATIVE, "Retour");
                notPaidDialog.SetButton(ButtonType.POSITIVE, "Accéder à \"Ma Fiche\"",
                    () => BasePage.PlatformDependant.OpenWebPage(ConnectionTool.RennetoServerBaseUrl +
                                                                 "mafiche.php?auth_action=ma_fiche"));
                BasePage.ShowDialog(notPaidDialog);
            }
            else if (tournamentInfo.PlayedByAnotherPlayer)
            {
                BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Le tournoi a déjà été téléchargé sur cet appareil par un autre joueur.\nIl est pour l'instant impossible que deux joueurs participent au même tournoi sur le même appareil.", "tournament_on_this_device_yet_dialog", true));
            }
            else if (tournamentInfo.DownloadedYet)
            {
                // A local session file means this device holds the session, so the list closes and
                // the session continues by InternalId.
                if (tournamentSessionFileExistsYet)
                {
                    tournamentsListDialog.Dismiss();
                    MenuPage.ContinueSession(tournamentInfo.InternalId);
                }
                else
                {
                    // Without a local file, stored results mean the tournament was played
                    // elsewhere; otherwise it is still pending on the other device.
                    if (tournamentInfo.OnlineResultsStored)
                    {
                        BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Le tournoi a été joué sur un autre appareil, vous ne pouvez donc pas l'ouvrir ici.", "tournament_played_on_another_device_dialog", true));
                    }
                    else
                    {
                        BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, "Le tournoi a déjà été téléchargé sur un autre appareil, vous ne pouvez donc pas le jouer ici et devez le terminer sur cet autre appareil.", "tournament_downloaded_on_another_device_dialog", true));
                    }
                }
            }
            else if (!tournamentInfo.CanDownload)
            {
                // When downloading is not allowed, the Warning text is the whole message and there
                // is no way to play.
                BasePage.ShowDialog(BaseOkDialog.NewInstance(BasePage, tournamentInfo.Warning, "tournament_warning_dialog", true));
            }
            else if (!string.IsNullOrEmpty(tournamentInfo.Warning))
            {
                // A non-empty warning still allows playing, but only after the player confirms,
                // and that leads to the same reminder.
                BaseAskDialog warningDialog = SimpleAskDialog.NewInstance(BasePage, tournamentInfo.Warning, "tournament_warning_dialog", true);
                warningDialog.SetButton(ButtonType.NEGATIVE, "Retour");
                warningDialog.SetButton(ButtonType.POSITIVE, "Jouer", ShowSignedChartReminderDialog);
                BasePage.ShowDialog(warningDialog);
            }
            else
            {
                ShowSignedChartReminderDialog();
            }
        }

        // A local function that captures tournamentInfo, player, password and the list dialog, so
        // each check branch can reach it without passing arguments.
        void ShowSignedChartReminderDialog()
        {
            BaseAskDialog dialog = SimpleAskDialog.NewInstance(BasePage, "Charte de fairplay", "Pour rappel, vous avez déjà signé la charte de fairplay du Scrabble, et celle-ci est toujours en cours.", "signed_chart_reminder_dialog", false);
            // Opening the charter does not dismiss anything, so the reminder stays up after the
            // page opens.
            dialog.SetButton(ButtonType.NEGATIVE, "Consulter la charte", () =>
            {
                BasePage.PlatformDependant.OpenWebPage(tournamentInfo.ChartUrl);
            });
            dialog.SetButton(ButtonType.NEUTRAL, "Jouer", () =>
            {
                // Dismisses the reminder, requests the tournament by PublicId rather than
                // InternalId, and then closes the list dialog.
                dialog.Dismiss();
                TalreLiaMenuPage.RetrieveOnlineTournament(tournamentInfo.PublicId, player, password);
                tournamentsListDialog.Dismiss();
            });
            BasePage.ShowDialog(dialog);
        }
    }

    /// <summary>
    /// Closing asks for confirmation first. The DismissAction clears IsClicking whenever the
    /// confirmation closes, so the cross reacts again after a cancel.
    /// </summary>
    protected override void ClickOnCross()
    {
        BaseAskDialog dialog = SimpleAskDialog.NewInstance(BasePage, "Voulez-vous vraiment fermer la fenêtre des tournois disponibles ?", "ask_quit_available_tournaments_dialog", true);
        dialog.DismissAction = () => IsClicking = false;
        dialog.SetButton(ButtonType.NEGATIVE, "Annuler");
        dialog.SetButton(ButtonType.POSITIVE, "Fermer", () => Dismiss());
        MenuPage.ShowDialog(dialog);
    }

    /// <summary>
    /// Binds the base dialog's layout slots to the elements named in the XAML; the cross lives in
    /// the title layout.
    /// </summary>
    protected override Grid MainDialogLayout => DialogMainLayoutVar;
    protected override ScrollView DialogMainScrollView => DialogMainScrollViewVar;
    protected override Label DialogTitleLabel => DialogTitleLabelVar;
    protected override Grid ButtonsGrid => ButtonsGridVar;
    protected override CustomSpannableLabel MessageLabel => MessageLabelVar;
    protected override Grid CrossToQuitLayout => TitleLayoutVar;
}
