/*
 * Resolves the macOS folders the app uses (application data under the user's Library, install
 * folders under /Applications) and keeps JWT strings in one preferences plist in the user's
 * Library/Preferences. The main JWT sits under a fixed key, while each non-licensed JWT is keyed
 * by its identifier plus a suffix. Reads return null when the plist or the key is absent.
 * UpdateJwt starts from an empty dictionary if the plist is missing, but UpdateNotLicencieJwt
 * writes nothing in that case.
 */
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;
using Foundation;
using System;

namespace TalreLia.MacOS.tools
{
	public abstract class MacFileTool : FileTool
	{
		private const String JWT_PLIST_KEY_NAME = "IxroNix8JWT";
		private const String NOT_LICENCIE_JWT_PLIST_KEY_NAME = "NotLicencieJWT";

		public override string BaseAppDataSystemFolder
		{ 
			get => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Application Support", BasePage.PlatformDependant.AppName);
		}

		public override string LicensedPlayersEditableFilePath
		{ 
			get => System.IO.Path.Combine(this.BaseAppDataSystemFolder, LicensedPlayersFileName);
		}

		public override string GetAppRepInstall()
		{
			return System.IO.Path.Combine("/Applications", BasePage.PlatformDependant.AppName);
		}

		public override string GetIxroNix8RepInstall()
		{
			return System.IO.Path.Combine("/Applications", "IxroNix8");
		}

		private static String PlistD8File
		{
			get => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library", "Preferences", "com.RenneTo.plist");
		}

		public override String GetStoredJwt()
		{
			String plist = PlistD8File;

			if (DoesFileExist(plist))
			{
				var dict = NSDictionary.FromFile(plist);
				var jwtObj = dict[JWT_PLIST_KEY_NAME];

				return jwtObj?.ToString();
			}

			return null;
		}

		public override void UpdateJwt(String jwt)
		{
			String plist = PlistD8File;

			// Existing entries are copied into the mutable dictionary so that rewriting the plist
			// keeps every other stored key.
			NSDictionary dict = DoesFileExist(plist) ? NSDictionary.FromFile(plist) : new NSDictionary();
			var mutableDict = NSMutableDictionary.FromDictionary(dict);

			mutableDict.SetValueForKey(new NSString(jwt), new NSString(JWT_PLIST_KEY_NAME));
			// WriteToFile rewrites the whole plist; false asks for a non-atomic write.
			mutableDict.WriteToFile(plist, false);
		}

		public override String GetNotLicencieStoredJwt(String identifier)
		{
			String plist = PlistD8File;

			if (DoesFileExist(plist))
			{
				var dict = NSDictionary.FromFile(plist);
				var jwtObj = dict[GetNotLicencieJwtKey(identifier)];

				return jwtObj?.ToString();
			}

			return null;
		}

		public override void UpdateNotLicencieJwt(String identifier, String jwt)
		{
			String plist = PlistD8File;

			if (DoesFileExist(plist))
			{
				var dict = NSDictionary.FromFile(plist);
				var mutableDict = NSMutableDictionary.FromDictionary(dict);

				// This branch runs only when the plist already exists.
				mutableDict.SetValueForKey(new NSString(jwt), GetNotLicencieJwtKey(identifier));
				mutableDict.WriteToFile(plist, false);
			}
		}

		private static NSString GetNotLicencieJwtKey(String identifier)
		{
			// For example, identifier "abc" gives the key "abc_NotLicencieJWT", so each identifier
			// gets its own entry.
			return new NSString(identifier + "_" + NOT_LICENCIE_JWT_PLIST_KEY_NAME);
		}
	}
}
