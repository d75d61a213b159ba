/*
 * Supplies the Classic app's values to the shared WPF platform layer: version and names, the
 * colour palette, paths, and process and notification services. The notification path builds a
 * title, body and data payload for one notification type. It sends that payload to each device
 * token through Firebase Cloud Messaging, one token at a time. Tokens that Firebase reports as
 * unregistered are collected and removed through the server in a single call.
 */
using TalreLia;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Classic.pages;
using Classic.tools;
using Classic.utils;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.WPF;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Xamarin.Forms;
using Message = FirebaseAdmin.Messaging.Message;

namespace Classic.WPF
{
    public class WpfClassicDependant : WpfDependant
    {
        // constants
        private const string BASE_CLASSIC_APP_VERSION = "9.0.7";

        // abstract implementations
        public override AppType CurrentAppType => AppType.Classic;
        public override string AppVersion => BASE_CLASSIC_APP_VERSION;
        public override string AppVersionString => AppVersion;
        public override string ContractedAppName => ClassicOptions.ContractedAppName;
        public override string OnlineModeVersion => ClassicOptions.ClassicVersion;
        public override string AppName => ClassicOptions.AppName;
        /// <summary>
        /// With a server connector and an online version "X", this yields "-test_server_X". Without
        /// a server it yields "-test_X".
        /// </summary>
        private string ClassicVersionStr =>
            "-test" + (BasePage.Connector.IsServer ? "_server" : "") + "_" + OnlineModeVersion;

        /// <summary>
        /// Does nothing off mobile platforms.
        /// </summary>
        public override void AskPurchaseAnnualSubscription(BasePage basePage)
        {
            if (PlatformTool.IsMobile)
                StoreBillingTool.Purchase(basePage, true);
        }

        /// <summary>
        /// Kills a Classic.WPF process only when its main window title contains both the
        /// server-side title part and this build's version string. The try wraps the whole loop, so
        /// one failing Kill logs the error and skips the remaining processes.
        /// </summary>
        public override void TryKillServerProcess()
        {
            try
            {
                var localByName = Process.GetProcesses();
                var partialWindowTitle = ClassicMenuPage.GetServerSideWindowTitlePart(true, false);
                Logger.Log("Trying to kill server version " + BASE_CLASSIC_APP_VERSION);
                foreach (var item in localByName)
                {
                    if (item.ProcessName.Equals("Classic.WPF"))
                    {
                        var mainWindowTitle = item.MainWindowTitle;
                        Logger.Log("Process Classic.WPF found (" + mainWindowTitle + ")");
                        // check right version
                        if (!string.IsNullOrEmpty(mainWindowTitle) &&
                            mainWindowTitle.Contains(partialWindowTitle) &&
                            mainWindowTitle.Contains(BASE_CLASSIC_APP_VERSION))
                        {
                            Logger.Log("Killing process");
                            item.Kill();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.Log("TryKillServerProcess error: " + e);
            }
        }
        public override bool CanLogLock => false;

        /// <summary>
        /// Being async void, callers cannot await or catch from this method. An unknown type throws
        /// ArgumentOutOfRangeException before any token is contacted.
        /// </summary>
        public override async void SendDgNotificationPush(IServer server, DgNotificationType type, string playerId, IEnumerable<string> tokens,
            int matchId, string opponentName, GlobalGameSettings settings, GameResultType? result, bool? forfeit, bool? isMyTurn = null)
        {
            // These three keys are sent for every type. Some cases add more keys below.
            var data = new Dictionary<string, string>
            {
                {"matchId", matchId.ToString()},
                {"opponentName", opponentName},
                {"type", DgNotificationTypeHelper.GetKey(type)}
            };

            string title;
            string body;
            switch (type)
            {
                case DgNotificationType.Invitation:
                    title = PlatformDependant.GetInvitationNotificationTitle();
                    body = PlatformDependant.GetInvitationNotificationText(opponentName, settings);
                    // The game settings travel as a JSON string inside the data payload.
                    data.Add("settings", JsonConvert.SerializeObject(settings));
                    break;
                case DgNotificationType.OpponentAskCancelGame:
                    title = PlatformDependant.GetOpponentAskedCancelNotificationTitle();
                    body = PlatformDependant.GetOpponentAskedCancelNotificationText(opponentName);
                    break;
                case DgNotificationType.YourTurnToMove:
                    title = PlatformDependant.GetYourTurnNotificationTitle();
                    body = PlatformDependant.GetYourTurnNotificationText(opponentName);
                    break;
                // GameEnded needs non-null result and forfeit, since .Value throws
                // InvalidOperationException on null. forfeit is sent as "True" or "False".
                case DgNotificationType.GameEnded:
                    title = PlatformDependant.GetGameEndedNotificationTitle();
                    body = PlatformDependant.GetGameEndedNotificationText(opponentName, result, forfeit.Value);
                    data.Add("result", GameResultTypeHelper.GetKey(result.Value));
                    data.Add("forfeit", forfeit.ToString());
                    break;
                case DgNotificationType.RemindToPlay:
                    title = PlatformDependant.GetRemindToPlayNotificationTitle();
                    body = PlatformDependant.GetRemindToPlayNotificationText(opponentName);
                    break;
                case DgNotificationType.CanMakeOpponentAbandon:
                    // Only this type reads isMyTurn.
                    AssertTool.AssertNotNull(isMyTurn);
                    title = PlatformDependant.GetCanMakeOpponentAbandonNotificationTitle(isMyTurn.Value);
                    body = PlatformDependant.GetCanMakeOpponentAbandonNotificationText(opponentName, isMyTurn.Value);
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            var tokensToRemove = new List<string>();

            // Tokens are sent one after another, each send awaited before the next.
            foreach (var token in tokens)
            {
                var pairResult = await SendPushNotification(token, data, matchId, title, body);
                // A null result means the send succeeded.
                if (pairResult != null)
                {
                    var error = pairResult.first;
                    // second is true only for an unregistered token, which is queued for removal.
                    // Any other error is logged and the token is kept.
                    if (pairResult.second)
                    {
                        tokensToRemove.Add(token);
                    }
                    else
                    {
                        Logger.Log("SendGameUpdateNotificationPush ERROR | " + error);
                    }
                }
            }

            // No server call is made when every token succeeded or failed for other reasons.
            if (tokensToRemove.Any())
                server.RemoveNotificationTokens(playerId, tokensToRemove);
        }

        /// <summary>
        /// Returns null on success; otherwise it returns the error text and whether Firebase
        /// answered Unregistered. It never throws for a send failure.
        /// </summary>
        private static async Task<Pair<string, bool>> SendPushNotification(string token, IReadOnlyDictionary<string, string> data,
            int matchId, string title, string body)
        {
            // The match id is used as the Android tag and collapse key and as the APNs collapse
            // id. A newer notification for the same match can then replace the previous one on the
            // device.
            var message = new Message
            {
                Data = data,
                Token = token,
                Android = new FirebaseAdmin.Messaging.AndroidConfig
                {
                    Notification = new FirebaseAdmin.Messaging.AndroidNotification
                    {
                        Tag = matchId.ToString(),
                        ChannelId = "delayed_game_channel"
                    },
                    CollapseKey = matchId.ToString()
                },
                Apns = new FirebaseAdmin.Messaging.ApnsConfig
                {
                    Headers = new Dictionary<string, string> {{"apns-collapse-id", matchId.ToString()}}
                },
                Notification = new FirebaseAdmin.Messaging.Notification
                {
                    Title = title,
                    Body = body
                }
            };

            try
            {
                await FirebaseAdmin.Messaging.FirebaseMessaging.DefaultInstance.SendAsync(message);
            }
            catch (FirebaseAdmin.Messaging.FirebaseMessagingException e)
            {
                return new Pair<string, bool>(e.ToString(), e.MessagingErrorCode == FirebaseAdmin.Messaging.MessagingErrorCode.Unregistered);
            }
            catch (System.Exception e)
            {
                // Any non-Firebase failure counts as not unregistered, so the token stays.
                return new Pair<string, bool>(e.ToString(), false);
            }

            return null;
        }

        public override Color PrimaryColor => ClassicColors.primaryColor;

        public override Color SecondaryColor => ClassicColors.secondaryColor;

        public override Color SecondaryColorBitTransparent => ClassicColors.secondaryColorBitTransparent;
        public override Color SecondaryColorTransparent => ClassicColors.secondaryColorTransparent;
        public override Color SecondaryColorVeryTransparent => ClassicColors.secondaryColorVeryTransparent;

        public override Color DialogsBackgroundColor => ClassicColors.dialogBackgroundColor;

        public override Color EntryBackgroundColor => ClassicColors.entryBackgroundColor;

        /// <summary>
        /// Mobile platforms get their own chat background colour.
        /// </summary>
        public override Color TchatBackgroundColor => PlatformTool.IsMobile ? ClassicColors.mobileTchatBackgroundColor : ClassicColors.tchatBackgroundColor;

        public override Color RoomItemListBackgroundColor => ClassicColors.roomItemListBackgroundColor;

        public override Color DisablingFilterColor => ClassicColors.bitTransparentGreen;

        public override Color HandReliquateBackgroundColor => ClassicColors.handReliquateBackgroundColor;

        public override Color GameEndedLayoutHoverColor => ClassicColors.gameEndedLayoutHoverColor;
        public override Color GameEndedLayoutClickedColor => ClassicColors.gameEndedLayoutClickedColor;

        public override Color SpectateLayoutSelectedTabColor => ClassicColors.spectateSelectedTabColor;

        public override Color WordInsertionIndicatorColor => Color.Black;

        /// <summary>
        /// Nullable, so the base type can accept having no joker background.
        /// </summary>
        public override Color? JokerTileBackgroundColor => ClassicColors.JokerTileBackgroundColor;

        public override Color ReliquateDialogStillNumberTextColor => ClassicColors.ReliquateDialogStillNumberTextColor;

        /// <summary>
        /// These picker button colours return the base class values unchanged.
        /// </summary>
        public override Color PickerButtonIdleCheckedColor => base.PickerButtonIdleCheckedColor;

        public override Color PickerButtonImportantIdleCheckedColor => base.PickerButtonImportantIdleCheckedColor;

        public override Color PickerButtonMouseOverCheckedColor => base.PickerButtonMouseOverCheckedColor;

        public override Color PickerButtonImportantMouseOverCheckedColor => base.PickerButtonImportantMouseOverCheckedColor;

        public override Color PickerButtonClickedCheckedColor => base.PickerButtonClickedCheckedColor;

        public override Color PickerButtonImportantClickedCheckedColor => base.PickerButtonImportantClickedCheckedColor;

        public override Color PickerButtonDisabledCheckedColor => base.PickerButtonDisabledCheckedColor;

        public override Color PickerButtonClickedUncheckedBackgroundColor => base.PickerButtonClickedUncheckedBackgroundColor;

        public override Color PickerButtonMouseOverUncheckedColor => base.PickerButtonMouseOverUncheckedColor;

        #region paths

        /// <summary>
        /// One ClassicPaths instance is created per dependant and kept for its lifetime.
        /// </summary>
        public override BasePaths Paths { get; } = new ClassicPaths();

        #endregion
    }
}
