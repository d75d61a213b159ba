namespace TalreLia.uiutils
{
    /// <summary>
    /// Has no members of its own, so it behaves exactly like CustomRegularLabel.
    /// </summary>
    public class CustomSpannableLabel : CustomRegularLabel
    {
        public CustomSpannableLabel() : base()
        {
        }
    }
}
