/*
 * Sets up the instant-play toggle with a two-part title, neither recoloured nor bolded when
 * checked.
 */
using System;
using TalreLia.uiutils;
using TalreLia.uiutils.GameStartDialog;
using TalreLia.tools;

namespace Classic.uiutils.gamestartdialog
{
    public class InstantPlayPickerLayout : SoloButtonPickerLayout
    {
        public void Init(EventHandler clicked, bool baseInstantPlay, bool baseSetLocked)
        {
            // Mobile joins the two parts with a space for one title line; other platforms break
            // the line, matching the two-line limit passed below.
            var title = "Jeu immédiat" + (PlatformTool.IsMobile ? ' ' : '\n') + "du robot";
            base.Init(
                clicked: clicked,
                text: title,
                maxTitleLinesNumber: PlatformTool.IsMobile ? 1 : 2,
                baseSetChecked: baseInstantPlay,
                baseSetLocked: baseSetLocked,
                reColor: false,
                boldIfChecked: false);
        }
    }
}
