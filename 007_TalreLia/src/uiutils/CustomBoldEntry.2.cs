/*
 * Bold entry whose accepted characters can be narrowed to capitals.
 */
namespace TalreLia.uiutils;

public class CustomBoldEntry : CustomEntry {
    public CustomBoldEntry() {
        FontAttributes = FontAttributes.Bold;
        UpdateFontFamily(true, false);
    }
    
    /// <summary>
    /// True swaps the accepted set to possibleCapsChars and false to the wider Constants array.
    /// </summary>
    public bool AuthorizeOnlyCaps {
        set => possibleChars = value ? possibleCapsChars : Constants.PossibleMotCroiseCharsArray;
    }
}
