/*
 * Any value outside the three named cases trips AssertTool.ShouldNotBeCalled and, if that returns,
 * falls back to TextAlignment.Start.
 */
using TalreLia.tools;

namespace TalreLia.utils
{
    /// <summary>
    /// Maps the shared Alignment enum onto MAUI text alignment.
    /// </summary>
    public static class AlignmentHelper
    {
        public static TextAlignment GetTextAlignment(Alignment alignment)
        {
            switch (alignment)
            {
                case Alignment.START:
                    return TextAlignment.Start;
                case Alignment.CENTER:
                    return TextAlignment.Center;
                case Alignment.END:
                    return TextAlignment.End;
                // Reached only by values outside the three cases, such as an out-of-range integer
                // cast to Alignment.
                default:
                    AssertTool.ShouldNotBeCalled();
                    return TextAlignment.Start;
            }
        }
    }
}
