/*
 * One row of the road map list. It shows a round number and, from the stored move, the hand
 * letters, best word and user word.
 */
using TalreLia.uiutils;
using TalreLia.utils;

namespace TalreLia.templates;

public partial class RoadMapItemLayout : CustomStackLayout
{
	public RoadMapItemLayout()
	{
		// Creates the named labels, so it must run before Init writes to them.
		InitializeComponent();
	}

    public void Init(StoredMoveResult moveResult, int roundIndex)
    {
        // Shown exactly as passed, with no offset; an index of 3 displays "3".
        RoundNumberLabel.Text = roundIndex.ToString();
        HandLettersLabelVar.Text = moveResult.LettersWithMisedHits;
        BestWordLabelVar.Text = moveResult.BestWord;
        UserWordLabelVar.Text = moveResult.UserWord;
    }
}
