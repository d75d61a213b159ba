/*
 * Dialog listing the installed French text-to-speech voices as radio buttons. Checking one stores
 * it as the selected locale in TextToSpeechManager and speaks a sample sentence. NewInstance
 * builds it in order: construct, Init, AdjustSize, then add the neutral confirm button. Init first
 * runs the base setup, then hides the platform help message on Android and fills the voice list. A
 * single cancellation source, shared by every button's handler and by Dismiss, stops the previous
 * sample when the choice changes or the dialog closes.
 */
using TalreLia.Code.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.uiutils;
using TalreLia.utils;
using Microsoft.Maui.Controls.Xaml;
using Colors = TalreLia.utils.Colors;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NarratorVoicesDialog : BaseAskDialog
{
  /// <summary>
  /// Replaced on every radio change; the old one is cancelled first.
  /// </summary>
  private CancellationTokenSource? CancellationTokenSource { get; set; }
  
  public NarratorVoicesDialog() : base("Voix de synthèse", GetMessage(), "narrator_voices_dialog", true, true, false)
  {
    InitializeComponent();
  }

  /// <summary>
  /// Returns setup instructions per platform and an empty string on any other platform. On Android
  /// the message label is hidden anyway.
  /// </summary>
  private static string GetMessage()
  {
    if(PlatformTool.IsWindows) return $"Vous pouvez modifier la vitesse de la voix dans les //paramètres Windows > Heure et langue > Voix//.";
    if(PlatformTool.IsIos) return $"Pour choisir la voix de synthèse, ouvrez les Réglages de l'appareil, choisissez \"Accessibilité\", puis \"Contenu énoncé\", \"Voix\", \"Français\".\nChoisissez ensuite la voix de votre choix, téléchargez-la si besoin, puis cliquez dessus pour l'activer.\nEnfin, //choisissez la voix correspondante dans cette liste//.";
    if(PlatformTool.IsMacOs) return $"Pour choisir la voix de synthèse, ouvrez les Réglages Sytème de l'appareil, choisissez \"Accessibilité\", puis \"Contenu énoncé\".\nChoisissez ensuite la voix de votre choix, en face de \"Voix système\".\nEnfin, //choisissez la voix correspondante dans cette liste//.";
    return "";
  }
  
  /// <summary>
  /// Init fills the voice list before AdjustSize runs.
  /// </summary>
  public static NarratorVoicesDialog NewInstance()
  {
    NarratorVoicesDialog narratorVoicesDialog = new();
    narratorVoicesDialog.Init();
    narratorVoicesDialog.AdjustSize();
    narratorVoicesDialog.SetButton(ButtonType.NEUTRAL, "Valider");
    return narratorVoicesDialog;
  }
  
  /// <summary>
  /// 1f makes this a floating-point division, about 0.333; the integer expression 1/3 would give 0.
  /// </summary>
  protected override double DialogMaximumScrollViewHeightRatio => 1f/3;
    
  protected override void Init(BasePage? basePage = null)
  {
    base.Init(basePage);
    UpdateMessageVisibility();
    UpdateRadioButtons();
  }
  
  private void UpdateMessageVisibility()
  {
    if(MessageLabel != null)
      MessageLabel.IsVisible = !PlatformTool.IsAndroid;
  }
  
  private void UpdateRadioButtons()
  {
    // With no French locale, an explanation label replaces the buttons, so the list is never left
    // empty.
    if(!TextToSpeechManager.FrenchLocales.Any())
    {
      CustomRegularLabel noVoicesLabel = new()
      {
        Text = $"Aucune synthèse vocale française n'est installée sur cet appareil.\n\nVous pouvez en installer une via les paramètres de l'appareil, ou bien jouer la partie sans synthèse vocale.",
        TextColor = Colors.defaultTextColor,
        FontSize = GetMessageFontSize()
      };
      VoicesLayoutVar.Add(noVoicesLabel);
    }
    else
    {
      foreach(Locale locale in TextToSpeechManager.FrenchLocales)
      {
        RadioButton radioButton = new()
        {
          Content = locale.Name,
          IsChecked = locale.Equals(Code.board.TextToSpeechManager.SelectedLocale),
          TextColor = Colors.defaultTextColor,
          FontFamily = TextTool.GetFont(),
          FontSize = GetMessageFontSize()
        };
        // Runs on both checking and unchecking, so switching voices also fires for the button
        // being turned off. Each change cancels any sample still playing and makes a fresh source.
        // Only the button turning on stores the locale and plays the sample, using that new
        // source.
        radioButton.CheckedChanged += (sender, args) =>
        {
          CancellationTokenSource?.Cancel();
          CancellationTokenSource = new();
          if(args.Value)
          {
            Code.board.TextToSpeechManager.SelectedLocale = locale;
            Code.board.TextToSpeechManager.StoredLocaleName = locale.Name;
            Code.board.TextToSpeechManager.PlayTts("Je serai votre arbitre pour vos parties de dupliquayte, en mode tournoi.", CancellationTokenSource);
          }
        };
        VoicesLayoutVar.Add(radioButton);
      }
    }
  }
  
  /// <summary>
  /// Cancelling after the base dismissal stops a sample that is still speaking once the dialog is
  /// gone.
  /// </summary>
  public override void Dismiss(BasePage? page = null)
  {
    base.Dismiss(page);
    CancellationTokenSource?.Cancel();
  }

  /// <summary>
  /// Each override looks up its named XAML element on every access for the base dialog's use.
  /// </summary>
  protected override Grid? MainDialogLayout => (Grid)this.FindByName("NarratorVoicesDialogMainLayoutVar");
  protected override ScrollView? DialogMainScrollView => (ScrollView)this.FindByName("NarratorVoicesDialogMainScrollViewVar");
  protected override Label? DialogTitleLabel => (Label)this.FindByName("NarratorVoicesDialogTitleLabelVar");
  protected override CustomSpannableLabel? MessageLabel => (CustomSpannableLabel)this.FindByName("NarratorVoicesDialogMessageLabelVar");
  protected override Grid? ButtonsGrid => (Grid)this.FindByName("NarratorVoicesDialogButtonsGridVar");
}
