/*
 * Single-button picker for contest mode, manual or automatic, together with its penalty points.
 * Init resets the layout, stores the state and adds the one button. UpdateButton changes the
 * stored state and that same first child.
 */
using System;
using System.Linq;
using TalreLia.tools;
using TalreLia.uiutils.GameStartDialog;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.gamestartdialog
{
	public class ContestPickerLayout : CustomPickerLayout
	{
		public CustomPickerButton PickerButton => (CustomPickerButton) Children.First();
		public int CurrentPenaltyPoints { get; private set; }
		public bool IsContestManual { get; private set; }
		public override int ChildrenNumber => 1;

		public void Init(EventHandler clicked, bool isContestManual, int penaltyPoints, bool isLocked)
		{
			Reset();
			IsContestManual = isContestManual;
			CurrentPenaltyPoints = penaltyPoints;
			var button = new CustomPickerButton(clicked, "Contestation", GetContestText(isContestManual, penaltyPoints),1, 1, false, true, false, true);
			button.Update(isContestManual, isLocked);
			Children.Add(button);
		}

		/// <summary>
		/// Points are shown in both modes. For example, manual with 5 gives "Manuelle • " plus
		/// HandlePlural(5, "point"). Negative points get a leading "-" and their absolute value.
		/// </summary>
		private static string GetContestText(bool isContestManual, int penaltyPoints)
		{
			return (isContestManual ? "Manuelle" : "Auto.") + " • " + (penaltyPoints < 0 ? "-" : "") + TextTool.HandlePlural(Math.Abs(penaltyPoints), "point");
		}

		public void UpdateButton(bool isContestManual, int penaltyPoints, bool isLocked)
		{
			IsContestManual = isContestManual;
			CurrentPenaltyPoints = penaltyPoints;
			PickerButton.Update(isContestManual, isLocked);
			PickerButton.UpdateSubtitle(GetContestText(isContestManual, penaltyPoints));
		}
	}
}
