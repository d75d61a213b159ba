/*
 * Base for one history row shown at the bottom of the screen while spectating, generic on the
 * round-result type. The constructor builds a four-column inner grid holding the round number,
 * player-and-points, word and info labels. Subclasses fill the last three in their Update
 * override, while the base only writes the round number. The interface Update casts the incoming
 * result to the subclass's type, so passing a different BaseRoundResult subtype throws an
 * InvalidCastException.
 */
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.spectate;
// Ligne d'historique en bas de l'écran en mode visualisation.
public abstract class BaseSpecHistoryLayout<Rr> : Grid, IBaseSpecHistoryLayout where Rr : BaseRoundResult
{

    protected static int ItemFontSize => PlatformTool.IsPhone ? 16 : 18;
    private CustomBoldLabel RoundNumLabel { get; }
    protected CustomSpannableLabel PlayerAndPointsLabel { get; }
    protected CustomSpannableLabel WordLabel { get; }
    protected CustomSpannableLabel InfoLabel { get; }

    protected BaseSpecHistoryLayout(bool noRoundPlayed = false)
    {
        HorizontalOptions = LayoutOptions.FillAndExpand;
        HeightRequest = 30;

        RoundNumLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize
        };

        // With no round played, the round label holds a message instead of a number. Its width is
        // then left free and its column becomes Auto; otherwise both are fixed at 30.
        if (noRoundPlayed)
        {
            RoundNumLabel.Text = "Aucun coup joué";
        }
        else
        {
            RoundNumLabel.WidthRequest = 30;
        }

        PlayerAndPointsLabel = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize
        };

        WordLabel = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(5, 0, 0, 0)
        };

        // The info label is kept to one line and cut at the end, so long info text stays on a
        // single truncated line.
        InfoLabel = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(2, 0, 0, 0),
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        // The inner grid draws the coloured background, inset by a 2-unit margin inside the outer
        // row grid.
        var layout = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Colors.onlineModeSpecLayoutBackgroundColor,
            Margin = 2
        };

        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = noRoundPlayed ? GridLength.Auto : new GridLength(30) });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        layout.Add(RoundNumLabel, 0, 0);
        layout.Add(PlayerAndPointsLabel, 1, 0);
        layout.Add(WordLabel, 2, 0);
        layout.Add(InfoLabel, 3, 0);

        Children.Add(layout);
    }

    // Override from interface
    public void Update(int roundNum, BaseRoundResult roundResult, Dictionary<string, float> roundPoints)
    {
        Update(roundNum, (Rr)roundResult, roundPoints);
    }

    protected virtual void Update(int roundNum, Rr roundResult, Dictionary<string, float> roundPoints)
    {
        // Overrides that skip this base call leave the round number label unchanged.
        RoundNumLabel.Text = "" + roundNum;
    }
}
