/*
 * Adds the desktop-specific device checks and request URLs to the shared security tool. Token
 * validation accepts the device when the token's machine GUID matches. Otherwise it requires both
 * the CPU hash and the volume hash stored in the token to match this machine. The activation URL
 * builder first checks that the device identity could be read, then encodes the key, hashes, GUID,
 * host name and optional contact details as query parameters. The extension URL carries the
 * licence or club code, the token id and the GUID.
 */
using System;
using System.Net;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json.Linq;

namespace TalreLia.WPF.tools
{
    public class WpfSecurityTool : SecurityTool
    {
        private const String CPU_HASH_KEY = "cpu_hash";
        private const String VOLUME_HASH_KEY = "volume_hash";
        private const String MUID_KEY = "muid";

        protected override String CheckSystemValues(JObject data)
        {
            // A null result means the GUID matched, and the method returns success at once. Only
            // on a mismatch are the two hashes checked, CPU hash first, and both must match.
            String problem = SecurityTool.CheckStringDataValue(data, MUID_KEY, BasePage.PlatformDependant.MachineGuid);

            if (problem != null)
            {
                problem = CheckIntDataValue(data, CPU_HASH_KEY, BasePage.PlatformDependant.CpuHash);

                if (problem != null)
                {
                    return problem;
                }

                problem = CheckIntDataValue(data, VOLUME_HASH_KEY, BasePage.PlatformDependant.VolumeHash);
            }

            return problem;
        }

        private static String CheckIntDataValue(JObject data, String key, int expectedValue)
        {
            if (!data.ContainsKey(key))
            {
                // Each failure returns a French message naming the key in upper case; null means
                // the value matched.
                return "Le jeton ne contient pas les données attendues (donnée " + key.ToUpper() + " non trouvée).";
            }

            try
            {
                if (!int.TryParse(data[key].ToString(), out int storedValue))
                {
                    return "Le jeton ne contient pas les données attendues (donnée " + key.ToUpper() + " invalide).";
                }

                if (storedValue != expectedValue)
                {
                    bool quit = true;

                    // Volume hashes that differ by exactly 65536 (UInt16.MaxValue + 1) in either
                    // direction still count as a match, e.g. stored 10 against expected 65546.
                    if (key.Equals(VOLUME_HASH_KEY) && ((storedValue + 1 + UInt16.MaxValue) == expectedValue || (storedValue - 1 - UInt16.MaxValue) == expectedValue))
                    {
                        quit = false;
                    }

                    if (quit)
                    {
                        return "Le jeton ne contient pas les données attendues (donnée " + key.ToUpper() + " différente).";
                    }
                }
            }
            catch (InvalidCastException ex)
            {
                Logger.Log(ex.ToString());
                return "La donnée " + key.ToUpper() + " du jeton ne figure pas sous forme d'entier dans le jeton";
            }

            return null;
        }

        protected override String GetActivationKeyUrl(String activationKey, out String url, String lastName = null, String firstName = null, String email = null)
        {
            // On any failure url stays null and the returned message explains why; a null return
            // means url was built.
            url = null;

            String osType = BasePage.PlatformDependant.OsType;
            String deviceName = BasePage.PlatformDependant.DeviceName;
            String deviceModel = BasePage.PlatformDependant.DeviceModel;
            int cpuHash = BasePage.PlatformDependant.CpuHash;
            int volumeHash = BasePage.PlatformDependant.VolumeHash;
            String machineGuid = BasePage.PlatformDependant.MachineGuid;

            if (String.IsNullOrEmpty(osType))
            {
                return "Le type de système d'exploitation n'a pas pu être déterminé.";
            }

            if (String.IsNullOrEmpty(deviceName))
            {
                return "Le nom de l'appareil n'a pas pu être déterminé.";
            }

            if (String.IsNullOrEmpty(deviceModel))
            {
                return "Le modèle de l'appareil n'a pas pu être déterminé.";
            }

            // A blank machine GUID is accepted only when both hashes are non-zero.
            if (String.IsNullOrWhiteSpace(machineGuid))
            {
                if (cpuHash == 0 || volumeHash == 0)
                {
                    return "L'identifiant de l'appareil n'a pas pu être déterminé (" + machineGuid + "/" + cpuHash + "/" + volumeHash + ")";
                }
            }

            String headParams = "";

            // Contact details are sent only when all three are non-empty; otherwise none of them
            // are sent.
            if (!String.IsNullOrEmpty(lastName) && !String.IsNullOrEmpty(firstName) && !String.IsNullOrEmpty(email))
            {
                headParams = "&nom=" + WebUtility.UrlEncode(lastName) + "&prenom=" + WebUtility.UrlEncode(firstName) + "&email=" + WebUtility.UrlEncode(email);
            }

            // The key is upper-cased before encoding, the device type is always desktop, and the
            // shared API parameters from ConnectionTool come last.
            url = SecurityTool.UrlApiIxronixActivateKey + "?action=activer&cle=" + WebUtility.UrlEncode(activationKey.ToUpper()) +
                  "&cpu_hash=" + WebUtility.UrlEncode(cpuHash.ToString()) + "&volume_hash=" + WebUtility.UrlEncode(volumeHash.ToString()) +
                  "&muid=" + WebUtility.UrlEncode(machineGuid) + "&mhn=" + WebUtility.UrlEncode(deviceName) + "&device_type=" + WebUtility.UrlEncode("desktop") +
                  headParams + "&" + ConnectionTool.GetGlobalApiParams;

            return null;
        }

        protected override String GetExtensionKeyUrl(String licenseOrClubCode, String jti)
        {
            // Extension request: action prolonger, with the code, the token's jti and the current
            // machine GUID.
            return SecurityTool.UrlApiIxronixActivateKey + "?action=prolonger&code=" + WebUtility.UrlEncode(licenseOrClubCode) + "&jti=" + WebUtility.UrlEncode(jti) +
                   "&muid=" + WebUtility.UrlEncode(BasePage.PlatformDependant.MachineGuid) + "&" + ConnectionTool.GetGlobalApiParams;
        }
    }
}
