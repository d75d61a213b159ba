/*
 * Grid button built with both white flags set that lays a box in the platform's disabling color
 * over itself while disabled. The overlay is created on the first enabled-state change and added
 * after the existing children. From then on it is only shown or hidden.
 */
using TalreLia.pages;

namespace TalreLia.uiutils;

public class SimpleDisablingWhiteGridButton : SimpleGridButton
{
    protected SimpleDisablingWhiteGridButton(bool hasWhiteBackground, bool alwaysWhite) : base(hasWhiteBackground, alwaysWhite, null, true)
    {

    }

    private View DisablingFilterView { get; set; }
    public SimpleDisablingWhiteGridButton() : this(true, true) { }

    protected override void IsEnabledValueUpdated()
    {
        base.IsEnabledValueUpdated();
        TryAddDisablingFilterView();
        DisablingFilterView.IsVisible = !IsButtonEnabled;
    }

    private void TryAddDisablingFilterView()
    {
        if (DisablingFilterView == null)
        {
            DisablingFilterView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = BasePage.PlatformDependant.DisablingFilterColor
            };
            Children.Add(DisablingFilterView);
        }
    }
}
