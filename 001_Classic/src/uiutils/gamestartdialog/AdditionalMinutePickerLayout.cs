/*
 * Single-button picker for the additional-minute option. Init clears the layout, stores the
 * enabled flag and the penalty points, and adds one CustomPickerButton. UpdateButton later
 * rewrites those values and the same button's state and subtitle. Init must therefore run first,
 * because PickerButton casts the first child.
 */
using System;
using System.Linq;
using TalreLia.tools;
using TalreLia.uiutils.GameStartDialog;
using Microsoft.Maui.Controls;

namespace Classic.uiutils.gamestartdialog
{
	public class AdditionalMinutePickerLayout : CustomPickerLayout
	{
		public CustomPickerButton PickerButton => (CustomPickerButton) Children.First();
		public int CurrentPenaltyPoints { get; private set; }
		public bool IsAdditionalMinuteEnabled { get; private set; }
		public override int ChildrenNumber => 1;

		public void Init(EventHandler clicked, bool isAdditionalMinuteEnabled, int penaltyPoints, bool isLocked)
		{
			Reset();
			IsAdditionalMinuteEnabled = isAdditionalMinuteEnabled;
			CurrentPenaltyPoints = penaltyPoints;
			var button = new CustomPickerButton(clicked, "Minute additionnelle", GetAdditionalMinuteText(isAdditionalMinuteEnabled, penaltyPoints), 1, 1, false, true, false, true);
			button.Update(isAdditionalMinuteEnabled, isLocked);
			Children.Add(button);
		}

		/// <summary>
		/// When disabled, the text is "Désactivée" with no points. When enabled, it appends a
		/// bullet and the points, writing the sign apart from HandlePlural, which gets the absolute
		/// value. For example, -3 gives "Activée • -" followed by HandlePlural(3, "point").
		/// </summary>
		private static string GetAdditionalMinuteText(bool isAdditionalMinuteEnabled, int penaltyPoints)
		{
			return (isAdditionalMinuteEnabled ? "Activée" : "Désactivée") + (isAdditionalMinuteEnabled ? " • " + (penaltyPoints < 0 ? "-" : "") + TextTool.HandlePlural(Math.Abs(penaltyPoints), "point") : "");
		}

		public void UpdateButton(bool isAdditionalMinuteEnabled, int penaltyPoints, bool isLocked)
		{
			IsAdditionalMinuteEnabled = isAdditionalMinuteEnabled;
			CurrentPenaltyPoints = penaltyPoints;
			PickerButton.Update(isAdditionalMinuteEnabled, isLocked);
			PickerButton.UpdateSubtitle(GetAdditionalMinuteText(isAdditionalMinuteEnabled, penaltyPoints));
		}
	}
}
