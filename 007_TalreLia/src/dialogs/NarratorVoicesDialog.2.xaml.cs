/*
 * Lets the user pick a narrator voice. Init inflates the XAML and fills the voices layout with one
 * radio button per available voice, plus a test button. It also decides whether the Android
 * message shows. Checking a voice makes it the preferred one, stops speech, reloads localized text
 * and stores the narrator data. The test button speaks a sample text using a token from a source
 * that is replaced on each rebuild and cancelled on Dismiss, so a demonstration ends with the
 * dialog.
 */
using System.Diagnostics.CodeAnalysis;
using TalreLia.env;
using TalreLia.pages;
using TalreLia.resx;
using TalreLia.narrator;
using Microsoft.Maui.Controls;
using RadioButtonResMgr = TalreLia.resx.NarratorVoicesDialog.RadioButton;
using AndroidNarrator = TalreLia.narrator.AndroidNarrator;

namespace TalreLia.dialogs;

public partial class NarratorVoicesDialog: BaseAskDialog
{
	protected override void Init(BasePage? basePage = null)
	{
		InitializeComponent();
		DialogMainLayout = NarratorVoicesDialogMainLayoutVar;
		DialogTitleLabel = NarratorVoicesDialogTitleLabelVar;
		ButtonsGrid = NarratorVoicesDialogButtonsGridVar;
		DialogMainScrollView = NarratorVoicesDialogMainScrollViewVar;
		MessageLabel = NarratorVoicesDialogMessageLabelVar;

		UpdateRadioButtons();
		UpdateMessageVisibility();
	}

	/// <summary>
	/// Store the cancellation token source in order to cancel a narrator demonstration when
	/// the dialog is closed before its end.
	/// </summary>
	private CancellationTokenSource? CancellationTokenSource { set; get; }
	
	private void UpdateMessageVisibility()
	{
		// The message leaves four paddings out of the voices layout width, for example 500 - 4 *
		// 10 = 460 with a padding of 10.
		var dialogWidth = VoicesLayoutVar.WidthRequest - GamePadding * 4;
		// The message shows only when the memorized voice method is the Android one.
		MessageLayout.IsVisible = Narrator.Instance.Memorize(Narrator.NarratorMode.Voice) == MethodsType.Android;
		MessageLabel.WidthRequest = dialogWidth;
		MessageLabel.Text = resx.NarratorVoicesDialog.Message;
	}
	
	private void UpdateRadioButtons()
	{
		// Update the title label:
		TitleLayout.WidthRequest = VoicesLayoutVar.WidthRequest - GamePadding * 4;
		DialogTitleLabel.Text = resx.NarratorVoicesDialog.Title;
		
		// Clearing first keeps repeated calls from stacking duplicate buttons.
		VoicesLayoutVar.Children.Clear();
		// Add one radio button in the preferences GridLayout for each language found on the system:
		var narrator = NarratorVoice.GetInstance(Narrator.Instance.NarratorMode);
		// With no available narrator, the layout stays empty, with neither voice buttons nor a
		// test button, and only the message is refreshed.
		if (!narrator.IsAvailable())
		{
			UpdateMessageVisibility();
			return;
		}
		foreach (var voice in narrator.AvailableVoices.OrderBy(v => v, narrator))
		{
			// Draw the voice button:
			var voiceRadioButton = new RadioButton
			{
				Content = voice.Language,
				GroupName = RadioButtonResMgr.Group,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start,
				WidthRequest = VoicesLayoutVar.WidthRequest / 2 - GamePadding * 2,
			};
			voiceRadioButton.Resources = GetCommonResources();
			// A voice is checked when its language equals the narrator's, or when the narrator
			// uses the Android native language and this entry is the native voice.
			voiceRadioButton.IsChecked = narrator.LanguageName == voice.Language ||
			                             (narrator.LanguageName == AndroidNarrator.NativeLanguage &&
			                              voice.Language == RadioButtonResMgr.NativeVoiceLanguage);
			voiceRadioButton.CheckedChanged += (_, args) =>
			{
				// CheckedChanged also fires for the button that gets unchecked in the same group,
				// so only the newly checked voice acts.
				if (args.Value)
				{
					narrator.PreferredVoice = voice;
					narrator.StopAll();
					// Reload localized text
					narrator.LoadLocalizedText();
					// Save data in order to avoid confusion with restricted options:
					new NarratorDataConverter().Store();
				}
			};
			VoicesLayoutVar.Children.Add(new Grid
			{
				Children =
				{
					voiceRadioButton
				},
				HorizontalOptions = LayoutOptions.Start,
			});
		}
		
		// Add the Say something button if a voice is activated
		{
			// Cancels a demonstration started by an earlier build before its source is replaced.
			if (CancellationTokenSource != null)
			{
				CancellationTokenSource.Cancel();
				CancellationTokenSource.Dispose();
			}
			CancellationTokenSource = new CancellationTokenSource();
			var talkLayout = new Grid
			{
				HorizontalOptions = LayoutOptions.Center,
			};
			VoicesLayoutVar.Children.Add(talkLayout);
			const int buttonWidth = 200;
			var talkButton = new Button
			{
				Text = RadioButtonResMgr.TestVoiceText,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = buttonWidth,
				Margin = new Thickness(GamePadding),
				Resources = GetCommonResources()
			};
			var talkText = RadioButtonResMgr.NarratorText;
			// The lambda reads the property at click time, so it always takes the token of the
			// current source.
			talkButton.Clicked += (_, _) => narrator.Speak(talkText, CancellationTokenSource.Token);
			// Layout to center the capital text:
			talkLayout.Children.Add(talkButton);
		}
	}

	public override void Dismiss(BasePage? page = null)
	{
		Narrator.SpeakStop();
		CancellationTokenSource?.Cancel();
		base.Dismiss(page);
	}
}
