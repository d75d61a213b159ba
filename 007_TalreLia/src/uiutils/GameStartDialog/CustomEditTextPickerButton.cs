/*
 * Replaces the normal picker subtitle with an editable number entry followed by a "min." label, so
 * a custom time can be typed straight into the button. The subtitle given to the base is the
 * settings time divided by 60 and truncated, and GetEnteredTimeMin parses the typed text back.
 * Callers set an unfocus callback, then drive editing with FocusEntry, UnfocusEntry and
 * EnableEntry.
 */
using TalreLia.dialogs;
using TalreLia.game;
using TalreLia.tools;

namespace TalreLia.uiutils.GameStartDialog;

/// <summary>
/// A Time of 150 gives 150 / 60 = 2.5, which the int cast turns into 2, so the subtitle starts as
/// "2".
/// </summary>
public class CustomEditTextPickerButton(EventHandler clickedEvent, string title, TimeSettings customTimeSettings, int maxTitleLinesNumber, int maxSubtitleLinesNumber = 1)
    : CustomPickerButton(clickedEvent, title, ((int)(customTimeSettings.Time / 60d)).ToString(), maxTitleLinesNumber,
        maxSubtitleLinesNumber)
{
    private CustomRegularEntry CustomEntry { get; set; }

    private CustomLabel SecLabel { get; set; }

    private EventHandler<FocusEventArgs> UnfocusEntryCallback { get; set; }

    public void SetEntryUnfocusCallback(EventHandler<FocusEventArgs> unfocusEntryCallback)
    {
        UnfocusEntryCallback = unfocusEntryCallback;
    }

    protected override void HandleSubtitleView(string subtitle)
    {
        CustomEntry = AddEntry(subtitle);
        SecLabel = new CustomRegularLabel
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            Text = "min.",
            FontSize = GetBaseTextSize(false),
            Margin = new Thickness(5, 0, 0, 0)
        };
        SubtitleLayout.Children.Add(SecLabel);
    }

    /// <summary>
    /// Returns the base size whatever the subtitle text and button width are.
    /// </summary>
    protected override double GetSubtitleAdjustedTextSize(string baseSubtitle, bool isTitle, int buttonWidth) =>
        GetBaseTextSize(isTitle);

    protected override void UpdateSubtitleTextColor()
    {
        UpdateTextColor(CustomEntry);
        UpdateTextColor(SecLabel);
    }

    protected override void UpdateSubtitleText(string text)
    {
        CustomEntry.Text = text;
    }

    protected override void UpdateSubtitleFontSize(double fontSize)
    {
        // The same offset size goes to both controls, so the number and its unit stay equal in
        // size.
        double entryFontSize = fontSize + SubtitleFontSizeOffset;
        CustomEntry.FontSize = entryFontSize;
        SecLabel.FontSize = entryFontSize;
    }

    private CustomRegularEntry AddEntry(string text)
    {
        CustomRegularEntry entry = new()
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand,
            WidthRequest = 60,
            Text = text,
            FontSize = GetBaseTextSize(false),
        };
        entry.TextChanged += CustomEntry_OnTextChanged;
        SubtitleLayout.Children.Add(entry);
        return entry;
    }

    private static void CustomEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        CustomTimeSettingsDialog.IntegerEntry_OnTextChanged((Entry)sender, e.NewTextValue);
    }

    public void FocusEntry()
    {
        CustomEntry.Focus();
        // Removing before adding keeps a single subscription when FocusEntry is called repeatedly.
        CustomEntry.Unfocused -= UnfocusEntryCallback;
        CustomEntry.Unfocused += UnfocusEntryCallback;
    }

    public void UnfocusEntry()
    {
        CustomEntry.Unfocus();
    }

    public void EnableEntry(bool enable)
    {
        CustomEntry.IsEnabled = enable;
    }

    /// <summary>
    /// Returns null when the text is not an integer, such as an empty entry or "abc".
    /// </summary>
    public int? GetEnteredTimeMin() => int.TryParse(CustomEntry.Text, out int enteredTimeMin) ? enteredTimeMin : null;
}
