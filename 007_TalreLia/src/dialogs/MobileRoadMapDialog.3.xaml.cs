/*
 * Builds the mobile road map from the stored moves history: each round becomes a round layout
 * placed by pixel bounds in an absolute layout, and the scroll view then jumps to the end. Update
 * is where a rebuild starts. When it is given a history that differs from the stored one, it
 * stores the new history, rebuilds through InitLayout and then calls ScrollToBottom. Init only
 * shows the additional road. When the game is offline, a label reports how many trains were found
 * against the number the rules ask for.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;

namespace TalreLia.dialogs;

public abstract partial class MobileRoadMapDialog : BaseRoadMapDialog
{
    protected override void Init(BasePage basePage)
    {
        DisplayAdditionalRoad();
    }

    /// <summary>
    /// Display the mobile layout of the road map
    /// </summary>
    private void InitLayout()
    {
        // An empty round list closes the dialog at once and leaves the previous children of the
        // rounds layout in place.
        var rounds = this.MovesHistory().FindRounds();

        if (rounds.Count == 0)
        {
            ClickOnCross(); // There is nothing to show, we close the road map
            return;
        }

        // Clearing first keeps each repeated Update from stacking a second copy of every round.
        RoundsLayoutVar.Clear();

        var gapBetweenRounds = ScreenTools.ConvertLengthInPx(Length.RoundsDistanceOnRoadMap);
        var computedTopMargin = 2 * MyConstants.TileBorderSize;

        // Layout starts one gap in from the left and two border sizes down from the top.
        var currentComputedLeftMargin = gapBetweenRounds;
        var currentComputedTopMargin = computedTopMargin;

        int trainsNumber = 0;

        foreach (var round in rounds)
        {
            var newRoundLayout = RoundLayout.From(basePage, round);

            RoundsLayoutVar.Add(newRoundLayout);
            // Each round is placed at the current margins with its own pixel width and height.
            RoundsLayoutVar.SetLayoutBounds(newRoundLayout,
                new Rect(
                    currentComputedLeftMargin,
                    currentComputedTopMargin,
                    newRoundLayout.WidthInPx,
                    newRoundLayout.HeightInPx));

            // Each round pushes the next one down by half a border size, so rounds cascade until a
            // good train ends the column; with a border size of 4 the tops go 8, 10, 12.
            currentComputedTopMargin += MyConstants.TileBorderSize / 2;

            // Only a round holding a good train is counted and starts a new column, one width plus
            // one gap to the right, with the top margin reset.
            if (newRoundLayout.containsGoodTrain)
            {
                trainsNumber++;

                currentComputedLeftMargin += newRoundLayout.WidthInPx + gapBetweenRounds;
                currentComputedTopMargin = computedTopMargin;
            }
        }

        if (!basePage.App.GameRules.IsOnline())
        {
            AdditionalRoadMapLabelVar.Text =
                string.Format(Strings.MobileRoadMapMessage, basePage.App.GameRules.GetTrainsNumberForRules(), trainsNumber);
        }
    }

    /// <summary>
    /// Nothing awaits this method, so any exception from the scroll is caught and passed to
    /// HandleException.
    /// </summary>
    private async void ScrollToBottom()
    {
        try
        {
            await RoundsScrollViewVar.ScrollToAsync(RoundsLayoutVar, ScrollToPosition.End, animated: false);

            ScrollToLastTile();
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }

    public override void Update(IMovesHistory movesHistory)
    {
        // Passing the same history again skips the rebuild and the scroll.
        if (this.MovesHistory() != movesHistory) // Ensuring we are not running twice the initialization here
        {
            this.MovesHistory(movesHistory);
            InitLayout();

            ScrollToBottom();
        }
    }
}
