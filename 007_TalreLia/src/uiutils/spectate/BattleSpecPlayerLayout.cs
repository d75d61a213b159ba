/*
 * Extends the spectator player row with battle details: a best-word strip, a penalty indicator and
 * a countdown of the remaining penalty time. The constructor adds the penalty and countdown area,
 * and the HandleRightLayoutContent override inserts the best-word strip. Update refreshes the
 * labels and starts or cancels the countdown from the player's penalty state. The countdown
 * reschedules itself every 20 ms while CountdownCancelToken is live, and ResetCurrentTime cancels
 * it.
 */
using TalreLia.battle;
using TalreLia.connection.clientserver;
using TalreLia.game;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils.spectate;

public class BattleSpecPlayerLayout : BaseSpecPlayerLayout<BattleSpecPlayerInfo>
{
    private CustomStackLayout CurrentPenaltiesLayout { get; set; }

    private CustomSpannableLabel BestWordLabel { get; set; }
    private CustomBoldLabel BestWordPositionLabel { get; set; }
    private CustomBoldLabel BestWordScoreLabel { get; set; }
    private CustomBoldLabel BestWordFoundTimeLabel { get; set; }

    private Label CountdownLabel { get; set; }

    /// <summary>
    /// The cast fails if the current client is not a BattleClient; a null client passes through as
    /// null.
    /// </summary>
    private static BattleClient BattleClient => (BattleClient)BasePage.Client;

    /// <summary>
    /// A fresh source is created on each countdown start, and its cancellation state is what
    /// IsCurrentTimeRunning reads.
    /// </summary>
    private CancellationTokenSource CountdownCancelToken { get; set; }

    public BattleSpecPlayerLayout(OnlinePlayer player) : base(player)
    {
        HandleAdditionalLayout();
    }

    private void HandleAdditionalLayout()
    {
        CustomStackLayout rightBattleLayout = new()
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
        };

        CountdownLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.wordIsNotValidTextColor,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            WidthRequest = 70
        };

        rightBattleLayout.Children.Add(CountdownLabel);
        PlayerLayout.Children.Add(rightBattleLayout);

        CurrentPenaltiesLayout = new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(15, 0)
        };

        // Inserted at index 0, so the penalties sit before the countdown label even though the
        // label was added first.
        rightBattleLayout.Children.Insert(0, CurrentPenaltiesLayout);
    }

    protected override void Update(BattleSpecPlayerInfo specPlayerInfo, bool isPlayerFollowed)
    {
        base.Update(specPlayerInfo, isPlayerFollowed);

        OnlineWord bestWord = specPlayerInfo?.BestWord;
        bool bestWordExists = bestWord != null;
        int? bestWordFoundTimeMs = specPlayerInfo?.BestWordFoundTimeMs;
        
        // A null player info or a null best word blanks these labels; the find time is blanked on
        // its own when it has no value.
        BestWordLabel.FormattedText = bestWordExists ? TextTool.GetJokerColoredWord(bestWord, true, ItemFontSize, true) : "";
        BestWordPositionLabel.Text = bestWordExists ? bestWord!.StartingSquare.ToString() : "";
        BestWordScoreLabel.Text = bestWordExists ? TrainingPage.FormatScore(bestWord!.Points) : "";
        BestWordFoundTimeLabel.Text = bestWordFoundTimeMs.HasValue ? TimeTool.FormatMsToSecondsAndDs(bestWordFoundTimeMs.Value) : "";

        if (specPlayerInfo != null)
        {
            // The running check stops a second loop from starting while one is ticking, and the
            // countdown is cancelled once the player is no longer penalized.
            if (specPlayerInfo.IsPenalized(PenaltyTotalSecAmount) && !IsCurrentTimeRunning)
            {
                StartCountdown(specPlayerInfo);
            }
            else if (!specPlayerInfo.IsPenalized(PenaltyTotalSecAmount) && IsCurrentTimeRunning)
            {
                ResetCurrentTime();
            }
        }
        else
        {
            ResetCurrentTime();
        }

        UpdatePenaltiesLayout(specPlayerInfo);
    }

    protected override void HandleRightLayoutContent(CustomStackLayout rightLayout)
    {
        base.HandleRightLayoutContent(rightLayout);
        // Index 1 places the best-word strip right after the first child the base put in the right
        // layout.
        rightLayout.Children.Insert(1, CreateSpectateBestWordLayout());
    }

    private CustomStackLayout CreateSpectateBestWordLayout()
    {
        BestWordLabel = new CustomSpannableLabel
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            MaxLines = 1,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        BestWordPositionLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(20, 0, 0, 0),
        };
        BestWordScoreLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(20, 0, 0, 0),
        };
        BestWordFoundTimeLabel = new CustomBoldLabel
        {
            VerticalOptions = LayoutOptions.Center,
            TextColor = Colors.defaultTextColor,
            FontSize = ItemFontSize,
            Margin = new Thickness(20, 0, 0, 0),
        };

        return new CustomStackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            BackgroundColor = Colors.toppingBestWordLayoutBackground,
            HeightRequest = 30,
            Padding = 5,
            Children =
            {
                new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { BestWordLabel },
                },
                BestWordPositionLabel,
                BestWordScoreLabel,
                BestWordFoundTimeLabel,
            }
        };
    }

    /// <summary>
    /// Redraws both the penalty indicators and the countdown text without starting or stopping the
    /// loop.
    /// </summary>
    public void UpdatePenaltiesLayout(BattleSpecPlayerInfo battleSpecPlayerInfo)
    {
        UpdatePenalties(battleSpecPlayerInfo);
        UpdateCountdownLabel(battleSpecPlayerInfo);
    }

    private void UpdatePenalties(BattleSpecPlayerInfo battleSpecPlayerInfo)
    {
        int maxPenaltiesNumber = BattleClient.Settings.AuthorizedInvalidWordsNumber;
        CurrentPenaltiesLayout.Children.Clear();
        // Above three allowed invalid words, a text counter replaces the squares: 2 of 5 shows
        // "2/5" in the not-triggered color, and 5 of 5 shows it in the invalid-word color. A limit
        // of 0 or below shows nothing.
        if (maxPenaltiesNumber > 3)
        {
            CustomBoldLabel penaltiesLabel = new()
            {
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Text = (battleSpecPlayerInfo?.PenaltiesNumber ?? 0) + "/" + maxPenaltiesNumber,
                TextColor = (battleSpecPlayerInfo?.PenaltiesNumber ?? 0) < maxPenaltiesNumber ? Colors.BattleSpecPenaltyNotTriggeredTextColor : Colors.wordIsNotValidTextColor,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };
            CurrentPenaltiesLayout.Children.Add(penaltiesLabel);
        }
        else if (maxPenaltiesNumber > 0)
        {
            // Each square gets an equal share of the width left after the 5-unit gaps, capped at
            // 12 and floored: with 3 squares and 30 available, (30 - 10) / 3 = 6.67 gives 6.
            int penaltySquareWidth = (int)Math.Floor(Math.Min(12, (LayoutTool.GetSpecBattlePenaltiesAvailableLayoutWidth() - 5 * (maxPenaltiesNumber - 1)) / maxPenaltiesNumber));
            for (int i = 1; i <= maxPenaltiesNumber; i++)
            {
                // With 2 penalties out of 3, squares 1 and 2 take the invalid-word color and
                // square 3 takes the not-triggered color.
                Color penaltyColor = i <= (battleSpecPlayerInfo?.PenaltiesNumber ?? 0) ? Colors.wordIsNotValidTextColor : Colors.BattleSpecPenaltyNotTriggeredColor;
                BoxView penaltyBoxView = new()
                {
                    VerticalOptions = LayoutOptions.Center,
                    BackgroundColor = penaltyColor,
                    WidthRequest = penaltySquareWidth,
                    HeightRequest = 20,
                    Margin = new Thickness(i == 1 ? 0 : 5, 0, 0, 0)
                };
                CurrentPenaltiesLayout.Children.Add(penaltyBoxView);
            }
        }
    }

    /// <summary>
    /// True only when there is player info, a limit above -1, and penalties at or above that limit;
    /// IsPenalized is not checked here.
    /// </summary>
    private static bool CanStartCountDown(BattleSpecPlayerInfo specPlayerInfo) =>
        specPlayerInfo != null && AuthorizedInvalidWordsNumber > -1 && !(specPlayerInfo.PenaltiesNumber < AuthorizedInvalidWordsNumber);

    /// <summary>
    /// With no client, these fall back to 0 seconds and -1.
    /// </summary>
    private static int PenaltyTotalSecAmount => BattleClient?.Settings.InvalidWordSecPenaltyAmount ?? 0;

    private static int AuthorizedInvalidWordsNumber => BattleClient?.Settings.AuthorizedInvalidWordsNumber ?? -1;

    /// <summary>
    /// Empty unless there is player info, a limit above -1 and an active penalty; otherwise the
    /// remaining penalty milliseconds are formatted.
    /// </summary>
    private static string GetCountdownText(BattleSpecPlayerInfo battleSpecPlayerInfo) =>
        battleSpecPlayerInfo == null || !(AuthorizedInvalidWordsNumber > -1 && battleSpecPlayerInfo.IsPenalized(PenaltyTotalSecAmount))
            ? ""
            : TimeTool.FormatMsToSecondsAndDs(battleSpecPlayerInfo.GetPenaltyLeftMs(PenaltyTotalSecAmount));

    public void TryStartCountdown(BattleSpecPlayerInfo specPlayerInfo)
    {
        if (CanStartCountDown(specPlayerInfo))
        {
            StartCountdown(specPlayerInfo);
        }
    }

    private void StartCountdown(BattleSpecPlayerInfo specPlayerInfo)
    {
        CountdownCancelToken = new CancellationTokenSource();
        UpdateCountdown(specPlayerInfo);
    }

    private void UpdateCountdown(BattleSpecPlayerInfo specPlayerInfo)
    {
        // While the token is live, the method schedules itself again after 20 ms, which is about
        // 50 label refreshes a second. Once the token is cancelled, it calls ResetCurrentTime and
        // stops rescheduling.
        if (IsCurrentTimeRunning)
        {
            DelayTool.DelayUiThreadAction(20, () => UpdateCountdown(specPlayerInfo), CountdownCancelToken);
        }
        else
        {
            ResetCurrentTime();
        }

        // The label is updated on every pass, including the last one after cancellation.
        UpdateCountdownLabel(specPlayerInfo);
    }

    /// <summary>
    /// False before the first start and after any Cancel.
    /// </summary>
    private bool IsCurrentTimeRunning => CountdownCancelToken is { IsCancellationRequested: false };

    public void ResetCurrentTime()
    {
        // Null-conditional because no token exists until a countdown has started.
        CountdownCancelToken?.Cancel();
    }

    private void UpdateCountdownLabel(BattleSpecPlayerInfo specPlayerInfo)
    {
        CountdownLabel.Text = GetCountdownText(specPlayerInfo);
    }
}
