/*
 * An image button that scales its image to fit, loads that image by filename through the current
 * page's file tool, and carries the hover, click and enabled state used through IButton.
 * ImageSourceName can be set directly or through the bindable ImageNameProperty, and either way it
 * reloads Source and raises a property change. Each OnPropertyChanged call is also forwarded to
 * SourcePropertyChanged listeners.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.uiutils
{
    public class CustomImageButton : ImageButton, IButton
    {
        /// <summary>
        /// A bound value reaches the button through OnImageNameChanged, which assigns
        /// ImageSourceName, so bindings and direct sets share one loading path.
        /// </summary>
        public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(nameof(ImageSourceName), typeof(string), typeof(CustomImageButton), string.Empty, BindingMode.OneWay, null,
            OnImageNameChanged);

        private string imageSourceName;

        public CustomImageButton()
        {
            Aspect = Aspect.AspectFit;
        }

        private static BasePage BasePage => PlatformDependant.CurrentPage;

        public double GetWidth => Width;

        public double GetHeight => Height;

        public Color HoverColor { get; set; } = Colors.transparentWhite;

        public Color ClickColor { get; set; } = Colors.bitTransparentWhite;

        public bool AreCornersRounded { get; set; }

        public string ImageSourceName
        {
            get => imageSourceName;
            set
            {
                // Setting the same name again neither reloads the image nor raises a change
                // notification.
                if (imageSourceName != value)
                {
                    imageSourceName = value;
                    // Needs PlatformDependant.CurrentPage to be set before any image name is
                    // assigned.
                    Source = BasePage.FileTool.GetImageSourceFromFilename(value);
                    OnPropertyChanged();
                }
            }
        }

        public bool DisplayEnabledLayoutIfDisabled { get; set; }

        public bool IsClicked { get; set; }

        public bool IsMouseOver { get; set; }

        public bool IsButtonEnabled
        {
            get => IsEnabled;
            set
            {
                if (IsEnabled != value)
                {
                    IsEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        public void SendAlternativeClicked()
        {
            AlternativeClicked?.Invoke(this, EventArgs.Empty);
        }

        public bool IsAlternativeClickEnabled => AlternativeClicked != null;
        public bool ForceTriggerIfClickedNotDown { get; set; }

        /// <summary>
        /// Returns false only when ForceTriggerIfClickedNotDown is set, the platform is macOS and
        /// no dialog is displayed; in every other combination a click must have started with a
        /// press.
        /// </summary>
        public bool TriggerOnlyIfClickedDown => !ForceTriggerIfClickedNotDown || !PlatformTool.IsMacOs || BasePage.IsDialogDisplayed;

        private static void OnImageNameChanged(BindableObject bindable, object oldImageName, object newImageName)
        {
            ((CustomImageButton) bindable).ImageSourceName = newImageName as string;
        }

        public event PropertyChangedEventHandler SourcePropertyChanged;

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Runs after the base notification, so SourcePropertyChanged listeners see the already
            // updated value.
            SourcePropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler AlternativeClicked;
    }
}
