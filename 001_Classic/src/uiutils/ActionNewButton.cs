/*
 * Builds a flat, rounded, borderless action button whose content is one centred title label, bold
 * or regular, with a font size that depends on whether the platform is mobile. The height always
 * fills; the width fills unless a width is passed, in which case it is fixed. Disabling the button
 * dims it to 40% opacity through the enabled-state hook. Subclasses can change how the label is
 * set up or which child list receives it.
 */
using System.Collections.Generic;
using TalreLia.tools;
using TalreLia.uiutils;
using Microsoft.Maui.Controls;

namespace Classic.uiutils
{
    public class ActionNewButton : GridButton, IActionButton
    {
        private const double RADIUS = 4;

        public ActionNewButton(string title,
                                    Color textColor,
                                    Color backgroundColor,
                                    Color clickedColor,
                                    bool isBold,
                                    double width = double.NaN)
            : base(true, true, backgroundColor, clickedColor, drawBorder: false, RADIUS)
        {
            VerticalOptions = LayoutOptions.FillAndExpand;
            // NaN is the default and means no width was given; any other value fixes the width
            // instead of expanding.
            if (double.IsNaN(width))
            {
                HorizontalOptions = LayoutOptions.FillAndExpand;
            }
            else
            {
                WidthRequest = width;
            }
            // This virtual call runs from the constructor, so an override runs before the
            // subclass's own constructor body.
            InitButtonContent(title, textColor, isBold);
        }

        protected static double BaseTitleFontSize => (PlatformTool.IsMobile ? 17 : 19);

        protected CustomLabel TitleLabel { get; private set; }

        protected virtual void InitButtonContent(string title,
                                         Color textColor,
                                         bool isBold)
        {
            TitleLabel = isBold ? (CustomLabel)new CustomFancyBoldLabel() : new CustomFancyRegularLabel();
            TitleLabel.FontSize = BaseTitleFontSize;
            TitleLabel.Text = title;
            TitleLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            TitleLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            TitleLabel.HorizontalTextAlignment = TextAlignment.Center;
            TitleLabel.VerticalTextAlignment = TextAlignment.Center;
            TitleLabel.TextColor = textColor;

            ContentLayoutChildren.Add(TitleLabel);
        }

        /// <summary>
        /// Child list that receives the title label; by default it is the grid's own children.
        /// </summary>
        protected virtual IList<IView> ContentLayoutChildren => Children;

        public void SetEnabled(bool enable)
        {
            IsButtonEnabled = enable;
        }

        protected override void IsEnabledValueUpdated()
        {
            base.IsEnabledValueUpdated();
            // The check uses IsEnabled, which base.IsEnabledValueUpdated() updates first.
            Opacity = IsEnabled ? 1 : 0.4;
        }


        bool IActionButton.IsVisible
        {
            get => IsVisible;
            set => IsVisible = value;
        }
    }
}
