/*
 * Supplies the Classic app's macOS answers to the shared platform layer. App identity and versions
 * come from ClassicOptions and the main bundle's Info.plist, colors come from ClassicColors, and
 * subscription purchases go to the store billing tool. The one member with real logic,
 * SendDgNotificationPush, turns a deferred-game event into a French title and body plus a
 * dictionary of string data, then sends that same message to each device token. The properties are
 * expression-bodied, so they read their sources on every access and keep no state of their own.
 */
using Classic.pages;
using Classic.utils;
using Newtonsoft.Json;
using TalreLia.Code;
using TalreLia.connection;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

#nullable enable

namespace Classic.MacOS
{
    public class MacOSClassicDependant : MacOsDependant
    {
        protected override AppType AppTypeOfApp => AppType.CLASSIJEU;

        public override string ContractedAppName => ClassicOptions.ContractedAppName;

        public override string OnlineModeVersion => ClassicOptions.ClassicVersion;

        /// <summary>
        /// Reads the build number from CFBundleVersion and yields an empty string when that lookup
        /// gives null.
        /// </summary>
        public override string AppVersion => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleVersion"]?.ToString() ?? "";

        public override string AppVersionString => Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();

        /// <summary>
        /// Built from the server flag and OnlineModeVersion: with version "3.2" a server gets
        /// "-test_server_3.2" and a client gets "-test_3.2".
        /// </summary>
        private string ClassicVersionStr => "-test" + (BasePage.Connector.IsServer ? "_server": "") + "_" + OnlineModeVersion;

        /// <summary>
        /// The subscription is bought from the store (the Mac App Store's in-app purchase).
        /// </summary>
        public override void AskPurchaseAnnualSubscription(BasePage basePage) => Classic.tools.StoreBillingTool.Purchase(basePage);

        protected override string AppNameOfApp => ClassicOptions.AppName;

        /// <summary>
        /// Each color override returns a fixed value from ClassicColors, except
        /// DisablingFilterColor, which uses bitTransparentGreen, and WordInsertionIndicatorColor,
        /// which is plain black.
        /// </summary>
        public override Color PrimaryColor => ClassicColors.primaryColor;

        public override Color SecondaryColor => ClassicColors.secondaryColor;

        public override Color SecondaryColorBitTransparent => ClassicColors.secondaryColorBitTransparent;

        public override Color SecondaryColorTransparent => ClassicColors.secondaryColorTransparent;

        public override Color SecondaryColorVeryTransparent => ClassicColors.secondaryColorVeryTransparent;

        public override Color EntryBackgroundColor => ClassicColors.entryBackgroundColor;

        public override Color TchatBackgroundColor => ClassicColors.tchatBackgroundColor;

        public override Color RoomItemListBackgroundColor => ClassicColors.roomItemListBackgroundColor;

        public override Color DisablingFilterColor => ClassicColors.bitTransparentGreen;

        public override Color HandReliquateBackgroundColor => ClassicColors.handReliquateBackgroundColor;

        public override Color GameEndedLayoutHoverColor => ClassicColors.gameEndedLayoutHoverColor;

        public override Color GameEndedLayoutClickedColor => ClassicColors.gameEndedLayoutClickedColor;

        public override Color SpectateLayoutSelectedTabColor => ClassicColors.spectateSelectedTabColor;

        public override Color WordInsertionIndicatorColor => Microsoft.Maui.Graphics.Colors.Black;

        public override Color JokerTileBackgroundColor => ClassicColors.JokerTileBackgroundColor;

        public override Color ReliquateDialogStillNumberTextColor => ClassicColors.ReliquateDialogStillNumberTextColor;

        /// <summary>
        /// As the WPF layer: one notification for the match, sent to each device token in turn,
        /// here through the push messaging stand-in.
        /// </summary>
        public override void SendDgNotificationPush(IServer server, DgNotificationType type, string playerId, IEnumerable<string> tokens,
            int matchId, string opponentName, GlobalGameSettings? settings, GameResultType? result, bool? forfeit, bool? isMyTurn = null)
        {
            // Every notification carries these three entries, and the INVITATION and GAME_ENDED
            // cases add more keys.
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
                case DgNotificationType.INVITATION:
                    title = "Invitation à une partie en différé";
                    body = $"{opponentName} vous invite à jouer une partie en différé.";
                    // Settings are serialized to JSON text because every data value must be a
                    // string.
                    data.Add("settings", JsonConvert.SerializeObject(settings));
                    break;
                case DgNotificationType.OPPONENT_ASKED_CANCEL:
                    title = "Demande d'annulation";
                    body = $"{opponentName} demande l'annulation de votre partie en différé.";
                    break;
                case DgNotificationType.OPPONENT_PLAYED:
                    title = "À vous de jouer";
                    body = $"{opponentName} a joué : c'est à votre tour de jouer.";
                    break;
                case DgNotificationType.GAME_ENDED:
                    title = "Partie terminée";
                    // A draw ignores forfeit. Otherwise WON gives "gagné" and any other result
                    // gives "perdu", and a true forfeit adds " par abandon", so a forfeited loss
                    // ends with "perdu votre partie contre {opponentName} par abandon.".
                    body = result == GameResultType.DRAW ? $"Votre partie contre {opponentName} se termine par une égalité."
                        : $"Vous avez {(result == GameResultType.WON ? "gagné" : "perdu")} votre partie contre {opponentName}{(forfeit.Value ? " par abandon" : "")}.";
                    // GAME_ENDED expects result to be set, and forfeit too unless the game is a
                    // draw, since their .Value is read.
                    data.Add("result", GameResultTypeHelper.GetKey(result.Value));
                    // The bool is written with its ToString form, such as "True" or "False".
                    data.Add("forfeit", forfeit.ToString());
                    break;
                case DgNotificationType.REMIND_TO_PLAY:
                    title = "N'oubliez pas de jouer";
                    body = $"{opponentName} attend votre coup dans votre partie en différé.";
                    break;
                case DgNotificationType.CAN_MAKE_OPP_ABANDON:
                    // Both texts depend on whose turn it is.
                    AssertTool.AssertNotNull(isMyTurn);
                    // AssertNotNull above checks isMyTurn before .Value is read. True warns the
                    // player that the opponent may force them to abandon, and false tells them
                    // they can force the opponent to abandon.
                    title = isMyTurn.Value ? "Partie bientôt perdue" : "Abandon possible";
                    body = isMyTurn.Value ? $"{opponentName} peut maintenant vous faire abandonner : jouez votre coup."
                        : $"{opponentName} n'a pas joué à temps : vous pouvez le faire abandonner.";
                    break;
                default:
                    // An unknown type throws before any token is sent.
                    throw new System.ArgumentOutOfRangeException();
            }

            // The same title, body and data go to each token, and an empty token list sends
            // nothing.
            foreach (var token in tokens)
                Stubs.Push.PushMessaging.Send(token, title, body, data);
        }
    }
}
