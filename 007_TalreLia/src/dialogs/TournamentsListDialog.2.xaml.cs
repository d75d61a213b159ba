using TalreLia.pages;
using TalreLia.ToppingTournament;
using TalreLia.tools;

using Microsoft.Maui.Graphics;

using Newtonsoft.Json;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using static Microsoft.Maui.ApplicationModel.Permissions;

#pragma warning disable CS8618 // Le champ doit contenir une valeur autre que Null lors de la fermeture du constructeur. Envisagez de déclarer le champ comme pouvant accepter la valeur Null.
#pragma warning disable RCS1021 // Simplifier le corps de la lambda

namespace TalreLia.dialogs;

public partial class TournamentsListDialog : BaseAskDialog
{
  private List<DownloadedTournamentInfo> TournamentsList
  {
    set
    {
      TournamentsLayoutVar.Children.Clear();
      foreach (var tournamentInfo in value)
      {
        var mainButton = new Button()
        {
          Text = tournamentInfo.Title,
          TextTransform = TextTransform.Uppercase,
          FontSize = FontUtils.BiggerFontSize
        };
        mainButton.WithStyle(ContextMenu.ToppingStyleButton)
          .Clicked += (sender, args) => PlayTournamentButton_OnClicked(tournamentInfo);

        var infoButton = new Button()
        {
          Text = "i",
          TextTransform = TextTransform.Uppercase,
          FontSize = FontUtils.BiggerFontSize
        };
        infoButton.WithStyle(ContextMenu.ToppingStyleButton)
          .Clicked += (sender, args) => InfoButtonOnClicked(sender, args, tournamentInfo);

        TournamentsLayoutVar.Children.Add(
          new Grid()
          {
            ColumnDefinitions =
            {
              new(new GridLength(3, GridUnitType.Star)),
              new(new GridLength(1, GridUnitType.Star))
            },
            Children =
            {
              mainButton,
              infoButton.WithColumn(1),
            },
          });
      }
    }
  }

  private static void ShowInscriptionDialog()
  {
    var acceptation = Preferences.Get("inscriptionAccepted", false);
    if (!acceptation)
    {
      Preferences.Set("inscriptionAccepted", true);
      ShownTopDialog.ShowGeneralMessageDialog("Note : C'est uniquement votre pseudo et l'enregistrement de vos scores qui sera visible à la fin du tournoi, pas votre nom.");
    }
  }

  protected override void Init(BasePage? basePage = null)
  {
    InitializeComponent();
    DialogTitleLabelVar.FontSize -= 4;
    TitleLayoutVar.Add(new ImageButton().WithImage(ImageSourceExtension.FromRes("magicscroll.png"), InscriptionDialog.IconHeightRequest).WithStyle(ContextMenu.ToppingStyleButton)
      .WithAutoScaleAnimation().WithMarginPercentage(new(30, 30, 30, DeviceInfo.Current.Idiom == DeviceIdiom.Desktop ? 5 : 25))
      .WithColumn(3).WithRow(0).AssignTo(out var inscriptionIcon)
      .WithOnClicked(() => InscriptionDialog.Show()));
    TitleLayoutVar.Add(new ImageButton().WithImage(ImageSourceExtension.FromRes("manualpicto.png"), InscriptionDialog.IconHeightRequest).WithStyle(ContextMenu.ToppingStyleButton)
      .WithAutoScaleAnimation().WithMarginPercentage(new(30, 30, 30, DeviceInfo.Current.Idiom == DeviceIdiom.Desktop ? 5 : 25))
      .WithColumn(4).WithRow(0).AssignTo(out _)
      .WithOnClicked(() =>
      {
        inscriptionIcon.WhenNotNull(it =>
        {
          it.DisableWithColorMatrix();
          it.InputTransparent = true;
          it.IsEnabled = false;
        });
        InscriptionDialog.Show();
        ScreenDarken.Show(inscriptionIcon);
      }));

    MessageLabelVar.Text = "Tournois Topping disponibles actuellement :";
    SecondMessageLabelVar.Text = "";

    DialogMainScrollViewVar.MaximumHeightRequest /= 2.5;
  }

  private void UpdateTournamentsListLayout()
  {
    var active = Api.GetTournamentList();

    TournamentsList = active;
  }

  private void InfoButtonOnClicked(object sender, EventArgs e, DownloadedTournamentInfo tournamentInfo)
  {
    var toppingTournamentListener = ToppingTournamentListener.Instance;
    if (toppingTournamentListener != null)
    {
      ToppingTournamentListener.Instance.tournamentInfo = tournamentInfo;
    }
    else
    {
      Debug.WriteLine("InfoButtonOnClicked - toppingTournamentListener == null");
    }
    _ = InscriptionDialog.FromTournamentInfo(tournamentInfo);
  }

  public void UpdateListAndTryOpen(List<DownloadedTournamentInfo> tournamentsList, DownloadedTournamentInfo tournamentToOpenInfo)
  {
    TournamentsList = tournamentsList;
    PlayTournamentButton_OnClicked(tournamentToOpenInfo);
  }

  private void PlayTournamentButton_OnClicked(DownloadedTournamentInfo tournamentInfo)
  {
    DialogUtils.ShowDialog(ShownTopDialog.ServerCommunicationDialogVar);

    Task.Run(() =>
    {
      TournamentPlayer player;
      try
      {
#if __ANDROID__
        if (!tournamentInfo.Password.Equals(Tools.ServerTestTournamentTitle))
        {
          var resultResult = ToppingTournamentListener.InformTournamentServerIfPlayedOffline(tournamentInfo);
          if (resultResult == StatusTournamentResult.InternetOk)
          {
            MainActivity.IsPlayingOffline = false;
          }
          else
          {
            Debug.WriteLine("InformTournamentServerIfPlayedOffline result : " + resultResult);
          }
        }
#endif

        var response = Api.GetSubscribedPseudo(tournamentInfo.Password);
        JsonConvert.PopulateObject(response, player = new("old"));
      }
      catch (Exception e)
      {
        Debug.WriteLine(e);

        player = ApiUtils.OfflinePlayer(tournamentInfo, forceOffline: true);
      }

      MainThread.BeginInvokeOnMainThread(() =>
      {
        _ = TaskUtils.ExecuteAfterUiIsDisplayed(() => TryOpenTournament(player, tournamentInfo.Password, this, tournamentInfo, refreshedYet: false));
      });
    });
  }

  private static void TryOpenTournament(TournamentPlayer player, string password, TournamentsListDialog tournamentsListDialog, DownloadedTournamentInfo tournamentInfo, bool refreshedYet)
  {
    if (player.status != TournamentTools.STATUS_NOT_SUBSCRIBED || player.state == Api.SUBSCRIBED)
    {
      ShowInscriptionDialog();

      // Démarrer un Thread en tâche de fond
      _ = Task.Run(() =>
      {
        DialogUtils.ShowDialog(tournamentsListDialog.ShownTopDialog.ServerCommunicationDialogVar);
        Task.Delay(1000).ContinueWith(t => MainThread.InvokeOnMainThreadAsync(() =>
        {
          DownloadTournamentTask.Instance.TournamentDownloadParam = new DownloadTournamentTaskParam() { tournamentInfo = tournamentInfo, mainActivity = tournamentsListDialog.ShownTopDialog, tournamentsListDialog = tournamentsListDialog, ownerBasePage = tournamentsListDialog.Owner };
          DownloadTournamentPage.EntryDialog = null;

          var isFramentShown = ToppingBarActivity.Instance.fragmentShown;
          var itemsPerScreen = isFramentShown ? 3.5 : 7;

          if (Device.Idiom == TargetIdiom.Phone
            && ToppingBarActivity.Instance.WindowHeight < 1800
            && tournamentInfo.TournamentSize > TournamentTools.DISPLAY_ITEMS_PER_SCREEN / itemsPerScreen)
          {
            _ = MainThread.InvokeOnMainThreadAsync(() =>
            {
              DialogUtils.HideDialog(tournamentsListDialog.ShownTopDialog.ServerCommunicationDialogVar);

              var wifiIcon = new WifiIcon().WithIsUnlocked(true);
              _ = ToppingBarActivity.Instance.ShowGeneralMessageDialog("Veuillez-vous connecter à Internet pour profiter pleinement de ce tournoi:")
                .WithBackButtonTreatedLikeMainButton()
                .WithAdditionalView(wifiIcon).WithCenter(ToppingBarActivity.Instance.windowWidth * 0.475, (ToppingBarActivity.Instance.WindowHeight / 4) * 2 - wifiIcon.Iconi.HeightRequest / 2 - 50)
                .Show();
            });
          }
          else if (refreshedYet)
          {
            _ = MainThread.InvokeOnMainThreadAsync(() =>
            {
              var downloadTournamentParam = DownloadTournamentTask.Instance.TournamentDownloadParam;
              if (downloadTournamentParam != null)
              {
                DownloadTournamentPage.InitPage(downloadTournamentParam);
                _ = DownloadTournamentTask.Instance.ExecuteAsync().ContinueWith(t => DialogUtils.HideDialog(tournamentsListDialog.ShownTopDialog.ServerCommunicationDialogVar));
              }
              else
              {
                Debug.WriteLine("TryOpenTournament - downloadTournamentParam == null");
              }
            });
          }
          else
          {
            TryOpenTournament(ApiUtils.OfflinePlayer(tournamentInfo, forceOffline: true), password, tournamentsListDialog, tournamentInfo, true);
          }
        }));
      });
    }
    else
    {
      DialogUtils.HideDialog(tournamentsListDialog.ShownTopDialog.ServerCommunicationDialogVar);
      _ = ToppingBarActivity.Instance.ShowGeneralMessageDialog("Vous n'étes pas inscrit à ce tournoi.");
    }
  }

  protected override void ClickOnCross()
  {
    Action yesClicked = () =>
    {
      try
      {
        DialogUtils.ShowDialog(ShownTopDialog.ServerCommunicationDialogVar);
        Api.DelTournamentSubscription(GameIdentifier, (response) =>
        {
          try
          {
            _ = JsonConvert.DeserializeObject<string>(response);
            MainFrame.InputTransparent = false;
            DialogUtils.HideDialog(ShownTopDialog.ServerCommunicationDialogVar);

            HomeAndDialogsPage.UpdateTournamentInterfaces(showWarnings: false, isCancel: true, isFailure: false);
            HomeAndDialogsPage.UpdatePlayInterface();
            base.ClickOnCross();
          }
          catch (Exception e)
          {
            MainFrame.IsEnabled = true;
            DialogUtils.HideDialog(ShownTopDialog.ServerCommunicationDialogVar);
            ApiUtils.ApiFailureDialog(e.Message);
          }
        },
        (apiMessage) =>
        {
          MainFrame.IsEnabled = true;
          DialogUtils.HideDialog(ShownTopDialog.ServerCommunicationDialogVar);
          ApiUtils.ApiFailureDialog(apiMessage);
        });
      }
      catch (Exception e)
      {
        MainFrame.IsEnabled = true;
        DialogUtils.HideDialog(ShownTopDialog.ServerCommunicationDialogVar);
        ApiUtils.ApiFailureDialog(e.Message);
      }
    };
    Tools.ShowAskMessage("Annuler l'inscription ?", "Veuillez confirmer l'annulation de l'inscription à ce tournoi.", yesClicked);
  }
}
