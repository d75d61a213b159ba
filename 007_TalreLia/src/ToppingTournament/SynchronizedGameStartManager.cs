/*
 * Waits for a server-announced start time for one online game, then launches the game on this
 * device when that moment arrives. Start resets the shared static state, shows a waiting dialog
 * and launches two background loops that share one cancellation token. PollStartTimeAsync asks the
 * API about every 2 s and turns the server's remaining time (start time minus server time) into a
 * target on the local tick clock. RefreshCountdownLoopAsync checks that target every 20 ms,
 * updates the countdown text and fires the start action once. Stop, the trigger and the "already
 * started" path cancel the token so both loops end. Dialog work is sent to the UI thread through
 * PlatformDependant.RunOnUiThread.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.ToppingTournament
{
    /// <summary>
    /// Manages polling of synchronized start time for online games.
    /// While waiting:
    ///   - every 2 seconds, calls the API to refresh heure_debut/heure_serveur;
    ///   - every 20 ms, updates countdown and triggers start when local tick timer elapses.
    /// </summary>
    public static class SynchronizedGameStartManager
    {
        /// <summary>
        /// Measured from the end of the previous request (see the end of the poll step), so a slow
        /// call delays the next one. For example, a 300 ms request puts the next poll about 2300 ms
        /// after the previous one began.
        /// </summary>
        private const int POLLING_INTERVAL_MS = 2000;
        /// <summary>
        /// Sets how precisely the start fires: it can be up to about 20 ms late, plus any thread
        /// scheduling delay.
        /// </summary>
        private const int COUNTDOWN_REFRESH_INTERVAL_MS = 20;
        private const string WAIT_START_PROGRESS_DIALOG_ID = "synchronized_online_game_start_waiting_dialog";
        /// <summary>
        /// Used to detect an open confirmation so a second one is not stacked, and to find and
        /// dismiss it when waiting ends.
        /// </summary>
        private const string BACK_TO_MENU_CONFIRM_DIALOG_ID = "synchronized_online_game_start_back_to_menu_confirm_dialog";
        private const string GAME_ALREADY_STARTED_DIALOG_ID = "synchronized_online_game_already_started_dialog";
        private const string WAIT_TITLE = "Partie synchronisée";
        /// <summary>
        /// Shown while no start time is known, and shown again by UpdateCountdownMessage when the
        /// server removes the start time.
        /// </summary>
        private const string WAIT_MESSAGE = "Cette partie démarrera automatiquement dès que l'arbitre aura donné le signal de départ...";

        /// <summary>
        /// Guards the schedule fields shared by the polling task, the countdown task and UI-thread
        /// calls to Stop.
        /// </summary>
        private static readonly Lock Locker = new();
        /// <summary>
        /// Holds the source for the current wait only. Start replaces it, and Stop or the trigger
        /// cancels it and sets it to null.
        /// </summary>
        private static CancellationTokenSource? PollingCancellationTokenSource { get; set; }
        private static ProgressDialog? WaitingDialog { get; set; }
        /// <summary>
        /// The value of TimeUtils.CurrentTickTimeMillis at which the game should start, or null
        /// while no start time is known. It is a local tick value rather than a wall-clock time, so
        /// an offset between the device clock and the server clock has no effect.
        /// </summary>
        private static long? ScheduledStartTickMs { get; set; }
        /// <summary>
        /// The server start time that produced the current target. A poll recomputes the target
        /// only when the server's start differs from this value, so repeated identical answers do
        /// not shift the target with each new latency.
        /// </summary>
        private static DateTime? LastScheduledStartDateTime { get; set; }
        /// <summary>
        /// Set when the target is reached so the start action runs only once per wait.
        /// </summary>
        private static bool StartTriggered { get; set; }
        /// <summary>
        /// The seconds value last written to the dialog. It lets the 20 ms loop skip UI updates
        /// when the number has not changed.
        /// </summary>
        private static int? LastDisplayedCountdownSeconds { get; set; }
        /// <summary>
        /// Sum of round-trip times recorded while no schedule exists. Its average is subtracted
        /// from the server's remaining time when the first schedule is set.
        /// </summary>
        private static long LatencySumBeforeScheduleMs { get; set; }
        /// <summary>
        /// For example, samples of 120, 80 and 100 ms give a count of 3, a sum of 300 and an
        /// average of 100 ms.
        /// </summary>
        private static int LatencySamplesBeforeScheduleCount { get; set; }

        /// <summary>
        /// Starts waiting for the server-provided synchronized start time.
        /// </summary>
        /// <param name="page">Page displaying global progress dialog</param>
        /// <param name="gameNumber">'numero' indicated in the XML file of the game to start</param>
        /// <param name="startGameAction">Action starting the game once synchronized start is reached</param>
        public static void Start(TrainingPage page, int gameNumber, Action startGameAction)
        {
            // Ends any previous wait first, so its loops and dialogs never run alongside the new
            // ones. Stop dismisses the dialog reference it captured, so the dialog created below
            // is not affected.
            Stop();
            StartTriggered = false;
            ScheduledStartTickMs = null;
            LastScheduledStartDateTime = null;
            LastDisplayedCountdownSeconds = null;
            LatencySumBeforeScheduleMs = 0;
            LatencySamplesBeforeScheduleCount = 0;
            // Created after Stop, so cancelling the old source cannot end the loops started here.
            PollingCancellationTokenSource = new CancellationTokenSource();
            Logger.Log("SyncStart: waiting started (game_num=" + gameNumber + ")");

            // The dialog's button opens a confirmation instead of leaving at once, because leaving
            // the waiting page means the game cannot be played.
            WaitingDialog = ProgressDialog.NewInstance(
                page,
                WAIT_TITLE,
                WAIT_MESSAGE,
                WAIT_START_PROGRESS_DIALOG_ID,
                "Retourner au menu",
                () =>
                {
                    Logger.Log("SyncStart: back-to-menu requested by user");
                    TryShowBackToMenuConfirmationDialog(page);
                });
            page.ShowDialog(WaitingDialog);

            // Captured once, so both loops keep seeing the cancellation after the property is set
            // to null.
            CancellationToken cancellationToken = PollingCancellationTokenSource.Token;
            // Passing the token means a wait cancelled before the task is scheduled never starts
            // it. Poll errors are caught inside the loop.
            _ = Task.Run(async () => await PollStartTimeAsync(page, gameNumber, cancellationToken), cancellationToken);
            _ = Task.Run(async () => await RefreshCountdownLoopAsync(startGameAction, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Stops the polling (page closed, team leader refused, game actually started, etc.)
        /// </summary>
        public static void Stop()
        {
            // Called from Start, from the back-to-menu confirmation on the UI thread, and from the
            // polling task through ShowGameAlreadyStartedDialog.
            Logger.Log("SyncStart: stop requested");
            lock (Locker)
            {
                try
                {
                    // Any exception from Cancel, such as one thrown by a callback registered on
                    // the token, is swallowed so the reset below still runs.
                    PollingCancellationTokenSource?.Cancel();
                }
                catch (Exception)
                {
                }
                PollingCancellationTokenSource = null;
                ScheduledStartTickMs = null;
                LastScheduledStartDateTime = null;
                StartTriggered = false;
                LastDisplayedCountdownSeconds = null;
                LatencySumBeforeScheduleMs = 0;
                LatencySamplesBeforeScheduleCount = 0;
            }

            // The reference is captured before the field is cleared, so the UI-thread callback
            // closes this wait's dialog even if Start has already stored a new one.
            ProgressDialog? dialog = WaitingDialog;
            WaitingDialog = null;
            PlatformDependant.RunOnUiThread(() =>
            {
                dialog?.Dismiss();
                TryDismissBackToMenuConfirmationDialog();
            });
        }

        /// <summary>
        /// Each due poll has three outcomes. If both times are present, a schedule is set or moved.
        /// If the server answers OK with a time missing, the schedule is cleared. If the request
        /// fails or the server answers NOK, nothing changes. The loop ends on cancellation or when
        /// the game turns out to be already running.
        /// </summary>
        private static async Task PollStartTimeAsync(TrainingPage page, int gameNumber, CancellationToken cancellationToken)
        {
            // Zero makes the first poll happen immediately.
            long nextPollingTickMs = 0;
            while (!cancellationToken.IsCancellationRequested)
            {
                long currentTickMs = TimeUtils.CurrentTickTimeMillis();
                if (currentTickMs >= nextPollingTickMs)
                {
                    try
                    {
                        long requestStartTickMs = TimeUtils.CurrentTickTimeMillis();
                        // Returns null on a transport error or an empty response, and IsOk false
                        // on a NOK answer. Neither case matches a branch below, so the existing
                        // schedule is kept.
                        RetrieveStartTimeResult? startTimeResult = await RetrieveStartTimeAsync(gameNumber, cancellationToken);
                        // Measures the full round trip on the tick clock. The clamp to zero keeps
                        // a sample from ever being negative.
                        long requestLatencyMs = Math.Max(0, TimeUtils.CurrentTickTimeMillis() - requestStartTickMs);
                        if (startTimeResult != null && startTimeResult.IsOk && startTimeResult.StartDateTime != null && startTimeResult.ServerDateTime != null)
                        {
                            bool scheduleUpdated = false;
                            long pollingLatencyMs = 0;
                            string? latencySource = null;
                            int latencySamplesUsed = 0;
                            long? scheduledTickMs = null;
                            long? distanceMs = null;

                            lock (Locker)
                            {
                                // Checked again under the lock, so a response that arrives after
                                // Stop or the trigger does not write a schedule into state that
                                // has already been reset.
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }

                                // Only a new or moved server start time triggers a recomputation.
                                // An unchanged one keeps the existing target.
                                bool scheduleChangedOrMissing = LastScheduledStartDateTime == null || LastScheduledStartDateTime.Value != startTimeResult.StartDateTime.Value;
                                bool alreadyScheduled = ScheduledStartTickMs.HasValue;

                                if (scheduleChangedOrMissing)
                                {
                                    TimeSpan serverRemaining = startTimeResult.StartDateTime.Value - startTimeResult.ServerDateTime.Value;
                                    // Applies only when no schedule existed and the start is
                                    // already past, meaning the page was opened late, so access is
                                    // blocked. If a schedule already exists and the start moves
                                    // into the past, the branch is skipped. For example, -500 ms
                                    // becomes max(0, -500) = 0, and the game triggers at once.
                                    if (!alreadyScheduled && serverRemaining.TotalMilliseconds <= 0)
                                    {
                                        // If the game already fired or waiting was stopped, the
                                        // loop ends without showing the blocking dialog.
                                        if (StartTriggered || cancellationToken.IsCancellationRequested)
                                        {
                                            break;
                                        }

                                        Logger.Log("SyncStart: game already started when opening page, blocking access");
                                        ShowGameAlreadyStartedDialog(page, startTimeResult.StartDateTime.Value);
                                        break;
                                    }

                                    if (!alreadyScheduled)
                                    {
                                        // Before schedule locking, prefer averaged polling latency
                                        // over a single instantaneous value to smooth transient jitter.
                                        if (LatencySamplesBeforeScheduleCount > 0)
                                        {
                                            // Integer average of the earlier samples. The current
                                            // request's latency is not part of it.
                                            pollingLatencyMs = LatencySumBeforeScheduleMs / LatencySamplesBeforeScheduleCount;
                                            latencySource = "average";
                                            latencySamplesUsed = LatencySamplesBeforeScheduleCount;
                                        }
                                        else
                                        {
                                            pollingLatencyMs = requestLatencyMs;
                                            latencySource = "instant";
                                        }
                                    }
                                    else
                                    {
                                        // Once a schedule exists, a moved start time is applied
                                        // without any latency correction, because pollingLatencyMs
                                        // stays 0.
                                        latencySource = "disabled_after_schedule";
                                    }

                                    // For example, a start 5000 ms after server time with 200 ms
                                    // of latency gives 4800. The target is then now + 4800 on the
                                    // tick clock. The clamp keeps the target from landing before
                                    // the current tick.
                                    long correctedRemainingMs = Math.Max(0, (long)serverRemaining.TotalMilliseconds - pollingLatencyMs);
                                    long localTargetTickMs = TimeUtils.CurrentTickTimeMillis() + correctedRemainingMs;
                                    ScheduledStartTickMs = localTargetTickMs;
                                    LastScheduledStartDateTime = startTimeResult.StartDateTime.Value;
                                    scheduleUpdated = true;
                                    scheduledTickMs = localTargetTickMs;
                                    distanceMs = (long)serverRemaining.TotalMilliseconds;
                                }

                                // Samples are collected only while no schedule exists. On the poll
                                // that creates the schedule, HasValue is already true, so that
                                // sample is not added.
                                if (!ScheduledStartTickMs.HasValue)
                                {
                                    LatencySumBeforeScheduleMs += requestLatencyMs;
                                    LatencySamplesBeforeScheduleCount++;
                                }
                            }

                            if (scheduleUpdated)
                            {
                                // Logged outside the lock, using values copied while the lock was
                                // held.
                                Logger.Log("SyncStart: schedule updated (start=" + DateTools.DateToString(startTimeResult.StartDateTime.Value, "yyyy-MM-ddTHH:mm:ssK") + ", server=" + DateTools.DateToString(startTimeResult.ServerDateTime.Value, "yyyy-MM-ddTHH:mm:ssK") + ", in_ms=" + distanceMs.Value + ", latency_applied_ms=" + pollingLatencyMs + ", latency_source=" + latencySource + ", latency_avg_samples=" + latencySamplesUsed + ", target_tick_ms=" + scheduledTickMs.Value + ")");
                            }
                        }
                        else if (startTimeResult != null && startTimeResult.IsOk)
                        {
                            // The server answered OK but gave no start time, no server time, or
                            // one that could not be parsed. The schedule is dropped so the
                            // countdown returns to the waiting text, and the latency sample is
                            // still recorded for the next scheduling.
                            bool hadSchedule;
                            lock (Locker)
                            {
                                if (cancellationToken.IsCancellationRequested)
                                {
                                    break;
                                }

                                hadSchedule = ScheduledStartTickMs.HasValue;
                                ScheduledStartTickMs = null;
                                LastScheduledStartDateTime = null;
                                LatencySumBeforeScheduleMs += requestLatencyMs;
                                LatencySamplesBeforeScheduleCount++;
                            }

                            if (hadSchedule)
                            {
                                Logger.Log("SyncStart: schedule cleared (heure_debut removed)");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any error is logged and polling continues on the normal interval.
                        Logger.Log("SynchronizedGameStartManager poll error: " + ex);
                    }

                    // Timed from after the request, so requests never overlap.
                    nextPollingTickMs = TimeUtils.CurrentTickTimeMillis() + POLLING_INTERVAL_MS;
                }

                long remainingUntilPollingMs = Math.Max(0, nextPollingTickMs - TimeUtils.CurrentTickTimeMillis());
                // The loop sleeps until the next poll is due. A cancellation during the delay
                // throws TaskCanceledException, which ends the loop.
                int delayUntilNextRefreshMs = (int)Math.Max(0, remainingUntilPollingMs);
                if (delayUntilNextRefreshMs > 0)
                {
                    try
                    {
                        await Task.Delay(delayUntilNextRefreshMs, cancellationToken);
                    }
                    catch (TaskCanceledException)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the trigger before updating the text, so the moment the target is reached
        /// launches the game instead of redrawing the countdown. It returns after triggering, and
        /// the trigger cancels the token, which also ends the polling loop.
        /// </summary>
        private static async Task RefreshCountdownLoopAsync(Action startGameAction, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (TryTriggerStart(startGameAction))
                {
                    return;
                }

                UpdateCountdownMessage();
                try
                {
                    await Task.Delay(COUNTDOWN_REFRESH_INTERVAL_MS, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Decides under the lock and acts outside it. It returns true only on the call that
        /// switches StartTriggered from false to true.
        /// </summary>
        private static bool TryTriggerStart(Action startGameAction)
        {
            bool startNow = false;

            lock (Locker)
            {
                if (!StartTriggered && ScheduledStartTickMs != null && TimeUtils.CurrentTickTimeMillis() >= ScheduledStartTickMs.Value)
                {
                    StartTriggered = true;
                    startNow = true;
                }
            }

            if (!startNow)
            {
                return false;
            }

            Logger.Log("SyncStart: scheduled time reached, launching game now");
            ProgressDialog? waitingDialog = WaitingDialog;
            // Cleared so that a later Stop does not try to dismiss this dialog again.
            WaitingDialog = null;
            PlatformDependant.RunOnUiThread(() =>
            {
                waitingDialog?.Dismiss();
                TryDismissBackToMenuConfirmationDialog();
                try
                {
                    // Exceptions from the start action are logged here so they do not escape the
                    // UI-thread callback.
                    startGameAction?.Invoke();
                }
                catch (Exception ex)
                {
                    Logger.Log("SyncStart: start action failed: " + ex);
                }
            });

            // Cancels the token to end the polling loop. StartTriggered and ScheduledStartTickMs
            // keep their values until the next Start or Stop.
            lock (Locker)
            {
                PollingCancellationTokenSource?.Cancel();
                PollingCancellationTokenSource = null;
                LastDisplayedCountdownSeconds = null;
                LatencySumBeforeScheduleMs = 0;
                LatencySamplesBeforeScheduleCount = 0;
            }
            return true;
        }

        private static void TryShowBackToMenuConfirmationDialog(TrainingPage page)
        {
            // Returns early when a confirmation is already showing, so repeated presses do not
            // stack dialogs.
            if (page.FindDialogById(BACK_TO_MENU_CONFIRM_DIALOG_ID) != null)
            {
                return;
            }

            SimpleAskDialog confirmDialog = SimpleAskDialog.NewInstance(
                page,
                "Quitter la partie",
                "Voulez-vous vraiment retourner au menu ?\n\n//Attention//, vous ne pourrez pas jouer la partie si elle démarre et que vous n'êtes plus sur cet écran d'attente.",
                BACK_TO_MENU_CONFIRM_DIALOG_ID,
                true);

            // This button gets no action, so choosing it runs nothing here and the wait goes on.
            confirmDialog.SetButton(
                BaseAskDialog.ButtonType.NEGATIVE,
                "Annuler",
                null,
                false);

            confirmDialog.SetButton(
                BaseAskDialog.ButtonType.POSITIVE,
                "Retourner au menu",
                () =>
                {
                    Logger.Log("SyncStart: back-to-menu confirmed by user");
                    // Stop runs before the page closes, so both loops end and the waiting dialogs
                    // are dismissed first.
                    Stop();
                    page.ClosePage();
                },
                false);

            page.ShowDialog(confirmDialog);
        }

        private static void TryDismissBackToMenuConfirmationDialog()
        {
            // Looks on whichever page is current, because Stop has no page parameter. If the
            // waiting page is no longer current, its confirmation is not found here.
            BasePage currentPage = PlatformDependant.CurrentPage;
            BaseDialog? confirmDialog = currentPage.FindDialogById(BACK_TO_MENU_CONFIRM_DIALOG_ID);
            confirmDialog?.Dismiss();
        }

        private static void ShowGameAlreadyStartedDialog(TrainingPage page, DateTime startDateTime)
        {
            // Stop ends the wait before the blocking dialog is built on the UI thread. The
            // dialog's only button closes the page.
            Stop();
            PlatformDependant.RunOnUiThread(() =>
            {
                // Null if formatting fails, in which case the message ends with a plain period and
                // no time.
                string? startTimeForDisplay = GetDisplayStartTime(startDateTime);
                string message = "Vous ne pouvez pas jouer cette partie synchronisée car elle est déjà en cours ou terminée"
                                    + (startTimeForDisplay != null ? " (débutée à //" + startTimeForDisplay + "//)." : ".");

                SimpleAskDialog dialog = SimpleAskDialog.NewInstance(
                    page,
                    "Partie en cours",
                    message,
                    GAME_ALREADY_STARTED_DIALOG_ID,
                    false);

                dialog.SetButton(
                    BaseAskDialog.ButtonType.POSITIVE,
                    "Retourner au menu",
                    () => page.ClosePage(),
                    false);

                page.ShowDialog(dialog);
            });
        }

        private static string? GetDisplayStartTime(DateTime startDateTime)
        {
            try
            {
                // The value was converted to local time by ParseIsoDateTime, so it is shown in the
                // device's time zone.
                return DateTools.DateToString(startDateTime, "HH:mm:ss");
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static Task<RetrieveStartTimeResult?> RetrieveStartTimeAsync(int gameNumber, CancellationToken cancellationToken)
        {
            // Runs the blocking request on the thread pool. The token only prevents a request that
            // has not started yet; it does not abort one in progress.
            return Task.Run(() =>
            {
                string url = DownloadGameTool.UrlApiDownloadGames
                             + "?action=heure_debut"
                             + "&numero=" + gameNumber
                             + "&" + ConnectionTool.GetGlobalApiParams;

                JObject? result = null;
                string? error = ConnectionTool.SendGetRequest(url, ref result);
                if (error != null)
                {
                    Logger.Log("SynchronizedGameStartManager API error: " + error);
                    return null;
                }
                if (result == null)
                {
                    Logger.Log("SynchronizedGameStartManager API error: empty response");
                    return null;
                }

                // A missing or false "ok" value returns a result with IsOk false and no times,
                // which the poll ignores.
                if (!ParseOk(result["ok"]))
                {
                    Logger.Log("SynchronizedGameStartManager API NOK: " + (string?)result["erreur"]);
                    return new RetrieveStartTimeResult(false, null, null);
                }

                // A missing key and a JSON null both give null here, which later clears the
                // schedule.
                string? startTimeString = result.TryGetValue("heure_debut", out var startTimeToken)
                    ? (string?)startTimeToken
                    : null;

                string? serverTimeString = result.TryGetValue("heure_serveur", out var serverTimeToken)
                    ? (string?)serverTimeToken
                    : null;

                DateTime? startDateTime = ParseIsoDateTime(startTimeString);
                DateTime? serverDateTime = ParseIsoDateTime(serverTimeString);
                return new RetrieveStartTimeResult(true, startDateTime, serverDateTime);
            }, cancellationToken);
        }

        /// <summary>
        /// Accepts a JSON boolean, or a string that bool.TryParse reads as true (the check ignores
        /// case). Anything else, including a number, counts as not OK.
        /// </summary>
        private static bool ParseOk(JToken? token)
        {
            if (token == null)
            {
                return false;
            }

            if (token.Type == JTokenType.Boolean)
            {
                return (bool)token;
            }

            return token.Type == JTokenType.String && bool.TryParse((string)token, out bool value) && value;
        }

        private static DateTime? ParseIsoDateTime(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // A value with an offset keeps it. A value without one is read as local time.
            if (!DateTimeOffset.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTimeOffset parsedValue))
            {
                return null;
            }

            // Both times are converted to local time in the same way, so the time zone cancels out
            // when the poll subtracts them.
            return parsedValue.LocalDateTime;
        }

        private static void UpdateCountdownMessage()
        {
            // Null after the trigger or Stop, in which case nothing is drawn.
            ProgressDialog? dialog = WaitingDialog;
            if (dialog == null)
            {
                return;
            }

            // Keep the countdown in whole seconds, rounded up, so "1s" does not disappear too early.
            int? secondsRemaining = null;
            lock (Locker)
            {
                if (ScheduledStartTickMs != null)
                {
                    long millisecondsRemaining = Math.Max(0, ScheduledStartTickMs.Value - TimeUtils.CurrentTickTimeMillis());
                    // Rounded up. For example, 2500 ms shows 3 s, 1 ms shows 1 s, and only 0 ms
                    // shows 0.
                    secondsRemaining = (int)Math.Ceiling(millisecondsRemaining / 1000.0);
                }
            }

            if (secondsRemaining == null)
            {
                // The text is restored to the waiting message only if a countdown was on screen
                // when the schedule disappeared.
                if (LastDisplayedCountdownSeconds == null)
                {
                    return;
                }

                LastDisplayedCountdownSeconds = null;
                PlatformDependant.RunOnUiThread(() =>
                {
                    dialog.UpdateTitleAndMessage(WAIT_TITLE, WAIT_MESSAGE);
                });
                return;
            }

            // Unchanged seconds skip the UI post, so the dialog is redrawn about once per second
            // even though the loop runs every 20 ms.
            if (LastDisplayedCountdownSeconds != null && LastDisplayedCountdownSeconds == secondsRemaining)
            {
                return;
            }

            LastDisplayedCountdownSeconds = secondsRemaining;
            // Zero seconds shows a message with no number. This appears only in the short gap
            // before the trigger fires.
            string message = secondsRemaining > 0 ? "Démarrage de la partie dans " + secondsRemaining + "s..." : "Démarrage de la partie...";
            PlatformDependant.RunOnUiThread(() =>
            {
                dialog.UpdateTitleAndMessage(WAIT_TITLE, message);
            });
        }

        /// <summary>
        /// IsOk false means the server answered NOK. IsOk true with a null time means no start has
        /// been announced or its value could not be parsed.
        /// </summary>
        private sealed class RetrieveStartTimeResult
        {
            public RetrieveStartTimeResult(bool isOk, DateTime? startDateTime, DateTime? serverDateTime)
            {
                IsOk = isOk;
                StartDateTime = startDateTime;
                ServerDateTime = serverDateTime;
            }

            public bool IsOk { get; }

            public DateTime? StartDateTime { get; }

            public DateTime? ServerDateTime { get; }
        }
    }
}
