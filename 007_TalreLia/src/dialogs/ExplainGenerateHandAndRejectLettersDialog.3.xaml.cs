/*
 * Adjusts the explanation dialog's appearance once the base initialisation has run. It makes the
 * background transparent and the message fully opaque. Fonts depend on orientation, and in
 * landscape the layout is shifted right by a third of the dialog width. Finally it caps the scroll
 * view and buttons at the page's maximum height.
 */
using Microsoft.Maui.Controls;
using static TalreLia.Code.Constants;

namespace TalreLia.dialogs;

/// <summary>
/// Boîte de dialogue modale, qui affiche contextuellement les explications de l'action "Génération de la main et du rejet".
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ExplainGenerateHandAndRejectLettersDialog : BaseAskDialog
{
    protected override void Init(pages.BasePage basePage)
    {
        base.Init(basePage);

        ExplainGenerateHandAndRejectLettersDialogMainLayoutVar.BackgroundColor = Transparent;

        ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.Opacity = OPACITY_MAX;

        if (IS_PORTRAIT)
        {
            ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.FontSize = FONT_SIZE_SMALLEST;
            ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.FontFamily = FONT_FAMILY_MONTSERRAT_LIGHT;
        }
        else
        {
            ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.FontSize = ExplainGenerateHandAndRejectLettersDialogTitleLabelVar.FontSize = FONT_SIZE_SMALLEST;
            ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.Padding = new Thickness(10);

            // For example, a width of 600 gives a left margin of 200 and a minimum message width
            // of 400.
            double thickness = WIDTH_GRID_DIALOGS_ADJUST / 3;
            ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.MinimumWidthRequest = WIDTH_GRID_DIALOGS_ADJUST - thickness;

            ExplainGenerateHandAndRejectLettersDialogMainLayoutVar.Margin = new Thickness(thickness, 0, 0, 0);
        }

        // This runs after both orientation branches, so the message's final font size is always
        // 55% of the spin icon size. For example, 40 gives 22.
        ExplainGenerateHandAndRejectLettersDialogMessageLabelVar.FontSize = SPIN_ICON_VIEW_SIZE * 0.55;

        RejectHandLabelVar.FontFamily = FONT_FAMILY_MONTSERRAT_SEMIBOLD;

        ExplainGenerateHandAndRejectLettersDialogButtonsGridVar.Margin = 5;
        // The scroll view and the buttons grid both get the calling page's maximum height as their
        // own limit.
        ExplainGenerateHandAndRejectLettersDialogMainScrollViewVar.MaximumHeightRequest = ExplainGenerateHandAndRejectLettersDialogButtonsGridVar.MaximumHeightRequest = basePage.MaximumHeightRequest;
    }
}
