namespace Microsoft.WindowsAppSDK 
{
    // WindowsAppSDK release version
    internal class Release
    {
        // This is the "stable" or "preview" display release version, e.g. 2.0
        internal const UInt16 Major = 1;
        /// <summary>
        /// MajorMinor below must stay equal to 65536 * Major + Minor: 65536 * 1 + 7 = 65543. Change
        /// Major or Minor together with it, and keep them matching the "1.7" in the package family
        /// names.
        /// </summary>
        internal const UInt16 Minor = 7;

        // This is the minimal servicing version
        // NB: In GA releases this field is only bumped for servicing releases that we can ship with MinimalPatch upgrades
        internal const UInt16 Patch = 606;

        // Major and minor combined, 65536 * major + minor
        internal const UInt32 MajorMinor = 65543;

        // The release channel, e.g. "stable" or "preview" (or empty for 2.0-experimental0 builds)
        internal const String Channel = "stable";

        // The release channel version tag that is appended to release versioned nuget package versions
        internal const String VersionTag = "";

        // The release channel version shorttag that is appended to release versioned nuget package versions
        internal const String VersionShortTag = "";

        // The formatted release channel version tag that is appended to release versioned nuget package versions
        internal const String FormattedVersionTag = "";

        // The formatted release channel version shorttag that is appended to release versioned nuget package versions
        internal const String FormattedVersionShortTag = "";
    }
}
