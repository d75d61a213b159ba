/*
 * Grid control for a set of clue buttons whose XAML is compiled at build time and loaded in the
 * constructor. The public API covers setup, revealing a clue of a given ClueType for a NewWord
 * alongside the list of clues already revealed, and resetting the buttons. Private handlers are
 * shaped as click callbacks for each button.
 */
using TalreLia.board;
using TalreLia.browserapi;
using TalreLia.game;
using TalreLia.http;
using TalreLia.pages;
using TalreLia.resources.localization;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using System.Diagnostics.CodeAnalysis;
using DirectionHelper = TalreLia.board.DirectionHelper;
using Point = Microsoft.Maui.Graphics.Point;

namespace TalreLia.templates;

[XamlCompilation(XamlCompilationOptions.Compile)]
[SuppressMessage("Usage", "CA2211: Les champs non constants ne doivent pas être visibles")]
public partial class ClueButtonsLayout : Grid
{
    public ClueButtonsLayout()
    {
        // The named elements declared in the XAML exist only after this call, so every other
        // member must run after construction.
        InitializeComponent();
    }

    public void Init()
    {
    }

    /// <summary>
    /// The caller passes the chosen clue type together with the whole list of clue types revealed
    /// so far, not only the new one.
    /// </summary>
    public void RevealClue(ClueType clueType, NewWord topWord, List<ClueType> revealedClues)
    {
    }

    private void HideCluesButtonVar_OnClicked(object sender, EventArgs e)
    {
    }

    private void TopWordPointsClueButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void TopWordStartPositionClueButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void TopWordDirectionClueButton_OnClicked(object sender, EventArgs e)
    {
    }

    private void TopWordLengthClueButton_OnClicked(object sender, EventArgs e)
    {
    }

    public void ResetClueButtons()
    {
    }
}
