/*
 * Builds a vertical chat panel with two rows. The top row holds a scrollable message list and a
 * hide button; the bottom row holds a text entry and a send button. On construction the panel
 * fills the list from the current client's stored messages, and later messages are appended
 * through TchatMessageReceived. Hiding and sending are both handed to the current BoardPage, while
 * the page reads, clears and focuses the entry through the public members. Scrolling to the newest
 * message waits for the scroll view's next LayoutChanged event, and the handler then unsubscribes
 * itself.
 */
using System;
using System.Linq;
using TalreLia;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Colors = TalreLia.utils.Colors;

namespace Classic.uiutils
{
    public class MobileTchatLayout : CustomStackLayout, ITchatLayout
    {
        /// <summary>
        /// This is a hard cast, so it throws InvalidCastException whenever the current page is not
        /// a BoardPage.
        /// </summary>
        private static BoardPage BoardPage => (BoardPage)PlatformDependant.CurrentPage;
        private static int ItemFontSize => 13;
        private ScrollView ScrollView { get; }
        private CustomStackLayout MessagesLayout { get; }
        public CustomRegularEntry Entry { get; }
        private CustomImageButton HideButton { get; }
        private CustomImageButton PostMessageButton { get; }

        public bool IsEntryFocused => Entry.IsFocused;
        public string TchatMessageToSend => Entry.Text;

        public MobileTchatLayout()
        {
            Orientation = StackOrientation.Vertical;
            Padding = new Thickness(10, 5, 10, 10);
            MessagesLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            ScrollView = new ScrollView()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = MessagesLayout
            };
            HideButton = new CustomImageButton()
            {
                WidthRequest = 30,
                HeightRequest = 30,
                Padding = 8,
                VerticalOptions = LayoutOptions.Start,
                ImageSourceName = "close_panel_icon"
            };
            HideButton.Clicked += HideButton_OnClicked;
            Entry = new CustomRegularEntry(Microsoft.Maui.Graphics.Colors.White)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FontSize = ItemFontSize,
                Placeholder = "Tchattez avec les autres joueurs...",
                PlaceholderColor = Colors.middleGrayColor,
                Keyboard = Keyboard.Chat,
                TextColor = Colors.defaultTextColor,
                ReturnType = ReturnType.Send,
            };
            // On iOS the return key raises Completed. On Android the entry's ReturnButtonAction
            // calls the handler with null sender and args, which it never reads. On any other
            // platform only the send button posts a message.
            if (PlatformTool.IsIos) Entry.Completed += SendMessageButton_OnClicked;
            else if (PlatformTool.IsAndroid) Entry.ReturnButtonAction = () => SendMessageButton_OnClicked(null, null);
            PostMessageButton = new CustomImageButton()
            {
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
                Padding = 5,
                Margin = new Thickness(5, 0, 5, 0),
                ImageSourceName = "mobile_send_tchat_message_icon"
            };
            PostMessageButton.Clicked += SendMessageButton_OnClicked;
            CustomStackLayout topLayout = new CustomStackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 5),
                Children = { ScrollView, HideButton },
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            CustomStackLayout bottomLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 35,
                Children = { Entry, PostMessageButton }
            };
            Children.Add(topLayout);
            Children.Add(bottomLayout);
            InitMessages();
        }

        private void HideButton_OnClicked(object sender, EventArgs e)
        {
            // The entry is unfocused before the board page's chat-button handler runs, so it does
            // not stay focused while the panel is hidden.
            UnfocusEntry();
            BoardPage.ChatButton_OnClicked(sender, e);
        }

        private void InitMessages()
        {
            foreach (TchatMessage message in BasePage.CurrentClient.TchatMessages)
            {
                AddTchatMessage(message);
            }

            // The scroll is armed only when there are stored messages. With an empty list,
            // ScrollMessagesToBottom would never unsubscribe, because it does so only after it has
            // scrolled.
            if (BasePage.CurrentClient.TchatMessages.Any())
            {
                ScrollView.LayoutChanged += ScrollMessagesToBottom;
            }
        }

        /// <summary>
        /// This runs on LayoutChanged, after the new children have been laid out. It unsubscribes
        /// after its first scroll, so each subscription acts only once. ScrollToAsync is not
        /// awaited and is not animated.
        /// </summary>
        private void ScrollMessagesToBottom(object sender, EventArgs e)
        {
            if (MessagesLayout.Children.Any())
            {
                ScrollView.ScrollToAsync((Element)MessagesLayout.Children.Last(), ScrollToPosition.End, false);
                ScrollView.LayoutChanged -= ScrollMessagesToBottom;
            }
        }

        private void AddTchatMessage(TchatMessage message)
        {
            string playerName = message.Sender.TruncatedName;
            // The local player's name is shown in bold and everyone else's in regular weight. In
            // both cases the name is coloured with that sender's player colour.
            CustomLabel playerNameLabel = BasePage.CurrentClient.PlayerId.Equals(message.Sender.Id)
                ? new CustomBoldLabel() as CustomLabel
                : new CustomRegularLabel();
            playerNameLabel.VerticalOptions = LayoutOptions.Start;
            playerNameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
            playerNameLabel.Text = playerName;
            playerNameLabel.TextColor = BasePage.CurrentClient.GetPlayerColor(message.Sender.Id);
            playerNameLabel.FontSize = ItemFontSize;
            playerNameLabel.LineBreakMode = LineBreakMode.TailTruncation;
            playerNameLabel.MaxLines = 1;
            CustomRegularLabel prefix = new CustomRegularLabel()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = " > ",
                TextColor = Colors.defaultTextColor,
                FontSize = ItemFontSize,
                WidthRequest = 20,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
            };
            CustomRegularLabel messageText = new CustomRegularLabel()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = message.Message,
                TextColor = Colors.defaultTextColor,
                FontSize = ItemFontSize,
            };
            // The fixed columns are 80 units for the name and 20 for the " > " prefix, and the
            // message text takes the remaining star width. Only the name and the prefix are
            // limited to one truncated line.
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                ColumnDefinitions =
                {
                    new ColumnDefinition()
                    {
                        Width=new GridLength(80, GridUnitType.Absolute)
                    },
                    new ColumnDefinition()
                    {
                        Width=new GridLength(20, GridUnitType.Absolute)
                    },
                    new ColumnDefinition()
                    {
                        Width = GridLength.Star
                    }
                }
            };
            grid.Add(playerNameLabel,0, 0);
            grid.Add(prefix,1, 0);
            grid.Add(messageText,2, 0);
            // A message with CanBeDisplayed false is still added, only invisible. It therefore
            // counts as a child, including as the Last() target when scrolling.
            CustomStackLayout messageLayout = new CustomStackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Children = { grid },
                IsVisible = message.CanBeDisplayed
            };
            MessagesLayout.Children.Add(messageLayout);
        }

        /// <summary>
        /// Sending is left entirely to BoardPage.SendTchatMessage. On mobile the entry is then
        /// refocused, so it stays ready for the next message.
        /// </summary>
        private void SendMessageButton_OnClicked(object sender, EventArgs e)
        {
            BoardPage.SendTchatMessage();
            if (PlatformTool.IsMobile)
            {
                FocusEntry();
            }
        }

        public void TchatMessageReceived(params TchatMessage[] messages)
        {
            foreach (TchatMessage message in messages)
            {
                AddTchatMessage(message);
            }
            // Each batch re-arms the one-shot scroll, so the view moves to the newest message
            // after the next layout pass.
            ScrollView.LayoutChanged += ScrollMessagesToBottom;
        }

        public void ClearTchat()
        {
            // This removes only the message views. It does not touch the client's TchatMessages
            // list, which InitMessages reads.
            MessagesLayout.Children.Clear();
        }

        public void UnfocusEntry()
        {
            Entry.Unfocus();
        }

        public void ClearTchatMessageToSend()
        {
            // The entry is reset to an empty string, not null, so TchatMessageToSend reads as ""
            // afterwards.
            Entry.Text = "";
        }

        public void FocusEntry()
        {
            Entry.Focus();
        }
    }
}
