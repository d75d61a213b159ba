/*
 * Chat panel on the board: a message list, an entry, a send button and a button that shows or
 * hides the board's chat list. Sending locks the controls, records the send on the active
 * connection, then a background task sends the text through WSServerManager, appends it locally
 * only on success, and unlocks two seconds later. Received messages are appended and the list
 * scrolls to the last one. Message colors depend on whether the active connection is the realtime
 * one and on which token is present.
 */
using TalreLia.connection.clientserver;
using TalreLia.uiutils.loading;
using TalreLia.utils;
using System;
using TalreLia.data;
using TalreLia.pages;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.ApplicationModel;

namespace TalreLia.uiutils;

public partial class TchatLayout : CustomStackLayout {
    /// <summary>
    /// Waiting = false puts the send controls in their ready state; the later button-image call
    /// overrides the source chosen by UpdateTchatVisibility, so a new message while hidden shows
    /// the red icon.
    /// </summary>
    public TchatLayout(bool isTchatVisible, bool newMessage) {
        InitializeComponent();
        Waiting = false;
        UpdateTchatVisibility(isTchatVisible);
        UpdateHideShowButtonImage(isTchatVisible, newMessage);
        MessageEntry.PropertyChanged += EntryOnPropertyChanged;
            messageEntrybord.StrokeShape = new RoundRectangle {
                CornerRadius = 10,
            };
    }

    public void UpdateTchatVisibility(bool isTchatVisible) {
        HideShowButton.Source = isTchatVisible ? "nomessages" : "newmessage";
    }
    
    /// <summary>
    /// Static handler that acts on the board view's chat layout, not the sender; toggling clears
    /// the new-message marker by passing false.
    /// </summary>
    private static void HideShowButton_OnClicked(object sender, EventArgs e) {
        bool isTchatVisible = SingletonContext.Instance.BoardPage.BoardView.TchatCollectionView.IsVisible;
        SingletonContext.Instance.BoardPage.BoardView.TchatCollectionView.IsVisible = !isTchatVisible;
        SingletonContext.Instance.BoardPage.BoardView.TchatLayout.UpdateTchatVisibility(!isTchatVisible);
        SingletonContext.Instance.BoardPage.BoardView.TchatLayout.UpdateHideShowButtonImage(!isTchatVisible, false);
    }

    /// <summary>
    /// Visible gives "nomessages"; hidden without a new message gives "newmessage"; hidden with one
    /// gives "newmessagered".
    /// </summary>
    public void UpdateHideShowButtonImage(bool isTchatVisible, bool newMessage) {
        HideShowButton.Source = isTchatVisible ? "nomessages" : !newMessage ? "newmessage" : "newmessagered";
    }
    
    /// <summary>
    /// True greys and disables the button and entry and swaps the send icon for the reload icon;
    /// false restores them.
    /// </summary>
    private bool Waiting {
        set {
            if (value) {
                SendMessageButton.Source = "roundedgreysquare";
                SendMessageButton.IsEnabled = false;
                MessageEntry.IsEnabled = false;
                ReloadIcon.IsVisible = true;
                SendMessageIcon.IsVisible = false;
            }
            else {
                SendMessageButton.Source = "roundedbluesquare";
                SendMessageButton.IsEnabled = true;
                MessageEntry.IsEnabled = true;
                ReloadIcon.IsVisible = false;
                SendMessageIcon.IsVisible = true;
            }
        }
    }
    
    private void EntryOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) {
    }
    
    private void InitMessages() {
        TchatMessages = [];
        MessagesListView.ItemsSource = TchatMessages;
    }

    /// <summary>
    /// TchatMessages[^1] fails on an empty list, so callers scroll only after adding or after
    /// checking the count.
    /// </summary>
    private void ScrollMessagesToBottom() {
        MessagesListView.ScrollTo(TchatMessages[^1], position: ScrollToPosition.End);
    }
    
    private void AddTchatMessage(TchatMessage message) {
        TchatMessages.Add(message);
        ScrollMessagesToBottom();
    }

    /// <summary>
    /// Realtime connections without GameToken are skipped; realtime ones recolor with the current
    /// game data, or null when there is no game, and GameToken; other connections recolor with
    /// Token only when a current game exists.
    /// </summary>
    public void UpdateMessagesSenderColor() {
        foreach (TchatMessage tchatMessage in TchatMessages) {
            switch (SingletonContext.Instance.GameActivity.GameSession.ActiveConnection.Equals(GameConnection.RealtimeGameConnection)) {
                case true when string.IsNullOrEmpty(AppGlobalData.GameToken):
                    break;
                // Realtime game
                case true: {
                        TchatMessage realtimeMessage = (TchatMessage)tchatMessage;
                        SelfContainedGame? game = SingletonContext.Instance.GameActivity.GameSession.CurrentGame;
                        realtimeMessage.UpdateColor(game?.GameData, AppGlobalData.GameToken);
                        break;
                    }
                default: {
                    SelfContainedGame? currentGame = SingletonContext.Instance.GameActivity.GameSession.CurrentGame;
                    if (currentGame is not null) {
                        tchatMessage.UpdateColor(currentGame.GameData, AppGlobalData.Token);
                    }

                    break;
                }
            }
        }
        if (TchatMessages.Count > 0) {
            ScrollMessagesToBottom();   
        }
    }

    /// <summary>
    /// Locks the controls first so a second tap cannot send again. A realtime connection without
    /// GameToken records nothing, and any non-realtime connection is cast to
    /// TurnBasedGameConnection to record the send for this game id.
    /// </summary>
    private static void SendMessageButton_OnClicked(object sender, EventArgs e) {
        SingletonContext.Instance.GameActivity.GameBoardView.TchatLayout.Waiting = true;

        switch (SingletonContext.Instance.GameActivity.GameSession.ActiveConnection) {
            case var _ when SingletonContext.Instance.GameActivity.GameSession.ActiveConnection.Equals(GameConnection.RealtimeGameConnection) && string.IsNullOrEmpty(AppGlobalData.GameToken):
                break;
            case var _ when SingletonContext.Instance.GameActivity.GameSession.ActiveConnection.Equals(GameConnection.RealtimeGameConnection):
                SingletonContext.Instance.GameActivity.GameSession.ActiveConnection.SetHasSentTchatMessage();
                break;
            default:
                ((TurnBasedGameConnection)SingletonContext.Instance.GameActivity.GameSession.ActiveConnection).SetHasSentTchatMessageForGame(SingletonContext.Instance.GameActivity.GameId);
                break;
        }

        Alias.Action action = () => { return SingletonContext.Instance.WSServerManager.SendMessage(AppGlobalData.Token, SingletonContext.Instance.GameActivity.GameId, SingletonContext.Instance.GameActivity.GameBoardView.TchatLayout.MessageEntry.Text); };
        new Task(() => {
            WsActionWrapper wsActionWrapper = new WsActionWrapper(action, SingletonContext.Instance.CurrentPage, false);
            if (wsActionWrapper.ActionSucceeded) {
                MainThread.BeginInvokeOnMainThread(() => {
                    // The text is read again here; the entry stays disabled while waiting, so it
                    // still holds what was sent.
                    TchatMessage tchatMessage = new TchatMessage(AppGlobalData.Username, false, SingletonContext.Instance.GameActivity.GameBoardView.TchatLayout.MessageEntry.Text);
                    SingletonContext.Instance.GameActivity.GameBoardView.TchatLayout.AddTchatMessage(tchatMessage);
                });
            }

            Thread.Sleep(2000); // prevent messages spamming
            // Unlocking runs after the pause whether or not the send succeeded.
            MainThread.BeginInvokeOnMainThread(() => {
                SingletonContext.Instance.GameActivity.GameBoardView.TchatLayout.Waiting = false;
            });
        }).Start();
    }

    public void TchatMessageReceived(TchatMessage message) {
        AddTchatMessage(message);
    }

    public void UnfocusEntry() {
        MessageEntry.Unfocus();
    }

    public void ClearTchatMessageToSend() {
        MessageEntry.Text = "";
    }
    
    public void ClearMessages() {
        TchatMessages.Clear();
    }

    public void Refresh() {
        MessagesListView.RefreshControl();
    }
    
    public void FocusEntry() {
        MessageEntry.Focus();
    }

    /// <summary>
    /// Takes effect only on Mac Catalyst and only while the tracked focus flag is set.
    /// </summary>
    public void ForceUnfocus() {
        if (OperatingSystem.IsMacCatalyst()) {
            if (isMacEntryFocused) {
                MessageEntry.Unfocus();
            }
        }
    }
}
