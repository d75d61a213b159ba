/*
 * Label exposing a bindable SecureFormattedString whose changes are copied into the inherited
 * FormattedText.
 */
namespace TalreLia.uiutils
{
    /// <summary>
    /// Regular label whose formatted text can also be set or bound through SecureFormattedString.
    /// </summary>
    public class CustomSpannableLabel : CustomRegularLabel
    {
        /// <summary>
        /// The change callback writes each new value into FormattedText, null included; setting
        /// FormattedText directly does not update this property.
        /// </summary>
        public static readonly BindableProperty SecureFormattedStringProperty = BindableProperty.Create(nameof(SecureFormattedString), typeof(FormattedString), typeof(CustomSpannableLabel), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomSpannableLabel)bindable).FormattedText = (FormattedString)newValue);

        public CustomSpannableLabel() : base()
        {
        }

        public FormattedString SecureFormattedString
        {
            get => (FormattedString)GetValue(SecureFormattedStringProperty);
            set => SetValue(SecureFormattedStringProperty, value);
        }
    }
}
