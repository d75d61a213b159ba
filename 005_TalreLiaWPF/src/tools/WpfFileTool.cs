/*
 * Supplies the Windows desktop versions of the file tool's lookups: the app-data folder, the
 * editable players file path, image pack URIs and values kept in the Windows registry. Each
 * registry read has the same shape. A private helper opens the per-user or machine hive in the
 * view matching the OS bitness and opens a subkey. The public method then reads one value,
 * returning null and logging when the key is missing or the read throws. Tokens live in the shared
 * OrganizationDefaults key, the install folder and base URL in a key named after the app, and the
 * machine GUID in the Cryptography key under HKEY_LOCAL_MACHINE.
 */
using System;
using System.IO;
using Microsoft.Win32;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.WPF.tools
{
    public abstract class WpfFileTool : FileTool
    {
        /// <summary>
        /// Registry value name under OrganizationDefaults for the main token, read by GetStoredJwt
        /// and written by UpdateJwt.
        /// </summary>
        private const String JWT_REGISTRY_KEY_NAME = "ixronix8.jwt";
        private const String JWT_REGISTRY_NOT_LICENCIE_KEY_NAME = "not_licencie.jwt";
        /// <summary>
        /// Value name read from the per-app key by GetStoredBaseUrl, and only when the base class
        /// has no URL.
        /// </summary>
        private const String BASE_URL_REGISTRY_KEY_NAME = "BaseUrl";

        public override String BaseAppDataSystemFolder
        {
            get
            {
                // Per-user local (non-roaming) app-data folder combined with the platform AppName,
                // so each app name gets its own folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), BasePage.PlatformDependant.AppName);
            }
        }

        public override String LicensedPlayersEditableFilePath
        {
            get
            {
                // Resolved through the platform path resolver under a files folder rather than
                // under the app-data folder.
                return BasePage.PlatformDependant.GetFileFullPath(Path.Combine("files", FileTool.LicensedPlayersFileName));
            }
        }

        public override String GetImagePathFromFilename(String imageName)
        {
            // Prefixes the bare file name with the application pack URI of the images resource
            // folder before the base logic handles it.
            return base.GetImagePathFromFilename("pack://application:,,,/images/" + imageName);
        }

        private static RegistryKey GetRenneToRegistry(bool writeAccess = false)
        {
            // The view is chosen from the OS bitness, so which hive view is read does not depend
            // on whether the process itself is 32-bit or 64-bit.
            RegistryKey currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey regKey = null;
            try
            {
                // Opens, or creates if absent, the shared OrganizationDefaults key; callers that
                // set values must pass writeAccess true. A failure is logged and yields null.
                regKey = OpenOrCreateSubKey(currentUserKey, "Software\\\\RENNETO\\\\OrganizationDefaults", writeAccess);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
            return regKey;
        }

        private static RegistryKey GetCryptographyRegistry()
        {
            // Machine-wide hive; only read access is requested below, since MachineGuid is only
            // read.
            RegistryKey localMachineKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryKey regKey = null;
            try
            {
                regKey = localMachineKey.OpenSubKey("SOFTWARE\\\\Microsoft\\\\Cryptography", false);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
            return regKey;
        }

        private static RegistryKey OpenOrCreateSubKey(RegistryKey currentUserKey, String regFolder, bool writeAccess)
        {
            // Tries to open first, and creates the subkey only when OpenSubKey returns null, so an
            // existing key is never recreated.
            return currentUserKey.OpenSubKey(regFolder, writeAccess) ?? currentUserKey.CreateSubKey(regFolder, writeAccess);
        }

        private static RegistryKey GetAppRegistry(bool writeAccess = false)
        {
            RegistryKey currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            try
            {
                // Per-app key named after the platform AppName, created on first access like the
                // shared key.
                return OpenOrCreateSubKey(currentUserKey, "Software\\\\RENNETO\\\\" + BasePage.PlatformDependant.AppName, writeAccess);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
            return null;
        }

        public override String GetAppRepInstall()
        {
            RegistryKey regKey = GetAppRegistry();

            if (regKey != null)
            {
                try
                {
                    // A missing value gives null through the ?. operator, so absence and failure
                    // both reach the caller as null.
                    return regKey.GetValue("RepInstall")?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }

        private static RegistryKey GetIxroNix8Registry()
        {
            RegistryKey currentUserKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            try
            {
                // Unlike the other helpers, this one only opens and never creates, with read-only
                // access, so a missing key returns null without writing to the registry.
                return currentUserKey.OpenSubKey("Software\\\\RENNETO\\\\IxroNix8");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
            return null;
        }

        public override String GetIxroNix8RepInstall()
        {
            RegistryKey regKey = GetIxroNix8Registry();

            if (regKey != null)
            {
                try
                {
                    return regKey.GetValue("RepInstall")?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }

        public override String GetStoredJwt()
        {
            // Read-only open of the shared key; null when it could not be opened or created.
            RegistryKey regKey = GetRenneToRegistry();

            if (regKey != null)
            {
                try
                {
                    return regKey.GetValue(JWT_REGISTRY_KEY_NAME)?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }

        public override void UpdateJwt(String jwt)
        {
            // Write access is needed for SetValue. If the key could not be opened, regKey is null,
            // and the resulting exception lands in the catch below and is only logged, like any
            // other write failure.
            RegistryKey regKey = GetRenneToRegistry(true);

            try
            {
                regKey.SetValue(JWT_REGISTRY_KEY_NAME, jwt);
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
        }

        public static String GetMachineGuidValue()
        {
            // Static so it can be called without an instance; returns the MachineGuid string, or
            // null when the key or value cannot be read.
            RegistryKey regKey = GetCryptographyRegistry();

            if (regKey != null)
            {
                try
                {
                    return regKey.GetValue("MachineGuid")?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }

        public override String GetNotLicencieStoredJwt(String identifier)
        {
            RegistryKey regKey = GetRenneToRegistry();

            if (regKey != null)
            {
                try
                {
                    // Each identifier gets its own value name, built by GetNotLicencieJwtKey.
                    return regKey.GetValue(GetNotLicencieJwtKey(identifier))?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }

        public override void UpdateNotLicencieJwt(String identifier, String jwt)
        {
            RegistryKey regKey = GetRenneToRegistry(true);

            try
            {
                // SetValue rejects a null value, so a null jwt is written as an empty string,
                // which overwrites any earlier token for that identifier.
                regKey.SetValue(GetNotLicencieJwtKey(identifier), jwt ?? "");
            }
            catch (Exception ex)
            {
                Logger.Log(ex.ToString());
            }
        }

        private static String GetNotLicencieJwtKey(String identifier)
        {
            // Example: identifier "42" yields the value name "42_not_licencie.jwt"; a null
            // identifier concatenates as empty and gives "_not_licencie.jwt".
            return identifier + "_not_licencie.jwt";
        }

        public override String GetStoredBaseUrl()
        {
            // A URL from the base class wins. The registry is consulted only when the base returns
            // null, and an empty string from the base is returned as is.
            String storedBaseUrl = base.GetStoredBaseUrl();

            if (storedBaseUrl != null)
            {
                return storedBaseUrl;
            }

            RegistryKey regKey = GetAppRegistry();

            if (regKey != null)
            {
                try
                {
                    // Read from the per-app key, which GetAppRegistry creates if missing, so on a
                    // first run this yields null rather than an error.
                    return regKey.GetValue(BASE_URL_REGISTRY_KEY_NAME)?.ToString();
                }
                catch (Exception ex)
                {
                    Logger.Log(ex.ToString());
                }
            }

            return null;
        }
    }
}
