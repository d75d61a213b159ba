/*
 * Overlay shown over the board while the game is paused: a background image and a PAUSE label,
 * plus a hint when the connector is not classic, laid out to cover the area of the board letters
 * grid. Resuming needs two clicks less than 500 ms apart: the first stores its time in
 * TouchedDownTime and the second calls PauseResumeGame(false). UpdateUi scales the fonts from the
 * board side and recomputes the margins, so it must run again whenever the board is resized.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Graphics;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace TalreLia.uiutils;

public class BoardPauseLayout : GridButton
{
    /// <summary>
    /// Null in classic mode, which also hides the hint label.
    /// </summary>
    private static string HintText
    {
        get
        {
            if (!BasePage.Connector.IsClassic)
            {
                return (PlatformTool.IsDesktop ? "Cliquez" : "Tapez") + " deux fois\npour reprendre la partie";
            }

            return null;
        }
    }
    
    private static BoardPage BoardPage => PlatformDependant.CurrentPage as BoardPage;

    private long TouchedDownTime { get; set; }
    
    private CustomLabel BoardPauseMainLabel { get; }
    private CustomLabel BoardPauseHintLabel { get; }
    
    public BoardPauseLayout()
    {
        HorizontalOptions = LayoutOptions.FillAndExpand;
        VerticalOptions = LayoutOptions.FillAndExpand;
        
        BackgroundImage = new CustomImage
        {
            ImageSourceName = "pause_board_background",
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        MainLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        
        BoardPauseMainLabel = new CustomBoldLabel
        {
            Text = "PAUSE",
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center
        };

        BoardPauseHintLabel = new CustomBoldLabel
        {
            Text = HintText,
            TextColor = Colors.White,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            IsVisible = HintText != null
        };

        MainLayout.Children.Add(BoardPauseMainLabel);
        MainLayout.Children.Add(BoardPauseHintLabel);

        Children.Add(BackgroundImage);
        Children.Add(MainLayout);

        Clicked += OnClick;
    }

    private void OnClick(object sender, EventArgs e)
    {
        if (CanResumeGame)
        {
            // Example: a click at 10000 ms stores that time; another at 10300 ms is 300 ms later
            // and resumes, while one at 10700 ms only stores the new time and waits again.
            if (TimeUtils.CurrentTickTimeMillis() - TouchedDownTime < 500)     // real click received
            {
                BoardPage.PauseResumeGame(false);
            }
            else           // first click down received : wait for the up one
            {
                TouchedDownTime = TimeUtils.CurrentTickTimeMillis();
            }
        }
    }

    /// <summary>
    /// Clicks do nothing unless the board page reports the game as paused.
    /// </summary>
    private static bool CanResumeGame => BoardPage.IsGameInPause;

    public void UpdateUi()
    {
        var boardSide = LayoutTool.GetBoardSide();

        // Example: with a board side of 400, the main label is 400 * 0.12 * 1.2 = 57.6 on a phone
        // and 400 * 0.12 * 0.5 = 24 elsewhere.
        BoardPauseMainLabel.FontSize = boardSide * 0.12 * (PlatformTool.IsPhone ? 1.2 : 0.5);
        BoardPauseHintLabel.FontSize = boardSide * 0.06 * (PlatformTool.IsPhone ? 1.2 : 0.5);
        
        UpdateOverlayBounds();
    }

    private CustomImage BackgroundImage { get; }
    private CustomStackLayout MainLayout { get; }

    private void UpdateOverlayBounds()
    {
        var left = 0d;
        var top = 0d;
        var right = 0d;
        var bottom = 0d;
        var boardLayer = BoardPage?.BoardLettersGrid;

        // Until both views have a measured size the margins stay zero and the overlay fills this
        // layout.
        if (boardLayer != null && Width > 0 && Height > 0 && boardLayer.Width > 0 && boardLayer.Height > 0)
        {
            left = boardLayer.X;
            top = boardLayer.Y;
            // Example: width 500 and a grid at X 50 that is 400 wide give left 50 and right 500 -
            // 450 = 50; Math.Max keeps a grid wider than the overlay from producing a negative
            // margin.
            right = Math.Max(0, Width - (left + boardLayer.Width));
            bottom = Math.Max(0, Height - (top + boardLayer.Height));
        }

        var thickness = new Thickness(left, top, right, bottom);

        // The same margins go to the image and the labels so the text stays centred over the
        // board.
        BackgroundImage.Margin = thickness;
        MainLayout.Margin = thickness;
    }
}
