/*
 * Mac file locations and JWT storage for FileTool. Install folders are fixed paths under
 * /Applications, and temporary files go to a per-app folder in the cache directory. GetStoredJwt
 * and UpdateJwt share one plist in the user's Library Preferences folder and the same key, so a
 * value written by one is read back by the other.
 */
using TalreLia.tools;
using TalreLia.utils;
using Foundation;

namespace TalreLia.Code;

public class MacOsFileTool : FileTool
{
    private const string JWT_PLIST_KEY_NAME = "IxroNix8JWT";

    protected override AppEnum App => AppEnum.TALRELIA;

    public override string LicensedPlayersEditableFilePath => Path.Combine(BaseAppDataSystemFolder, LicensedPlayersFileName);

    /// <summary>
    /// oldVersion is ignored; the result is always /Applications followed by the app name.
    /// </summary>
    public override string GetAppRepInstall(bool oldVersion = false)
    {
        return Path.Combine("/Applications", PlatformDependant.AppName);
    }

    public override string BaseTmpFileStorageFolder => Path.Combine(FileSystem.CacheDirectory, PlatformDependant.AppName);

    public override string GetIxroNix8RepInstall()
    {
        return Path.Combine("/Applications", "IxroNix8");
    }

    private static string PlistD8File => Path.Combine(MacOsLibraryFolder, "Preferences", "com.renneto.plist");

    public override string GetStoredJwt()
    {
        var plistFilePath = PlistD8File;
        // Returns null when the plist is missing, and also when the file has no JWT key.
        if (!DoesFileExist(plistFilePath))
            return null;

        var nsDictionary = NSDictionary.FromFile(plistFilePath);
        return nsDictionary[JWT_PLIST_KEY_NAME]?.ToString();
    }

    public override void UpdateJwt(string jwt)
    {
        var plistFilePath = PlistD8File;

        // Get the existing dictionary
        var dictionary = NSMutableDictionary.FromDictionary(DoesFileExist(plistFilePath)
            ? NSMutableDictionary.FromFile(plistFilePath)
            : new NSDictionary(JWT_PLIST_KEY_NAME, jwt));

        // Update the JWT
        dictionary.SetValueForKey(new NSString(jwt), new NSString(JWT_PLIST_KEY_NAME));

        // Write back to the file
        var plistData = NSPropertyListSerialization.DataWithPropertyList(
            dictionary,
            NSPropertyListFormat.BinaryFormat_v1_0,
            NSPropertyListWriteOptions.Immutable,
            out var error);

        if (error == null)
        {
            File.WriteAllBytes(plistFilePath, plistData.ToArray());
        }
        else
        {
            Logger.Log("JWT has not been updated: " + error.LocalizedDescription);
        }
    }

    /// <summary>
    /// No other place than the base one (base_url.txt in the data folder) on Mac.
    /// </summary>
    public override string GetStoredBaseUrl()
    {
        return base.GetStoredBaseUrl();
    }
}
