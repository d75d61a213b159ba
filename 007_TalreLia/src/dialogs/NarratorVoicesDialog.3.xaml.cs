/*
 * Lists the narrator voices as radio buttons in framed rows, each with a name and an image.
 * Picking one starts that voice, speaks a sample and refreshes the warning on the page. The choice
 * is saved only if it is still selected after a wait. Saving rebuilds the list so the checked
 * button matches the stored setting. Dismiss gives the narrator tools a fresh cancellation token
 * source before the base dismissal.
 */
using TalreLia.pages;

namespace TalreLia.dialogs;

public partial class NarratorVoicesDialog : BaseAskDialog
{
    /// <summary>
    /// Write-only property: assigning it forwards the token source to NarratorToolsVar.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource { set => NarratorToolsVar.CancellationTokenSource = value; }


    protected override void Init(BasePage basePage)
    {
        var font = App.ExperienceConfig.GetStandardFont();

        NarratorVoicesDialogTitleLabelVar.FontFamily = font;
        NarratorVoicesDialogMessageLabelVar.FontFamily = font;

        UpdateRadioButtons();
        // Runs after the buttons are built, so the page's dictation label reflects whether speech
        // is allowed.
        UpdateMessageVisibility();
    }

    private void UpdateMessageVisibility()
    {
        // When speech is not allowed, the page's dictation label is reused as an orange warning.
        // Otherwise it is hidden.
        if (!basePage.App.NarratorTextToSpeech.SpeechesAreAllowed())
        {
            basePage.DictationLabelVar.IsVisible = true;
            basePage.DictationLabelVar.Text = Strings.NoVoiceFoundForNarration;
            basePage.DictationLabelVar.TextColor = MyColor.OrangeText;
        }
        else
        {
            basePage.DictationLabelVar.IsVisible = false;
        }
    }

    private void UpdateRadioButtons()
    {
        // The list is rebuilt from scratch each time, including after a choice is saved.
        VoicesLayoutVar.Clear();

        // If no voice is stored, currentNarratorVoice stays null and no button starts checked
        // unless a voice Id is null.
        basePage.EditableSettingsVarDictionary.TryGet(SettingKey.NarratorVoice, out string? currentNarratorVoice);

        var voicesInfo = DictationTools.VoiceInfo;

        foreach (var voice in voicesInfo)
        {
            // The shared GroupName makes the buttons mutually exclusive, so checking one unchecks
            // the others.
            var newRadioButton = new RadioButton
            {
                GroupName = "NarratorVoicesGroup",
                Value = voice.Id,

                IsChecked = voice.Id == currentNarratorVoice,

                Margin = new Thickness(0, 10, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };

            newRadioButton.CheckedChanged += async (_, args) =>
            {
                // CheckedChanged also fires for the button being unchecked. That event carries
                // false and is ignored.
                if (!args.Value)
                {
                    return;
                }

                // The voice is started and the sample is spoken before anything is saved, and the
                // warning is refreshed because speech availability may have changed.
                DictationTools.Init(voice.Id);
                basePage.App.NarratorTextToSpeech.Speak(string.Format(Strings.NarratorInstructionSpeech, voice.Name), Language.English);
                UpdateMessageVisibility();

                await Task.Delay(NarratorToolsVar.AdditionalWaitingDurationBeforeNextSpeechInMilliSeconds);

                // After the delay, the choice is dropped unless the button is still checked and
                // its frame (grid parent, then frame) is still in the current layout. A rebuild or
                // a newer pick in the meantime therefore wins.
                if (newRadioButton.Parent?.Parent is not IView voiceFrame || !VoicesLayoutVar.Contains(voiceFrame) || !newRadioButton.IsChecked)
                {
                    return;
                }

                // Saving and then rebuilding makes the stored voice the checked one.
                basePage.EditableSettingsVarDictionary.TrySet(SettingKey.NarratorVoice, voice.Id);
                UpdateRadioButtons();
            };

            var newFrame = new Frame
            {
                BorderColor = MyColor.DarkIndigo,
                BackgroundColor = MyColor.BeigeToFade,
                CornerRadius = 20,
                Padding = 10,

                Content = new Grid
                {
                    ColumnDefinitions =
                        {
                            new ColumnDefinition(GridLength.Auto),
                            new ColumnDefinition(GridLength.Auto),
                            new ColumnDefinition(GridLength.Star)
                        },

                    Children =
                        {
                            newRadioButton,
                            new Label
                            {
                                Text = voice.Name,
                                VerticalTextAlignment = TextAlignment.Center,
                                FontFamily = App.ExperienceConfig.GetStandardFont(),
                                Margin = new Thickness(5, 0, 0, 0)
                            }.Col(1),
                            new Image
                            {
                                Source = voice.Image,
                                HeightRequest = 80,
                                HorizontalOptions = LayoutOptions.End,
                                VerticalOptions = LayoutOptions.Center
                            }.Col(2)
                        }
                }
            };

            // Tapping anywhere in the frame's grid checks the button, which fires the same
            // CheckedChanged path.
            newFrame.Content.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() => { newRadioButton.IsChecked = true; })
            });

            VoicesLayoutVar.Add(newFrame);
        }
    }

    public override void Dismiss(BasePage? page = null)
    {
        CancellationTokenSource = new CancellationTokenSource();

        base.Dismiss(page);
    }
}
