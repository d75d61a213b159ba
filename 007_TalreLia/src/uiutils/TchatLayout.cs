/*
 * Chat panel with a scrollable message list above a row holding a hide/show button, a text entry
 * and a send button. It fills itself from the client's stored chat messages and appends rows as
 * messages arrive, scrolling to the bottom after a 100 ms delay. Hide/show and send clicks go to
 * the current BoardPage, and the entry text is exposed for sending. On macOS, entry focus is
 * tracked by a flag that stays set for 100 ms after focus is lost.
 */
using System.ComponentModel;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils;

public class TchatLayout : CustomStackLayout
{
    /// <summary>
    /// This is an explicit cast, so the click handlers throw if the current page is not a
    /// BoardPage.
    /// </summary>
    private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;
    private static int ItemFontSize => 16;
    private ScrollView ScrollView { get; }
    private CustomStackLayout MessagesLayout { get; }
    public CustomRegularEntry Entry { get; }
    private CustomImageGridButton HideShowButton { get; }
    private CustomImageGridButton PostMessageButton { get; }

    /// <summary>
    /// On macOS this reads the tracked flag, which lags focus loss by 100 ms. On other platforms it
    /// reads the entry's own state.
    /// </summary>
    public bool IsEntryFocused => PlatformTool.IsMacOs ? IsMacEntryFocused : Entry.IsFocused;

    public string TchatMessageToSend => Entry.Text;

    private bool IsMacEntryFocused { get; set; }

    private CancellationTokenSource MacFocusDelayCancellationTokenSource { get; set; }

    /// <summary>
    /// isTchatVisible sets the initial height and button image, and newMessage only changes the
    /// image while the chat is collapsed.
    /// </summary>
    public TchatLayout(bool isTchatVisible, bool newMessage)
    {
        BackgroundColor = Microsoft.Maui.Graphics.Colors.Black;
        Orientation = StackOrientation.Vertical;

        MessagesLayout = new CustomStackLayout()
        {
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.StartAndExpand
        };

        ScrollView = new ScrollView
        {
            Margin = new Thickness(5, 5, 5, 0),
            Content = MessagesLayout,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        HideShowButton = new CustomImageGridButton
        {
            WidthRequest = 30,
            HeightRequest = 30,
            Margin = new Thickness(0, 0, 10, 0),
            ImageSourceName = "hide_button_background"
        };

        HideShowButton.Clicked += HideShowButton_OnClicked;
        // This runs right after creation and overwrites the initializer's image when the chat
        // starts collapsed.
        UpdateHideShowButtonImage(isTchatVisible, newMessage);

        Entry = new CustomRegularEntry
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            FontSize = ItemFontSize,
            Placeholder = "Tchattez avec les autres joueurs...",
            PlaceholderColor = Colors.middleGrayColor
        };

        PostMessageButton = new CustomImageGridButton
        {
            WidthRequest = 30,
            HeightRequest = 30,
            ImageSourceName = "send_message_icon",
            ImagePadding = 5
        };

        PostMessageButton.Clicked += SendMessageButton_OnClicked;
        // Focus changes are subscribed on every platform, but the handler acts only on macOS.
        Entry.PropertyChanged += EntryOnPropertyChanged;

        var entryStackLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            VerticalOptions = LayoutOptions.End,
            Margin = 5,
            Children =
            {
                HideShowButton,
                Entry,
                PostMessageButton
            }
        };

        var tchatStackLayout = new CustomStackLayout()
        {
            Orientation = StackOrientation.Vertical,
            Margin = 1,
            BackgroundColor = BasePage.PlatformDependant.TchatBackgroundColor,
            Children =
            {
                ScrollView,
                entryStackLayout,
            },
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        Children.Add(tchatStackLayout);
        // Visibility is applied after the tree is built because it toggles the scroll view.
        UpdateTchatVisibility(isTchatVisible);
        InitMessages();
    }

    public void UpdateTchatVisibility(bool isTchatVisible)
    {
        ScrollView.IsVisible = isTchatVisible;
        // Collapsed, only the 42-high entry row is left. Expanded, both height and minimum height
        // are 250 so the panel requests at least that.
        HeightRequest = isTchatVisible ? 250 : 42;
        MinimumHeightRequest = isTchatVisible ? 250 : 42;
    }

    private static void HideShowButton_OnClicked(object sender, EventArgs e)
    {
        BoardPage.ChatButton_OnClicked(sender, e);
    }


    public void UpdateHideShowButtonImage(bool isTchatVisible, bool newMessage)
    {
        // Expanded always shows the hide image. Collapsed shows the new-message variant when
        // newMessage is true and the plain show image otherwise.
        HideShowButton.ImageSourceName = isTchatVisible ? "hide_button_background" :
            newMessage ? "show_tchat_new_message_button_background" : "show_button_background";
    }

    private void EntryOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!PlatformTool.IsMacOs)
        {
            return;
        }

        if (e.PropertyName.Equals("IsFocused"))
        {
            var isFocused = ((Microsoft.Maui.Controls.Entry)sender).IsFocused;
            // Any pending delayed reset is cancelled first, so an older focus loss cannot clear
            // the flag after focus comes back.
            MacFocusDelayCancellationTokenSource?.Cancel();
            MacFocusDelayCancellationTokenSource = null;
            if (isFocused)
            {
                IsMacEntryFocused = true;
            }
            else
            {
                MacFocusDelayCancellationTokenSource = new CancellationTokenSource();
                // Losing focus clears the flag only after 100 ms on the UI thread, and regaining
                // focus within that time cancels the clear.
                DelayTool.DelayUiThreadAction(100, () => IsMacEntryFocused = false, MacFocusDelayCancellationTokenSource);
            }
        }
    }

    /// <summary>
    /// Appends one row per stored message without clearing first, so Refresh clears beforehand to
    /// avoid duplicate rows.
    /// </summary>
    private void InitMessages()
    {
        foreach (var tchatMessage in BasePage.Client.TchatMessages)
        {
            AddTchatMessage(tchatMessage);
        }

        if (!BasePage.Client.TchatMessages.IsEmpty)
        {
            // Scrolling is deferred by 100 ms and skipped when no messages are stored.
            DelayTool.DelayUiThreadAction(100, ScrollMessagesToBottom);
        }
    }

    private void ScrollMessagesToBottom()
    {
        if(!PlatformTool.IsMacOs || MessagesLayout.Height > ScrollView.Height) //auto scroll to bottom when initialized doesn't work on mac. It only works after the layout adapts to the tchat becoming wider
        {
            if (MessagesLayout.Children.Any())
            {
                // The task is not awaited; End aligns the last row's bottom with the viewport,
                // without animation.
                ScrollView.ScrollToAsync((Element)MessagesLayout.Children.Last(), ScrollToPosition.End, false);
            }
        }
    }

    private void AddTchatMessage(TchatMessage message)
    {
        var truncatedName = message.Sender.TruncatedName;

        // The local player's own messages show the name in bold, and all others use regular
        // weight.
        CustomLabel nameLabel = BasePage.Client.PlayerId.Equals(message.Sender.Id)
            ? new CustomBoldLabel()
            : new CustomRegularLabel();

        nameLabel.VerticalOptions = LayoutOptions.Start;
        nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
        nameLabel.Text = truncatedName;
        // Name color comes from the client per sender id, and UpdateMessagesSenderColor can
        // reapply it later.
        nameLabel.TextColor = BasePage.Client.GetPlayerColor(message.Sender.Id);
        nameLabel.FontSize = 16;
        nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
        nameLabel.MaxLines = 1;

        var nameDivider = new CustomRegularLabel
        {
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = " > ",
            TextColor = Colors.defaultTextColor,
            FontSize = 16,
            WidthRequest = 20,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1
        };

        var messageLabel = new CustomRegularLabel
        {
            VerticalOptions = LayoutOptions.Start,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = message.Message,
            TextColor = Colors.defaultTextColor,
            FontSize = 16,
        };

        // The grid has three columns: 80 wide for the name cut to one line, 20 for the divider,
        // and the remaining width for the message text, which can wrap.
        var grid = new Grid()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Start,
            ColumnDefinitions =
            {
                new ColumnDefinition()
                {
                    Width = new GridLength(80, GridUnitType.Absolute),
                },
                new ColumnDefinition()
                {
                    Width = new GridLength(20, GridUnitType.Absolute),
                },
                new ColumnDefinition()
                {
                    Width = GridLength.Star,
                },
            }
        };
        grid.Add(nameLabel, 0, 0);
        grid.Add(nameDivider, 1, 0);
        grid.Add(messageLabel, 2, 0);

        // Rows whose message cannot be displayed are still added but hidden, which keeps row
        // positions aligned with the client's message list.
        var messageLayout = new CustomStackLayout()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Start,
            Children =
            {
                grid
            },
            IsVisible = message.CanBeDisplayed
        };

        MessagesLayout.Children.Add(messageLayout);
    }

    /// <summary>
    /// Pairs stored messages with rows by index, and expects each row to be a stack whose first
    /// child is the grid, whose first child is the name label. Rows must match the stored messages
    /// one to one and in order, as they do right after InitMessages or Refresh.
    /// </summary>
    public void UpdateMessagesSenderColor()
    {
        var index = 0;
        foreach (var message in BasePage.Client.TchatMessages)
        {
            (((Grid)((CustomStackLayout)MessagesLayout.Children[index]).Children[0]).Children[0] as Label).TextColor =
                BasePage.Client.GetPlayerColor(message.Sender.Id);
            index++;
        }
    }

    private static void SendMessageButton_OnClicked(object sender, EventArgs e)
    {
        BoardPage.SendTchatMessage();
    }

    /// <summary>
    /// Only the view is updated here: one row is added, then a scroll to the bottom follows 100 ms
    /// later.
    /// </summary>
    public void TchatMessageReceived(TchatMessage message)
    {
        AddTchatMessage(message);
        DelayTool.DelayUiThreadAction(100, ScrollMessagesToBottom);
    }

    public void UnfocusEntry()
    {
        Entry.Unfocus();
    }

    public void ClearTchatMessageToSend()
    {
        Entry.Text = "";
    }

    public void ClearMessages()
    {
        MessagesLayout.Children.Clear();
    }

    /// <summary>
    /// Rebuilds every row from the client's currently stored messages.
    /// </summary>
    public void Refresh()
    {
        ClearMessages();
        InitMessages();
    }

    public void FocusEntry()
    {
        Entry.Focus();
    }

    /// <summary>
    /// Clears the macOS focus flag at once and cancels any pending reset, without changing the
    /// entry's actual focus.
    /// </summary>
    public void ForceUnfocus()
    {
        MacFocusDelayCancellationTokenSource?.Cancel();
        MacFocusDelayCancellationTokenSource = null;
        IsMacEntryFocused = false;
    }
}
