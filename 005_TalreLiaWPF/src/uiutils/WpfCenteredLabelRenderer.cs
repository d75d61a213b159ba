/*
 * Renders a centered label as a WPF Border holding a TextBlock, with the model's type given by the
 * generic parameter. Model changes are mirrored onto the TextBlock: text, colour, and a font size
 * kept positive. Every element property change redraws a transparent background and reapplies the
 * enabled-aware foreground.
 */
using TalreLia.uiutils.wpf;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using Color = Xamarin.Forms.Color;
using Colors = TalreLia.utils.Colors;
using TextAlignment = System.Windows.TextAlignment;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.WPF.uiutils
{
    public class WpfCenteredLabelRenderer<S> : ViewRenderer<Xamarin.Forms.Grid, System.Windows.Controls.Border> where S : WpfCenteredLabel
	{
        protected S Model { get; private set; }

        protected System.Windows.Controls.Border Border { get; private set; }

        protected TextBlock TextBlock { get; private set; }

        /// <summary>
        /// Built fresh on each read: a disabled label always gets the disabled colour, and an
        /// enabled one falls back to the default text colour when its own colour is unset.
        /// </summary>
        protected SolidColorBrush TextColor => new SolidColorBrush((Model.IsEnabled ? Model.TextColor.IsDefault ? Colors.defaultTextColor : Model.TextColor : Colors.disabledTextColor).ToMediaColor());

        /// <summary>
        /// Maps Start, Center and End to Left, Center and Right for placing the TextBlock in the
        /// Border; any other value trips the assertion and falls back to Left.
        /// </summary>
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

        /// <summary>
        /// The same mapping, applied to how lines align inside the TextBlock.
        /// </summary>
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

        private void TryLogWrongFontSize()
        {
            if (Model.FontSize <= 0)
                Logger.Log("FontSize is " + Model.FontSize + " for label with text \"" + Model.Text + "\"");
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(WpfCenteredLabel.Text)))
            {
                TextBlock.Text = Model.Text;  
            }
            else if(e.PropertyName.Equals(nameof(WpfCenteredLabel.TextColor)))
            {
                TextBlock.Foreground = Model.TextColor.ToBrush();
            }
            else if(e.PropertyName.Equals(nameof(WpfCenteredLabel.FontSize)))
            {
                // WPF rejects a font size of zero or less, so the size is clamped to 1 and the
                // block hidden; a size of 0 becomes 1 with the text invisible, and a later size of
                // 12 shows it again.
                TextBlock.FontSize = Model.FontSize > 0 ? Model.FontSize : 1;
                TextBlock.Visibility = Model.FontSize > 0 ? Visibility.Visible : Visibility.Hidden;
                
                TryLogWrongFontSize();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
            
            UpdateBackgroundDrawing();
        }

        /// <summary>
        /// Derived renderers may override this; it does nothing until the model has a positive
        /// width and height, since the rectangle below takes its size from them.
        /// </summary>
        protected virtual void UpdateBackgroundDrawing()
        {
            if (Model.Width <= 0 || Model.Height <= 0)
                return;
            
            TextBlock.Foreground = TextColor;

            // A transparent brush, unlike no brush, makes the whole rectangle hit-testable in WPF,
            // so clicks register even where no text is drawn.
            var geometryDrawingBackground = new GeometryDrawing
            {
                Brush = new SolidColorBrush(System.Windows.Media.Colors.Transparent),
                Geometry = new RectangleGeometry(new Rect(0, 0, Model.Width, Model.Height))
            };

            Border.Background = new DrawingBrush
            {
                Drawing = geometryDrawingBackground
            };
        }
    }
}
