/*
 * Builds the menu page's whole view tree in code and sets it as the page content. A full-screen
 * absolute layout holds the main grid first: a top bar of logos and icon buttons, the main menu
 * with its button grids and desktop-only server controls, a delayed-games panel, and a bottom bar.
 * A dimming box and a right-side panel overlay are added after it, so they are drawn above the
 * menu. Each button's Clicked event is wired to a handler of this class.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;
using Classic.tools;
using Classic.uiutils;
using Classic.uiutils.delayedgames;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;

namespace Classic.pages
{
    public partial class ClassicMenuPage : MenuPage, IConnectedMenuPage, IGameStartDialogPage
    {
        private AbsoluteLayout MainAbsoluteLayoutVar;
        private MainGridLayout MainGridVar;
        private MainLayout MainLayoutVar;
        private Grid LogosLayoutVar;
        private HorizontalStackLayout TopRightButtonsBarVar;
        private BoxView MobileTopBarFillerVar;
        private CustomImageGridButton HotlineButtonVar;
        private CustomImageGridButton DisableActivationKeyButtonVar;
        private CustomImageButton MobileRankingButtonVar;
        private CustomImageButton MobileConnectedPlayersButtonVar;
        private CustomImageButton SettingsButtonVar;
        private CustomImageGridButton AboutButtonVar;
        private CustomImageGridButton QuitAppButtonVar;
        private CustomStackLayout DesktopMainMenuContainerVar;
        private CustomFancyBoldLabel FreeGamesStillLabelVar;
        private ScrollView MobileMainMenuContainerVar;
        private CustomStackLayout MainMenuContentLayoutVar;
        private VerticalStackLayout ButtonsLayoutVar;
        private CustomStackLayout NewDesignButtonsLayoutVar;
        /// <summary>
        /// One of three grids stacked in NewDesignButtonsLayoutVar. This one has three 140-high
        /// rows, the not-connected grid has two 120-high rows, and the connected grid gets no rows
        /// here.
        /// </summary>
        private Grid NotIdentifiedNewDesignButtonsGridVar;
        private Grid NotConnectedNewDesignButtonsGridVar;
        private Grid ConnectedNewDesignButtonsGridVar;
        private VerticalStackLayout ServerLayoutVar;
        private Grid DesktopDelayedGamesMainGridLayoutVar;
        private ScrollView DelayedGamesMainLayoutScrollViewVar;
        private CustomStackLayout DelayedGamesMainLayoutVar;
        private SimpleGridButton DelayedGamesInProgressTitleButtonLayoutVar;
        private CustomRegularLabel NoDelayedGamesInProgressLabelVar;
        private CustomStackLayout DelayedGamesInProgressLayoutVar;
        private SimpleGridButton DelayedGamesEndedTitleButtonLayoutVar;
        private CustomRegularLabel NoDelayedGamesEndedLabelVar;
        private CustomStackLayout DelayedGamesEndedLayoutVar;
        private CustomStackLayout BottomBarVar;
        private CustomImageGridButton CheckWordButtonVar;
        private CustomRegularLabel KeyExpirationExtensionMessageLabelVar;
        private CustomImageButton WordVerifButtonVar;
        private BoxView MenuBackgroundOpacityViewVar;
        /// <summary>
        /// Has a star column and a 240-wide column. The right column holds RightMenuPanelGridVar,
        /// and the left column holds a transparent button that fires ClickOutsideMenu.
        /// </summary>
        private Grid RightMenuPanelOverallGridVar;
        private Grid RightMenuPanelGridVar;

        /// <summary>
        /// Reads IsMatchEnabled, IsRankedMatchEnabled, IsWhitelistEnabled and
        /// IsRennetoServerInMaintenance, so these must hold their values before the call.
        /// UpdateRankedMatchCheckBoxUi receives true only when matches are enabled and the server
        /// is not in maintenance.
        /// </summary>
        private void InitializeComponent() {
            MainAbsoluteLayoutVar = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            MainGridVar = new MainGridLayout();
            AbsoluteLayout.SetLayoutBounds(MainGridVar, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(MainGridVar, AbsoluteLayoutFlags.All);

            MainLayoutVar = new MainLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Top bar: logos on the left, buttons on the right
            var topBarGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0
            };
            topBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            topBarGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            LogosLayoutVar = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 3,
                Margin = new Thickness(10)
            };
            Grid.SetColumn(LogosLayoutVar, 0);
            LogosLayoutVar.RowDefinitions.Add(new RowDefinition { Height = RENNETO_LOGO_WIDTH });
            LogosLayoutVar.RowDefinitions.Add(new RowDefinition { Height = OBVORA_LOGO_WIDTH });
            LogosLayoutVar.ColumnDefinitions.Add(new ColumnDefinition { Width = LOGOS_COL_WIDTH });

            var rennetoLogo = new CustomImage
            {
                ImageSourceName = "renneto_logo",
                Aspect = Aspect.AspectFill
            };
            Grid.SetRow(rennetoLogo, 0);
            Grid.SetColumn(rennetoLogo, 0);
            LogosLayoutVar.Children.Add(rennetoLogo);

            var obvoraLogo = new CustomImage
            {
                HorizontalOptions = LayoutOptions.Start,
                ImageSourceName = "obvora_logo",
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(obvoraLogo, 1);
            Grid.SetColumn(obvoraLogo, 0);
            LogosLayoutVar.Children.Add(obvoraLogo);

            topBarGrid.Children.Add(LogosLayoutVar);

            TopRightButtonsBarVar = new HorizontalStackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(10)
            };
            Grid.SetColumn(TopRightButtonsBarVar, 1);

            MobileTopBarFillerVar = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand };
            TopRightButtonsBarVar.Children.Add(MobileTopBarFillerVar);

            HotlineButtonVar = new CustomImageGridButton
            {
                ImageSourceName = "team_viewer_icon",
                WidthRequest = 40,
                HeightRequest = 40,
                Padding = new Thickness(8)
            };
            HotlineButtonVar.Clicked += HotlineButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(HotlineButtonVar);

            DisableActivationKeyButtonVar = new CustomImageGridButton
            {
                ImageSourceName = "disconnect_icon",
                WidthRequest = 40,
                HeightRequest = 40,
                Padding = new Thickness(8)
            };
            DisableActivationKeyButtonVar.Clicked += DisconnectKeyButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(DisableActivationKeyButtonVar);

            MobileRankingButtonVar = new CustomImageButton
            {
                WidthRequest = 38,
                HeightRequest = 38,
                ImageSourceName = "mobile_ranking_icon",
                Padding = new Thickness(9)
            };
            MobileRankingButtonVar.Clicked += RankingButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(MobileRankingButtonVar);

            MobileConnectedPlayersButtonVar = new CustomImageButton
            {
                WidthRequest = 38,
                HeightRequest = 38,
                ImageSourceName = "connected_players_menu_icon",
                Padding = new Thickness(9)
            };
            MobileConnectedPlayersButtonVar.Clicked += ConnectedPlayersButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(MobileConnectedPlayersButtonVar);

            SettingsButtonVar = new CustomImageButton
            {
                WidthRequest = 38,
                HeightRequest = 38,
                ImageSourceName = "settings_icon",
                Padding = new Thickness(9)
            };
            SettingsButtonVar.Clicked += SettingsButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(SettingsButtonVar);

            AboutButtonVar = new CustomImageGridButton
            {
                ImageSourceName = "about_icon",
                WidthRequest = 40,
                HeightRequest = 40,
                Padding = new Thickness(8)
            };
            AboutButtonVar.Clicked += AboutButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(AboutButtonVar);

            QuitAppButtonVar = new CustomImageGridButton
            {
                WidthRequest = 40,
                HeightRequest = 40,
                ImageSourceName = "close_button_background",
                Padding = new Thickness(12)
            };
            QuitAppButtonVar.Clicked += QuitAppButton_OnClicked;
            TopRightButtonsBarVar.Children.Add(QuitAppButtonVar);

            topBarGrid.Children.Add(TopRightButtonsBarVar);
            MainLayoutVar.Children.Add(topBarGrid);

            DesktopMainMenuContainerVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MainLayoutVar.Children.Add(DesktopMainMenuContainerVar);

            FreeGamesStillLabelVar = new CustomFancyBoldLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50,
                TextColor = Microsoft.Maui.Graphics.Colors.White,
                FontSize = 18,
                MaxLines = 1,
                Text = "Parties gratuites restantes : 10"
            };
            MainLayoutVar.Children.Add(FreeGamesStillLabelVar);

            // Main menu content
            MobileMainMenuContainerVar = new ScrollView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            MainMenuContentLayoutVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            ButtonsLayoutVar = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            MainMenuContentLayoutVar.Children.Add(ButtonsLayoutVar);

            NewDesignButtonsLayoutVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };

            NotIdentifiedNewDesignButtonsGridVar = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 20
            };
            NotIdentifiedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = 140 });
            NotIdentifiedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = 140 });
            NotIdentifiedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = 140 });
            NewDesignButtonsLayoutVar.Children.Add(NotIdentifiedNewDesignButtonsGridVar);

            NotConnectedNewDesignButtonsGridVar = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowSpacing = 20
            };
            NotConnectedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = 120 });
            NotConnectedNewDesignButtonsGridVar.RowDefinitions.Add(new RowDefinition { Height = 120 });
            NewDesignButtonsLayoutVar.Children.Add(NotConnectedNewDesignButtonsGridVar);

            ConnectedNewDesignButtonsGridVar = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ColumnSpacing = 20,
                RowSpacing = 20
            };
            NewDesignButtonsLayoutVar.Children.Add(ConnectedNewDesignButtonsGridVar);

            // The server's button, its admin switches and the ranking's update (desktop only)
            ServerLayoutVar = new VerticalStackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = !PlatformTool.IsMobile
            };
            ServerButton = CreateMenuButtonWithHelp("Créer un serveur", "server_icon", HandleClassicServerButton_OnClicked, null);
            ServerLayoutVar.Children.Add(ServerButton);
            ServerLayoutVar.Children.Add(new CustomCheckBox(MatchCheckBox_OnClicked, IsMatchEnabled, "Matchs", 17));
            MaintenanceRankedMatchCheckBox = new CustomCheckBox(RankedMatchCheckBox_OnClicked, IsRankedMatchEnabled, "Matchs classés", 17);
            ServerLayoutVar.Children.Add(MaintenanceRankedMatchCheckBox);
            RennetoServerMaintenanceCheckBox = new CustomCheckBox(FfscServerMaintenanceCheckBox_OnClicked, false, "", 17);
            ServerLayoutVar.Children.Add(RennetoServerMaintenanceCheckBox);
            ServerLayoutVar.Children.Add(new CustomCheckBox(WhitelistCheckBox_OnClicked, IsWhitelistEnabled, "Liste blanche", 17));
            ServerLayoutVar.Children.Add(CreateMenuButtonWithHelp("Mettre à jour le classement", "mobile_ranking_icon", RefreshRanksButton_OnClicked, null));
            UpdateRankedMatchCheckBoxUi(IsMatchEnabled && !IsRennetoServerInMaintenance);
            UpdateMaintenanceCheckBoxUi();
            NewDesignButtonsLayoutVar.Children.Add(ServerLayoutVar);

            MainMenuContentLayoutVar.Children.Add(NewDesignButtonsLayoutVar);

            // Delayed games panel
            DesktopDelayedGamesMainGridLayoutVar = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 400,
                Margin = new Thickness(10)
            };

            DelayedGamesMainLayoutScrollViewVar = new ScrollView { Margin = new Thickness(1) };

            DelayedGamesMainLayoutVar = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5, 25, 5)
            };

            // Games in progress
            var delayedGamesInProgressSection = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            DelayedGamesInProgressTitleButtonLayoutVar = new SimpleGridButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                HeightRequest = 30
            };

            var delayedGamesInProgressTitleLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            delayedGamesInProgressTitleLayout.Children.Add(new CustomImage
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                Margin = new Thickness(0, 0, 5, 0),
                ImageSourceName = "dgs_icon"
            });
            delayedGamesInProgressTitleLayout.Children.Add(new CustomFancyBoldLabel
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Colors.defaultTextColor,
                FontSize = 22,
                MaxLines = 1,
                Margin = new Thickness(10, 5),
                Text = "Parties en différé"
            });
            delayedGamesInProgressTitleLayout.Children.Add(new CustomImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                ImageSourceName = "dg_expand_icon"
            });
            DelayedGamesInProgressTitleButtonLayoutVar.Children.Add(delayedGamesInProgressTitleLayout);
            delayedGamesInProgressSection.Children.Add(DelayedGamesInProgressTitleButtonLayoutVar);

            NoDelayedGamesInProgressLabelVar = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.defaultTextColor,
                FontSize = 19,
                Margin = new Thickness(10, 5),
                Text = "Connectez-vous au serveur pour voir vos parties en différé"
            };
            delayedGamesInProgressSection.Children.Add(NoDelayedGamesInProgressLabelVar);

            DelayedGamesInProgressLayoutVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = DelayedGamesListManager.DelayedGamesLayoutMargin
            };
            delayedGamesInProgressSection.Children.Add(DelayedGamesInProgressLayoutVar);

            DelayedGamesMainLayoutVar.Children.Add(delayedGamesInProgressSection);

            // Ended games
            var delayedGamesEndedSection = new CustomStackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = DelayedGamesListManager.DelayedGamesEndedLayoutMargin
            };

            DelayedGamesEndedTitleButtonLayoutVar = new SimpleGridButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                HeightRequest = 30
            };

            var delayedGamesEndedTitleLayout = new CustomStackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            delayedGamesEndedTitleLayout.Children.Add(new CustomImage
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                Margin = new Thickness(0, 0, 5, 0),
                ImageSourceName = "dgs_icon"
            });
            delayedGamesEndedTitleLayout.Children.Add(new CustomFancyBoldLabel
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Colors.defaultTextColor,
                FontSize = 22,
                MaxLines = 1,
                Margin = new Thickness(10, 5),
                Text = "Parties en différé"
            });
            delayedGamesEndedTitleLayout.Children.Add(new CustomImage
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20,
                HeightRequest = 20,
                ImageSourceName = "dg_expand_icon"
            });
            DelayedGamesEndedTitleButtonLayoutVar.Children.Add(delayedGamesEndedTitleLayout);
            delayedGamesEndedSection.Children.Add(DelayedGamesEndedTitleButtonLayoutVar);

            NoDelayedGamesEndedLabelVar = new CustomRegularLabel
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Colors.defaultTextColor,
                FontSize = 19,
                Margin = new Thickness(10, 5),
                Text = "Connectez-vous au serveur pour voir vos parties en différé"
            };
            delayedGamesEndedSection.Children.Add(NoDelayedGamesEndedLabelVar);

            DelayedGamesEndedLayoutVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = DelayedGamesListManager.DelayedGamesLayoutMargin
            };
            delayedGamesEndedSection.Children.Add(DelayedGamesEndedLayoutVar);

            DelayedGamesMainLayoutVar.Children.Add(delayedGamesEndedSection);

            DelayedGamesMainLayoutScrollViewVar.Content = DelayedGamesMainLayoutVar;
            DesktopDelayedGamesMainGridLayoutVar.Children.Add(DelayedGamesMainLayoutScrollViewVar);
            MainMenuContentLayoutVar.Children.Add(DesktopDelayedGamesMainGridLayoutVar);

            MobileMainMenuContainerVar.Content = MainMenuContentLayoutVar;
            MainLayoutVar.Children.Add(MobileMainMenuContainerVar);

            // Bottom bar
            BottomBarVar = new CustomStackLayout
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            CheckWordButtonVar = new CustomImageGridButton
            {
                ImageSourceName = "last_ods_dictionary_button_background",
                WidthRequest = 60,
                HeightRequest = 88,
                Margin = new Thickness(5)
            };
            CheckWordButtonVar.Clicked += CheckWordButton_OnClicked;
            BottomBarVar.Children.Add(CheckWordButtonVar);

            KeyExpirationExtensionMessageLabelVar = new CustomRegularLabel
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.End,
                TextColor = Microsoft.Maui.Graphics.Colors.Black,
                Margin = new Thickness(5)
            };
            BottomBarVar.Children.Add(KeyExpirationExtensionMessageLabelVar);

            WordVerifButtonVar = new CustomImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                ImageSourceName = "word_verif_button_background",
                WidthRequest = 60,
                HeightRequest = 88,
                Margin = new Thickness(5)
            };
            WordVerifButtonVar.Clicked += WordVerifButton_OnClicked;
            BottomBarVar.Children.Add(WordVerifButtonVar);

            MainLayoutVar.Children.Add(BottomBarVar);

            MainGridVar.Children.Add(MainLayoutVar);
            MainAbsoluteLayoutVar.Children.Add(MainGridVar);

            // Side menu overlay
            MenuBackgroundOpacityViewVar = new BoxView { BackgroundColor = Colors.opacityFilterColor };
            AbsoluteLayout.SetLayoutBounds(MenuBackgroundOpacityViewVar, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(MenuBackgroundOpacityViewVar, AbsoluteLayoutFlags.All);
            MainAbsoluteLayoutVar.Children.Add(MenuBackgroundOpacityViewVar);

            RightMenuPanelOverallGridVar = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(RightMenuPanelOverallGridVar, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(RightMenuPanelOverallGridVar, AbsoluteLayoutFlags.All);
            RightMenuPanelOverallGridVar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            RightMenuPanelOverallGridVar.ColumnDefinitions.Add(new ColumnDefinition { Width = 240 });

            RightMenuPanelGridVar = new Grid { BackgroundColor = Microsoft.Maui.Graphics.Colors.White };
            Grid.SetRow(RightMenuPanelGridVar, 0);
            Grid.SetColumn(RightMenuPanelGridVar, 1);
            RightMenuPanelOverallGridVar.Children.Add(RightMenuPanelGridVar);

            var outsideMenuButton = new GridButton { BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent };
            Grid.SetRow(outsideMenuButton, 0);
            Grid.SetColumn(outsideMenuButton, 0);
            outsideMenuButton.Clicked += ClickOutsideMenu;
            RightMenuPanelOverallGridVar.Children.Add(outsideMenuButton);

            MainAbsoluteLayoutVar.Children.Add(RightMenuPanelOverallGridVar);

            Content = MainAbsoluteLayoutVar;
        }
    }
}
