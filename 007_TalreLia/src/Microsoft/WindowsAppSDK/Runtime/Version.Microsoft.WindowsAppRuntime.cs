/*
 * Holds the Windows App Runtime version as four 16-bit parts, a 64-bit form and a dotted string.
 */
namespace Microsoft.WindowsAppSDK.Runtime 
{
    // Version (CsVersion)
    internal class Version
    {
        // The version
        internal const UInt16 Major = 7000;
        /// <summary>
        /// Major, Minor, Build and Revision appear in this order in DotQuadString, so changing one
        /// means changing both.
        /// </summary>
        internal const UInt16 Minor = 522;
        internal const UInt16 Build = 1444;
        internal const UInt16 Revision = 0;
        internal const UInt64 UInt64 = 1970327079042154496;

        // Additional forms
        internal const String DotQuadString = "7000.522.1444.0";
    }
}
