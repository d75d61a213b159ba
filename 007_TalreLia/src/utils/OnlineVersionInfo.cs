/*
 * Holds one downloadable release's version, optional date, URL and size, and compares dotted
 * version strings. The constructor parses the date string into Date and DayVersion. Comparisons
 * drop any text after the first dash and compare the dot-separated parts as integers, left to
 * right. GetOutputFileName builds the local file name for a download and picks the installer
 * extension by platform.
 */
using System;
using System.Linq;
using TalreLia.tools;
using TalreLia.utils.download;

namespace TalreLia.utils
{
    public class OnlineVersionInfo
    {
        public OnlineVersionInfo(string version, string dateStr, string downloadUrl, long fileSize)
        {
            Version = version;
            DownloadUrl = downloadUrl;
            FileSize = fileSize;

            // A null date leaves Date and DayVersion null.
            if (dateStr != null)
            {
                ParseDateAndDayVersion(dateStr);
            }
        }

        public string Version { get; }

        public string DayVersion { get; set; }

        public DateTime? Date { get; set; }

        public string DownloadUrl { get; }

        public long FileSize { get; }

        private void ParseDateAndDayVersion(string dateStr)
        {
            // the following date format is expected (yyyy-MM-dd-V1)
            var splitDateStr = dateStr.Split('-');
            // With fewer than three dash parts nothing is set. With four, the last part becomes
            // DayVersion; with five or more, DayVersion stays unset but the first three parts are
            // still parsed. E.g. a-b-c-V2 sets DayVersion V2 and parses a-b-c.
            if (splitDateStr.Length >= 3)
            {
                if (splitDateStr.Length == 4)
                {
                    DayVersion = splitDateStr[3];
                }

                var dateOnlyString = splitDateStr[0] + '-' + splitDateStr[1] + '-' + splitDateStr[2];
                Date = DateTools.ConvertToDateTime(dateOnlyString, "yyyy-MM-dd");
            }
        }

        public bool IsNewVersion(string localVersion)
        {
            return IsNewVersion(localVersion, Version);
        }

        public static bool IsNewVersion(string localVersion, string onlineVersion)
        {
            // A missing local version always counts as new.
            if (localVersion == null)
                return true;

            return IsMoreRecent(localVersion, onlineVersion);
        }

        private static bool IsMoreRecent(string version1, string version2)
        {
            // We enter the version with 2 numbers
            var v1 = version1.Split('-')[0];
            var v2 = version2.Split('-')[0];

            var splitv1 = v1.Split('.');
            var splitv2 = v2.Split('.');
            // Different part counts return false, so 1.2 against 1.2.0 is never newer. The first
            // differing part decides, numerically, so local 1.9 against online 1.10 is newer. A
            // non-numeric part makes int.Parse throw FormatException to the caller.
            if (splitv1.Length == splitv2.Length)
            {
                for (int k = 0; k < splitv2.Length; ++k)
                {
                    if (int.Parse(splitv2[k]) > int.Parse(splitv1[k]))
                        return true;

                    if (int.Parse(splitv2[k]) < int.Parse(splitv1[k]))
                        return false;
                }
            }

            return false;
        }

        public static bool IsOlder(string version1, string version2)
        {
            // We enter the version with 2 numbers
            var v1 = version1.Split('-')[0];
            var v2 = version2.Split('-')[0];

            var splitv1 = v1.Split('.');
            var splitv2 = v2.Split('.');

            // Mirror of IsMoreRecent: true only when version2 is lower at the first differing
            // part, e.g. IsOlder("2.1", "2.0") is true. Equal or different-length versions give
            // false.
            if (splitv1.Length == splitv2.Length)
            {
                for (int k = 0; k < splitv2.Length; ++k)
                {
                    if (int.Parse(splitv2[k]) < int.Parse(splitv1[k]))
                        return true;

                    if (int.Parse(splitv2[k]) > int.Parse(splitv1[k]))
                        return false;
                }
            }

            return false;
        }

        public string GetOutputFileName(DownloadFileWithProgressTask.DownloadFileType fileType)
        {
            switch (fileType)
            {
                case DownloadFileWithProgressTask.DownloadFileType.TALRELIA:
                    // E.g. Version "1.2.3" gives "Installeur TalreLia v1_2_3" plus the extension.
                    return "Installeur TalreLia v" + Version.Replace(".", "_") + GetExeFileExtension(DownloadUrl);
                case DownloadFileWithProgressTask.DownloadFileType.LICENCIES_FILE:
                    return FileTool.LicensedPlayersFileName;
            }

            return FileTool.LicensedPlayersFileName;
        }

        private static string GetExeFileExtension(string url)
        {
            if (PlatformTool.IsWindows)
            {
                // Slashes are removed and the text after the last dot becomes the extension, so a
                // URL ending in setup.msi gives .msi; with no dot, .exe is used. Any non-Windows
                // platform gets .pkg whatever the URL.
                var split = url.Replace("/", "").Split('.');
                if (split.Length > 1)
                {
                    return "." + split.Last();
                }

                return ".exe";
            }

            return ".pkg";
        }
    }
}
