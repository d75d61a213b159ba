/*
 * Sets up the ranked-game toggle as a single-line button that is recoloured and bolded when
 * checked, starting from the given checked and locked states.
 */
using System;
using TalreLia.uiutils.GameStartDialog;

namespace Classic.uiutils.gamestartdialog
{
    public class RankedGamePickerLayout : SoloButtonPickerLayout
    {
		public void Init(EventHandler clicked, bool baseIsRankedGame, bool baseSetLocked)
		{
			base.Init(
				clicked: clicked,
                text: "Partie classée",
				maxTitleLinesNumber: 1,
				baseSetChecked: baseIsRankedGame,
				baseSetLocked: baseSetLocked,
				reColor: true,
				boldIfChecked: true);
		}
	}
}
