/*
 * Checks a license number and password against the server's login endpoint, using the JWT stored
 * on the device. Returns null on success; otherwise it returns a French message describing the
 * failure.
 */
using TalreLia.pages;
using TalreLia.utils;
using static TalreLia.pages.BasePage;

namespace TalreLia.tools
{
	public abstract class LoginTool
	{
		private const string SUB_URL_API_LOGIN = "api/mafiche/mdp.verifier.php";

		// @returns null if OK, a message if KO
		public static async Task<string> Login(string licenseNumber, string password)
		{
			AssertTool.AssertIsTrue(!string.IsNullOrEmpty(password));

			// Without a stored JWT it returns at once, before any network call.
			string jwtString = BasePage.FileTool.GetStoredJwt();
			if (jwtString == null)
			{
				// no Jwt stored
				return $"Le jeton est invalide";
			}

			Newtonsoft.Json.Linq.JObject htmlData = null;
			Logger.Log($"Login... [license = {licenseNumber}]");

			string errorMessage = null;
			try
			{
				Dictionary<string /* key */, string /* value */> parameters = new() { { "licence", licenseNumber }, { "mdp", password } };
				htmlData = await ConnectionTool.SendPostRequest(
					SUB_URL_API_LOGIN, parameters, jwtString);
			}
			catch (Exception e)
			{
				// Request failures report the exception text only while connected; offline they
				// report the shared not-connected message.
				errorMessage = ConnectionTool.IsConnectedToTheInternet() ? e.Message : ConnectionTool.NotConnectedMessage;
			}

			if (errorMessage != null)
				return errorMessage;

			if (htmlData == null)
				return "Le serveur a retourné une réponse vide.";

			if (!htmlData.ContainsKey("ok"))
				return "Le serveur a retourné une réponse invalide.";

			// "ok" must parse as a boolean; when false, a non-empty "erreur" text is returned as
			// is.
			if (!bool.TryParse((string)htmlData["ok"], out bool isLoginOk))
				return "Le serveur a retourné une réponse invalide.";

			if (!isLoginOk)
			{
				if (!htmlData.ContainsKey("erreur"))
					return "Le serveur a retourné une réponse invalide.";

				string reason = (string)htmlData["erreur"];
				return string.IsNullOrEmpty(reason) ? "Le serveur a retourné une réponse invalide." : reason;
			}

			Logger.Log("Login success");
			return null;
		}
	}
}
