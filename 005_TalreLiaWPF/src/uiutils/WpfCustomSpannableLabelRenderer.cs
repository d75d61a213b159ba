/*
 * Renders a label made of formatted spans as a WPF TextBlock inside a Border. When the element
 * arrives, the TextBlock takes size, alignment, padding, background, wrapping and trimming from
 * the model and gets one Run per span. Later changes to the spans, colour, font attributes or size
 * rebuild all runs. Alignment changes only update the two alignments.
 */
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using TalreLia.WPF.tools;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using Color = Xamarin.Forms.Color;
using Colors = TalreLia.utils.Colors;
using FontWeights = System.Windows.FontWeights;
using LineBreakMode = Xamarin.Forms.LineBreakMode;
using TextAlignment = System.Windows.TextAlignment;

namespace TalreLia.WPF.uiutils
{
	public class WpfCustomSpannableLabelRenderer : ViewRenderer<CustomSpannableLabel, System.Windows.Controls.Border>
	{
		private CustomSpannableLabel Model { get; set; }

		private TextBlock TextBlock { get; set; }

		private HorizontalAlignment GetHorizontalAlignment
		{
			get
			{
				switch (Model.HorizontalTextAlignment)
				{
					case Alignment.Start:
						return HorizontalAlignment.Left;
					case Alignment.Center:
						return HorizontalAlignment.Center;
					case Alignment.End:
						return HorizontalAlignment.Right;
					default:
						// should not happen
						AssertTool.ShouldNotBeCalled();
						return HorizontalAlignment.Left;
				}
			}
		}

		private TextAlignment GetHorizontalTextAlignment
		{
			get
			{
				switch (Model.HorizontalTextAlignment)
				{
					case Alignment.Start:
						return TextAlignment.Left;
					case Alignment.Center:
						return TextAlignment.Center;
					case Alignment.End:
						return TextAlignment.Right;
					default:
						// should not happen
						AssertTool.ShouldNotBeCalled();
						return TextAlignment.Left;
				}
			}
		}

		protected override void OnElementChanged(ElementChangedEventArgs<CustomSpannableLabel> e)
		{
			base.OnElementChanged(e);

			// Assigned before the TextBlock is built, because the alignment getters and UpdateText
			// all read it.
			Model = e.NewElement;

			// Wrapping is always on; only TailTruncation adds a character ellipsis, and every
			// other break mode trims nothing.
			TextBlock = new TextBlock
			{
				FontSize = Model.FontSize,
				VerticalAlignment = VerticalAlignment.Center,
				HorizontalAlignment = GetHorizontalAlignment,
				TextAlignment = GetHorizontalTextAlignment,
				Padding = new System.Windows.Thickness(Model.Padding.Left, Model.Padding.Top, Model.Padding.Right, Model.Padding.Bottom),
				Background = new SolidColorBrush(Model.BackgroundColor.ToMediaColor()),
				TextWrapping = TextWrapping.Wrap,
				TextTrimming = Model.LineBreakMode == LineBreakMode.TailTruncation ? TextTrimming.CharacterEllipsis : TextTrimming.None,
			};

			// Fills the runs once up front; after this, rebuilds come only from the property
			// handler subscribed below.
			UpdateText();

			var border = new System.Windows.Controls.Border
			{
				Child = TextBlock
			};

			SetNativeControl(border);

			Model.PropertyChanged += ModelOnPropertyChanged;
		}

		private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any of these four changes can alter a run's text, colour, weight, style or size, so
			// every run is rebuilt rather than patched.
			if (e.PropertyName.Equals(nameof(CustomSpannableLabel.InternFormattedText))
				|| e.PropertyName.Equals(nameof(CustomSpannableLabel.TextColor))
				|| e.PropertyName.Equals(nameof(CustomSpannableLabel.FontAttributes))
				|| e.PropertyName.Equals(nameof(CustomSpannableLabel.FontSize)))
			{
				UpdateText();
				
				// quand on change la taille ou la police, il faut modifier la taille du rectangle de l'objet CustomSpannableLabel
				// pour que la taille soit toujours en fonction du texte
				DelayTool.DelayUiThreadAction(25, () => Model.NativeSizeChanged());

			}
			else if (e.PropertyName.Equals(nameof(CustomSpannableLabel.HorizontalTextAlignment)))
			{
				TextBlock.TextAlignment = GetHorizontalTextAlignment;
				TextBlock.HorizontalAlignment = GetHorizontalAlignment;
			}
		}

		private Color GetForegroundColor()
		{
			// An unset label colour falls back to the default text colour; spans with no colour of
			// their own use this result.
			return !Model.TextColor.IsDefault ? Model.TextColor : Colors.defaultTextColor;
		}

		private void UpdateText()
		{
			// Clearing first makes each call replace the runs; with null formatted text the block
			// ends up empty.
			TextBlock.Inlines.Clear();

			FormattedString formattedString = Model.InternFormattedText;
			if (formattedString != null)
				SetInlinedText(TextBlock, formattedString);
		}

		private void SetInlinedText(TextBlock textBlock, FormattedString formattedString)
		{
			foreach (Xamarin.Forms.Span span in formattedString.Spans)
			{
				// A span without its own font falls back to the label font, so fontName is null
				// only if both are unset; the text block's font is then kept, and the name adds neither
				// bold nor italic.
				String fontName = span.FontFamily ?? Model.FontFamily;

				// Only the first item of GetWpfFontStyle's result picks the family; style words in
				// the name are handled by the bold and italic checks below.
				var fontFamily = fontName != null ? WpfTextTool.GetFontFamilyFromName(WpfTextTool.GetWpfFontStyle(fontName).first) : textBlock.FontFamily;

				Color color = span.TextColor.IsDefault ? GetForegroundColor() : span.TextColor;
				// Bold holds if any source asks for it: the font name containing bold in any
				// letter case, the span's attributes, or the label's. For example, a span in a
				// family named Roboto-BoldItalic with no attributes comes out both bold and
				// italic, and a label-level Bold cannot be turned off by a span.
				bool bold = (fontName != null && fontName.ToLower().Contains("bold")) || (span.FontAttributes & FontAttributes.Bold) !=0 ||
							(Model.FontAttributes & FontAttributes.Bold) != 0;

				bool italic = (fontName != null && fontName.ToLower().Contains("italic")) || (span.FontAttributes & FontAttributes.Italic) != 0 ||
							  (Model.FontAttributes & FontAttributes.Italic) != 0;

				// Every run takes the label's font size, whatever size the span carries.
				textBlock.Inlines.Add(new Run(span.Text)
				{
					FontFamily = fontFamily,
					Foreground = color.ToBrush(),
					FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
					FontSize = Model.FontSize,
					FontStyle = italic ? FontStyles.Italic : FontStyles.Normal
				});
			}
		}
	}
}
