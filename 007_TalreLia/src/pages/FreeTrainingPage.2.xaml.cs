/*
 * Drives the free training game screen: it reacts to button, key and list clicks, shows
 * confirmation and tip dialogs, resizes the right-hand words list, saves round state and pushes
 * scores online, while the round data itself lives in the IFreeTraining object read through
 * FreeTrainingImpl. Loading a saved game runs ShowLoadGameDialog first, then GameLoaded or
 * GameLoadingFailed, which hide that same dialog before going on. Each drawn hand goes through
 * HandLettersDrawn, which records history, saves, and after a short delay starts the next round.
 * Online score sends are chained through SyncOnlineCode.LastAppUserScoreTask so each send waits
 * for the one before it.
 */
using TalreLia.dialogs.state;
using TalreLia.pagesimpl;
using TalreLia.drivengame;
using TalreLia.sndmail;

using System.Text;
using Sentry;
using System.Threading.Tasks;
using Microsoft.Maui.Animations;
using TalreLia.dialogs;
using TalreLia.utils;
using TalreLia.utils.bubble;
using TalreLia.utils.drivengame;
using TalreLia.board;
using TalreLia.save;

using static TalreLia.save.ModeFileContainer;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalreLia.highlight;
using TalreLia.utils.statistics;
using TalreLia.sound;
using TalreLia.utils.touchmagnet;

namespace TalreLia.pages;


/// <summary>
/// Free training page; it also implements the ILoadingGamePage callbacks defined below: show and
/// hide the loading dialog, game loaded, and loading failed.
/// </summary>
public class FreeTrainingPage : TrainingPage, ILoadingGamePage
{

    // Allows to avoid a specific reveal when initializing an online tournament.
    public override bool IsDuplicateTournamentMode { get; set; } = false;

    /// <summary>
    /// Nothing is set up here; game state is built in Init, which starts or restarts a game.
    /// </summary>
    public FreeTrainingPage() {
    }

    /// <summary>
    /// Holds all round state: displayed state, words, seed, scores and training container. Every
    /// handler reads it into a local fi. It starts as null! so the compiler treats it as non-null,
    /// and no handler here checks it for null.
    /// </summary>
    private IFreeTraining FreeTrainingImpl { set; get; } = null!;

    /// <summary>
    /// Replaced by a new instance on each ShowLoadGameDialog call and null until the first one,
    /// which is why HideLoadGameDialog checks it before hiding.
    /// </summary>
    private TalreLia.dialogs.ProgressDialog LoadGameProgressDialog { set; get; } = null!;

    /// <summary>
    /// Toggled by the hide/show list button. UpdateRightGridRowDefinitions reads it to place the
    /// words list, but only while the user is searching or the optimized word is revealed.
    /// </summary>
    private bool ShouldExpandWordsList { set; get; }

    #region Load an in progress game releated

    /// <summary>
    /// Refuses while the game is being reinitialized, with a toast in debug builds only. Otherwise
    /// it creates a fresh progress dialog and shows it modal over this page.
    /// </summary>
    public void ShowLoadGameDialog() {
        if (IsReinitializingGameNativeProperty == true) {
            if (PeldenixConstants.DEBUG) {
                MauiUtilsCenter.ShowToast("Init in progress, can not load the game", MauiToastDurationMoreThanShort);
            }
            return;
        }
        // A new dialog replaces any earlier one, so the later Hide calls in GameLoaded and
        // GameLoadingFailed act on this instance.
        LoadGameProgressDialog = new TalreLia.dialogs.ProgressDialog(PeldenixResources.GetString("sky_pa_accessing_storage_service"));
        // Block user interactions with the underlying page
        LoadGameProgressDialog.ShowModal(this);
    }

    public void HideLoadGameDialog() {
        if (LoadGameProgressDialog != null) {
            // We could be hiding the dialog because the application is quitting to save resources.
            LoadGameProgressDialog.Hide();
        }
    }

    /// <summary>
    /// Hides the loading dialog and only once it is gone stores the storage and resumes the game,
    /// so the board is not rebuilt under a visible dialog. Reinitialization is checked again inside
    /// the callback because it may have started while the dialog was up. With any replay mode the
    /// stored game opens as a replay; otherwise play continues. It relies on ShowLoadGameDialog
    /// having set LoadGameProgressDialog first.
    /// </summary>
    public void GameLoaded(IGameStorage gameStorage, TrainingMode mode) {
        LoadGameProgressDialog.Hide(

            postHideRunnable: delegate
                              {
                                  // Assigned before the reinit check, so the loaded storage is
                                  // kept even when resuming is refused.
                                  GameStorage = gameStorage;
                                  if (IsReinitializingGameNativeProperty == true) {
                                      if (PeldenixConstants.DEBUG) {
                                          MauiUtilsCenter.ShowToast("Init in progress, can not load the game", MauiToastDurationMoreThanShort);
                                      }
                                      return;
                                  }
                                  // Both branches load the in-progress game for the same mode;
                                  // only the way it is then started differs.
                                  if (NaturalReplayMode != ReplayMode.NONE) {
                                      StoredGameContainer storedGame = GameStorage.LoadInProgressGame(mode);
                                      StartReplayModeFromFile(storedGame, mode);
                                  } else {
                                      StoredGameContainer storedGame = GameStorage.LoadInProgressGame(mode);
                                      StartContinueGame(storedGame, mode);
                                  }
                              }
        );
    }

    /// <summary>
    /// May happen if no file found. On Android, the message will be displayed on the application layer side,
    /// since it would have no sense to show it in the library.
    /// </summary>
    public void GameLoadingFailed() {
        // In replay mode a failed load cannot fall back to a new game, so it reports the problem
        // and leaves the page. Otherwise, when a storage exists, it reports and starts a fresh
        // game without closing the menu. When not replaying and GameStorage is null, this method
        // does nothing.
        if (NaturalReplayMode != ReplayMode.NONE) {
            LoadGameProgressDialog.Hide(

                postHideRunnable: delegate
                                  {
                                      SignalRelatedMalfunction(PeldenixResources.GetString("sky_pa_replay_state_impossible_to_load"));
                                      TryGoBackToPreviousPage();
                                  }
            );
        } else if (GameStorage != null) {
            LoadGameProgressDialog.Hide(

                postHideRunnable: delegate
                                  {
                                      SignalRelatedMalfunction("GameStorage");
                                      StartNewGame(false);
                                  }
            );
        }
    }

    #endregion

    /// <summary>
    /// On the first init a default game is started. On later inits the game restarts with the
    /// DrivenGame and StartNewGameActionType that StartNewGame stored on FreeTrainingImpl, so a
    /// rebuilt page resumes the same kind of game. The narrator voice prompt is tried after the
    /// start on every init.
    /// </summary>
    public override void Init(bool isFirstInit) {
        base.Init(isFirstInit);

        if (isFirstInit) {
            // Start a French board
            StartNewGame(false);
        } else {
            var fi = FreeTrainingImpl;
            StartNewGame(false,
                drivenGame: fi.DrivenGame,
                startNewGameActionType: fi.StartNewGameActionType);
        }

        TryShowNarratorVoiceDialog();
    }

    /// <summary>
    /// Speaks a fixed list of words one by one on background threads. It waits 3.5 s, then
    /// TestSpeechRecurs speaks one word every 2 s. With these six words, speech is queued at about
    /// 3.5, 5.5, 7.5, 9.5, 11.5 and 13.5 s. Any exception on these threads, an interrupted sleep
    /// included, is caught and ignored.
    /// </summary>
    private void TestSpeech() {
        new Thread(new ThreadStart(delegate
                                   {
                                       try {
                                           Thread.Sleep(3500);
                                           List<string> toSpeak = ["riz", "yoga", "rire", "euro", "ace", "bac"];
                                           TestSpeechRecurs(toSpeak);
                                       } catch (Exception) {

                                       }
                                   })).Start();
    }

    /// <summary>
    /// Takes the head word off the shared list, which mutates it, and speaks it on the UI thread
    /// only if a game is loaded. If words remain, it starts a new thread that sleeps 2 s and
    /// recurses. The list must not be empty, since words[0] throws on an empty list.
    /// </summary>
    private void TestSpeechRecurs(List<string> words) {
        string text = words[0];
        words.RemoveAt(0);
        // The text is read into a local before the list shrinks, so the UI delegate speaks the
        // right word even if it runs later.
        RunOnUiThread(delegate
                      {
                          if (IsGameLoaded()) {
                              TextToSpeechCenter.PlayText(text);
                          }
                      });
        if (words.Count != 0) {
            new Thread(new ThreadStart(delegate
                                       {
                                           try {
                                               Thread.Sleep(2000);
                                               TestSpeechRecurs(words);
                                           } catch (Exception) {

                                           }
                                       })).Start();
        }
    }

    #region Narrator voice dialog releated

    /// <summary>
    /// Same as TryShowTimeBetweenRoundsDialog().
    /// </summary>
    private void TryShowNarratorVoiceDialog() {
        // The prompt needs all of these: not in duplicate tournament mode, narrator voice off, and
        // a recorded last-informed time. A null time means no prompt. The 24 * 4 threshold is 96
        // hours, so a prompt given 95 hours ago is skipped and one given 97 hours ago is shown,
        // provided no CompleteDialog is open.
        if (IsDuplicateTournamentMode == false && !NarratorVoiceSound && LastTimeNarratorVoiceWasInformed != null) {
            TimeSpan timeSpan = DateTime.Now - ((DateTime)LastTimeNarratorVoiceWasInformed);
            if (timeSpan.TotalHours >= 24 * 4) {
                // Avoid to delay current dialogs like to display bubbles.
                // Just display it if no dialog is displayed.
                CompleteDialog? completeDialog = CompleteDialog.GetCurrentInstance();
                if (completeDialog == null) {
                    // Skipped when a CompleteDialog is already open; the prompt is tried again on
                    // a later init instead of stacking.
                    ShowNarratorVoiceSoundDialog(PeldenixParams.SaveHpfForceStatePrefKeyPath, TrainingMode.TRAIN_MODE);
                }
            }
        }
    }

    #endregion

    #region Time between rounds dialog releated

    /// <summary>
    /// Same as TryShowNarratorVoiceDialog().
    /// </summary>
    private void TryShowTimeBetweenRoundsDialog() {
        // Same pattern as the narrator prompt. It runs only outside duplicate tournament mode,
        // with no showcase bubble open and time-between-rounds set to none. The last ask must be
        // no later than the fixed cutoff and at least 24 * 5 = 120 hours old; an ask made 100
        // hours ago is skipped.
        if (IsDuplicateTournamentMode == false && !ShowCaseBubbleOpened && IsTimeBetweenRoundsNone()) {
            DateTime toTest = new DateTime(2024, 03, 18);
            if (toTest >= LastTimeAskedWheatherToShowTimeBetweenRounds()) {
                TimeSpan timeSpan = DateTime.Now - LastTimeAskedWheatherToShowTimeBetweenRounds();
                if (timeSpan.TotalHours >= 24 * 5) {
                    // Avoid to delay current dialogs like to display bubbles.
                    // Just display it if no dialog is displayed.
                    CompleteDialog? completeDialog = CompleteDialog.GetCurrentInstance();
                    if (completeDialog == null) {
                        ShowTimeBetweenRoundsDialog(PeldenixParams.SaveHpfForceStatePrefKeyPath, TrainingMode.TRAIN_MODE);
                    }
                }
            }
        }
    }

    #endregion

    #region MainButton buttons alert methods

    /// <summary>
    /// Behaviour depends on the displayed state. In REPLAY, yes cancels the round and no rolls
    /// back. In CONTINUE_REPLAY_FREE_MODE, yes rolls back to the previous round. While replay sound
    /// plays, the sound stops first and both choices roll back, one after stepping the paused
    /// position back. In any other state the round is cancelled with no question. Cancel only
    /// closes the dialog, since its runnable is null.
    /// </summary>
    private void TryCancelCurrentRound() {
        VibrateIfAble();

        var fi = FreeTrainingImpl;

        switch (fi.DisplayedState) {
        case DisplayState.REPLAY: {
                MainVars.DefaultAlertDialog
                        .SetThreeButtonsType(PeldenixAlertDialog.ThreeButtonsType.YES_NO_CANCEL)
                        .SetTitle(PeldenixResources.GetString("sky_pa_roll_back_state"))
                        .SetMessage(fi.GetRollBackStateMessage())
                        .ShowThreeAlerts(
                            positiveName: PeldenixResources.GetString("sky_pa_yes"),
                            positiveRunnable: CancelCurrentRound,
                            negativeName: PeldenixResources.GetString("sky_ui_cancel"),
                            negativeRunnable: null,
                            secondNegativeName: PeldenixResources.GetString("sky_pa_no"),
                            secondNegativeRunnable: TryRollBackToPreviousRound
                        );
            }
            break;
        case DisplayState.CONTINUE_REPLAY_FREE_MODE: {
                MainVars.DefaultAlertDialog
                        .SetThreeButtonsType(PeldenixAlertDialog.ThreeButtonsType.YES_NO_CANCEL)
                        .SetTitle(PeldenixResources.GetString("sky_pa_roll_back_state"))
                        .SetMessage(fi.GetRollBackStateMessage())
                        .ShowThreeAlerts(
                            positiveName: PeldenixResources.GetString("sky_pa_yes"),
                            positiveRunnable: () => RollBackToPreviousRound(true),
                            negativeName: PeldenixResources.GetString("sky_ui_cancel"),
                            negativeRunnable: null,
                            secondNegativeName: PeldenixResources.GetString("sky_pa_no"),
                            secondNegativeRunnable: TryRollBackToPreviousRound
                        );
            }
            break;
        case DisplayState.REPLAY_PLAYING: {
                StopSound();
                MainVars.DefaultAlertDialog
                        .SetThreeButtonsType(PeldenixAlertDialog.ThreeButtonsType.YES_NO_CANCEL)
                        .SetTitle(PeldenixResources.GetString("sky_pa_continue_replay_mode"))
                        .SetMessage(PeldenixResources.GetString("sky_pa_confirm_continue_replay_mode"))
                        .ShowThreeAlerts(
                            PeldenixResources.GetString("sky_pa_play_before"),
                            delegate
                            {
                                // The paused sound position is decremented by one before rolling
                                // back, so playback resumes one position earlier than where it
                                // stopped.
                                fi.SoundPausedPosition--;
                                RollBackToPreviousRound(true);
                            },
                            PeldenixResources.GetString("sky_ui_cancel"), null,
                            secondNegativeName: PeldenixResources.GetString("sky_pa_return_now"),
                            secondNegativeRunnable: () => RollBackToPreviousRound(true)
                        );
            }
            break;
        default:
            CancelCurrentRound();
            break;
        }
    }

    /// <summary>
    /// Gives up the round on the training object and hides the spec-train message when that display
    /// state is active. It then tries the end-game dialog, counting the result as a played game in
    /// the stats.
    /// </summary>
    private void CancelCurrentRound() {
        VibrateIfAble();
        var fi = FreeTrainingImpl;

        fi.OnGiveUpRound();
        // Is also done in StartnextRound().
        if (fi.IsInSpecDisplayState()) {
            HideSpecTrainMessage();
        }
        TryShowEndGameDialog(AddToStatsType.STATS_PLAY);
    }

    /// <summary>
    /// Does nothing while the voluntary quit dialog is already open, so repeated clicks do not
    /// stack it. In a replay state, or while replay sound plays, it quits the replay without
    /// asking. Otherwise it shows the quit dialog with the Enter key bound to
    /// RollBackToPreviousRound.
    /// </summary>
    private void TryRollBackToPreviousRound() {
        VibrateIfAble();
        if (MainVars.VoluntaryQuitGameDialog.IsShowing() == true) {
            return;
        }
        if (IsReplayDisplayState() || IsReplaySoundPlay()) {
            QuitReplay(false);
        } else {
            MainVars.VoluntaryQuitGameDialog
                .SetOnEnterKeyPressAction(RollBackToPreviousRound)
                .Show();
        }
    }

    private void RollBackToPreviousRound() {
        // Calling SetOnEnterKeyPressAction with no argument before Hide replaces the Enter action
        // bound in TryRollBackToPreviousRound; the shared rollback then runs.
        MainVars.VoluntaryQuitGameDialog.SetOnEnterKeyPressAction().Hide();
        VibrateIfAble();
        CommonRollBackToPreviousRound();
    }

    #endregion

    /// <summary>
    /// Adds the sound player entries to the extra items of the base "more" menu.
    /// </summary>
    protected override void AddAdditionalMoreMenuItems(List<Pair<MoreMenuItem, string>> items) {
        items.AddRange(MoreMenuItem.NUM_SOUND_PLAYER.GetMenuItemContainerList());
    }

    /// <summary>
    /// A RandomInsertionIndex other than -1 marks a running insertion animation; the click then
    /// reopens the insert-transparent-word dialog instead of toggling. Otherwise it flips
    /// ShouldExpandWordsList and lays out the grid again.
    /// </summary>
    protected override void ClickOnHideShowListButton() {
        VibrateIfAble();
        var fi = FreeTrainingImpl;

        // An animation is running, return.
        if (fi.RandomInsertionIndex != -1) {
            TryDisplayInsertTransparentWordDialog();
            return;
        }
        // We are switching on "full height words list" mode, no need to go further.
        SwitchShouldExpandWordsList(!ShouldExpandWordsList);
        return;
    }

    private void SwitchShouldExpandWordsList(bool expand) {
        ShouldExpandWordsList = expand;
        UpdateRightGridRowDefinitions();
    }

    /// <summary>
    /// Can be called either for an in progress game, as for a game loaded in replay.
    /// </summary>
    private void UpdateRightGridRowDefinitions() {
        // Only while the user is searching in PLAY, or after the optimized word is revealed, can
        // the list expand. Expanded puts it at row 5 spanning 3 rows (rows 5 to 7); collapsed puts
        // it at row 1 spanning 7 (rows 1 to 7). Every other state uses the collapsed placement.
        // Both placements end at row 7, so only the top edge moves.
        var fi = FreeTrainingImpl;

        if ((fi.DisplayedState == DisplayState.PLAY && fi.IsUserSearching) || fi.DisplayedState == DisplayState.PLAY_USER_OPTIMIZED_WORD_REVEALED) {
            if (ShouldExpandWordsList == true) {
                MainGridVars.SetRow(ListAndToastRightLayout, 5);
                MainGridVars.SetRowSpan(ListAndToastRightLayout, 3);
            } else {
                MainGridVars.SetRow(ListAndToastRightLayout, 1);
                MainGridVars.SetRowSpan(ListAndToastRightLayout, 7);
            }
        } else {
            MainGridVars.SetRow(ListAndToastRightLayout, 1);
            MainGridVars.SetRowSpan(ListAndToastRightLayout, 7);
        }
    }

    #region Score and statistics releated

    /// <summary>
    /// Acts only for free-mode tournaments or the marque-word challenge. It builds a comment string
    /// describing the game settings and, for a tournament win only, sends the tournament score
    /// online in the background.
    /// </summary>
    protected override void StoreTournamentGameResult(string stackTrace, GameResult gameResult) {
        var fi = FreeTrainingImpl;

        if (GameMode == GameMode.TOURNAMENT_FREE_MODE || fi.ExternalCode == ExternalCode.EOS_CHALLENGE_MOT_MARQUE) {
            DrivenGame drivenGame = fi.DrivenGame;
            int timeBased;
            // timeBased is 0 when everyone gets the same points. With no time bank it is rounds /
            // 5, so 12 rounds gives 2. Otherwise it is a ceiling division: 12 rounds with a bank
            // of 5 gives (12 + 5 - 1) / 5 = 3, and 10 rounds gives 14 / 5 = 2.
            if (drivenGame.SamePointsForAll) {
                timeBased = 0;
            } else if (fi.U_Time_Bank == 0) {
                timeBased = fi.NumRoundPlayed / 5;
            } else {
                timeBased = (fi.NumRoundPlayed + fi.U_Time_Bank - 1) / fi.U_Time_Bank;
            }

            // <g_m>_<g_tm>_<g_rtb>_<t_mn>_<t_mxl>_<t_ml>_<t_mwdl>_<t_mle>_<t_me>;
            string comment = fi.ExternalCode == ExternalCode.EOS_CHALLENGE_MOT_MARQUE ?
            drivenGame.GameModeLabel + ":" + fi.MarqueWord :
            drivenGame.GameModeLabel
                + "_" + (int)MainVars.GamePref.TrainingMode
                + "_" + timeBased
                + "_" + fi.U_Min_Length
                + "_" + fi.U_Max_Length
                + "_" + fi.MinLettersMap.Count
                + "_" + fi.ExactWordLength
                + "_" + OnLanguageDefinitionChangedListener.LanguageState[(int)UserSettings.MasterLanguage].LanguageDef.WordStoreFile.Key
                + "_" + UserSettings.DiffPref.U_LetterEqualityRate;

            // Only a WIN in TOURNAMENT_FREE_MODE is sent online; other results and the challenge
            // stop after building the comment.
            if (gameResult == GameResult.WIN && GameMode == GameMode.TOURNAMENT_FREE_MODE) {
                // To use the safeable method in an async task
                var trainingStateInfoVal = new TrainingStateInfo();
                fi.SaveIntoTrainingStateInfo(trainingStateInfoVal);

                // The current tail of the send chain is read before Task.Run, so this send waits
                // on whichever task was last when the result was stored.
                Task? lastTask = SyncOnlineCode.LastAppUserScoreTask;
                Task appUserScoreTask = Task.Run(async delegate
                                                                    {
                                                                        if (lastTask != null) {
                                                                            // Last task was to store an user score
                                                                            await lastTask;
                                                                            // Give a bit of time to be sure the tournament will be instancied.
                                                                            await Task.Delay(500);
                                                                        }
                                                                        // The tournament id is a common prefix followed by
                                                                        // the snapshot's LastModified and KeyPattern, taken
                                                                        // from the copy made before the task rather than
                                                                        // from live state.
                                                                        string tournamentId = TournamentEnded.CommonKeyPartStringPrefix + trainingStateInfoVal.LastModified + trainingStateInfoVal.KeyPattern;
                                                                        string? userScore = await SyncOnlineCode.SendAppUserScore(SyncOnlineCode.GetTournamentState(tournamentId), GameMode.TOURNAMENT_FREE_MODE,
                                                                            fi.DrivenGame, fi.TournamentScore, tournamentId, fi.BaseHandLetters.GetStandardUserInputLetters(), fi.Seed, comment);
                                                                    });
                // Stored as the tail of the chain so the next send waits on this one.
                // Task.Run with an async delegate returns a task that completes when the send
                // finishes.
                SyncOnlineCode.LastAppUserScoreTask = appUserScoreTask;
            }
        }
    }

    #endregion

    #region Words list item click releated

    /// <summary>
    /// With one word per round (U_Nb_Mots == 1), a click ends the round at once: frame duplication
    /// handling, the word try is stored, a synchronous save runs, then results show. With more
    /// words, the click goes through the choose-other-word dialog.
    /// </summary>
    protected override void OnItemClickNotSearchingWord(int itemClickedIndex) {
        VibrateIfAble();
        // Hide keyboard if displayed
        MainVarsHideKeyboard();
        var fi = FreeTrainingImpl;
        if (fi.U_Nb_Mots == 1) {
            fi.ManageAlternativeFrameDuplication();
            StoreWordTry();
            VibrateIfAble();
            // Do not update trainingStateInfo, due to the call to ManageAlternativeFrameDuplication() that' just be done.

            SynchronousSaveUserWordAndBestWordsList();
            ShowResults(Monitoring.GetStackTrace());
        } else {
            TryDisplayChooseOtherWordDialog(itemClickedIndex);
        }
    }

    /// <summary>
    /// The choose dialog applies only to Motus games and the first item (index 0); any other click
    /// shows the "choose top first" explanation. When the user picks a word, it is unhidden, the
    /// chosen word is moved to index 0, the insert dialog follows and the resolution state is
    /// updated. The fake runnable shows the same explanation.
    /// </summary>
    private void TryDisplayChooseOtherWordDialog(int chosenWordIndex) {
        var fi = FreeTrainingImpl;
        if (!fi.IsMotus || chosenWordIndex != 0) {
            TryShowChooseTopExplanationDialog();
            return;
        }
        CommonCompleteDialogs
            .ShowChooseWordFromListDialog(
                fi.MainWord,
                chosenWordIndex,
                runnable: delegate(TrainingWord trainingWord)
                          {
                              trainingWord.IsHidden = false;
                              TryUpdateChosenWordAndVibrate(0);
                              TryDisplayInsertTransparentWordDialog();
                              UpdateTrainingStateResolution();
                              // Do not update trainingStateInfo, due to the call to TryDisplayInsertTransparentWordDialog() that's just be done.
                          },
                fakeRunnable: delegate
                              {
                                  // Use a runnable, in case of the user got not installed !
                                  TryShowChooseTopExplanationDialog();
                              });
    }

    /// <summary>
    /// Plain informational dialog asking the user to choose the top word first.
    /// </summary>
    private void TryShowChooseTopExplanationDialog() {
        // Unless user choose this way to tip
        CommonCompleteDialogs.ShowDialog(PeldenixResources.GetString("sky_pa_choose_top_first"));
    }

    /// <summary>
    /// Shows the chosen word in the insert dialog. On confirm, the chosen word and training state
    /// info are updated first, then the transparent letters are animated.
    /// </summary>
    private void TryDisplayInsertTransparentWordDialog() {
        var fi = FreeTrainingImpl;
        CommonCompleteDialogs
            .ShowInsertTransparentWordDialog(fi.ChosenWord, runnable: delegate
                                                                        {
                                                                            // Animate the transparent letters
                                                                            UpdateChosenWordAndTrainingStateInfo();
                                                                            AnimateTransparentLetters();
                                                                        });

    }


    #endregion Words list item click releated

    /// <summary>
    /// With no game loaded, it only reports a malfunction. TRAIN_STATE builds a TrainingStateInfo
    /// in one of three ways and stores it; CHANGE_WORD_INFO stores the training container with the
    /// user's word set as its first word. Flags other than these two, such as TIMED_STATE, cause no
    /// action here.
    /// </summary>
    protected override void ExecuteSaveGameTask(ISet<WhatToStoreFlag> whatToStore, bool executeSynchronously, int userWordIndex) {
        var fi = FreeTrainingImpl;

        if (IsGameLoaded()) {
            if (whatToStore.Contains(WhatToStoreFlag.TRAIN_STATE)) {
                Task task;
                TrainingStateInfo trainingStateInfoVal;
                // Infinite random rounds use a key built from the bonus length, word store name,
                // letter equality rate and an optional "_cdr" suffix. With 2 longer user words,
                // bonusLength is 80 and the key starts "_inf_rd80_". The stored round count is
                // NumRoundPlayed + 100.
                if (fi.ExternalCode == ExternalCode.EOS_RAMDOM_INFINITE_ROUND) {
                    int bonusLength = (int)MainVars.GamePref.NumLongerUserWords * 40;
                    string keyPattern = "_inf_rd" + bonusLength + "_" + OnLanguageDefinitionChangedListener.LanguageState[(int)UserSettings.MasterLanguage].LanguageDef.WordStoreFile.SimpleName + "_" + UserSettings.DiffPref.U_LetterEqualityRate + (fi.CheckedCurrentDictionaryPercentInStandardMode ? "_cdr" : "");
                    trainingStateInfoVal = new TrainingStateInfo(fi.MarqueWord + keyPattern, fi.NumRoundPlayed + 100);
                    task = GameStorage.StoreInProgressTrainState(GetTrainingMode(), whatToStore, executeSynchronously, trainingStateInfoVal);
                } else if (fi.ExternalCode == ExternalCode.EOS_TIMER_MODE) {
                    trainingStateInfoVal = new TrainingStateInfo();
                    fi.SaveIntoTrainingStateInfo(trainingStateInfoVal);

                    task = GameStorage.StoreInProgressTrainState(GetTrainingMode(), whatToStore, executeSynchronously, trainingStateInfoVal);
                } else {
                    // With HasKeepAboveRoundsStats set and NumRoundPlayed from 0 to 3, only the
                    // marque word with 0 is stored. At 4 or more, the full state is saved, the
                    // same as when the flag is off.
                    if (PeldenixParams.HasKeepAboveRoundsStats && fi.NumRoundPlayed < 4) {
                        trainingStateInfoVal = new TrainingStateInfo(fi.MarqueWord, 0);
                        task = GameStorage.StoreInProgressTrainState(GetTrainingMode(), whatToStore, executeSynchronously, trainingStateInfoVal);
                    } else {
                        trainingStateInfoVal = new TrainingStateInfo();
                        fi.SaveIntoTrainingStateInfo(trainingStateInfoVal);

                        task = GameStorage.StoreInProgressTrainState(GetTrainingMode(), whatToStore, executeSynchronously, trainingStateInfoVal);
                    }
                }
                // The continuation checks the timer mode, network and emulator flags when the
                // store finishes, not when it starts, before sending the last-modified pair of the
                // saved state.
                if (task != null) {
                    task.ContinueWith(delegate
                                      {
                                          if (fi.ExternalCode == ExternalCode.EOS_TIMER_MODE && PeldenixUtils.IsNetworkConnected || MauiUtilsCenter.IsEmulator) {
                                              SyncOnlineCode.SendLastModifiedPairToPublicTrainState(fi.DrivenGame, trainingStateInfoVal);
                                          }
                                      });
                }
            }

            if (whatToStore.Contains(WhatToStoreFlag.CHANGE_WORD_INFO)) {
                // The user's word at userWordIndex becomes the first training word only for this
                // store. The reset runs in the store's continuation, after the container has been
                // written with it.
                fi.TrainingContainer.SetFirstTrainingWord(fi.TrainingContainer.TrainingWords.Get(userWordIndex));
                fi.TrainingContainer.UpdateWordInfoWithBestWord();
                Task trainingWordsInfoTask = GameStorage.StoreTrainingContainer(GetTrainingMode(), fi.TrainingContainer, executeSynchronously);
                if (trainingWordsInfoTask != null) {
                    trainingWordsInfoTask.ContinueWith(delegate
                                                       {
                                                           fi.TrainingContainer.ResetFirstTrainingWord();
                                                       });
                }
                // With shuffled hand letters the plate word image is redrawn; the plate view image
                // is updated in every case.
                if (MainVars.ShuffleHandleLetters.IsChecked()) {
                    UpdateScreenImageIfNeeded(CommonConstants.ImageTypePlateWord, fi.FullPlate, true, UpdateMask.UPDATE_NONE);
                }
                UpdatePlateViewImage();
            }
        } else {
            if (PeldenixConstants.DEBUG) {
                MauiUtilsCenter.ShowToast("Game not loaded, not performing SaveGameTask !", MauiToastDurationMoreThanShort);
            }
            SignalRelatedMalfunction("Save while gameStorage not loaded");
        }
    }

    #region Results methods

    /// <summary>
    /// If some letters are not selected, will not add the word to the history, set the selected letters,
    /// and will avoid to update stats.
    /// 
    /// Comment "Ending[timed_add],_setMask_from_score,gr:WIN,updT:NEW_WORD --> _setWordProblem_to_GOOD 
    /// --> _setFirstTrainingWord() --> ? _storeCurrentTrainingContainer() --> _updateWordInfoWithBestWord()";
    /// </summary>
    protected override void ShowResults(string stackTrace) {
    #region Part common with DuplicateCenterActivity.showResults() method
        // We want to compute this value in order to avoid a new character display.
        UpdateCurrentMaskScore();
        // The mask score and bottom letters are refreshed and the main word is recorded as a try
        // before any dialog. When ResultsStep is not NONE, part 2 runs through the
        // unselected-letters dialog helper; otherwise it runs directly.
        var fi = FreeTrainingImpl;
        // Bonus letters could not be updated yet
        // It happens when we select a word making the rest of handLetters useless
        // eg maktangim, BANG to select a E.
        UpdateBottomLetterIfNeeded(fi.MainWord.Mask);


        // Add current word to the stats
        fi.AddWordTry(fi.MainWord.Word);


        // In trainActivity, will test if some tiles are not selected, and show a dialog.
        // Do it only if hand letters should be updated
        if (fi.ResultsStep != ResultsStep.NONE) {
            // In Motus activity, will test if letters of valid word are on board, and show a dialog
            // Just test if some tiles are not selected, and show a dialog.
            IList<char> seenInputLetterList = fi.BaseHandLetters.GetStandardUserInputLetters();
            // The unselected-hand placeholder is removed from the input letters before the check,
            // and the continuation into part 2 is handed to the helper with the same stackTrace.
            seenInputLetterList.Remove(CommonConstants.UnselectedHandChar);
            CommonCompleteDialogs.DisplayDialogIfNotSelectedLetters(fi.MainWord.Word, seenInputLetterList, () => ShowResultsRunnableFunc_part2(stackTrace));
        } else {
            ShowResultsRunnableFunc_part2(stackTrace);
        }
    }
        #endregion

    /// <summary>
    /// Forwards all five arguments unchanged to HistoryPart.AddNewMoveToHistory.
    /// </summary>
    private void AddNewMoveToHistory(
        HandLetters baseHandLetters,
        HandLetters oldHandLetters,
        NewWord bestWord,
        NewWord userWord,
        SolutionsList solutionsList
    ) {
        HistoryPart.AddNewMoveToHistory(baseHandLetters, oldHandLetters, bestWord, userWord, solutionsList);
    }

    #endregion

    #region StartNextRound() method

    /// <summary>
    /// Notifies the new round, then runs the FFWM dialog hook. The delayed step in HandLettersDrawn
    /// calls it only when no insertion animation is pending.
    /// </summary>
    private void StartNextRoundAction() {
        NotifyStartNewRound();
        StartNextRoundShowFFWMDialogHook();
    }

    #endregion

    /// <summary>
    /// Overridden to do nothing, so in this mode the best words list is never replaced by the
    /// user's list.
    /// </summary>
    protected override void TryReplaceBestWordsListWithUserWordsList() {
        return;
    }

    /// <summary>
    /// The Motus list is switched to user words around ChangeChosenWord, so wordIndex is applied
    /// while user words are shown; best words are restored afterwards.
    /// </summary>
    protected override void ChangeChosenWordAndUpdateMoveHistory(int wordIndex, bool synchronousSave) {
        var fi = FreeTrainingImpl;
        BestWordsListMotus.SwitchToUserWords(BestOrderedWordsList, UserOrderedWordsList, fi.ComputeIsHidden, false);
        ChangeChosenWord(wordIndex, synchronousSave);
        BestWordsListMotus.SwitchToBestWords();
    }

    /// <summary>
    /// drivenGame and the action type are stored on the training object first, so a later Init with
    /// isFirstInit false restarts the same game; LastTimeUserPlayed is stamped. Without the start
    /// dialog, the dialog's pre-init and letter notification run directly before the game starts.
    /// With it, the stored in-progress game is removed and replaced by in-memory storage only once
    /// the dialog is hidden.
    /// </summary>
    protected override void StartNewGame(bool closeMenu, DrivenGame drivenGame, BoardPage.StartNewGameActionType startNewGameActionType = BoardPage.StartNewGameActionType.SHOW_START_DIALOG) {
        var fi = FreeTrainingImpl;

        // Update drivenGame for next launch (in case of app being killed)
        fi.DrivenGame = drivenGame;
        fi.StartNewGameActionType = startNewGameActionType;
        // Last time user played game in free mode
        LastTimeUserPlayed = DateTime.Now;
        if (startNewGameActionType == BoardPage.StartNewGameActionType.DONT_SHOW_START_DIALOG) {
            MainVars.StartNewGameDialog.PreInit();
            MainVars.StartNewGameDialog.StartRoundNotifyLetters();
            StartNewGameAferDialog(closeMenu);
        } else {
            MainVars.StartNewGameDialog
                .SetOnDialogHiddenAction(delegate
                                         {
                                             // Runs only after the start dialog is hidden, so the
                                             // old in-progress game stays stored while the dialog
                                             // is open.
                                             GameStorage.RemoveStoredInProgressGame();
                                             GameStorage = new GameStorageInMemory();
                                             StartNewGameAferDialog(closeMenu);
                                         })
                .Show();
        }
    }

    /// <summary>
    /// Swaps in fresh in-memory pending storage, clears the training content and restarts the
    /// current driven game with the default action type, which goes through the start dialog
    /// branch.
    /// </summary>
    public override void RemoveStoredGame() {
        var fi = FreeTrainingImpl;

        PendingGameStorage = new GameStorageInMemory();
        fi.ResetTrainingContent();
        StartNewGame(false, fi.DrivenGame);
    }

    #region UpdateIsWordsListExpandedOrVisible(bool expandList) overridded method

    /// <summary>
    /// The board is animated to the opposite state only from a non-animated one. Expanding moves
    /// NOT_ANIMATED_INVISIBLE to ANIMATED_INVISIBLE, and collapsing moves NOT_ANIMATED_VISIBLE to
    /// ANIMATED_VISIBLE; other states are left as they are. The grid background shows only when
    /// collapsed, then the bounds, the expanded flag and the expand button are refreshed in that
    /// order.
    /// </summary>
    protected override void UpdateIsWordsListExpandedOrVisible(bool expandList) {
        if (expandList) {
            if (BoardContainerOldState == BoardVisibility.NOT_ANIMATED_INVISIBLE) {
                AnimateOppositeImage(BoardVisibility.ANIMATED_INVISIBLE);
            }
        } else {
            if (BoardContainerOldState == BoardVisibility.NOT_ANIMATED_VISIBLE) {
                AnimateOppositeImage(BoardVisibility.ANIMATED_VISIBLE);
            }
        }
        ShouldShowGridPortionBackground(expandList == false);
        ListAndToastRightLayout.UpdateMaxBounds(this);
        SetWordsListExpanded(expandList);
        SetExpandedWordButton();
    }

    #endregion

    /// <summary>
    /// Both layouts go through the voluntary quit dialog and run the FFWM hook on confirm.
    /// Non-constrained layouts also restore the words lists, showing them unless the user is
    /// searching in the replay, and resync the expand button.
    /// </summary>
    protected override void QuitReplay(bool goToLastRound) {
        var fi = FreeTrainingImpl;

        if (IsConstrainedMainLayout) {
            CommonVoluntaryQuitGameDialog(delegate
                                          {
                                              QuitReplayShowFFWMDialogHook();
                                          }
            );
        } else {
            CommonVoluntaryQuitGameDialog(delegate
                                          {
                                              QuitReplayShowFFWMDialogHook();

                                              bool isUserSearchingReplay = fi.IsUserSearchingReplay();
                                              ShowListsIfNeededForStateChanging(!isUserSearchingReplay);
                                              // The words list button if back to it's natural behavior.
                                              // The top button stays in sync with the words lists visibility.
                                              SetExpandedWordButton();
                                          }
            );
        }
    }

    protected override void UpdateScoresLayoutCountdownLabel(string playerId) {
        var fi = FreeTrainingImpl;

        // The countdown shows while the user is searching or the optimized word is revealed; the
        // score shows otherwise.
        if (fi.IsUserSearching || fi.DisplayedState == DisplayState.PLAY_USER_OPTIMIZED_WORD_REVEALED) {
            UserScoreTextView.SetMainUserCountdown();
        } else {
            UserScoreTextView.SetMainUserScore();
        }
    }

    #region SpecTrain message bubbles related

    #region TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer) overriden method

    /// <summary>
    /// Re-shows the four bubble steps this page owns; every other step goes to the base page.
    /// </summary>
    protected override void TryDisplayBubbleAgain(BubbleStepInfoContainer bubbleContainer) {
        if (bubbleContainer.BubbleStepInfo == BubbleStepInfos.USER_WORD_VALIDATED) {
            TryDisplayUserWordValidatedBubble();
        } else if (bubbleContainer.BubbleStepInfo == BubbleStepInfos.LIST_NEW_SIZE) {
            DisplayListExpandedBubble();
        } else if (bubbleContainer.BubbleStepInfo == BubbleStepInfos.SAVE_WORD) {
            TryDisplaySaveWordBubble();
        } else if (bubbleContainer.BubbleStepInfo == BubbleStepInfos.WORD_SAVED) {
            TryDisplaySavedWordBubble();
        } else {
            base.TryDisplayBubbleAgain(bubbleContainer);
        }

    }
    #endregion

    /// <summary>
    /// Each bubble helper asks the shared SpecTrainMessagesManagement instance to show its step for
    /// the current displayed state, passing forceDisplay through where the helper has it.
    /// </summary>
    private void TryDisplayUserWordValidatedBubble(bool forceDisplay = false) {
        var fi = FreeTrainingImpl;
        SpecTrainMessagesManagement
                .GetInstance()
                .TryDisplayBubble(fi.DisplayedState, BubbleStepInfos.USER_WORD_VALIDATED, forceDisplay);
    }

    private void DisplayListExpandedBubble() {
        var fi = FreeTrainingImpl;
        SpecTrainMessagesManagement
                .GetInstance()
                .TryDisplayBubble(fi.DisplayedState, BubbleStepInfos.LIST_NEW_SIZE);
    }

    private void TryDisplaySaveWordBubble(bool forceDisplay = false) {
        var fi = FreeTrainingImpl;
        SpecTrainMessagesManagement
                .GetInstance()
                .TryDisplayBubble(fi.DisplayedState, BubbleStepInfos.SAVE_WORD, forceDisplay);

    }

    private void TryDisplaySavedWordBubble(bool forceDisplay = false) {
        var fi = FreeTrainingImpl;
        SpecTrainMessagesManagement
                .GetInstance()
                .TryDisplayBubble(fi.DisplayedState, BubbleStepInfos.WORD_SAVED, forceDisplay);

    }

    #endregion

    /// <summary>
    /// Runs for each newly drawn hand. It rolls the seed, and outside replay it scores and records
    /// the move. It then saves state and, after a delay, adds the history step and starts the next
    /// round.
    /// </summary>
    protected override void HandLettersDrawn(HandLetters newBaseHandLetters, HandLetters currentHandLetters, bool quietly) {
        var fi = FreeTrainingImpl;

        // A Random seeded with the current seed picks one SeedCommand by index. With N enum names,
        // Next(N) yields 0 to N-1, and the same seed always picks the same command. The best word
        // then derives the next seed from the standard input and that command.
        Random random = new Random(fi.Seed);
        int command = random.Next(Enum.GetNames(typeof(SeedCommand)).Length);
        SeedCommand seedCommand = (SeedCommand)System.Enum.GetValues(typeof(SeedCommand)).GetValue(command)!;
        fi.Seed = fi.BestWord.ComputeSeed(fi.StandardUserInput, seedCommand);

        if (NaturalReplayMode == ReplayMode.NONE) {
            string mask;
            // With standard input letters shown, the answer count rises, the mask is built from
            // the new hand and its valid characters are counted. Otherwise the full default mask
            // is used.
            if (MainVars.GamePref.ShouldShowStandardInputLetters) {
                ++fi.NumResultersPlayed;
                mask = this.GetMaskForDefaultHandLetters(newBaseHandLetters);
                fi.NumCharsPlayedMask = StringUtils.ComputeNumValidChars(mask);
                if (IsGameLoaded()) {
                    if (PeldenixUtils.HasInternetAccess()) {
                        Task? lastTask = SyncOnlineCode.LastAppUserScoreTask;
                        // Each task takes an id when it starts, waits for the previous tail, and
                        // sends only if no newer task has taken an id since. Example: A takes 1,
                        // then B takes 2 and waits on A; when A resumes the id is 2, so A returns,
                        // and B later sends. A failed send is logged and rethrown as a new
                        // exception.
                        Task appUserScoreTask = Task.Run(async delegate
                                                                      {
                                                                          int myIndex = ++SyncOnlineCode.AppUserScoreTaskId;
                                                                          if (lastTask != null) {
                                                                              await lastTask;
                                                                          }
                                                                          if (myIndex != SyncOnlineCode.AppUserScoreTaskId) {
                                                                              // Store only the last incrementation
                                                                              return;
                                                                          }
                                                                          try {
                                                                              string? userScore = await SyncOnlineCode.SendUserScore(SyncOnlineCode.GetTournamentState(MainVars.GamePref.TrainingMode), fi.TournamentScore);
                                                                          } catch (Exception exception) {
                                                                              Monitoring.LogError(this, "userScoreTask", "Error with appLetterSet", exception);
                                                                              throw new Exception("Error with app LetterSet " + exception.Message);
                                                                          }
                                                                      });
                        SyncOnlineCode.LastAppUserScoreTask = appUserScoreTask;
                    }
                } else {
                    SignalRelatedMalfunction("Not GameStorage loaded while submitting user letter set");
                }
            } else {
                mask = CommonConstants.DefaultFullMask;
            }
            this.ComputeSeed();

            // At this step, the avory letter n'especeast have been applied.
            var fiOld = fi.GetTrainingStateInfo();
            AddNewMoveToHistory(newBaseHandLetters, HandLetters.CreateBaseNotReversed(false, true),
                fi.BestWord, fi.MainWord, fi.SolutionsList);

                // Saves the best word as an ADD update, then resets the replay sound manager for
                // the new round.
                SaveCurrentUserWord(TrainingManager.UpdateWordType.ADD, fi.BestWord);
            fi.UpdateReplaySoundManager(UpdatedManagerAction.RESET);

            RoundStep roundStep = HistoryPart.History.getStep();
            roundStep.TrainStateInfosIncludingNextDraw = new TrainStateInfosIncludingNextDraw(fiOld, newBaseHandLetters, fi.BestWord, fi.SolutionsList);
        }

        ISet<WhatToStoreFlag> whatToStore;
        // Free training modes request the training state; other modes request the timed state.
        // Both also request the word info.
        if (fi.GameMode.IsFreeTrainingMode()) {
            whatToStore = new HashSet<WhatToStoreFlag>() { WhatToStoreFlag.TRAIN_STATE, WhatToStoreFlag.CHANGE_WORD_INFO };
        } else {
            whatToStore = new HashSet<WhatToStoreFlag>() { WhatToStoreFlag.TIMED_STATE, WhatToStoreFlag.CHANGE_WORD_INFO };
        }
        this.TrySaveGameIfNeeded(whatToStore);

        if (IsGameLoaded()) {
            // After the history delay, which is longer for Motus, the history step is added on the
            // UI thread and marked silent when quietly is true. The next round starts here only
            // when RandomInsertionIndex is -1.
            Task task = Task.Factory.StartNew(async delegate
                                                   {
                                                       await Task.Delay(fi.IsMotus ? AddToHistoryMotusDelayMillis : AddToHistoryDelayMillis);
                                                       RunOnUiThread(delegate
                                                                     {
                                                                         // fi is read again inside the delegate, so the check
                                                                         // uses the training object as it is after the delay.
                                                                         var fi = FreeTrainingImpl;
                                                                         HistoryPart.AddHistoryItemStep(quietly ? BoardShowResultsTestResults.HANDLETTERS_DRAWN_SILENTLY : BoardShowResultsTestResults.HANDLETTERS_DRAWN);
                                                                         if (fi.RandomInsertionIndex == -1) {
                                                                             StartNextRoundAction();
                                                                         }
                                                                     });
                                                   });
        } else {
            if (PeldenixConstants.DEBUG) {
                MauiUtilsCenter.ShowToast("ExecuteSaveGameTask(): Game not loaded, not performing SaveGameTask !", MauiToastDurationMoreThanShort);
            }
            SignalRelatedMalfunction("Drawing hand letters while gameStorage not loaded");
        }
    }

    protected override void UpdateHideListButtonState() {
        var fi = FreeTrainingImpl;
        // The hide-list button is visible only in PLAY with no round countdown running; in every
        // other case it is Hidden.
        if (fi.DisplayedState == DisplayState.PLAY && fi.IsRoundCountdownActive() == false) {
            HideWordsListRightButton.Visibility = ViewStates.Visible;
        } else {
            HideWordsListRightButton.Visibility = ViewStates.Hidden;
        }
    }

    #region UpdateMaxScoreUi() overriden method

    protected override void UpdateMaxScoreUi() {
        // In timed mode in single player, will display the max score, score and new word for the user.
        // The should remain displayed in timed mode for online player replay.
        bool isReplayNone = NaturalReplayMode == ReplayMode.NONE;
        // Outside replay the final score value is reset to -1; in replay it is kept, so the scores
        // stay shown.
        if (isReplayNone) {
            ScoreView.FinalValue = -1;
        }
    }

    #endregion

    #region StartPlaying() method

    protected override void StartUserPlay(int fromTimeMs = -1) {
        // The FFWM dialog is hidden before play starts; the training object then starts from
        // fromTimeMs, which defaults to -1.
        HideFFWMDialog();
        var fi = FreeTrainingImpl;
        fi.StartUserPlay(fromTimeMs);
    }

    protected override void TimeEndReached() {
        // When time runs out, the FFWM dialog is tried.
        this.TryShowFFWMDialog(this);
    }

    protected override void PlayNotMuchTimeLeftAlert() {
        // Vibrates, then plays the training sound unless the standard sound player is already
        // active. With no sound manager at all, the sound is requested.
        VibrateNowIfAble();
        // Only play the "Not much time left" alert if time is not already ending.
        if (SoundManager == null || SoundManager.SoundPlayer != SoundManager.StandardSoundPlayer) {
            UpdateBoardSoundManager(CommandSound.SOUND_TRAIN, true);
        }
    }

    protected override void StopUserPlayEnd() {
        // The words list is laid out again before play stops. StopUserPlay then ends play on the
        // training object, stops sound and lets the screen turn off.
        UpdateRightGridRowDefinitions();
        StopUserPlay();
    }

    protected override void StopUserPlay() {
        var fi = FreeTrainingImpl;
        fi.StopUserPlayEnd();
        this.StopSound();
        DeviceDisplay.Current.KeepScreenOn = false;

        UpdateRightGridRowDefinitions();
    }

    #endregion StartPlaying() method

    #region Fonts "Top Score", "You", scores and Berlin Sans FB releated methods

    /// <summary>
    /// Displayed only for the big screens.
    /// </summary>
    private void AnnounceTop(bool isGameEnded) {
        // Announces the top score only on desktop or tablet idioms with both max-score preferences
        // on. With no game loaded, it reports a malfunction instead.
        if (IsGameLoaded()) {
            if (MainVars.GamePref.ShouldInformMaxScore && MainVars.GamePref.AnnouceAlgoScoreOnNewMax && (Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.Tablet)) {
                var fi = FreeTrainingImpl;
                CommonUtils.AnnounceTop(Device, BestWordsListView, ScoreView.ScoreBeforeAlgo, fi.BestScore, Resources, isGameEnded);
            }
        } else {
            if (PeldenixConstants.DEBUG) {
                MauiUtilsCenter.ShowToast("AnnounceTop(): Game not loadsed, can not announce the top.", MauiToastDurationMoreThanShort);
            }
            SignalRelatedMalfunction("AnnounceTop while gameStorage not loaded");
        }
    }

    #region ItemChangedSearchingWord() method

    protected override void ItemChangedSearchingWord(bool fromUser) {
        // Refreshes the answers count and shows the save-word bubble when the list is collapsed.
        // Once the user word is set and shown, it may send the score, marks the user idle, and
        // shows the word-saved bubble.
        var fi = FreeTrainingImpl;
        UserScoreTextView.SetDeltaScore(PeldenixResources.GetString("sky_ui_answers"), fi.NumResultersPlayed, false);

        if (IsWordsListExpanded() == false) {
            TryDisplaySaveWordBubble();
        }

        // Test fi.isUserSearchingReplay() because userWord may be set, but still not displayed.
        if (fi.IsUserWordSet && fi.IsUserSearchingReplay() == false) {
            Task? lastTask;
            // For user-triggered changes, the state is copied now and sent 200 ms later. The idle
            // task waits on that send task when there is one, then sleeps 20 ms before marking
            // idle.
            if (fromUser) {
                // To use the safeable method in an async task
                var trainingStateInfoVal = new TrainingStateInfo();
                fi.SaveIntoTrainingStateInfo(trainingStateInfoVal);

                lastTask = Task.Factory.StartNew(async delegate
                                                      {
                                                          await Task.Delay(200);
                                                          SendUserScoreNotNullable(trainingStateInfoVal);
                                                      });
            } else {
                lastTask = null;
            }
            Task idleTask = Task.Factory.StartNew(async delegate
                                                       {
                                                           if (lastTask != null) {
                                                               await lastTask;
                                                           }
                                                           Thread.Sleep(20);
                                                           UserIdle(30 / 60 * 1);
                                                       });

            TryDisplaySavedWordBubble();
        }
    }

    #endregion ItemChangedSearchingWord() method
    #region SetScoreViewBestScorePercent method
    protected override void SetScoreViewBestScorePercent(float bestScorePercent, float secondaryScorePercent, TrainingContainer trainingContainer, bool shouldSelectLetters) {
        var fi = FreeTrainingImpl;
        // Without the bestScore, score may remain not being equal to 100.
        int maxPossibleScore = fi.MainWord.MaxPossibleScore;
        // A MaxPossibleScore of -1 hides the result score label, and any other value shows it. The
        // score view then updates from both percentages and that maximum.
        if (maxPossibleScore == -1) {
            MainVars.ResultScoreTextView.Visibility = ViewStates.Invisible;
        } else {
            MainVars.ResultScoreTextView.Visibility = ViewStates.Visible;
        }
        ScoreView.UpdateFinalScore(bestScorePercent, secondaryScorePercent, maxPossibleScore, this, UserScoreView, fi.IsUserSearchingReplay(), null);
    }
    #endregion
    #endregion

    #region SavingDone() and ClickOnGameEndedLabel() methods

    /// <summary>
    /// Nothing to do when saving finishes in this mode.
    /// </summary>
    public override void SavingDone() {
        return;
    }

    public override void ClickOnGameEndedLabel() {
        // The toast text depends on the layout. Constrained layouts point the user to the bottom
        // to go back to the words; others warn that synchronizing scores ends this game.
        if (IsConstrainedMainLayout) {
            CommonToastUtils.DisplayInformationDialogToastWithBottomBorderShift(UserScoreView.InformationView,
                                                                                PeldenixResources.GetString("sky_pa_click_bottom_go_back_words"),
                                                                                Width, Height);
        } else {
            CommonToastUtils.DisplayInformationDialogToastWithBottomBorderShift(UserScoreView.InformationView,
                                                                                PeldenixResources.GetString("sky_pa_synchro_scores_will_end_this_game"),
                                                                                Width, Height);
        }

    }

    #endregion SavingDone() and ClickOnGameEndedLabel() methods

    public override void KeyPressed(char letter, bool isShiftKeyPressed) {
        var fi = FreeTrainingImpl;
        // Keys act only in PLAY while the user is searching. Backspace takes back a letter and the
        // automated char checks the word. Any other letter is mapped to a hand letter index, where
        // -1 means it is not in the hand and the key is ignored. A matched letter hides bubbles,
        // is added, and may trigger the last-letter bubble.
        if (fi.DisplayedState == DisplayState.PLAY && fi.IsUserSearching) {
            if (letter == CommonConstants.BackSpaceChar) {
                ClickOnTakeBackLastLetterButton();
            } else if (letter == CommonConstants.AutomatedChar) {
                ClickOnCheckWordButton();
            } else {
                int orderIndex = HandLetters.GetIndexOfType(letter);
                if (orderIndex != -1) {
                    OnBubbleHideAction(false);
                    AddUserLetterInBoard(orderIndex, false, isShiftKeyPressed);
                    TryDisplayBubbleAfterLetterAdd();
                }
            }
        }
    }

    protected override void TryDisplayBubbleAfterLetterAdd() {
        var fi = FreeTrainingImpl;

        int orderIndex = fi.UserWordIndex;
        // The last-letter bubble is offered when the user word index reaches the last position;
        // for a 5-letter main word that is index 4.
        bool isLast = orderIndex == fi.MainWord.Length - 1;
        if (isLast) {
            BubbleStepInfoContainer stepInfoContainer = GetBubbleStepInfoContainer(true);
            TryDisplayBubble(() => SpecTrainMessagesManagement.GetInstance().TryDisplayBubble(fi.DisplayedState, BubbleStepInfos.ABOUT_LAST_LETTER), false, stepInfoContainer);
        }
    }

    /// <param name="nonOptimizedWord">Optimized word is computed in this method. Only use the one you pass if some
    /// stuffs should be favorized.</param>
    protected override void SaveCurrentUserWord(TrainingManager.UpdateWordType updateWordType =
        TrainingManager.UpdateWordType.SPEC_SEND_UPDATE, NewWord? nonOptimizedWord = null)
    {
        var fi = FreeTrainingImpl;

        // Empty optimized words are not saved for SPEC_SEND_UPDATE or ADD. With a network,
        // non-tournament games with no selected letters are skipped too; offline, that check is
        // not made. With no game loaded, only a malfunction is reported.
        if (IsGameLoaded()) {
            // Do not send empty words.
            if (updateWordType is TrainingManager.UpdateWordType.SPEC_SEND_UPDATE or TrainingManager.UpdateWordType.ADD && fi.UserWordOptimized == "") {
                return;
            }
            if (IsNetworkConnected()) {
                if (IsOnlineTournament() == false && fi.AreUserLetterSetContentSelectedLettersEmpty()) {
                    return;
                }
            }
            // No need to use fi.RefreshPossibleScore() since it will be computed inside save() methods.
            fi.SaveOptimizedUserWord(updateWordType, nonOptimizedWord);

        } else {
            if (PeldenixConstants.DEBUG) {
                MauiUtilsCenter.ShowToast("SaveCurrentUserWord(): Game not loaded, can not call fl.save()", MauiToastDurationMoreThanShort);
            }
            SignalRelatedMalfunction("SaveCurrentUserWord while gameStorage not loaded");
        }
    }

    private void ShowEndGameDialog() {
    }

    #region ClickOnWordInfoButton(String baseTirage, String word) method

    public override void ClickOnWordInfoButton(string baseTirage, string word) {
        var fi = FreeTrainingImpl;
        // A training container with no file path shows a "no info yet" dialog. A null container,
        // or one with a path, goes to the base handler.
        if (fi.TrainingContainer != null && fi.TrainingContainer.FilePath == null) {
            CommonCompleteDialogs.ShowDialog(PeldenixResources.GetString("sky_pa_no_word_info_yet"));
        } else {
            base.ClickOnWordInfoButton(baseTirage, word);
        }
    }

    #endregion ClickOnWordInfoButton(String baseTirage, String word) method

}
