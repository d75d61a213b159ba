/*
 * Fills a menu grid: after the shared menu buttons are populated, an info label goes in row 0. If
 * the rules have a score, a toggle button goes in row 1, and a score label and its separator share
 * row 2. Row definitions are set after all children are placed. The toggle button flips the
 * visibility of the label and score items and swaps its arrow glyph. Any exception goes to
 * HandleException.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.dialogs;

public partial class MoreMenuLayout : BaseMenuLayout
{
    public MoreMenuLayout()
    {
        try
        {
            InitializeComponent();
            
            PopulateMenuButtonsLayout();
            
            Grid.SetRow(MoreMenuInfoLabelVar, 0);
            MenuButtonsLayoutVar.Add(MoreMenuInfoLabelVar);

            if (basePage.App.GameRules.HasScore())
            {
                Grid.SetRow(MoreContextualMenuScoreButtonVar, 1);
                MenuButtonsLayoutVar.Add(MoreContextualMenuScoreButtonVar);

                Grid.SetRow(MoreMenuScoreLabelVar, 2);
                MenuButtonsLayoutVar.Add(MoreMenuScoreLabelVar);
                // The separator shares row 2 with the score label, so the two overlap in one cell.
                Grid.SetRow(MoreMenuScoreItemsSeparatorViewVar, 2);
                MenuButtonsLayoutVar.Add(MoreMenuScoreItemsSeparatorViewVar);
            }

            // Called last, once every child and its row have been set.
            InitMenuButtonsLayoutRowsDefinition();
        }
        catch (Exception e)
        {
            basePage.App.HandleException(e);
        }
    }

    private void MoreMenuScoreButton_OnClicked(object sender, EventArgs e)
    {
        try
        {
            // Each flag is inverted on its own, so the info label and the score items trade places
            // only if they start in opposite states.
            MoreMenuInfoLabelVar.IsVisible = !MoreMenuInfoLabelVar.IsVisible;
            MoreMenuScoreLabelVar.IsVisible = !MoreMenuScoreLabelVar.IsVisible;
            MoreMenuScoreItemsSeparatorViewVar.IsVisible = !MoreMenuScoreItemsSeparatorViewVar.IsVisible;

            // Any text other than "▲" becomes "▲", so the glyph settles into the two-state cycle
            // after the first click.
            MoreContextualMenuScoreButtonVar.Text = MoreContextualMenuScoreButtonVar.Text == "▲" ? "▼" : "▲";
        }
        catch (Exception exception)
        {
            basePage.App.HandleException(exception);
        }
    }
}
