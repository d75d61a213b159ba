/*
 * A toggle button that shows an image inside a padded horizontal stack. Each click flips
 * IsChecked, switches the background between the pale yellow highlight and transparent, and
 * reports the new state through ClickAction. It starts checked.
 */
using System;
using Classic.utils;

namespace TalreLia.uiutils
{
	public class CustomImageCheckBox : SimpleGridButton
	{
		private string imageSourceName;

		public string ImageSourceName
		{
			get => imageSourceName;
			set
			{
				// Returning early on an unchanged name avoids reloading the image and raising a
				// needless change notification.
				if (value == imageSourceName)
				{
					return;
				}

				imageSourceName = value;
				CheckBoxImage.ImageSourceName = imageSourceName;
				OnPropertyChanged();
			}
		}

		public bool IsChecked { get; private set; }

		private CustomImage CheckBoxImage { get; }

		public Action<bool> ClickAction { get; set; }

		public CustomImageCheckBox()
		{
			CheckBoxImage = new CustomImage
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Clicked += OnClicked;

			BackgroundColor = Colors.Transparent;

			var customStackLayout = new CustomStackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = 8.0,
				Children =
				{
					CheckBoxImage
				}
			};
			Children.Add(customStackLayout);

			// Starts checked with doAction false, so no callback runs during construction.
			SetChecked(true, false);
		}

		/// <summary>
		/// Passing doAction false updates the state and the colour without invoking ClickAction;
		/// clicks always pass true.
		/// </summary>
		public void SetChecked(bool isChecked, bool doAction)
		{
			IsChecked = isChecked;
			BackgroundColor = isChecked ? ClassicColors.highlightPaleYellowColor : Colors.Transparent;

			if (doAction)
			{
				ClickAction?.Invoke(isChecked);
			}
		}

		private void OnClicked(object sender, EventArgs args)
		{
			SetChecked(!IsChecked, true);
		}
	}
}
