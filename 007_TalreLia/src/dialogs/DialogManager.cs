using TalreLia.tools;
using TalreLia.pages;

namespace TalreLia.dialogs;

/// Permet de gérer les dimensions des dialogues de l'application.
public static class DialogManager
{
    /// Types de taille des dialogues.
    public enum DialogWidth
    {
        /// <summary>
        /// Each value picks a minimum, a maximum and a screen-width factor below; a value not
        /// handled in the switches throws ArgumentOutOfRangeException.
        /// </summary>
        NORMAL, // Largeur normale.
        MID_WIDE, // Plus large en intermédiaire.
        WIDE, // Plus large.
        VERY_WIDE, // Très large.
        FULL_SCREEN, // Tout l'écran.
        SMALL // Plus étroit (courtes listes de Classic).
    }

    /// Dimensions par défaut d'un dialogue (en dp).
    private static int DefaultDialogMaxWidthDp => 500;
    /// <summary>
    /// MID_WIDE has a higher floor and ceiling than NORMAL: between 600 and 700 dp.
    /// </summary>
    private static int DefaultMidWideDialogMaxWidthDp => 700;
    /// <summary>
    /// With int.MaxValue the only upper limit left for WIDE and VERY_WIDE is 95% of the screen
    /// width applied in GetDialogWidth.
    /// </summary>
    private static int DefaultWideDialogMaxWidthDp => int.MaxValue;
    private static int DefaultVeryWideDialogMaxWidthDp => int.MaxValue;
    private static int DefaultDialogMinWidthDp => 400;
    /// <summary>
    /// SMALL stays below NORMAL: between 300 and 400 dp.
    /// </summary>
    private static int DefaultSmallDialogMinWidthDp => 300;
    private static float DefaultSmallDialogWidthFactor => 0.3f;
    private static int DefaultMidWideDialogMinWidthDp => 600;
    private static float DefaultDialogWidthFactor => 0.4f;
    private static float DefaultMidWideDialogWidthFactor => 0.6f;
    private static float DefaultWideDialogWidthFactor => 0.7f;
    private static float DefaultVeryWideDialogWidthFactor => 0.9f;

    /// <summary>
    /// Ajuste la taille du dialogue passé en paramètre.
    /// La largeur du dialogue est ajustée en l'espace de DefaultDialogMinWidthDp et DefaultDialogMaxWidthDp à partir de la
    /// largeur de l'écran * DefaultDialogWidthFactor.
    /// Ex : Smartphone avec un écran de (horizontal) => 360dp
    /// * 0.4 = 144 => 400 < 144 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 540dp
    /// * 0.4 = 216 => 400 < 216 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 720dp
    /// * 0.4 = 288 => 400 < 288 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 1080dp
    /// * 0.4 = 432 => 400 < 432 < 500 => 432dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1200dp
    /// * 0.4 = 480 => 500 > 480 => 480dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1920dp
    /// * 0.4 = 768 => 768 > 500 => 500dp (court maximum).
    /// </summary>
    public static void AdjustSizeByWidth(IResizableModal dialog, DialogWidth dialogWidth = DialogWidth.NORMAL)
    {
        switch(dialogWidth)
        {
            case DialogWidth.NORMAL:
                AdjustSizeByWidth(dialog, DefaultDialogMinWidthDp, DefaultDialogMaxWidthDp, DefaultDialogWidthFactor);
                break;
            
            case DialogWidth.MID_WIDE:
                AdjustSizeByWidth(dialog, DefaultMidWideDialogMinWidthDp, DefaultMidWideDialogMaxWidthDp, DefaultMidWideDialogWidthFactor);
                break;
            
            case DialogWidth.WIDE:
                // WIDE and VERY_WIDE keep the NORMAL minimum of 400 dp and differ only by factor.
                AdjustSizeByWidth(dialog, DefaultDialogMinWidthDp, DefaultWideDialogMaxWidthDp, DefaultWideDialogWidthFactor);
                break;
            
            case DialogWidth.VERY_WIDE:
                AdjustSizeByWidth(dialog, DefaultDialogMinWidthDp, DefaultVeryWideDialogMaxWidthDp, DefaultVeryWideDialogWidthFactor);
                break;
            
            case DialogWidth.FULL_SCREEN:
                AdjustSizeByWidth(dialog, int.MaxValue, int.MaxValue, 1f);
                break;
            
            case DialogWidth.SMALL:
                AdjustSizeByWidth(dialog, DefaultSmallDialogMinWidthDp, DefaultDialogMinWidthDp, DefaultSmallDialogWidthFactor);
                break;
            
            default:
                throw new ArgumentOutOfRangeException(nameof(dialogWidth), dialogWidth, null);
        }
    }

    /// Renvoie la largeur du dialogue passé en paramètre.
    /// Ex : Smartphone avec un écran de (horizontal) => 720dp
    /// * 0.4 = 288 => 400 < 288 => 400dp.
    public static int GetDialogWidth(DialogWidth dialogWidth)
    {
        return dialogWidth switch
        {
            DialogWidth.NORMAL => GetDialogWidth(DefaultDialogMinWidthDp, DefaultDialogMaxWidthDp, DefaultDialogWidthFactor),
            DialogWidth.MID_WIDE => GetDialogWidth(DefaultMidWideDialogMinWidthDp,
                DefaultMidWideDialogMaxWidthDp, DefaultMidWideDialogWidthFactor),
            DialogWidth.WIDE => GetDialogWidth(DefaultDialogMinWidthDp,
                DefaultWideDialogMaxWidthDp, DefaultWideDialogWidthFactor),
            DialogWidth.VERY_WIDE => GetDialogWidth(DefaultDialogMinWidthDp,
                DefaultVeryWideDialogMaxWidthDp, DefaultVeryWideDialogWidthFactor),
            DialogWidth.FULL_SCREEN => GetDialogWidth(int.MaxValue, int.MaxValue, 1f),
            DialogWidth.SMALL => GetDialogWidth(DefaultSmallDialogMinWidthDp, DefaultDialogMinWidthDp, DefaultSmallDialogWidthFactor),
            _ => throw new ArgumentOutOfRangeException(nameof(dialogWidth), dialogWidth, null)
        };
    }


    /// <summary>
    /// Ajuste la taille du dialogue passé en paramètre.
    /// La largeur du dialogue est ajustée en l'espace de DefaultDialogMinWidthDp et DefaultDialogMaxWidthDp à partir de la
    /// largeur de l'écran * DefaultDialogWidthFactor.
    /// Ex : Smartphone avec un écran de (horizontal) => 360dp
    /// * 0.4 = 144 => 400 < 144 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 540dp
    /// * 0.4 = 216 => 400 < 216 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 720dp
    /// * 0.4 = 288 => 400 < 288 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 1080dp
    /// * 0.4 = 432 => 400 < 432 < 500 => 432dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1200dp
    /// * 0.4 = 480 => 500 > 480 => 480dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1920dp
    /// * 0.4 = 768 => 768 > 500 => 500dp (court maximum).
    /// </summary>
    private static void AdjustSizeByWidth(IResizableModal dialog, int dialogMinWidthDp, int dialogMaxWidthDp, float dialogWidthFactor)
    {
        double newDialogWidthDp = GetDialogWidth(dialogMinWidthDp, dialogMaxWidthDp, dialogWidthFactor);
        double screenHeightDp = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Height);
        // The height is the full screen height only when the minimum is int.MaxValue (FULL_SCREEN);
        // the other sizes send -1 for the height.
        UpdateDialogSize(dialog, newDialogWidthDp, dialogMinWidthDp == int.MaxValue ? screenHeightDp : -1);
    }

    /// <summary>
    /// Renvoie la largeur du dialogue passé en paramètre.
    /// La largeur du dialogue est ajustée en l'espace de DefaultDialogMinWidthDp et DefaultDialogMaxWidthDp à partir de la
    /// largeur de l'écran * DefaultDialogWidthFactor.
    /// Ex : Smartphone avec un écran de (horizontal) => 360dp
    /// * 0.4 = 144 => 400 < 144 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 540dp
    /// * 0.4 = 216 => 400 < 216 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 720dp
    /// * 0.4 = 288 => 400 < 288 < 500 => 400dp (court minimum).
    /// Ex : Smartphone avec un écran de (horizontal) => 1080dp
    /// * 0.4 = 432 => 400 < 432 < 500 => 432dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1200dp
    /// * 0.4 = 480 => 500 > 480 => 480dp.
    /// Ex : Smartphone avec un écran de (horizontal) => 1920dp
    /// * 0.4 = 768 => 768 > 500 => 500dp (court maximum).
    /// </summary>
    public static int GetDialogWidth(int dialogMinWidthDp, int dialogMaxWidthDp, float dialogWidthFactor)
    {
        double screenWidthDp = ScreenTool.PxToDp(BasePage.ScreenTool.GetDefaultResolutionPx().Width);

        double minWidthDp = dialogMinWidthDp;
        // The maximum is never wider than 95% of the screen, which leaves a margin; with a screen
        // width of 1920 dp and VERY_WIDE, the limit is 1824 dp and 1920 * 0.9 = 1728 dp is kept.
        double maxWidthDp = Math.Min(screenWidthDp * (dialogMinWidthDp == int.MaxValue ? 1 : .95), dialogMaxWidthDp);

        // Clamps the scaled screen width between the minimum and maximum, then rounds to whole dp;
        // for NORMAL, 1080 * 0.4 = 432 is kept, while 720 * 0.4 = 288 rises to 400.
        return (int) Math.Round(MathTool.MinMax(minWidthDp, screenWidthDp * dialogWidthFactor, maxWidthDp));
    }

    private static void UpdateDialogSize(IResizableModal dialog, double width, double height)
    {
        dialog.OnSizeUpdated(width, height);
    }
}
