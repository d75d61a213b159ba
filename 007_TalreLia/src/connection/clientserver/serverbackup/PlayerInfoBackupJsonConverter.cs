/*
 * Reads player backup JSON into the right concrete PlayerInfoBackupJson subclass. The id key
 * decides the user type, with "bot" checked first, then "licence", then "login". A "prenom" key
 * decides between the short entry, which holds only colour and hand letters, and the in-game
 * entry, which also holds names, state, team and forfeit round. Writing is turned off, so Json.NET
 * serializes these objects by its default path.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TalreLia.connection.clientserver.serverbackup
{

    public class PlayerInfoBackupJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            // Matches only the base type itself and not its subclasses. The converter therefore
            // applies where PlayerInfoBackupJson is the declared type, not when a concrete
            // subclass is deserialized directly.
            return typeof(PlayerInfoBackupJson) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            JObject jsonObject = JObject.Load(reader);
            PlayerInfoBackupJson playerInfoBackup;
            // Checked once at the start: a "prenom" key selects the in-game form for whichever id
            // type is found.
            bool hasFieldPrenom = jsonObject.TryGetValue("prenom", out _);
            // The keys are tried in order, so an object holding both "bot" and "licence" is read
            // as a bot.
            if (jsonObject.TryGetValue("bot", out JToken botIdToken))
            {
                playerInfoBackup = hasFieldPrenom 
                    ? BuildPlayerInfoInBackupJson(UserType.BOT, botIdToken.ToString(), jsonObject)
                    : BuildPlayerInfoBackupJson(UserType.BOT, botIdToken.ToString(), jsonObject);
            }
            else if (jsonObject.TryGetValue("licence", out JToken licenceToken))
            {
                playerInfoBackup = hasFieldPrenom
                    ? BuildPlayerInfoInBackupJson(UserType.LICENCIE, licenceToken.ToString(), jsonObject)
                    : BuildPlayerInfoBackupJson(UserType.LICENCIE, licenceToken.ToString(), jsonObject);
            }
            else if (jsonObject.TryGetValue("login", out JToken loginToken))
            {
                playerInfoBackup = hasFieldPrenom
                    ? BuildPlayerInfoInBackupJson(UserType.NOT_LICENCIE, loginToken.ToString(), jsonObject)
                    : BuildPlayerInfoBackupJson(UserType.NOT_LICENCIE, loginToken.ToString(), jsonObject);
            }
            else throw new JsonSerializationException("Unknown type for PlayerInfoBackupJson");
            return playerInfoBackup;
        }

        private static PlayerInfoBackupJson BuildPlayerInfoBackupJson(UserType type, string id, JObject jsonObject)
        {
            // An absent colour or absent hand letters become null. For a present string value,
            // ToString gives the text without quotes.
            string hexaColor = jsonObject.ContainsKey("couleur") ? jsonObject["couleur"].ToString() : null;
            string handLetters = jsonObject.ContainsKey("chevalet") ? jsonObject["chevalet"].ToString() : null;
            // The three arms cover every UserType value, and the default arm only catches other
            // values.
            return type switch
            {
                UserType.LICENCIE => new LicenciePlayerInfoBackupJson(id, hexaColor, handLetters),
                UserType.NOT_LICENCIE => new NotLicenciePlayerInfoBackupJson(id, hexaColor, handLetters),
                UserType.BOT => new BotPlayerInfoBackupJson(id, hexaColor, handLetters),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        private static PlayerInfoBackupJson BuildPlayerInfoInBackupJson(UserType type, string id, JObject jsonObject)
        {
            string hexaColor = jsonObject.ContainsKey("couleur") ? jsonObject["couleur"].ToString() : null;
            string handLetters = jsonObject.ContainsKey("chevalet") ? jsonObject["chevalet"].ToString() : null;
            string firstName = jsonObject.ContainsKey("prenom") ? jsonObject["prenom"].ToString() : null;
            string lastName = jsonObject.ContainsKey("nom") ? jsonObject["nom"].ToString() : null;
            // Missing numeric fields default to 0. int.Parse reads the token's text, so "etat": 2
            // and "etat": "2" both give 2, while "etat": "x" throws.
            int playerStateInt = jsonObject.ContainsKey("etat") ? int.Parse(jsonObject["etat"].ToString()) : 0;
            int teamId = jsonObject.ContainsKey("id_equipe") ? int.Parse(jsonObject["id_equipe"].ToString()) : 0;
            int forfeitRoundNum = jsonObject.ContainsKey("abandon_coup") ? int.Parse(jsonObject["abandon_coup"].ToString()) : 0;
            return type switch
            {
                UserType.LICENCIE => new LicenciePlayerInfoInBackupJson(id, hexaColor, handLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum),
                UserType.NOT_LICENCIE => new NotLicenciePlayerInfoInBackupJson(id, hexaColor, handLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum),
                UserType.BOT => new BotPlayerInfoInBackupJson(id, hexaColor, handLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum),
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
        }

        /// <summary>
        /// Turns off WriteJson, so Json.NET writes these objects with its normal serialization.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

    }
}
