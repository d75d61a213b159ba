/*
 * Entry using the bold font, which also carries an AuthorizeOnlyCaps flag.
 */
using TalreLia.tools;

namespace TalreLia.uiutils;

public class CustomBoldEntry : CustomEntry
{
    public CustomBoldEntry()
    {
        FontFamily = TextTool.GetFont(true);
    }

    public bool AuthorizeOnlyCaps { get; set; }
}
