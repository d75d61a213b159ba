/*
 * Base for a clickable player tile in the spectating player list, generic on the spectator-info
 * type. The constructor builds an inner horizontal stack: a left strip with the spectate icon, and
 * a right column with the player's name row and a current-word row. Subclasses can add to that
 * column through HandleRightLayoutContent. Update shows the followed state through the button
 * background and the strip's opacity, and fills or clears the current word, position and score
 * labels. The interface Update casts to the subclass's info type, which throws on a mismatched
 * subtype.
 */
using TalreLia.utils;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.spectate;

// Widget (cliquable) du rectangle correspondant à un joueur placé dans PlayersSpecLayout
public abstract class BaseSpecPlayerLayout<Spi> : SimpleGridButton, IBaseSpecPlayerLayout where Spi : BaseSpecPlayerInfo
{
    protected static int ItemFontSize => PlatformTool.IsPhone ? 16 : 18;

    private Grid LeftLayout { get; }

    // C'est l'intérieur d'un joueur (LeftLayout + rightLayout) qui est sélectionnable pour être observé, et qui peut
    // être coloré.
    private CustomStackLayout InsideLayout { get; }

    // Layout à droite du rond "observé / non observé". Cette partie est utilisée par la classe abstraite et
    // les classes descendantes.
    protected CustomStackLayout PlayerLayout { get; }

    private CustomSpannableLabel CurrentWordLabel { get; set; }
    private CustomBoldLabel CurrentWordPositionLabel { get; set; }
    private CustomBoldLabel CurrentWordScoreLabel { get; set; }

    /// <summary>
    /// Read on each use, so it follows the platform's current primary colour.
    /// </summary>
    private static Color ObservedColor => BasePage.PlatformDependant.PrimaryColor;

    protected BaseSpecPlayerLayout(OnlinePlayer player)
    {
        HorizontalOptions = LayoutOptions.FillAndExpand;

        InsideLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = LayoutTool.specLayoutInsideLayoutMargin
        };

        // InsideLayout must exist before this call. Because GetBackgroundColor is virtual, a
        // subclass override runs here before that subclass's constructor body has run.
        UpdateLayoutBackgroundColor();

        // Inserted at index 0, so any children the button base already holds are drawn above the
        // inner content.
        Children.Insert(0, InsideLayout);

        var spectateIcon = new CustomImage
        {
            VerticalOptions = LayoutOptions.CenterAndExpand,
            HorizontalOptions = LayoutOptions.Center,
            HeightRequest = 25,
            WidthRequest = 25,
            ImageSourceName = "spectate_icon"
        };

        LeftLayout = new Grid
        {
            WidthRequest = 35,
            VerticalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = ObservedColor,
            Children = {spectateIcon}
        };

        var playerNameLabel = new CustomBoldLabel
        {
            WidthRequest = 200,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            Text = player.CompleteName,
            TextColor = BasePage.Client.GetPlayerColor(player.Id),
            FontSize = 20
        };

        PlayerLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 30,
            Children = { playerNameLabel }
        };

        var rightLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Vertical,
            Padding = LayoutTool.battleSpecRightLayoutPadding,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Children = { PlayerLayout, CreateSpectateCurrentWordLayout() }
        };

        // Called before rightLayout is added to InsideLayout, so a subclass can append its own
        // views to the column. The default does nothing.
        HandleRightLayoutContent(rightLayout);

        InsideLayout.Children.Add(LeftLayout);
        InsideLayout.Children.Add(rightLayout);
    }

    protected void UpdateLayoutBackgroundColor()
    {
        InsideLayout.BackgroundColor = GetBackgroundColor;
    }

    protected virtual Color GetBackgroundColor => Colors.onlineModeSpecLayoutBackgroundColor;

    protected virtual void HandleRightLayoutContent(CustomStackLayout rightLayout) { }

    // Override from interface
    public void Update(BaseSpecPlayerInfo specPlayerInfo, bool isPlayerFollowed)
    {
        Update((Spi)specPlayerInfo, isPlayerFollowed);
    }

    protected virtual void Update(Spi specPlayerInfo, bool isPlayerFollowed)
    {
        // A followed player shows the primary colour on the button behind InsideLayout's margin,
        // and the left strip, always primary coloured, becomes visible. When not followed, the
        // background turns transparent and the strip goes invisible but keeps its width.
        BackgroundColor = isPlayerFollowed ? ObservedColor : Microsoft.Maui.Graphics.Colors.Transparent;
        LeftLayout.Opacity = isPlayerFollowed ? 1.0 : 0.0;

        // A null info or a null current word clears all three labels to empty text.
        var currentWord = specPlayerInfo?.CurrentWord;
        bool hasCurrentWord = currentWord != null;

        CurrentWordLabel.FormattedText = hasCurrentWord ? TextTool.GetJokerColoredWord(currentWord!, true, ItemFontSize) : "";
        CurrentWordPositionLabel.Text = hasCurrentWord ? currentWord.StartingSquare.ToString() : "";
        CurrentWordScoreLabel.Text = hasCurrentWord ? TrainingPage.FormatScore(currentWord.Points) : "";
    }

    /// <summary>
    /// Creates the three current-word labels as a side effect. The constructor calls it while
    /// building rightLayout, so the labels exist before any Update.
    /// </summary>
    private View CreateSpectateCurrentWordLayout()
    {
        CurrentWordLabel = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        CurrentWordPositionLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(20, 0, 0, 0)
        };

        CurrentWordScoreLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(20, 0, 0, 0)
        };

        return new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 30,
            Children =
            {
                // Cette Grid sert simplement à avoir un CurrentWordLabel qui peut avoir sa largeur réduite (sinon, on obtient une
                // exception car les 3 labels viennent se mettre par dessus).
                new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { CurrentWordLabel }
                },

                CurrentWordPositionLabel,
                CurrentWordScoreLabel
            },
            Padding = 5
        };
    }
}
