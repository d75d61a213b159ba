/*
 * Registers or withdraws a licence as a tester for a platform through a POST to the tester
 * endpoint. SubscribeAsTester takes the platform from the current OS and passes it to
 * SetTesterStatus, which builds the parameters. SendAndHandlePostRequest reads the reply's "ok"
 * and "erreur" fields and returns an error message or null, paired with the reply.
 */
using TalreLia.pages;
using TalreLia.utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalreLia.tools;

public static class TesterTool
{
	private const string SUB_URL_API_TESTER = "api/ixronix/talrelia.client.testeur.php";

	public static async Task<string?> SubscribeAsTester(string licenceNumber, bool isTester)
	{
		var platform = BasePage.PlatformDependant.OsType;
		return await SetTesterStatus(licenceNumber, isTester, platform);
	}

	public static async Task<string?> SetTesterStatus(string licenceNumber, bool isTester, string pt)
	{
		// The global API parameters must not also hold "licence", or ToDictionary throws on the
		// repeated key.
		var urlParams = new Dictionary<string, string>
						{
							{ "licence", licenceNumber }
						}
						.Concat(ConnectionTool.GetGlobalApiParamsDict)
						.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		// A leading '-' marks a withdrawal, so isTester false with pt "X" sends "-X".
		urlParams["pt"] = (isTester ? "" : "-") + pt;

		// Only the error message is kept; the reply data is dropped.
		var errorMessage = (await SendAndHandlePostRequest(urlParams)).first;

		return errorMessage;
	}

	private static async Task<Pair<string?, JObject?>> SendAndHandlePostRequest(Dictionary<string, string> urlParams)
	{
		JObject? data;
		try
		{
			data = await ConnectionTool.SendPostRequest(SUB_URL_API_TESTER, urlParams, null, false);
		}
		catch (Exception ex)
		{
			// A thrown error is reported by its message when online, or by the not-connected
			// message when offline.
			return new Pair<string?, JObject?>(ConnectionTool.IsConnectedToTheInternet()
				? ex.Message
				: ConnectionTool.NotConnectedMessage, null);
		}

		if (data == null)
		{
			return new Pair<string?, JObject?>("Le serveur a retourné une réponse vide.", data);
		}

		if (!data.TryGetValue("ok", out var res))
		{
			return new Pair<string?, JObject?>("Le serveur a retourné une réponse invalide.", data);
		}

		// A JSON true reads back as "True", which TryParse accepts.
		if (!bool.TryParse((string)res, out var b))
		{
			return new Pair<string?, JObject?>("Le serveur a retourné une réponse invalide.", data);
		}

		if (!b)
		{
			if (!data.TryGetValue("erreur", out var error))
			{
				return new Pair<string?, JObject?>("Le serveur a retourné une réponse invalide.", data);
			}

			var errorMessage = (string)error;
			// A null or empty erreur falls back to the generic invalid-reply message.
			return new Pair<string?, JObject?>((errorMessage is null or "") ? "Le serveur a retourné une réponse invalide." : errorMessage, data);
		}

		return new Pair<string?, JObject?>(null, data);
	}
}
