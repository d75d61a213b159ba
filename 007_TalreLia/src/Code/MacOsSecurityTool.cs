/*
 * Mac request building for SecurityTool: checks the device id that comes back from the server, and
 * builds the activation and extension URLs. The device is identified by
 * PlatformDependant.UniqueId, the hardware serial, which is sent as id_appareil and compared on
 * return.
 */
using System.Net;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Newtonsoft.Json.Linq;

namespace TalreLia.Code;

public class MacOsSecurityTool : SecurityTool
{
    protected override string CheckSystemValues(JObject data)
    {
        // The id_appareil value from the server is checked against this machine's serial-based
        // UniqueId.
        return CheckStringDataValue(data, "id_appareil", BasePage.PlatformDependant.UniqueId);
    }

    protected override string GetActivationKeyUrl(string activationKey, out string url, string lastName = null, string firstName = null, string email = null)
    {
        url = null;
        var osType = BasePage.PlatformDependant.OsType;
        var deviceName = BasePage.PlatformDependant.DeviceName;
        var deviceModel = BasePage.PlatformDependant.DeviceModel;
        var uniqueId = BasePage.PlatformDependant.UniqueId;

        // Checked in this order; the first missing value returns its French message, and url stays
        // null.
        if (string.IsNullOrEmpty(osType))
            return "Le type de système d'exploitation n'a pas pu être déterminé.";
        if (string.IsNullOrEmpty(deviceName))
            return "Le nom de l'appareil n'a pas pu être déterminé.";
        if (string.IsNullOrEmpty(deviceModel))
            return "Le modèle de l'appareil n'a pas pu être déterminé.";
        if (string.IsNullOrEmpty(uniqueId))
            return "L'ID unique de l'appareil n'a pas pu être déterminé.";

        // Player details are appended only when last name, first name and email are all non-empty;
        // otherwise none of them is sent.
        var playerFormated = "";
        if (!string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(email))
            playerFormated = "&nom=" + WebUtility.UrlEncode(lastName) + "&prenom=" + WebUtility.UrlEncode(firstName) + "&email=" + WebUtility.UrlEncode(email);

        // The key is upper-cased before encoding, so "ab-12" is sent as "AB-12". device_type is
        // always "desktop", and the shared API parameters come last.
        url = UrlApiIxronixActivateKey
            + "?action=activer"
            + "&cle=" + WebUtility.UrlEncode(activationKey.ToUpper())
            + "&mhn=" + WebUtility.UrlEncode(deviceName)
            + "&device_type=" + WebUtility.UrlEncode("desktop")
            + "&id_appareil=" + WebUtility.UrlEncode(uniqueId)
            + playerFormated + "&" + ConnectionTool.GetGlobalApiParams;

        return null;
    }

    protected override string GetExtensionKeyUrl(string license, string jti)
    {
        // Despite the variable name, the OS version is what gets sent as the pv parameter.
        var deviceModel = PlatformDependant.OsVersion;

        return UrlApiIxronixActivateKey
            + "?action=prolonger"
            + "&code=" + WebUtility.UrlEncode(license)
            + "&jti=" + WebUtility.UrlEncode(jti)
            + "&pv=" + WebUtility.UrlEncode(deviceModel)
            + "&" + ConnectionTool.GetGlobalApiParams;
    }
}
