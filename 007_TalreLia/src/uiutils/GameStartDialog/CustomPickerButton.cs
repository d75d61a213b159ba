/*
 * A selectable tile with a bold title and an optional subtitle laid over a drawn background. Its
 * text colours and background follow its checked, clicked, enabled and locked state. Update sets
 * the lock and check state together, and IsOverallChecked reports the check a locked button was
 * given. Font fitting takes two steps: UpdateSize sets the width and returns the title and
 * subtitle sizes that fit it without applying them, then SetFontSize applies the pair the owner
 * chose, such as the smallest across a row.
 */
using CommunityToolkit.Maui.Core;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using TalreLia.utils;

namespace TalreLia.uiutils.GameStartDialog
{
	public class CustomPickerButton : GridButton
	{
		/// <summary>
		/// Inner padding on every side. GetAdjustedTextSize subtracts it twice from the button
		/// width, so a 130 wide button leaves 114 for text.
		/// </summary>
		private const int BUTTON_PADDING = 8;
		private bool isChecked;
        /// <summary>
        /// The check state remembered by the last Update, which stands in for IsChecked while the
        /// button is disabled.
        /// </summary>
        private bool isLockedCheckedEnabled;

        /// <summary>
        /// Title-only shortcut with no subtitle, so no subtitle layout or label is built.
        /// </summary>
        public CustomPickerButton(EventHandler clickedEvent, string title, int maxTitleLinesNumber)
            : this(clickedEvent, title, null, maxTitleLinesNumber)
        {
        }

        /// <summary>
        /// A null subtitle means no subtitle layout or label is ever created, so subtitle updates
        /// and sizing are skipped later.
        /// boldIfChecked makes the subtitle bold while the button is checked (the title is always
        /// bold). reColor changes nothing: this button always recolours the checked state, whose
        /// fill is dark green. showLockIcon and lastFlag come with the same values on every Classic
        /// call (false, true) and change nothing here.
        /// </summary>
        public CustomPickerButton(EventHandler clickedEvent, string title, string subtitle = null, int maxTitleLinesNumber = 1,
            int maxSubtitleLinesNumber = 1, bool reColor = false, bool boldIfChecked = false, bool showLockIcon = false, bool lastFlag = true)
		{
			BoldIfChecked = boldIfChecked;
			MaxTitleLinesNumber = maxTitleLinesNumber;
			MaxSubtitleLinesNumber = maxSubtitleLinesNumber;
			BaseTitle = title;
			BaseSubtitle = subtitle;
			VerticalOptions = LayoutOptions.FillAndExpand;

            // The background is added to Children before the text layout, so the layout added next
            // is stacked on it.
            InitBackground();
            InitMainLayout(title, subtitle);
            Clicked += clickedEvent;
        }

        /// <summary>
        /// Added to every subtitle size passed to SetFontSize. For example, -3 turns a shared 15
        /// into 12.
        /// </summary>
        public double SubtitleFontSizeOffset { get; set; }

		private bool BoldIfChecked { get; }

		private CustomStackLayout TitleLayout { get; set; }

		protected CustomStackLayout SubtitleLayout { get; private set; }

		/// <summary>
		/// Only a real change refreshes the text colours and raises PropertyChanged, which
		/// PickerButtonBackground uses to redraw. Setting the same value again does nothing.
		/// </summary>
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				if (isChecked != value)
				{
					isChecked = value;
					UpdateTextColor();
					OnPropertyChanged();
				}
			}
		}

		private int MaxTitleLinesNumber { get; }

		private int MaxSubtitleLinesNumber { get; }

        private string BaseTitle { get; }
        private string BaseSubtitle { get; set; }

		/// <summary>
		/// An enabled button reports its live IsChecked. A disabled one reports the check given by
		/// the last Update, so a locked choice still counts even if IsChecked is changed later.
		/// </summary>
		public bool IsOverallChecked
		{
			get
			{
				if (IsButtonEnabled)
				{
					return IsChecked;
				}

                return IsLockedCheckedEnabled;
			}
		}

		private CustomLabel TitleLabel { get; set; }

		private CustomLabel SubtitleLabel { get; set; }

        public bool IsLockedCheckedEnabled
        {
            get
            {
                return isLockedCheckedEnabled;
            }
            // Only Update sets this. Like IsChecked, it raises PropertyChanged only when the value
            // changes.
            private set
            {
                if (isLockedCheckedEnabled != value)
                {
                    isLockedCheckedEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Both hooks recolour the labels because UpdateTextColor(IFontView) reads IsClicked and
        /// IsButtonEnabled.
        /// </summary>
        protected override void IsClickedValueUpdated()
		{
			UpdateTextColor();
		}

		protected override void IsEnabledValueUpdated()
		{
			UpdateTextColor();
		}

		private void InitBackground()
		{
			View background = new PickerButtonBackground(this)
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Children.Add(background);
		}

		/// <summary>
		/// Builds a padded horizontal row holding a vertical title column and, when a subtitle is
		/// given, a vertical subtitle column beside it. Both columns must exist before AddTextView,
		/// which puts each label into one of them.
		/// </summary>
		private void InitMainLayout(string title, string subtitle)
        {
			TitleLayout = new CustomStackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			Layout mainLayout = new CustomStackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = BUTTON_PADDING,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = { TitleLayout }
			};
			
			if (subtitle != null)
			{
				SubtitleLayout = new CustomStackLayout
				{
					Orientation = StackOrientation.Vertical,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};

				mainLayout.Children.Add(SubtitleLayout);
			}

			Children.Add(mainLayout);

			TitleLabel = AddTextView(title, true, true, MaxTitleLinesNumber);
			HandleSubtitleView(subtitle);

            // Sets the starting colours, since no state change has triggered a refresh yet.
            UpdateTextColor();
		}

		/// <summary>
		/// Subclasses may override this to build the subtitle differently. The base adds a label
		/// only when a subtitle exists, because SubtitleLayout is null otherwise.
		/// </summary>
		protected virtual void HandleSubtitleView(string subtitle)
		{
			if (subtitle != null)
			{
				SubtitleLabel = AddTextView(subtitle, false, false, MaxSubtitleLinesNumber);
			}
		}

		/// <summary>
		/// Measures the stored base texts rather than the labels' current text, so a title split
		/// onto lines earlier is measured again from its original form.
		/// </summary>
		private Pair<double, double> LabelWidthUpdated(int buttonWidth)
		{
			double titleFontSize = GetAdjustedTextSize(TitleLabel, BaseTitle, true, buttonWidth);
			double subtitleFontSize = GetSubtitleAdjustedTextSize(BaseSubtitle, false, buttonWidth);
			return new Pair<double, double>(titleFontSize, subtitleFontSize);
		}

		protected virtual double GetSubtitleAdjustedTextSize(string baseSubtitle, bool isTitle, int buttonWidth)
		{
			// double.MaxValue for a missing subtitle keeps it out of the minimum that
			// CustomPickerLayout.UpdateButtonsSize takes across buttons.
			return SubtitleLabel == null ? double.MaxValue : GetAdjustedTextSize(SubtitleLabel, baseSubtitle, isTitle, buttonWidth);
		}

		private CustomLabel AddTextView(string text, bool isTitle, bool setBold, int maxLinesNumber)
		{
			// Titles get bold labels. The subtitle starts regular, and BoldIfChecked may switch it
			// later.
			CustomLabel label = setBold ? new CustomBoldLabel() : new CustomRegularLabel();
			label.HorizontalOptions = LayoutOptions.Center;
			label.VerticalOptions = LayoutOptions.CenterAndExpand;
			label.Text = text;
			label.MaxLines = maxLinesNumber;
			label.LineBreakMode = LineBreakMode.WordWrap;
			label.HorizontalTextAlignment = TextAlignment.Center;
			label.FontSize = GetBaseTextSize(isTitle);
			(isTitle ? TitleLayout : SubtitleLayout).Children.Add(label);
			return label;
		}

		protected static int GetBaseTextSize(bool isTitle)
		{
			// On a phone the title is 17 and the subtitle 15; on other devices they are 19 and 17.
			return PlatformTool.IsPhone ? (isTitle ? 17 : 15) : (isTitle ? 19 : 17);
		}

		/// <summary>
		/// Example: a phone title at 17 measures 120, and 120 times 1.05 gives 126. A 130 wide
		/// button leaves 114, so the title does not fit. When more than one title line is allowed,
		/// each space becomes a line break, the label takes that text, and the widest line is
		/// measured. If that still exceeds 114, AdaptFontSizeToFit shrinks the size from 17.
		/// </summary>
		private double GetAdjustedTextSize(Label label, string buttonText, bool isTitle, int buttonWidth)
        {
			double baseFontSize = GetBaseTextSize(isTitle);
			// The 5% margin applies only to this first, single-line measurement.
			double textWidth = TextTool.GetTextExtent(buttonText, baseFontSize, isTitle) * 1.05f;
			int maxAvailableWidth = buttonWidth - BUTTON_PADDING * 2;

			string text = buttonText;
			if (textWidth > maxAvailableWidth && isTitle && MaxTitleLinesNumber > 1)
            {
				// Try split titles on several lines
				text = text.Replace(" ", "\n");
				textWidth = TextTool.GetMultiLinesTextExtent(text, baseFontSize, true);
				// The label keeps the split text even when the size is then reduced further.
				label.Text = text;
			}

			if (textWidth <= maxAvailableWidth)
            {
				return baseFontSize;
			}

			return AdaptFontSizeToFit(text, baseFontSize, isTitle, maxAvailableWidth);
		}

		/// <summary>
		/// Shrinks in 0.5 steps until the widest line fits, e.g. 17, 16.5, 16. The size never goes
		/// below one step, so the loop ends even when the text can never fit.
		/// </summary>
		private static double AdaptFontSizeToFit(string text, double baseFontSize, bool isBold, int maxWidth)
		{
			double newTextSize = baseFontSize;
			double newTextWidth;
			do
			{
				newTextSize -= 0.5;
				newTextWidth = TextTool.GetMultiLinesTextExtent(text, newTextSize, isBold);
			}
			while (newTextWidth > maxWidth && newTextSize > 0.5);

			return newTextSize;
		}

		/// <summary>
		/// The subtitle is recoloured through the virtual UpdateSubtitleTextColor so subclasses can
		/// handle it. Its boldness follows IsChecked only when BoldIfChecked was requested.
		/// </summary>
		private void UpdateTextColor()
		{
            UpdateTextColor(TitleLabel);
            UpdateSubtitleTextColor();
            if (BoldIfChecked && SubtitleLabel != null)
                SubtitleLabel.FontAttributes = IsChecked ? FontAttributes.Bold : FontAttributes.None;
		}

		protected virtual void UpdateSubtitleTextColor()
		{
			if (SubtitleLabel != null)
			{
                UpdateTextColor(SubtitleLabel);
			}
		}

		public void UpdateSubtitle(string text)
		{
			// The new text is stored first so that the next UpdateSize fits it rather than the old
			// text.
			BaseSubtitle = text;
			UpdateSubtitleText(text);
		}

		protected virtual void UpdateSubtitleText(string text)
		{
			// Needs a SubtitleLabel, which exists only when the button was built with a subtitle.
			SubtitleLabel.Text = text;
		}

		/// <summary>
		/// Colour priority is gray when disabled and not lock-checked, then white while pressed,
		/// then light green when checked and dark green when not. A locked button that Update
		/// checked therefore keeps a green colour.
		/// </summary>
		protected void UpdateTextColor(IFontView fontView)
        {
			Microsoft.Maui.Graphics.Color textColor;
			if (!IsButtonEnabled && !IsLockedCheckedEnabled)
            {
				textColor = Microsoft.Maui.Graphics.Colors.Gray;
			}
            else if (IsClicked)
			{
				textColor = Microsoft.Maui.Graphics.Colors.White;
			}
            else
			{
				textColor = IsChecked ? TalreLia.utils.Colors.lightGreenColor : TalreLia.utils.Colors.darkGreenColor;
			}
            fontView.TextColor = textColor;
        }

        /// <summary>
        /// IsLockedCheckedEnabled is set before the other two, so the colour refresh triggered by
        /// the IsChecked change already sees it. A locked button is disabled but still shows the
        /// given check.
        /// </summary>
        public void Update(bool isChecked, bool isLocked)
        {
            IsLockedCheckedEnabled = isChecked;
            IsButtonEnabled = !isLocked;
            IsChecked = isChecked;
        }

		/// <summary>
		/// Returns the fitted sizes without applying them. The caller applies a shared pair through
		/// SetFontSize.
		/// </summary>
		public Pair<double, double> UpdateSize(int width)
		{
			// Adapt title size to fit
			WidthRequest = width;
			return LabelWidthUpdated(width);
		}

		public void SetFontSize(double titleFontSize, double subtitleFontSize)
		{
			TitleLabel.FontSize = titleFontSize;
			UpdateSubtitleFontSize(subtitleFontSize);
		}

		/// <summary>
		/// Buttons without a subtitle skip this, so one shared size can be sent to a mixed row.
		/// </summary>
		protected virtual void UpdateSubtitleFontSize(double fontSize)
		{
			if (SubtitleLabel != null)
			{
				SubtitleLabel.FontSize = fontSize + SubtitleFontSizeOffset;
			}
		}
	}
}
