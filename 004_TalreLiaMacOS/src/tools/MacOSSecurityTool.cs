/*
 * Builds the license API request URLs for macOS. Activation first checks that the OS type, device
 * name, model and unique ID are known. It then reports a French error message or sets the URL and
 * returns null. Extension needs only the license code and JTI.
 */
using TalreLia.pages;
using TalreLia.tools;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace TalreLia.MacOS.tools
{
    public class MacOSSecurityTool : SecurityTool
    {
		protected override string CheckSystemValues(JObject data)
		{
			// The returned string comes from CheckStringDataValue, comparing the data's
			// "id_appareil" with this device's unique ID.
			return CheckStringDataValue(data, "id_appareil", BasePage.PlatformDependant.UniqueId);
		}

		protected override String GetActivationKeyUrl(String activationKey, out String url, String lastName = null, String firstName = null, String email = null)
		{
			url = null;
			String os = BasePage.PlatformDependant.OsType;
			String dn = BasePage.PlatformDependant.DeviceName;
			String dm = BasePage.PlatformDependant.DeviceModel;
			String id = BasePage.PlatformDependant.UniqueId;

			// The checks stop at the first missing value, so only one error message is reported.
			if (String.IsNullOrEmpty(os))
				return "Le type de système d'exploitation n'a pas pu être déterminé.";
			else if (String.IsNullOrEmpty(dn))
				return "Le nom de l'appareil n'a pas pu être déterminé.";
			else if (String.IsNullOrEmpty(dm))
				return "Le modèle de l'appareil n'a pas pu être déterminé.";
			else if (String.IsNullOrEmpty(id))
				return "L'ID unique de l'appareil n'a pas pu être déterminé.";

			String prenomNom = "";
			// Name and email are appended only when all three are non-empty; otherwise none of
			// them are sent.
			if (!String.IsNullOrEmpty(lastName) && !String.IsNullOrEmpty(firstName) && !String.IsNullOrEmpty(email))
				prenomNom = "&nom=" + WebUtility.UrlEncode(lastName) + "&prenom=" + WebUtility.UrlEncode(firstName) + "&email=" + WebUtility.UrlEncode(email);

			url = UrlApiIxronixActivateKey
				+ "?action=activer"
				+ "&cle=" + WebUtility.UrlEncode(activationKey.ToUpper())
				+ "&mhn=" + WebUtility.UrlEncode(dn)
				+ "&device_type=" + WebUtility.UrlEncode("desktop")
				+ "&id_appareil=" + WebUtility.UrlEncode(id)
				+ prenomNom
				+ "&" + ConnectionTool.GetGlobalApiParams;

			return null;
		}

		protected override String GetExtensionKeyUrl(String license, String jti)
		{
			return UrlApiIxronixActivateKey
				+ "?action=prolonger"
				+ "&code=" + WebUtility.UrlEncode(license)
				+ "&jti=" + WebUtility.UrlEncode(jti)
				+ "&" + ConnectionTool.GetGlobalApiParams;
		}
	}
}
