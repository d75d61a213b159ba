/*
 * Maps each AppType to its package name and back; the reverse lookup tests every enum value in
 * turn.
 */
using System;

namespace TalreLia.tools;

public static class AppTypeHelper
{
    public static AppType GetAppFromPackageName(string packageName)
    {
        foreach (AppType appType in Enum.GetValues(typeof(AppType)))
        {
            if (GetPackageNameFromApp(appType).Equals(packageName))
            {
                return appType;
            }
        }

        // Reached when no value matches. An AppType with no switch arm makes the scan throw
        // ArgumentOutOfRangeException before this point.
        throw new Exception();
    }

    public static string GetPackageNameFromApp(AppType appType)
    {
        return appType switch
        {
            AppType.CLASSIJEU => "fr.renneto.classijeu",
            AppType.TALRELIA => "fr.renneto.talrelia",
            _ => throw new ArgumentOutOfRangeException(nameof(appType), appType, null)
        };
    }
}
