/*
 * Defines the base of the platform layer: each platform derives from this class, and shared code
 * reaches the running instance through the static members, which use BasePage.PlatformDependant.
 * The abstract members supply device identity (version, ids, OS, hardware hashes). The virtual
 * members are defaults that do nothing, assert, or use MAUI's own services, and a platform
 * overrides the ones it supports. Constructing the first instance derives a process-wide key and
 * IV from the device id. Static helpers cache the current page, marshal work onto the UI thread,
 * and wrap the MAUI file picker, file saver, browser and email APIs so that failures come back as
 * null or a message instead of exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Storage;
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;

namespace TalreLia.tools;

/// <summary>
/// Couche de base de la partie spécifique à chaque plateforme de l'application.<br/>
/// Cette partie permet de gérer tout ce qui est plateform spécifique comme les notifications ou le lancement des applications externes.
/// </summary>
public abstract class PlatformDependant
{
    public const string HTTP_PREFIX = "https";

    /// <summary>
    /// Falls back to TALRELIA while no platform instance is registered on BasePage, so this can be
    /// read before start-up finishes.
    /// </summary>
    public static AppType CurrentAppType =>
        BasePage.PlatformDependant?.AppTypeOfApp ?? AppType.TALRELIA;

    protected virtual AppType AppTypeOfApp => AppType.TALRELIA;

    /// <summary>
    /// Player id and match id of a match notification the app was opened from, kept until the
    /// client connects and joins that match (then set back to null).
    /// </summary>
    public Pair<string, int> MatchIdNotificationInfo { get; set; }

    /// <summary>
    /// Read from preferences on every access, with 0 when the key has never been written.
    /// </summary>
    public static long LaunchesNumber => 
        PreferencesHelper.GetLongFromPrefs("launches_number", 0);

    /// <summary>
    /// Desktop builds use the user's Documents folder and mobile builds use the app's data folder.
    /// An unrecognised platform makes GetCurrentDeviceType return null, so reading this throws.
    /// </summary>
    public static string BaseAppParentFolder =>
        PlatformTool.GetCurrentDeviceType() switch
        {
            PlatformTool.CustomDeviceType.Windows or PlatformTool.CustomDeviceType.MacOs => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
            PlatformTool.CustomDeviceType.Android or PlatformTool.CustomDeviceType.Ios => FileTool.BaseAppDataSystemFolder,
            null => throw new ArgumentOutOfRangeException(),
            _ => throw new ArgumentOutOfRangeException()
        };

    public abstract string AppVersion { get; }
    public abstract string AppVersionString { get; }

    public abstract string ContractedAppName { get; }

    public abstract string OnlineModeVersion { get; }

    public abstract string UniqueId { get; }

    public abstract string OsType { get; }

    public static string OsVersion => DeviceInfo.Current.VersionString;

    public abstract string OsTypeStr { get; }

    public abstract string DeviceType { get; }

    public abstract int CpuHash { get; }

    public abstract int VolumeHash { get; }

    /// <summary>
    /// Pour appli desktop uniquement.
    /// </summary>
    public abstract string MachineGuid { get; }

    public abstract string DeviceName { get; }

    public abstract string DeviceModel { get; }

    public abstract string DownloadFileStorageFolderPath { get; }

    public abstract void DisplayNotification(string title, string subtitle, string text);

    public abstract void HideNotification();

    /// <summary>
    /// A drop shadow under a view, cast to the left instead of the right when inverseHorizontal.
    /// </summary>
    public virtual void SetShadow(BindableObject bindableObject, bool inverseHorizontal = false, int offset = 5, int radius = 16)
    {
        // An object that is not a VisualElement is left unchanged. With the defaults and
        // inverseHorizontal set, the offset is (-5, 5).
        if (bindableObject is VisualElement view)
            view.Shadow = new Shadow { Brush = Microsoft.Maui.Graphics.Colors.Black, Opacity = 0.5f, Radius = radius, Offset = new Point(inverseHorizontal ? -offset : offset, offset) };
    }

    public virtual void RemoveShadow(BindableObject bindableObject)
    {
        if (bindableObject is VisualElement view)
            view.Shadow = null;
    }

    /// <summary>
    /// Classic's subscription offer; a platform without store purchases does nothing.
    /// </summary>
    public virtual void AskPurchaseAnnualSubscription(BasePage basePage)
    {
    }

    /// <summary>
    /// Classic's server tells a player's devices about a delayed game; a platform without push
    /// messaging sends nothing.
    /// </summary>
    public virtual void SendDgNotificationPush(TalreLia.connection.clientserver.IServer server, TalreLia.connection.DgNotificationType type,
        string playerId, IEnumerable<string> tokens, int matchId, string opponentName, TalreLia.connection.clientserver.GlobalGameSettings settings,
        TalreLia.connection.GameResultType? result, bool? forfeit, bool? isMyTurn = null)
    {
    }

    /// <summary>
    /// The key derivation runs in the base constructor, before any derived constructor body, so the
    /// MachineGuid or UniqueId override is read before the derived class has initialised its own
    /// fields.
    /// </summary>
    protected PlatformDependant()
    {
        TryUpdateCipheredIdKeyIv();
    }

    private void TryUpdateCipheredIdKeyIv()
    {
        // The key and IV are static and only computed while still null, so only the first instance
        // sets them unless something assigns CipheringIdKeyIv directly.
        if (CipheringIdKeyIv == null)
            CipheringIdKeyIv = ComputeCipheringKeyIv(PlatformTool.IsWindows ? MachineGuid : UniqueId);
    }
    public static Pair<byte[], byte[]> CipheringIdKeyIv { get; set; }
    
    private static Pair<byte[], byte[]> ComputeCipheringKeyIv(string id)
    {
        // The id's ASCII bytes are copied into a 32-byte key and into a 16-byte IV, and each is
        // truncated or zero-padded. For example, a 20-character id fills key bytes 0–19 and leaves
        // 20–31 at zero, while the IV takes the first 16 of those same bytes.
        byte[] bytes=Encoding.ASCII.GetBytes(id);
        byte[] key = new byte[32];
        byte[] iv = new byte[16];
        Array.Copy(bytes, key,Math.Min(32,bytes.Length));
        Array.Copy(bytes, iv, Math.Min(16,bytes.Length));
        return new(key, iv);
    }

    public virtual double ResizeGripPosition()
    {
        // A platform that shows a resize grip must override this; the base is only a placeholder
        // that asserts.
        AssertTool.ShouldNotBeCalled();
        return 0;
    }

    public virtual double GetResizeGripPositionOffset()
    {
        AssertTool.ShouldNotBeCalled();
        return 0;
    }

    private static BasePage? StaticCurrentPage { get; set; }

    public static BasePage CurrentPage =>
        TryInitCurrentPage();

    /// <summary>
    /// The page is cached once and is not refreshed on navigation. Callers must call
    /// UpdateCurrentPage when the displayed page changes, or CurrentPage keeps returning the old
    /// one.
    /// </summary>
    private static BasePage? TryInitCurrentPage()
    {
        if (StaticCurrentPage == null) 
            UpdateCurrentPage();
        return StaticCurrentPage;
    }

    public static void UpdateCurrentPage(BasePage? page = null)
    {
        // Without an argument this uses the shell's (or, in Classic, the navigation page's) current
        // page. It throws when the current page is not a BasePage.
        StaticCurrentPage = (BasePage) (page ?? (Application.Current!.MainPage is Shell shell ? shell.CurrentPage : ((NavigationPage) Application.Current.MainPage).CurrentPage));
    }

    /// <summary>
    /// Il est préférable d'utiliser AppName qui se base sur la langue du téléphone pour éviter les problèmes d'accent et
    /// de majuscules.
    /// </summary>
    public static string AppName => BasePage.PlatformDependant?.AppNameOfApp ?? Options.AppName;

    protected virtual string AppNameOfApp => Options.AppName;

    public static void RunOnUiThread(Action? action)
    {
        // Queues the action and returns at once without waiting for it. A null action does
        // nothing, and an exception thrown by the action is logged instead of reaching the caller
        // or crashing the UI loop.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Logger.Log("RunOnUiThread ERROR: " + e);
            }
        });
    }

    public virtual void Logcat(string text)
    {
    }

    public virtual void CloseApp()
    {
        try
        {
            // Any failure while closing or quitting is swallowed, so calling this when there is no
            // window or application has no effect.
            Application.Current?.CloseWindow(Application.Current.MainPage!.Window);
            Application.Current!.Quit();
        }
        catch (Exception)
        {
        }
    }

    public static async Task<string?> OpenFilePicker(string title, params string[] extensions)
    {
        // Android : https://www.iana.org/assignments/media-types/media-types.xhtml : https://www.iana.org/assignments/media-types/application/zip
        var myFileType = new Dictionary<DevicePlatform, IEnumerable<string>>
        {
            { DevicePlatform.WinUI, extensions },
            { DevicePlatform.MacCatalyst, extensions },
            { DevicePlatform.Android, extensions },
            { DevicePlatform.iOS, extensions },
        };

        // The same extension list is given for all four platforms. The result is the chosen file's
        // full path, or null when the user cancels or the picker fails.
        return await PickFile(new PickOptions { PickerTitle = title, FileTypes = new FilePickerFileType(myFileType) });
    }

    private static async Task<string?> PickFile(PickOptions options)
    {
        try
        {
            // The picker is started on the main thread because that is where the platform dialogs
            // have to be shown.
            var result = await MainThread.InvokeOnMainThreadAsync(() =>
            {
                return FilePicker.Default.PickAsync(options);
            });

            if (result != null)
            {
                return result.FullPath;
            }
        }
        catch (Exception e)
        {
            Logger.Log("PickFile error: " + e);
        }

        return null;
    }

    public static async Task<string?> ChooseFilePath(string defaultFileName, string extension)
    {
        // Writes an empty stream through the save dialog only to let the user pick a location. The
        // file created there is then deleted and the path is returned. Unlike OpenFileSaver, the
        // success flag is ignored, so the path is returned whenever the saver reports one.
        var stream = new MemoryStream(Encoding.Default.GetBytes(""));
        try
        {
            var fileSaveResult = await SaveFile(defaultFileName + "." + extension, stream);
            FileTool.TryDeleteFile(fileSaveResult.Item2);
            return fileSaveResult.Item2;
        }
        finally
        {
            stream.Dispose();
        }
    }

    public static async Task<string?> OpenFileSaver(string defaultFileName, string extension, Stream stream)
    {
        // For example, ("game", "zip") proposes "game.zip". The path is returned only when the
        // saver reports success, and null otherwise.
        var tuple = await SaveFile(defaultFileName + "." + extension, stream);
        return tuple.Item1 ? tuple.Item2 : null;
    }

    private static async Task<Tuple<bool, string?>> SaveFile(string defaultFileName, Stream stream)
    {
        try
        {
            // Any exception from the saver, including one raised by cancelling, becomes (false,
            // null), so callers never see it.
            var result = await FileSaver.Default.SaveAsync(null!, defaultFileName, stream);
            if (result != default)
                return new(result.IsSuccessful, result.FilePath);
        }
        catch (Exception)
        {
            // ignored
        }

        return new Tuple<bool, string?>(false, null);
    }

    public virtual bool IsSomeInstanceOpenYet()
    {
        
        return false;
    }

    public virtual void EnableKeepScreenOn(bool enable)
    {
        
    }

    public virtual void MakeVibrate()
    {
        
    }

    public virtual void UpdateWindowTitle(string title)
    {
        
    }

    public virtual void BringWindowToFront()
    {
        
    }

    public virtual void TryInitTeamViewer()
    {
        
    }

    public virtual void ForceCreateDesktopShortcut()
    {
        
    }

    public virtual void TryCreateAppDataShortcut()
    {
        
    }

    public abstract IxroNixProcessState TryRunIxroNixLauncher();

    public abstract IxroNixProcessState TryRunTeamViewer();

    public enum IxroNixProcessState
    {
        Success,D8NotInstalled,UncompressWait,Problem
    }

    public virtual void OpenStorePage()
    {
        AssertTool.ShouldNotBeCalled();
    }

    public abstract void OpenNewVersionPage(BasePage basePage);

    public void OpenWebPage(string url)
    {
        var uri = new Uri(url);
        // The browser task is not awaited, so the method returns before the page opens. An invalid
        // URL makes the Uri constructor throw to the caller.
        Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
    }

    // The assumption for this code is that your app want the user to chose the app to use to compose email.
    // The alternative is at https://docs.microsoft.com/en-us/xamarin/essentials/email
    public void SendEmailTo(string emailAddress)
    {
        // A mailto link lets the system choose which mail app opens.
        OpenWebPage("mailto:" + emailAddress);
    }

    /// <summary>
    /// retourne le message d'erreur à afficher, null si l'email a pu être rédigé
    /// </summary>
    public string? SendEmailWithAttachment(string filePath, string gameDate)
    {
        // Returns null when composing has been started. Otherwise it returns a message for the
        // user: the missing-file text when the path does not exist, or the compose error text.
        string? dialogMessage = null;
        if (File.Exists(filePath))
        {
            var message = new EmailMessage
            {
                Subject = "Partie du " + gameDate
            };
            message.Attachments.Add(new EmailAttachment(filePath));

            try
            {
                Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {
                dialogMessage = "Impossible de rédiger un email. Vérifiez qu'une application d'email est bien installée.\n" +
                                "Erreur : " + ex.Message;
            }
        }
        else
        {
            dialogMessage = "Le fichier n'existe pas.";
        }

        return dialogMessage;
    }

    public virtual void InitCursorStyleUpdate(View separator)
    {
        
    }

    public virtual void MakeWindowBlink()
    {
        
    }

    public virtual void AskRetrieveAndSendLogFile(BasePage basePage)
    {
        // The explanation dialog comes first. Only its OK action builds the log email, and any
        // error text returned is shown in a second dialog on the same page.
        var dialog = BaseOkDialog.NewInstance(basePage,
            "Un email va être créé avec le log en pièce jointe.\n" +
            "//Décrivez brièvement votre problème// et envoyez l'email tel quel.\n" +
            "Nous vous répondrons dans les plus brefs délais.", "send_log_explanation_dialog_id", true);
        dialog.SetOkRunnable(() =>
        {
            var mainThreadDialogMessage = RetrieveAndSendLogFile();
            if (mainThreadDialogMessage != null)
                basePage.ShowDialog(BaseOkDialog.NewInstance(basePage, mainThreadDialogMessage,
                    "open_log_folder_error_dialog", true));
        }, "OK");
        basePage.ShowDialog(dialog);
    }

    protected virtual string? RetrieveAndSendLogFile()
    {
        // Returns null when an email with the log attached has been started. Otherwise, a missing
        // log file and a missing log folder get different messages; either of the two log
        // directories existing counts as the folder being there.
        string? message = null;
        var logFilePath = FileTool.GetExistingLogFilePath();
        if (logFilePath != null)
        {
            var emailMessage = new EmailMessage
            {
                To = ["app@support.example"],
                Subject = "Log"
            };

            emailMessage.Attachments.Add(new EmailAttachment(logFilePath));
            try
            {
                Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(emailMessage);
            }
            catch (Exception ex)
            {
                message = "Impossible de rédiger un email. Vérifiez qu'une application d'email est bien installée.\n" +
                          "Erreur : " + ex.Message;
            }
        }
        else if (Directory.Exists(FileTool.LogDirectoryPath) || Directory.Exists(FileTool.FallbackLogDirectoryPath))
            message = "Le fichier log n'existe pas.";
        else
            message = "Le dossier n'existe pas.";

        return message;
    }

    public virtual void TryCreateBaseAppDataSystemFolder()
    {
        
    }

    public virtual void TryStartExecutable(string filePath)
    {
        // Only desktop platforms start the file as a process; on mobile the call does nothing.
        if (OperatingSystem.IsWindows() || OperatingSystem.IsMacCatalyst())
            Process.Start(filePath);
    }

    /// <summary>
    /// Height of the line between two rows of a list view: none, the lists (CustomListView) are
    /// collection views, which draw no separator.
    /// </summary>
    public virtual int ListViewSeparatorHeight => 0;

    public virtual bool ShouldHideSystemBarsByDefault => false;
    public virtual void UpdateSystemBars()
    {
        
    }

    /// <summary>
    /// The default palette comes from Colors, and a platform may override any entry.
    /// </summary>
    public virtual Microsoft.Maui.Graphics.Color PrimaryColor => Colors.primaryColor;
    public virtual Microsoft.Maui.Graphics.Color SecondaryColor => Colors.secondaryColor;
    public virtual Microsoft.Maui.Graphics.Color SecondaryColorBitTransparent => Colors.secondaryColorBitTransparent;
    public virtual Microsoft.Maui.Graphics.Color SecondaryColorTransparent => Colors.secondaryColorTransparent;
    public virtual Microsoft.Maui.Graphics.Color SecondaryColorVeryTransparent => Colors.secondaryColorVeryTransparent;
    public virtual Microsoft.Maui.Graphics.Color EntryBackgroundColor => Colors.entryBackgroundColor;
    public virtual Microsoft.Maui.Graphics.Color TchatBackgroundColor => Colors.tchatBackgroundColor;
    public virtual Microsoft.Maui.Graphics.Color RoomItemListBackgroundColor => Colors.roomItemListBackgroundColor;
    public virtual Microsoft.Maui.Graphics.Color DisablingFilterColor => Colors.bitTransparentWhite;
    public virtual Microsoft.Maui.Graphics.Color HandReliquateBackgroundColor => Colors.handReliquateBackgroundColor;
    public virtual Microsoft.Maui.Graphics.Color GameEndedLayoutHoverColor => Colors.gameEndedLayoutHoverColor;
    public virtual Microsoft.Maui.Graphics.Color GameEndedLayoutClickedColor => Colors.gameEndedLayoutClickedColor;
    public virtual Microsoft.Maui.Graphics.Color SpectateLayoutSelectedTabColor => Colors.spectateSelectedTabColor;
    public virtual Microsoft.Maui.Graphics.Color WordInsertionIndicatorColor => Colors.WordInsertionIndicatorColor;
    /// <summary>
    /// Null by default, which leaves joker tiles without a background of their own unless a
    /// platform supplies one.
    /// </summary>
    public virtual Microsoft.Maui.Graphics.Color JokerTileBackgroundColor => null;
    public virtual Microsoft.Maui.Graphics.Color ReliquateDialogStillNumberTextColor => Colors.primaryColor;
}
