/*
 * Shows a help dialog explaining how to insert a word on the board, with instructions chosen by
 * platform. NewInstance attaches the OK action, which marks the insert-word tutorial step as
 * validated and then closes the dialog, before initializing and sizing it.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.utils.bubble;
using Microsoft.Maui.Controls.Xaml;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public class InsertWordHelpDialog : BaseOkDialog {
    public InsertWordHelpDialog() : base(
           title: "Insertion de mot",
           message: Message,
           dialogId: "insert_word_help_dialog",
           cancelable: false) {
    }

    protected override DialogManager.DialogWidth DialogWidth => DialogManager.DialogWidth.VERY_WIDE;

    /// <summary>
    /// Desktop gets click-and-type steps, other platforms get press-and-drag touch steps.
    /// </summary>
    private static string Message => PlatformTool.IsDesktop ? DesktopMessage : MobileMessage;

    private static string MobileMessage =>
        "Pour insérer un mot sur le plateau :"
        + "\n    1. " + "//Appuyez sur la case de départ// de votre mot"
        + "\n    2. " + "//En restant appuyé//, allez //vers la droite// (pour rentrer un mot horizontal) ou //vers le bas// (pour un mot vertical)"
        + "\n    3. " + "Lorsque une petite flèche noire apparaît, //relâchez le doigt//"
        + "\n    4. " + "//Cliquez sur les lettres de votre main// pour les insérer";

    private static string DesktopMessage =>
        "Pour insérer un mot sur le plateau :"
        + "\n    1. " + "//Cliquez sur la case de départ// de votre mot"
        + "\n    2. " + "Si vous //cliquez à nouveau dessus//, l'orientation (horizontal/vertical) change"
        + "\n    3. " + "//Tapez les lettres au clavier// pour insérer votre mot";

    public static InsertWordHelpDialog NewInstance() {
        InsertWordHelpDialog dialog = new InsertWordHelpDialog();

        // The step is validated before Dismiss, so the tutorial advances only once the user
        // acknowledges the help.
        dialog.SetOkRunnable(() => {
            BoardPage.BubbleHasBeenValidated(BubbleStep.INSERT_WORD);
            dialog.Dismiss();
        }, "OK");

        dialog.Init();
        dialog.AdjustSize();
        return dialog;
    }
}
