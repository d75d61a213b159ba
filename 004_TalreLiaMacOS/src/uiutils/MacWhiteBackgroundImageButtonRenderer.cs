/*
 * Image button renderer variant that turns on the base class's white background and thin black
 * border.
 */
using AppKit;
using TalreLia.MacOS.uiutils;
using TalreLia.uiutils;
using Xamarin.Forms.Platform.MacOS;

namespace TalreLia.MacOS.uiutils
{
    public class MacWhiteBackgroundImageButtonRenderer : MacImageButtonRenderer
    {
        protected override bool HasWhiteBackground => true;
    }
}
