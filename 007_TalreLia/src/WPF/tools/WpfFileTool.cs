/*
 * Stores and reads the app's settings in the Windows registry by running reg.exe: install folders,
 * a JWT and a base URL under the RENNETO key in HKCU, plus MachineGuid from HKLM. Reads parse the
 * query's printed output and return null on any failure.
 */
using System;
using System.IO;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.WPF.tools;

/// <summary>
/// Registry access here goes through reg.exe rather than Microsoft.Win32.Registry. Values are read
/// and written under HKCU\SOFTWARE\RENNETO\&lt;folder&gt;.
/// </summary>
public abstract class WpfFileTool : FileTool
{
    private const string JWT_REGISTRY_KEY_NAME = "ixronix8.jwt";
    private const string BASE_URL_REGISTRY_KEY_NAME = "BaseUrl";

    public override string LicensedPlayersEditableFilePath => 
        Path.Combine(BaseAppDataSystemFolder, FileTool.LicensedPlayersFileName);
    
    /// <summary>
    /// The current build keys its install folder under AppName followed by MAUI; with oldVersion
    /// the entry under AppName alone is read.
    /// </summary>
    public override string GetAppRepInstall(bool oldVersion = false)
    {
        return CmdGetRegistryValue("RepInstall", PlatformDependant.AppName + (oldVersion ? "" : "MAUI"));
    }

    public override void TryUpdateAppRepInstall()
    {
        string newInstallFolder = WpfDependant.GetInstallFolder();
        if (!string.IsNullOrWhiteSpace(newInstallFolder))
        {
            // Trailing backslashes are doubled before the path goes to reg.exe so they do not escape
            // the closing quote. The stored text keeps the path as it is.
            newInstallFolder += new string('\\', newInstallFolder.Length - newInstallFolder.TrimEnd('\\').Length);
            CmdUpdateRegistryValue("RepInstall", newInstallFolder, PlatformDependant.AppName + "MAUI");
        }
        else
        {
            Logger.Log("TryUpdateAppRepInstall error: newInstallFolder is invalid");
        }
    }

    public override string GetIxroNix8RepInstall()
    {
        return CmdGetRegistryValue("RepInstall", "IxroNix8");
    }
    
    public override string GetStoredJwt()
    {
        return CmdGetRegistryValue(JWT_REGISTRY_KEY_NAME, "OrganizationDefaults");
    }

    public static string GetMachineGuidValue()
    {
        return CmdGetRegistryValue("MachineGuid", "HKLM\\SOFTWARE\\Microsoft\\Cryptography", false);
    }
    
    public override void UpdateJwt(string jwt)
    {
        CmdUpdateRegistryValue(JWT_REGISTRY_KEY_NAME, jwt, "OrganizationDefaults");
    }
    
    private static void CmdUpdateRegistryValue(string key, string value, string folder)
    {
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.FileName = "reg.exe";
        // /f overwrites without prompting, and double quotes are stripped from the value so it
        // stays inside the quoted argument. A null value is written as empty text, and the exit
        // code is not checked.
        process.StartInfo.Arguments = $"add HKCU\\SOFTWARE\\RENNETO\\{folder} /f " +
                                      $"/v {key} /t REG_SZ /d \"{value?.Replace("\"", "")}\"";
        process.Start();
        process.WaitForExit();
    }
    
    private static string CmdGetRegistryValue(string key, string folder, bool rennetoData = true)
    {
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo.CreateNoWindow = true;
        process.StartInfo.FileName = "cmd.exe";
        process.StartInfo.Arguments = $"/c reg query " +
                                      $"{(rennetoData ? "HKCU\\SOFTWARE\\RENNETO\\" : "")}{folder} /v {key}";
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.Start();
        process.WaitForExit();
        
        string output2 = process.StandardOutput.ReadToEnd();
        if (!string.IsNullOrWhiteSpace(output2))
        {
            // A successful reg query prints the key path, then a line with the value name, type
            // and data separated by runs of spaces. Splitting on double spaces and dropping empty
            // entries gives four pieces, the last being the data. A missing key gives no standard
            // output, and data containing two adjacent spaces gives more pieces; both yield null.
            string[] firstOutputSplit = output2.Split("  ", StringSplitOptions.RemoveEmptyEntries);
            if (firstOutputSplit.Length == 4)
            {
                return firstOutputSplit[3].Trim();
            }
        }

        return null;
    }
    
    public override string GetStoredBaseUrl()
    {
        // The registry is consulted only when the base lookup returns null. A null folder makes
        // the query target HKCU\SOFTWARE\RENNETO\ itself.
        return base.GetStoredBaseUrl() ?? CmdGetRegistryValue(BASE_URL_REGISTRY_KEY_NAME, null);
    }
}
