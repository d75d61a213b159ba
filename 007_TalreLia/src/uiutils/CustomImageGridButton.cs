/*
 * Grid button that stacks a CustomImage under a foreground view used for hover and click feedback.
 * The constructor adds both to the grid in that order. The image name and padding can be set
 * directly or through bindable properties whose change callbacks forward to the same setters.
 * Padding is applied as a uniform scale on the image, not as a margin. The scale is recomputed
 * whenever the padding, Width or Height changes.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils.drawing;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;

namespace TalreLia.uiutils;

public class CustomImageGridButton : GridButton, IButton
{
    private string imageSourceName;
    private Thickness imagePadding;
    private static BasePage BasePage => PlatformDependant.CurrentPage;
    private CustomImage ImageView { get; set; }

    public CustomImageGridButton() : this(false, false, 0)
    { }

    public Color HoverColor { get; set; } = utils.Colors.transparentWhite;
    public Color ClickColor { get; set; } = utils.Colors.bitTransparentWhite;

    public CustomImageGridButton(bool hasWhiteBackground, bool alwaysWhite, double radius)
        : base(hasWhiteBackground, alwaysWhite, null, null, true, radius)
    {
        InitImageView();
        // Runs after InitImageView so the foreground is the later child and sits over the image.
        InitForegroundView(radius);
    }

    private void InitImageView()
    {
        ImageView = new CustomImage
        {
            Aspect = Microsoft.Maui.Aspect.AspectFit,
            ImageSourceName = imageSourceName
        };
        Children.Add(ImageView);
    }

    private void InitForegroundView(double radius)
    {
        ImageGridButtonForeground view = new(this, radius)
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        Children.Add(view);
    }

    public string ImageSourceName
    {
        get { return imageSourceName; }
        set
        {
            // While the stored name is null, any new value is taken and the change is raised, even
            // a null one.
            if (imageSourceName == null || !imageSourceName.Equals(value))
            {
                imageSourceName = value;
                ImageView.ImageSourceName = value;
                OnPropertyChanged();
            }
        }
    }

    public Thickness ImagePadding
    {
        get { return imagePadding; }
        set
        {
            if (imagePadding != value)
            {
                imagePadding = value;
                UpdateImageScale(value);
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Takes the smaller of the two shrink ratios so the image keeps its aspect. E.g. Width 100
    /// with 10 left and 10 right gives 0.8, and Height 50 with 5 top and 5 bottom gives 0.8, so
    /// Scale is 0.8. Before layout, a size of 0 counts as ratio 1.
    /// </summary>
    private void UpdateImageScale(Thickness padding)
    {
        double xScale = Width > 0 ? (Width - (padding.Left + padding.Right)) / Width : 1;
        double yScale = Height > 0 ? (Height - (padding.Bottom + padding.Top)) / Height : 1;
        ImageView.Scale = Math.Min(xScale, yScale);
    }

    public int? WordIndex { get; set; }
    public bool DisplayEnabledLayoutIfDisabled { get; set; }
    public bool ForceTriggerIfClickedNotDown { get; set; }
    /// <summary>
    /// True unless all three hold: ForceTriggerIfClickedNotDown is set, the platform is macOS and
    /// no dialog is shown.
    /// </summary>
    public override bool TriggerOnlyIfClickedDown => !ForceTriggerIfClickedNotDown || !PlatformTool.IsMacOs || BasePage.IsDialogDisplayed;

    /// <summary>
    /// A value set here reaches the ImageSourceName setter through OnImageNameChanged; a non-string
    /// value becomes null.
    /// </summary>
    public static readonly BindableProperty ImageNameProperty = BindableProperty.Create(nameof(ImageSourceName), typeof(string), typeof(CustomImageGridButton), string.Empty,
        BindingMode.OneWay, propertyChanged: OnImageNameChanged);

    public static readonly BindableProperty ImagePaddingProperty = BindableProperty.Create(nameof(ImagePadding), typeof(Thickness), typeof(CustomImageGridButton), new Thickness(0),
        BindingMode.OneWay, propertyChanged: OnImagePaddingChanged);

    private static void OnImageNameChanged(BindableObject bindable, object oldImageName, object newImageName)
    {
        ((CustomImageGridButton)bindable).ImageSourceName = newImageName as string;
    }

    private static void OnImagePaddingChanged(BindableObject bindable, object oldImagePadding, object newImagePadding)
    {
        ((CustomImageGridButton)bindable).ImagePadding = (Thickness)newImagePadding;
    }

    /// <summary>
    /// A null name is dropped and not passed to the base. Size changes rescale the image so the
    /// padding still holds after layout.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        if (propertyName != null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName.Equals(nameof(Width)) || propertyName.Equals(nameof(Height)))
            {
                UpdateImageScale(ImagePadding);
            }
        }
    }
}
