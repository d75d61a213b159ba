/*
 * Measures text and maps the shared font descriptors to WPF fonts for the desktop build.
 * GetTextExtent turns the font type, weight and italic flag into a font path through the base
 * GetFont. It then splits that path into a family name, weight and style, and measures an
 * unconstrained TextBlock to get its width. The family lookup searches the fonts bundled in the
 * application's fonts resource folder.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TalreLia.tools;
using TalreLia.utils;
using SkiaSharp;

namespace TalreLia.WPF.tools
{
    public class WpfTextTool : TextTool
    {
        public override double GetTextExtent(FontType fontType, string text, double fontSize, CustomFontWeight fontWeight, bool isItalic)
        {
            Triplet<string, FontWeight, FontStyle> fontInfos = GetWpfFontStyle(GetFont(fontType, fontWeight, isItalic));
            FontFamily fontFamily = GetFontFamilyFromName(fontInfos.first);

            TextBlock textBlock = new TextBlock
            {
                Text = text,
                FontSize = fontSize,
                FontFamily = fontFamily,
                FontWeight = fontInfos.second,
                FontStyle = fontInfos.third,
                MaxHeight = Double.PositiveInfinity,
                MaxWidth = Double.PositiveInfinity,
            };

            Border border = new Border { Child = textBlock };
            // Measuring with infinite space gives the text's natural width; DesiredSize stays on
            // the border after the child is detached.
            border.Measure(new System.Windows.Size(textBlock.MaxWidth, textBlock.MaxHeight));
            border.Child = null;

            return border.DesiredSize.Width;
        }

        protected override SKTypeface CreateSkTypefaceFromAssetFont(string fontFilename)
        {
            return null;
        }

        public override SKTypeface GetSkTypefaceFromAssetFont(FontType fontType, CustomFontWeight fontWeight, bool italic)
        {
            AssertTool.NotImplemented();
            return null;
        }

        public static Triplet<String, FontWeight, FontStyle> GetWpfFontStyle(String fontPath)
        {
            String fontName = GetFontNameFromFontPath(fontPath);
            // Weight and style come only from whether the path contains "bold" or "italic",
            // case-insensitively; any other weight maps to Normal.
            bool isBold = fontPath.ToLower(CultureInfo.InvariantCulture).Contains("bold");
            bool isItalic = fontPath.ToLower(CultureInfo.InvariantCulture).Contains("italic");

            FontWeight fontWeight = isBold ? FontWeights.Bold : FontWeights.Normal;
            FontStyle fontStyle = isItalic ? FontStyles.Italic : FontStyles.Normal;

            return new Triplet<String, FontWeight, FontStyle>(fontName, fontWeight, fontStyle);
        }

        private static String GetFontNameFromFontPath(String fontPath)
        {
            // Everything after the first '#', e.g. "fonts/#MyFace Bold" gives "MyFace Bold"; with
            // no '#', IndexOf returns -1 and the whole path is returned.
            return fontPath.Substring(fontPath.IndexOf("#", StringComparison.InvariantCulture) + 1);
        }

        public static FontFamily GetFontFamilyFromName(String fontName)
        {
            // Returns the first bundled family whose Source contains the name, or null when none
            // does.
            return Fonts.GetFontFamilies(new Uri("pack://application:,,,/fonts/#")).FirstOrDefault(family => family.Source.Contains(fontName));
        }
    }
}
