/*
 * Variant of the image button renderer with a translucent white fill and a black outline.
 */
namespace TalreLia.WPF.uiutils {
    public class WhiteBackgroundImageButtonViewRenderer : ImageButtonViewRenderer {
        protected override bool HasWhiteBackground => true;
    }
}
