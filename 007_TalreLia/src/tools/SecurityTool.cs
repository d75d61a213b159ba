/*
 * Manages the activation token that unlocks the app. It activates, extends and deactivates keys
 * with the server, and it checks the stored JWT locally against a fixed RSA public key.
 * CheckProtection does the local check: it verifies signature and lifetime, reads the JSON "data"
 * claim and lets a subclass verify system-specific values. It then returns the key type, the
 * licence or club code and the token id through ref parameters. ActivateKey,
 * TryExtendAccessValidation and DeactivateKey read the same reply shape ("ok", "erreur", "jwt")
 * and save any new token through BasePage.FileTool.UpdateJwt, so the next CheckProtection sees it.
 * Failures come back as user-facing French strings and success as null.
 */
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json.Linq;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;

namespace TalreLia.tools;

public abstract class SecurityTool
{
	/// <summary>
	/// Only signature and lifetime are enforced; issuer and audience checks are off. The key comes
	/// from the static JsonWebKey declared further down, which is initialized before any instance
	/// exists, so this initializer can read it. CheckLicencieOrNotLicencieProtection reuses these
	/// parameters through BasePage.SecurityTool.
	/// </summary>
	private readonly TokenValidationParameters validationParameters = new()
	{
		IssuerSigningKey = JsonWebKey,
		ValidateAudience = false,
		ValidateIssuer = false,
		ValidAudience = ConnectionTool.RennetoServerBaseUrl,
		ValidateLifetime = true
	};

	/// <summary>
	/// Values of the "type" field in the token's data. 6 is also the data_type that ActivateKey
	/// accepts for a visitor key answered without a token; DeactivateKey builds requests only for 1
	/// and 2.
	/// </summary>
	private const int VISITOR_TYPE_KEY_VALUE = 6;
	private const int LICENCIE_TYPE_KEY_VALUE = 1;
	private const int CLUB_TYPE_KEY_VALUE = 2;

	/// <summary>
	/// Exposed to subclasses so their GetActivationKeyUrl can build on it; both URLs are rebuilt
	/// from the server base URL on each read.
	/// </summary>
	protected static string UrlApiIxronixActivateKey => ConnectionTool.RennetoServerBaseUrl + "api/ixronix/activer.cle.php";
	private static string UrlApiIxronixDeactivateKey => ConnectionTool.RennetoServerBaseUrl + "api/ixronix/desactiver.cle.php";

	public static bool IsUnsubscribedPlayer
	{
		get => PreferencesHelper.GetBooleanFromPrefs("is_unsubscribed_player_key", false);
		set => PreferencesHelper.StoreBooleanInPrefs("is_unsubscribed_player_key", value);
	}

	/// <summary>
	/// Counter kept in preferences, starting at 1 when nothing is stored yet.
	/// </summary>
	public static int FreeGameToPlayNum
	{
		get => PreferencesHelper.GetIntFromPrefs("free_game_to_play_num_key", 1);
		set => PreferencesHelper.StoreIntInPrefs("free_game_to_play_num_key", value);
	}

	/// <summary>
	/// A counter of 10 still gives true; a counter of 11 gives false and StillFreeGamesToPlayNumber
	/// 0.
	/// </summary>
	public static bool StillFreeGamesToPlay => FreeGameToPlayNum <= 10;

	/// <summary>
	/// Free games left from the counter: 10 before the first, 0 once the tenth has started.
	/// </summary>
	public static int StillFreeGamesToPlayNumber => 11 - FreeGameToPlayNum;

	/// <summary>
	/// The ref outputs are written only as far as the checks get. type is set before the switch, so
	/// an unrecognized type still reaches the caller. license or clubCode is set only for its own
	/// type. jti is set only after a licence or club token passes; a visitor token returns early
	/// and leaves jti unchanged.
	/// </summary>
	public string CheckProtection(ref string license, ref string clubCode, ref string jti, ref int type)
	{
		var jwt = BasePage.FileTool.GetStoredJwt();

		Logger.Log("Checking protection...");

		// No stored token means no key has been activated yet, so nothing else is checked.
		if (string.IsNullOrEmpty(jwt))
		{
			return "Aucune clé n'est activée. Veuillez saisir votre clé d'activation.";
		}

		var handler = new JwtSecurityTokenHandler();
		SecurityToken? securityToken;

		try
		{
			// Throws on a bad signature or a lifetime outside the allowed window. Each known
			// exception maps to its own message below; any other exception is logged and returned
			// with its text.
			handler.ValidateToken(jwt, validationParameters, out securityToken);
		}
		catch (SecurityTokenNotYetValidException)
		{
			return
				"La clé spécifiée n'est pas utilisable pour l'instant. Vous pouvez entrer une autre clé d'activation si vous le souhaitez.";
		}
		catch (SecurityTokenExpiredException)
		{
			return "Le jeton a expiré. Saisissez une clé d'activation pour le réinitialiser.";
		}
		catch (SecurityTokenNoExpirationException)
		{
			return "La date d'expiration du jeton est invalide. Veuillez vérifier votre clé d'activation.";
		}
		catch (SecurityTokenInvalidSignatureException)
		{
			return "Jeton invalide. Veuillez vérifier votre clé d'activation.";
		}
		catch (Exception ex)
		{
			Logger.Log(ex.ToString());
			return "Jeton invalide : " + ex.Message;
		}

		// These compare against the current UTC time with no clock skew, so a token the handler
		// accepted within its skew allowance is still rejected here.
		if (securityToken.ValidFrom > DateTime.UtcNow)
		{
			return
				"La clé spécifiée n'est pas utilisable pour l'instant. Vous pouvez entrer une autre clé d'activation si vous le souhaitez.";
		}

		if (securityToken.ValidTo < DateTime.UtcNow)
		{
			return "Le jeton a expiré. Saisissez une clé d'activation pour le réinitialiser.";
		}

		// Claims are only read from the JWT form of the validated token.
		if (securityToken is not JwtSecurityToken securityJwt)
		{
			return "Jeton invalide. Veuillez vérifier votre clé d'activation.";
		}

		// The "data" claim holds a JSON object as text; more than one such claim makes
		// SingleOrDefault throw.
		var dataClaim = securityJwt.Claims?.SingleOrDefault(p => p.Type.Equals("data"))?.Value;

		if (string.IsNullOrEmpty(dataClaim))
		{
			return
				"La valeur 'data' du jeton n'a pas pu être récupérée. Veuillez vérifier votre clé d'activation.";
		}

		var data = JObject.Parse(dataClaim);

		if (data == null || data.Count == 0)
		{
			return "La donnée 'data' du jeton n'a pas pu être récupérée. Veuillez vérifier votre clé d'activation.";
		}

		// Subclass-specific fields are checked before the type; a non-null result ends the whole
		// check.
		var checkSystemError = CheckSystemValues(data);
		if (checkSystemError != null)
		{
			return checkSystemError;
		}

		if (!data.ContainsKey("type"))
		{
			return "Le jeton ne contient pas les données attendues (donnée TYPE non trouvée). Veuillez vérifier votre clé d'activation.";
		}

		try
		{
			// For example, data {"type":1,"licence":"123"} gives type 1 and fills license with
			// "123", while {"type":6} returns null at once.
			type = (int)data["type"];
		}
		catch (InvalidCastException ex)
		{
			Logger.Log(ex.ToString());
			return
				"La donnée TYPE du jeton ne figure pas sous forme d'entier dans le jeton. Veuillez vérifier votre clé d'activation.";
		}

		switch (type)
		{
			case VISITOR_TYPE_KEY_VALUE:
				// Visitor keys carry no licence, code or token id to read.
				return null;
			case LICENCIE_TYPE_KEY_VALUE:
				if (!data.ContainsKey("licence"))
				{
					return "Le jeton ne contient pas les données attendues (donnée LICENCE non trouvée). Veuillez vérifier votre clé d'activation.";
				}

				try
				{
					license = (string)data["licence"];
				}
				catch (InvalidCastException ex)
				{
					Logger.Log(ex.ToString());
					return
						"La donnée LICENCE du jeton ne figure pas sous forme de chaîne dans le jeton. Veuillez vérifier votre clé d'activation.";
				}

				break;
			case CLUB_TYPE_KEY_VALUE:
				if (!data.ContainsKey("code"))
				{
					return "Le jeton ne contient pas les données attendues (donnée CODE non trouvée). Veuillez vérifier votre clé d'activation.";
				}

				try
				{
					clubCode = (string)data["code"];
				}
				catch (InvalidCastException ex)
				{
					Logger.Log(ex.ToString());
					return
						"La donnée CODE du jeton ne figure pas sous forme de chaîne dans le jeton. Veuillez vérifier votre clé d'activation.";
				}

				break;
			default:
				return
					"Le type de clé d'activation (" + type + ") n'est pas reconnu. Veuillez vérifier votre clé d'activation.";
		}

		// jti is the token's id claim, which DeactivateKey sends back to the server with the
		// licence or club code.
		jti = securityToken.Id;
		Logger.Log("Protection OK [jti = " + jti + "]");
		return null;
	}

	/// <summary>
	/// Sends the activation request built by the subclass. A reply with ok but no jwt is accepted
	/// only as a visitor key with data_type 6, which sets isVisitorKey and stores nothing. Any
	/// other successful reply must carry a non-empty jwt that replaces the stored one.
	/// </summary>
	public string ActivateKey(string activationKey, ref bool isVisitorKey, string? lastName = null, string? firstName = null, string? email = null)
	{
		var errorMessage = GetActivationKeyUrl(activationKey, out var url, lastName, firstName, email);
		Logger.Log("Activating key... [error = " + errorMessage + "]");
		if (errorMessage != null)
		{
			return errorMessage;
		}

		JObject data = null;
		errorMessage = ConnectionTool.SendGetRequest(url, ref data, null);
		if (errorMessage != null)
		{
			return errorMessage;
		}

		if (data == null)
		{
			return "Le serveur a retourné une réponse vide.";
		}

		if (!data.ContainsKey("ok"))
		{
			return "Le serveur a retourné une réponse invalide.";
		}

		// "ok" is read as text and parsed case-insensitively, so a JSON true, read back as "True",
		// is accepted.
		if (!bool.TryParse((string)data["ok"], out var res))
		{
			return "Le serveur a retourné une réponse invalide.";
		}

		if (!res)
		{
			if (!data.ContainsKey("erreur"))
			{
				return "Le serveur a retourné une réponse invalide.";
			}

			var message = (string)data["erreur"];
			// A null or empty erreur gives the generic suffix; otherwise the server's text follows
			// on a new line.
			return "Échec de l'activation de la clé" + (string.IsNullOrEmpty(message) ? " (aucune erreur indiquée)" : ".\n" + message);
		}

		if (!data.ContainsKey("jwt"))
		{
			if (data.ContainsKey("data_type"))
			{
				if ((int)data["data_type"] != 6)
				{
					return "La valeur data_type retournée par le serveur est invalide.";
				}

				isVisitorKey = true;
				return null;
			}

			return "Aucun jeton d'identification n'a été retourné par le serveur.";
		}

		var jwt = (string)data["jwt"];
		if (string.IsNullOrEmpty(jwt))
		{
			return "Le jeton d'identification retourné par le serveur est invalide.";
		}

		// Storing the token here lets the next CheckProtection read it.
		BasePage.FileTool.UpdateJwt(jwt);
		Logger.Log("Key activated");
		return null;
	}

	/// <summary>
	/// Returns null when the data's system-specific fields match, otherwise a message;
	/// CheckStringDataValue can check single string fields.
	/// </summary>
	protected abstract string CheckSystemValues(JObject data);

	/// <summary>
	/// Must set url and return null, or return a message; ActivateKey stops on a message before any
	/// request is sent.
	/// </summary>
	protected abstract string GetActivationKeyUrl(string activationKey, out string url, string? lastName = null, string? firstName = null, string? email = null);

	protected abstract string GetExtensionKeyUrl(string licenseOrClubCode, string jti);

	/// <summary>
	/// On success errorMessage stays null. isTester is filled only when the reply also carries a
	/// boolean "testeur". The new token is stored before "testeur" is read, so a missing or
	/// non-boolean "testeur" does not undo the extension.
	/// </summary>
	public void TryExtendAccessValidation(string licenseOrClubCode, string jti, out string errorMessage, out bool? isTester)
	{
		var url = GetExtensionKeyUrl(licenseOrClubCode, jti);
		Logger.Log("Extending access... [url = " + url + "]");

		JObject data = null;
		errorMessage = ConnectionTool.SendGetRequest(url, ref data, null);

		// Set right after the request, so every return path leaves it null unless "testeur" is
		// read below.
		isTester = null;
		if (errorMessage != null)
		{
			return;
		}

		if (data == null)
		{
			errorMessage = "Échec du prolongement de la date d'expiration (aucune donnée reçue)";
			return;
		}

		if (!data.ContainsKey("ok"))
		{
			errorMessage = "Échec du prolongement de la date d'expiration (données invalides reçues)";
			return;
		}

		if (!bool.TryParse((string)data["ok"], out var res))
		{
			errorMessage = "Échec du prolongement de la date d'expiration (données invalides reçues)";
			return;
		}

		if (!res)
		{
			if (!data.ContainsKey("erreur"))
			{
				errorMessage = "Échec du prolongement de la date d'expiration (aucune erreur indiquée)";
			}

			var message = (string)data["erreur"];
			errorMessage = "Échec du prolongement de la date d'expiration"
				+ (string.IsNullOrEmpty(message) ? " (aucune erreur indiquée)" : ".\n" + message);
			return;
		}

		if (!data.ContainsKey("jwt"))
		{
			errorMessage = "Échec du prolongement de la date d'expiration (jwt reçu manquant)";
			return;
		}

		var jwt = (string)data["jwt"];
		if (string.IsNullOrEmpty(jwt))
		{
			errorMessage = "Échec du prolongement de la date d'expiration (jwt reçu invalide)";
			return;
		}

		BasePage.FileTool.UpdateJwt(jwt);
		Logger.Log("Extension OK");

		if (data.TryGetValue("testeur", out var isTesterToken))
		{
			// A JSON null reads as a null bool?, which leaves isTester null.
			var isTesterData = isTesterToken.Value<bool?>();

			if (isTesterData != null)
			{
				isTester = isTesterData;
			}
		}
	}

	/// <summary>
	/// Public RSA key (RS256) used to verify token signatures; a token signed with any other key
	/// fails validation.
	/// </summary>
	private static readonly JsonWebKey JsonWebKey = new()
	{
		Kid = "2019-07-30",
		N = "0wr-EnoaC8b6Se-NMMIr7WA_JI0iroD3EcePLkBsljOBrSkSIA6VH0NjAuFhUYYsqAGzbHIeJ8wtOXQhdWfjwHrgzyLk94avZMxEyFI3TpbgC6trQfsUNnDLPl12wzb1JyQ4jQxBn8LekVOMjTuKeQhcv3Fhy-8PJ5IZ2IHy6Rfs5YbdwhQyiD0SOBuumcyY18otvEP7AA2uBufNapCS9buq1bBwqheKQ1snMt7fL7Q7l7ZTpsOVHpLqdLmIX7_-YUaW70rcYKehtBEXVVDKjM75PBIjEkR5Ru3AvA5Abkjmy5WuNYOYMaZlo02izZ7VOfYoU1rNudklPbHKiVgS1w",
		Alg = "RS256",
		E = "AQAB",
		Kty = "RSA",
		Use = "sig"
	};

	/// <summary>
	/// Checks an account's stored token: with isNotLicencie, the token of this not-licencié
	/// account, which lasts as long as its subscription, so only a token signed with the key above
	/// and not expired gives Subscribed; otherwise the licence key's token (CheckProtection), which
	/// is no subscription. first is null or a user-facing message.
	/// </summary>
	public static Pair<string, MenuPage.SubscriptionState> CheckLicencieOrNotLicencieProtection(string identifier, bool isNotLicencie)
	{
		// Licence-key path: reuses CheckProtection, discards its ref outputs, and reports NONE
		// even when the check succeeds.
		if (!isNotLicencie)
		{
			string license = null, clubCode = null, jti = null;
			int type = 0;
			return new(BasePage.SecurityTool.CheckProtection(ref license, ref clubCode, ref jti, ref type), MenuPage.SubscriptionState.NONE);
		}

		var jwt = BasePage.FileTool.GetNotLicencieStoredJwt(identifier);
		if (string.IsNullOrEmpty(jwt))
		{
			return new("Aucun abonnement n'est enregistré pour ce compte.", MenuPage.SubscriptionState.NONE);
		}

		try
		{
			// Same signature and lifetime rules as CheckProtection, but this token's claims are
			// not read.
			new JwtSecurityTokenHandler().ValidateToken(jwt, BasePage.SecurityTool.validationParameters, out _);
		}
		catch (SecurityTokenExpiredException)
		{
			return new("L'abonnement a expiré.", MenuPage.SubscriptionState.NONE);
		}
		catch (Exception ex)
		{
			Logger.Log(ex.ToString());
			return new("Jeton invalide : " + ex.Message, MenuPage.SubscriptionState.NONE);
		}

		return new(null, MenuPage.SubscriptionState.Subscribed);
	}

	public static bool CanCreateTournamentFile()
	{
		var license = CurrentPlayerLicenseNumber;
		// Needs a licence number stored in preferences that is also listed in
		// Options.TournamentFileGenerationAllowedLicenses.
		return license != null && Options.TournamentFileGenerationAllowedLicenses.Contains(license);
	}

	public static bool CanJoinPrivateRoom(string license)
	{
		// Only the part before the first '-' is compared, so "12345-6" is looked up as "12345"; a
		// licence without '-' is used whole.
		return Options.CanJoinPrivateRoomAllowedLicenses.Contains(license.Split('-')[0]);
	}

	public static string CurrentPlayerLicenseNumber
	{
		get => PreferencesHelper.GetStringFromPrefs("player_license_number_key", null);
		set => PreferencesHelper.StoreStringInPrefs("player_license_number_key", value);
	}

	/// <summary>
	/// Reads type, licence or club code and jti from the stored token through CheckProtection, asks
	/// the server to release the key, then stores the token the server returns. A visitor token
	/// passes CheckProtection but is refused by the switch below, since only types 1 and 2 build a
	/// request.
	/// </summary>
	public string DeactivateKey()
	{
		string license = null, clubCode = null, jti = null;
		var type = -1;

		var errorMessage = CheckProtection(ref license, ref clubCode, ref jti, ref type);
		if (errorMessage != null)
		{
			return errorMessage;
		}

		// For example, type 2, club code "AB 12" and jti "x" give "?type=2&code=AB+12&jti=x&"
		// followed by the global API parameters; UrlEncode turns each space into '+'.
		var fullUrl = UrlApiIxronixDeactivateKey // api url
			+ "?type=" + WebUtility.UrlEncode(type.ToString());

		switch (type)
		{
			case 1:
				fullUrl += "&code=" + WebUtility.UrlEncode(license); // license
				break;
			case 2:
				fullUrl += "&code=" + WebUtility.UrlEncode(clubCode); // club code
				break;
			default:
				return "Le type de clé n'est pas valide (type : " + type + ").";
		}

		fullUrl += "&jti=" + WebUtility.UrlEncode(jti); // jti

		fullUrl += "&" + ConnectionTool.GetGlobalApiParams;

		JObject data = null;
		errorMessage = ConnectionTool.SendGetRequest(fullUrl, ref data, null);
		if (errorMessage != null)
		{
			return errorMessage;
		}

		if (data == null)
		{
			return "Le serveur a retourné une réponse vide.";
		}

		if (!data.ContainsKey("ok"))
		{
			return "Le serveur a retourné une réponse invalide.";
		}

		if (!bool.TryParse((string)data["ok"], out var res))
		{
			return "Le serveur a retourné une réponse invalide.";
		}

		if (!res)
		{
			if (!data.ContainsKey("erreur"))
			{
				return "Le serveur a retourné une réponse invalide.";
			}

			var message = (string)data["erreur"];
			return "Échec de la désactivation de la clé" + (string.IsNullOrEmpty(message) ? " (aucune erreur indiquée)" : ".\n" + message);
		}

		if (!data.ContainsKey("jwt"))
		{
			return "Aucun jeton d'identification n'a été retourné par le serveur.";
		}

		var jwt = (string)data["jwt"];
		if (string.IsNullOrEmpty(jwt))
		{
			return "Le jeton d'identification retourné par le serveur est invalide.";
		}

		// The server's replacement token overwrites the stored one.
		BasePage.FileTool.UpdateJwt(jwt);
		return null;
	}

	/// <summary>
	/// Check whether the given key extracted from the data returned by the server has the expected string value.
	/// </summary>
	/// <param name="data">Data returned by the server after call to an API to check the key.</param>
	/// <param name="key">Key to look for in the data.</param>
	/// <param name="expectedValue">Expected string value for the given key.</param>
	/// <returns>An error message indicating the reason why the check failed, null if all goes well.</returns>
	protected static string CheckStringDataValue(JObject data, string key, string expectedValue)
	{
		// [if exists] key ==  expectedValue
		if (!data.ContainsKey(key))
		{
			return "Le jeton ne contient pas les données attendues (donnée " + key.ToUpper() + " non trouvée).";
		}

		// An empty value fails even when expectedValue is empty, because empty values are rejected
		// before the comparison.
		try
		{
			var keyValue = (string)data[key];
			if (string.IsNullOrEmpty(keyValue) || !keyValue.Equals(expectedValue))
			{
				return "Le jeton ne contient pas les données attendues (donnée " + key.ToUpper() + " différente).";
			}
		}
		catch (InvalidCastException ex)
		{
			Logger.Log(ex.ToString());
			return "La donnée " + key.ToUpper() + " du jeton ne figure pas sous forme de chaîne dans le jeton";
		}

		return null;
	}
}
