/*
 * Wraps the account calls to the game server: the two kinds of login, account creation, the
 * verification and password reset emails, the free-game counter, subscription and logout. Each
 * operation builds a parameter dictionary whose "action" entry selects it on the server, then
 * hands it to SendAndHandlePostRequest. That method merges in the global API parameters, posts
 * them to one endpoint and reduces the reply to either an error message or the parsed JObject.
 * Callers follow the convention that a null error means success. The login and logout paths also
 * update the JWT kept by BasePage.FileTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalreLia.pages;
using TalreLia.utils;
using Newtonsoft.Json.Linq;

namespace TalreLia.tools
{
    public static class AccountServerTool
    {
        /// <summary>
        /// Relative path of the single endpoint that every request in this class is posted to.
        /// </summary>
        private const string SUB_URL_API_CLASSIJEU_ACCOUNT = "api/classique/classijeu.client.php";

        /// <param name="subscriptionId">If null then no associated subscription.</param>
        /// <param name="storeId">If null then no associated subscription.</param>
        /// <returns><see cref="Pair{String,Pair{String,String}}.first"/> is error message if any error occurred (else null 
        /// and <see cref="Pair{String,Pair{String,String}}.second"/> is not null)
        /// and pair into <see cref="Pair{String,Pair{String,String}}.second"/> are respectively firstname and lastname.</returns>
        public static async Task<Pair<string, Pair<string, string>>> TryLoginAsNotLicencie(string identifier,
            string password, string subscriptionId = null, string storeId = null)
        {
            // The device is identified by its type, unique id and model, the same three values
            // sent by the licence login.
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "connexion" },
                { "login", identifier },
                { "mdp", password },
                { "device_type", BasePage.PlatformDependant.DeviceType },
                { "id_appareil", BasePage.PlatformDependant.UniqueId },
                { "model", BasePage.PlatformDependant.DeviceModel },
            };

            // The device name is added only on iOS.
            if (PlatformTool.IsIos)
                urlParams.Add("mhn", BasePage.PlatformDependant.DeviceName);

            // Both ids must be non-blank; if only one is given, neither is sent and the call is a
            // plain login. Subscribe relies on this to attach a purchase to the account.
            if (!string.IsNullOrWhiteSpace(subscriptionId) && !string.IsNullOrWhiteSpace(storeId))
            {
                urlParams.Add("id_abonnement", subscriptionId);
                urlParams.Add("id_store", storeId);
            }

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);

            // A transport or server error is passed on unchanged, with no name pair.
            if (requestResult.first != null)
                return new Pair<string, Pair<string, string>>(requestResult.first, null);

            JObject reply = requestResult.second;

            // The required fields are checked in the order prenom, nom, civilite, and the first
            // missing one returns its own message. In that case no JWT is stored.
            if (!reply.ContainsKey("prenom"))
                return new Pair<string, Pair<string, string>>("Le serveur n'a pas retourné de prénom.", null);

            string firstName = (string)reply["prenom"];

            if (!reply.ContainsKey("nom"))
                return new Pair<string, Pair<string, string>>("Le serveur n'a pas retourné de nom.", null);

            string lastName = (string)reply["nom"];

            if (!reply.ContainsKey("civilite"))
                return new Pair<string, Pair<string, string>>("Le serveur n'a pas retourné de civilité.", null);

            string civility = (string)reply["civilite"];
            if (!string.IsNullOrWhiteSpace(civility))
                CivilityHelper.GetCivilityFromStr(civility);

            string jwt = null;
            if (reply.ContainsKey("jwt"))
                jwt = (string)reply["jwt"];

            // A blank token and a missing "jwt" field both become null, so the stored value is
            // either a real token or null.
            jwt = string.IsNullOrWhiteSpace(jwt) ? null : jwt;
            // The token is stored against the identifier used to log in.
            BasePage.FileTool.UpdateNotLicencieJwt(identifier, jwt);

            return new Pair<string, Pair<string, string>>(null, new Pair<string, string>(firstName, lastName));
        }

        /// <param name="licenceNumber">Personal code from licencié account.</param>
        /// <returns>Null if successful, else error message.</returns>
        public static async Task<string> TryLoginAsLicencie(string licenceNumber, string password)
        {
            // The licence login sends "licence" where the other login sends "login", and it
            // carries no subscription ids.
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "connexion" },
                { "licence", licenceNumber },
                { "mdp", password },
                { "device_type", BasePage.PlatformDependant.DeviceType },
                { "id_appareil", BasePage.PlatformDependant.UniqueId },
                { "model", BasePage.PlatformDependant.DeviceModel },
            };

            if (PlatformTool.IsIos)
                urlParams.Add("mhn", BasePage.PlatformDependant.DeviceName);

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);

            if (requestResult.first != null)
                return requestResult.first;

            JObject reply = requestResult.second;

            string jwt = null;
            if (reply.ContainsKey("jwt"))
                jwt = (string)reply["jwt"];

            jwt = string.IsNullOrWhiteSpace(jwt) ? null : jwt;
            // Unlike the other login, the token is stored without an identifier.
            BasePage.FileTool.UpdateJwt(jwt);

            return null;
        }

        /// <returns>Null if successful else error message.</returns>
        public static async Task<string> TryCreateAccount(Civility civility, string lastName, string firstName, Country country,
            string email, string password)
        {
            // The country is sent as its ISO code from CountryHelper. The names and email are sent
            // as given.
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "creer_compte" },
                { "email", email },
                { "mdp", password },
                { "nom", lastName },
                { "prenom", firstName },
                { "pays", CountryHelper.GetCountryIsoCode(country) }
            };

            // OTHER and EMPTY are not sent; the server receives no civility for them.
            if (civility != Civility.OTHER && civility != Civility.EMPTY)
                urlParams.Add("civilite", CivilityHelper.GetServerValueFromCivility(civility));

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);
            // Only the error is returned; the body of a successful reply is not read.
            return requestResult.first;
        }

        /// <returns>Null if successful else error message.</returns>
        public static async Task<string> SendVerificationEmail(string email)
        {
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "renvoyer_automail_creation_compte" },
                { "email", email }
            };

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);
            return requestResult.first;
        }

        /// <returns><see cref="Pair{String,Pair{String,String}}.first"/> is error message if any error occurred (else null 
        /// and <see cref="Pair{String,Pair{String,String}}.second"/> is not null)
        /// and pair into <see cref="Pair{String,Pair{String,String}}.second"/> are respectively firstname and lastname.</returns>
        private static async Task<Pair<string, Pair<string, string>>> Subscribe(string identifier, string password,
            string subscriptionId, string storeId)
            => await TryLoginAsNotLicencie(identifier, password, subscriptionId, storeId);

        /// <returns><see cref="Pair{String,Int32}.first"/> is error message if any error occurred
        /// else <see cref="Pair{String,Int32}.second"/> contains number of free games played read from server.</returns>
        private static async Task<Pair<string, int>> GetAndStoreFreeGamesPlayedNumber(int? freeGamesPlayedNumber = null)
        {
            // Without a count this only reads the server's number. With a count it also reports
            // that value as "nb_matchs_joues".
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "matchs_gratuits" },
                { "id_appareil", BasePage.PlatformDependant.UniqueId }
            };

            if (freeGamesPlayedNumber != null)
                urlParams.Add("nb_matchs_joues", freeGamesPlayedNumber.Value.ToString());

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);
            string error = requestResult.first;
            if (error != null)
                return new Pair<string, int>(error, 0);
            JObject reply = requestResult.second;

            if (!reply.ContainsKey("nb_matchs_joues"))
                return new Pair<string, int>("Le serveur a retourné une réponse invalide.", 0);

            // The field is cast to a string and then parsed, so both the JSON number 3 and the
            // string "3" give 3, while "abc" gives the invalid-reply message.
            if (!int.TryParse((string)reply["nb_matchs_joues"], out int freeGamesPlayedFromServer))
                return new Pair<string, int>("Le serveur a retourné une réponse invalide.", 0);

            return new Pair<string, int>(null, freeGamesPlayedFromServer);
        }

        /// <summary>
        /// Turns a request into an error or a reply. An exception becomes its message, or the
        /// not-connected message when offline. A null reply, a missing or unparsable "ok", or "ok"
        /// false each produce a message, and only "ok" true returns a null error. On these failure
        /// paths the reply is still returned as second.
        /// </summary>
        private static async Task<Pair<string, JObject>> SendAndHandlePostRequest(Dictionary<string, string> urlParams)
        {
            JObject reply;
            try
            {
                // The caller's parameters come first and the global ones are appended; a key
                // present in both makes ToDictionary throw, which the catch below turns into an
                // error message.
                urlParams = urlParams.Concat(ConnectionTool.GetGlobalApiParamsDict).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                reply = await ConnectionTool.SendPostRequest(SUB_URL_API_CLASSIJEU_ACCOUNT, urlParams);
            }
            catch (Exception e)
            {
                // When the device is offline, the standard not-connected text replaces the
                // exception message, so the user sees the real cause.
                return new Pair<string, JObject>(ConnectionTool.IsConnectedToTheInternet()
                    ? e.Message : ConnectionTool.NotConnectedMessage, null);
            }

            if (reply == null)
                return new Pair<string, JObject>("Le serveur a retourné une réponse vide.", reply);

            if (!reply.ContainsKey("ok"))
                return new Pair<string, JObject>("Le serveur a retourné une réponse invalide.", reply);

            // "ok" is read as a string, so the JSON true (cast as "True") and "true" both parse,
            // while "1" is reported as invalid.
            if (!bool.TryParse((string)reply["ok"], out bool isOk))
                return new Pair<string, JObject>("Le serveur a retourné une réponse invalide.", reply);

            if (!isOk)
            {
                if (!reply.ContainsKey("erreur"))
                    return new Pair<string, JObject>("Le serveur a retourné une réponse invalide.", reply);

                string error = (string)reply["erreur"];
                // An empty "erreur" falls back to the generic message, so a failed call never
                // returns a null error.
                return new Pair<string, JObject>(string.IsNullOrEmpty(error) ? "Le serveur a retourné une réponse invalide." :
                    error, reply);
            }

            return new Pair<string, JObject>(null, reply);
        }

        /// <returns><see cref="Pair{String,Pair{String,String}}.first"/> is error message if any error occurred (else null 
        /// and <see cref="Pair{String,Pair{String,String}}.second"/> is not null)
        /// and pair into <see cref="Pair{String,Pair{String,String}}.second"/> are respectively firstname and lastname.</returns>
        public static async Task<Pair<string, Pair<string, string>>> SubscriptionPurchased(string identifier, string password,
            string subscriptionId, string storeId) =>
            BasePage.Connector.IsNotLicencieIdentified
            ? await Subscribe(identifier, password, subscriptionId, storeId) :
            new Pair<string, Pair<string, string>>("Vous devez être connecté à votre compte pour pouvoir vous abonner.", null);

        /// <returns><see cref="Pair{String,Int32}.first"/> is error message if any error occurred
        /// else <see cref="Pair{String,Int32}.second"/> contains number of free games played read from server.</returns>
        public static async Task<Pair<string, int>> NewFreeGameStarted(int freeGamesPlayedNumber) =>
            await GetAndStoreFreeGamesPlayedNumber(freeGamesPlayedNumber);

        /// <returns><see cref="Pair{String,Int32}.first"/> is error message if any error occurred
        /// else <see cref="Pair{String,Int32}.second"/> contains number of free games played read from server.</returns>
        public static async Task<Pair<string, int>> GetFreeGamesPlayedNumber() => await GetAndStoreFreeGamesPlayedNumber();

        /// <returns>Null if successful, else error message.</returns>
        public static async Task<string> TryLogout(string identifier, bool isLicencie)
        {
            // A licence holder's logout sends no request and returns null.
            string error = null;

            if (!isLicencie)
            {
                Dictionary<string, string> urlParams = new Dictionary<string, string>
                {
                    { "action", "deconnexion" },
                    { "login", identifier },
                    { "id_appareil", BasePage.PlatformDependant.UniqueId }
                };

                Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);

                error = requestResult.first;

                // The stored token is cleared only once the server confirms the logout; on error
                // it is kept.
                if (error == null)
                    BasePage.FileTool.UpdateNotLicencieJwt(identifier, null);
            }

            return error;
        }

        /// <returns>Null if successful, else error message.</returns>
        public static async Task<string> SendReinitPasswordEmail(string email)
        {
            // Like the other email requests, the server only needs the address and the action.
            Dictionary<string, string> urlParams = new Dictionary<string, string>
            {
                { "action", "reinitialiser_mdp_compte" },
                { "email", email }
            };

            Pair<string, JObject> requestResult = await SendAndHandlePostRequest(urlParams);

            return requestResult.first;
        }
    }
}
