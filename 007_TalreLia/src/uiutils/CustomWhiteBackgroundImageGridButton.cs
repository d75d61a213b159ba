namespace TalreLia.uiutils
{
    /// <summary>
    /// This button only shows white background
    /// It can be used with images that do not have white background
    /// </summary>
    public class CustomWhiteBackgroundImageGridButton : CustomImageGridButton
    {
        /// <summary>
        /// Passes true for a white background, true for white only, and 0 for the third argument of
        /// the base constructor.
        /// </summary>
        public CustomWhiteBackgroundImageGridButton() : base(true, true, 0)
        {
        }
    }
}
