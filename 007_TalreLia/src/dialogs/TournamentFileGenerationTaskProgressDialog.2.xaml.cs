/*
 * Downloads a tournament's zip archive on a worker thread while a dialog shows the progress as a
 * percentage. Init lays out the dialog and then starts the worker. The worker posts a subscription
 * request to read a file count, requests the zip and copies it into
 * ApplicationData/ToppingTournament/<title>.zip, reporting 0.005, 0.01, 0.05 and 1 through Report.
 * The shared DownloadTournamentTask instance gets this dialog as its Progress, so it can report
 * through the same method. Reaching 1 spins the icon, dismisses the dialog and shows two messages.
 * Cancelling sets the task's interrupt flag, which the worker here checks once, after the first
 * response.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;

using Microsoft.Maui.Graphics;

using Newtonsoft.Json;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

using System.IO.Compression;
using System.Net;

using static Microsoft.Maui.ApplicationModel.Permissions;

#pragma warning disable CS8618 // Le champ doit contenir une valeur autre que Null lors de la fermeture du constructeur. Envisagez de déclarer le champ comme pouvant accepter la valeur Null.

namespace TalreLia.dialogs;

public partial class TournamentFileGenerationTaskProgressDialog : BaseAskDialog, IProgress<double>
{
  /// <summary>
  /// Declared async void so the worker can call it without waiting. Every call that arrives off the
  /// main thread is posted back to the main thread, so the label and dialog work below only run
  /// there.
  /// </summary>
  public async void Report(double value)
  {
    if (!MainThread.IsMainThread)
    {
      MainThread.BeginInvokeOnMainThread(() => Report(value));
      return;
    }

    // Rounds to a whole percent: 0.005 gives 0.5, which Math.Round rounds to even, so "0 %". 0.01
    // gives "1 %" and 0.05 gives "5 %".
    await ProgressLabelVar.TextTo(Math.Round(value * 100).ToString("F0") + " %", 15);

    // Only a value of 1 or more starts the closing sequence. The worker sends 1 once the zip has
    // been written.
    if (value >= 1)
    {
      await SpinIconVar.Spin();
      await Task.Delay(200);
      Dismiss();

      await Task.Delay(200);
      await ShownTopDialog.ShowGeneralMessageDialog("Chargement du tournoi en cours..");

      await Task.Delay(1000);
      // The size shown is that of the zip written to _tournamentInfo.FilePath by the worker.
      await ShownTopDialog.ShowGeneralMessageDialog("Fichier compressé " + Utils.GetFileSizeString(_tournamentInfo.FilePath),
        "Opérations Serveur terminées",
        "Ok");
    }
  }

  /// <summary>
  /// Asks for confirmation first. On yes, it shows the server dialog and asks the server to cancel
  /// the subscription, with CancelGeneration as the success callback. On failure it re-enables
  /// MainFrame and shows the API message.
  /// </summary>
  private void TryCancelDownload()
  {
    Action yesClicked = () =>
    {
      DialogUtils.ShowDialog(ShownTopDialog.ServerCommunicationDialogVar);
      Api.CancelTournamentSubscription(_tournamentInfo.Password, CancelGeneration, isFailure: (apiMessage) =>
      {
        MainFrame.IsEnabled = true;
        ApiUtils.ApiFailureDialog(apiMessage);
      });
    };
    Tools.ShowAskMessage("Annuler l'inscription ?", "Veuillez confirmer l'annulation de l'inscription à ce tournoi.", yesClicked);
  }

  /// <summary>
  /// Raises the shared task's interrupt flag and hides the server dialog. With no task instance it
  /// only writes a debug line.
  /// </summary>
  private void CancelGeneration()
  {
    var tournamentDownloadListener = DownloadTournamentTask.Instance;
    if (tournamentDownloadListener != null)
    {
      tournamentDownloadListener.InterruptServerTasks = true;
      DialogUtils.HideDialog(ShownTopDialog.ServerCommunicationDialogVar);
    }
    else
    {
      Debug.WriteLine("Cancel_OnClicked - tournamentDownloadListener == null");
    }
  }

  protected override void Init(BasePage? basePage = null)
  {
    InitializeComponent();

    // On desktop the width is the desktop percentage times the window width. Elsewhere the idiom's
    // entry is used as it stands, or, without an entry, a width based on orientation: a window 400
    // wide and 800 high gives 400, while 800 wide and 400 high gives 480.
    WidthRequest = DeviceInfo.Current.Idiom == DeviceIdiom.Desktop
      ? GameStartDialog.DialogMinWidthPercentageByIdiom.GetValueOrDefault(DeviceIdiom.Desktop) * ShownTopDialog.WindowWidth
      : GameStartDialog.DialogMinWidthPercentageByIdiom.GetValueOrDefault(DeviceInfo.Current.Idiom, (ShownTopDialog.WindowHeight > ShownTopDialog.WindowWidth ? 1 : 0.6) * ShownTopDialog.WindowWidth);

    if (Device.Idiom == TargetIdiom.Phone)
    {
      DownloadProgressDialogMessageLabelVar.FontSize = 24;
      ProgressLabelVar.Text = "0 %";
      // The two WindowHeight terms cancel, so this is the main layout's HeightRequest.
      HeightRequest = ShownTopDialog.WindowHeight - (ShownTopDialog.WindowHeight - DownloadProgressDialogMainLayoutVar.HeightRequest);
      if (ShownTopDialog.FragmentShown
        || DeviceOrientationHelper.CurrentDeviceOrientation == DeviceOrientation.LandscapeLeft
        || DeviceOrientationHelper.CurrentDeviceOrientation == DeviceOrientation.LandscapeRight)
      {
        // Halves the scroll view height when a fragment is shown or the device is in landscape.
        DownloadProgressDialogMainScrollViewVar.HeightRequest /= 2;
      }
    }

    DownloadProgressDialogTitleLabelVar.Text = _tournamentInfo.Title;
    DownloadProgressDialogMessageLabelVar.Text = _tournamentInfo.Description;
    ProgressLabelVar.AnchorX = DownloadProgressDialogMainLayoutVar.Width / 4;
    ProgressLabelVar.AnchorY = -25;
    // Network and file work run off the UI thread. Report moves each update back to the main
    // thread.
    Task.Run(() =>
    {
      var progressReporter = this;

      // NextDouble is in [0, 1), so the interval falls in (0, 1000]. For example, 0.25 gives 750.
      var minReportInterval = -Random.Shared.NextDouble() * 1000 + 1000;
      var tournamentDownloadListener = DownloadTournamentTask.Instance;
      if (tournamentDownloadListener != null)
      {
        tournamentDownloadListener.Progress = progressReporter;
        tournamentDownloadListener.MinReportInterval = minReportInterval;
      }

      var request =
        (HttpWebRequest)WebRequest.Create(Api.BuildRelativeUrl("/api/tournament/subscribed", new()
        {
          { "password", _tournamentInfo.Password },
        }));
      request.Method = Api.postString;
      var playerId = _tournamentInfo.PlayerId;
      request.ContentType = Api.JsonContentType(playerId, Api.JSON_STRING);
      request.Timeout = Api.HttpWebRequestTimeoutMs;
      try
      {
        progressReporter.Report(0.005);
        using var response = (HttpWebResponse)request.GetResponse();

        var filesCount = JsonConvert.DeserializeObject<int>(
          response.ReadResponseTextAndAssertIsOk(Api.JsonContentType(playerId)));

        // A cancel requested during the first request is acted on here. The flag is cleared and
        // CancelGeneration is run before any zip request is made.
        if (DownloadTournamentTask.Instance?.InterruptServerTasks == true)
        {
          DownloadTournamentTask.Instance.InterruptServerTasks = false;
          CancelGeneration();

          return;
        }

        progressReporter.Report(0.01);

        // This request takes its password from DownloadTournamentPage.TournamentInfo, not from
        // _tournamentInfo.
        var requestInner =
          (HttpWebRequest)WebRequest.Create(Api.BuildRelativeUrl("/api/tournament/zip", new()
          {
              { "password", DownloadTournamentPage.TournamentInfo.Password },
          }));
        requestInner.Method = Api.getString;
        requestInner.ContentType = "text/plain";
        requestInner.Timeout = Api.HttpWebRequestTimeoutMs;

        response.Close();
        progressReporter.Report(0.05);

        lock (this)
        {
          if (tournamentDownloadListener != null)
          {
            tournamentDownloadListener.FilesCount = filesCount;
            tournamentDownloadListener.DownloadStatus = "Téléchargement des";
          }

          // FilePath first holds the folder, which is created if it is absent. It then gets the
          // title and ".zip" appended.
          _tournamentInfo.FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ToppingTournament");
          if (!Directory.Exists(_tournamentInfo.FilePath))
          {
            Directory.CreateDirectory(_tournamentInfo.FilePath);
          }

          _tournamentInfo.FilePath = Path.Combine(_tournamentInfo.FilePath, _tournamentInfo.Title + ".zip");
          // An existing file is replaced, and the start position is not
          // used.
          var fileStreamFactory = (long startPosition) =>
          {
            return
              System.IO.File.Exists(_tournamentInfo.FilePath)
            ? new FileStream(_tournamentInfo.FilePath, FileMode.Create)
              : new FileStream(_tournamentInfo.FilePath, FileMode.CreateNew);
          };

          var wholeSize = 0L;
          using (var responseInner = (HttpWebResponse)requestInner.GetResponse())
          {
            wholeSize = responseInner.ContentLength;

            using var fs = fileStreamFactory(responseInner.ContentLength);
            // Streams the body into the file, given the content length and the tournament
            // password. The returned stream is only logged.
            var response2 = ApiUtils.CreateCopyStream(responseInner.GetResponseStream(), fs, canReadContentLength: true,
              streamLength: responseInner.ContentLength,
              passwordKey: _tournamentInfo.Password);
            Debug.WriteLine("TournamentFileCreation, response2 length : " + response2.Length);
          }

          tournamentDownloadListener?.ResetForNextDownload();

          // Sent after the file is closed, so the size message in Report reads the finished file.
          progressReporter.Report(1);
        }
      }
      catch (WebException e)
      {
        ApiUtils.ApiFailureDialog(e.Message);
      }
      catch (Exception e)
      {
        ApiUtils.ApiFailureDialog(e.Message);
      }
    });
  }

  public override async void Dismiss(BasePage? page = null)
  {
    // wasVisible stays true only when _mainLayout is null or its height is not positive. Only in
    // that case is Owner.PageDialog cleared, 300 ms after base.Dismiss.
    var wasVisible = true;
    if (_mainLayout?.Height > 0)
    {
      await _scaleDismissTasks;
      wasVisible = false;
    }
    base.Dismiss(page);
    if (wasVisible)
    {
      await Task.Delay(300);
      Owner.PageDialog = null;
    }
  }
}
