/*
 * Gives the height for each bubble size, rising by 25 from 50 for VERY_TINY to 125 for TALL. An
 * unexpected value calls AssertTool.ShouldNotBeCalled and then falls back to the NORMAL height of
 * 100.
 */
using TalreLia.tools;

namespace TalreLia.utils.bubble
{
    public class BubbleHeightTypeHelper
    {
        public static double GetHeight(BubbleHeightType bubbleHeightType)
        {
            switch (bubbleHeightType)
            {
                case BubbleHeightType.VERY_TINY:
                    return 50;
                case BubbleHeightType.TINY:
                    return 75;
                case BubbleHeightType.NORMAL:
                    return 100;
                case BubbleHeightType.TALL:
                    return 125;
                default:
                    AssertTool.ShouldNotBeCalled();
                    return 100;
            }
        }


    }
}
