/*
 * Short backup entry for a player keyed by "login", with colour and hand letters.
 * BuildPlayerInfoIn adds names, state, team and forfeit round to make the matching in-game entry.
 */
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver.serverbackup
{

    [System.Serializable]
    public class NotLicenciePlayerInfoBackupJson : PlayerInfoBackupJson
    {

        [JsonProperty("login")]
        public string PlayerId { get; set; }

        [JsonConstructor]
        public NotLicenciePlayerInfoBackupJson(string playerId, string hexaColor, string handLetters) : base(hexaColor, handLetters)
        {
            PlayerId = playerId;
        }

        public override PlayerInfoInBackupJson BuildPlayerInfoIn(string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum)
        {
            return new NotLicenciePlayerInfoInBackupJson(PlayerId, HexaColor, HandLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum);
        }
    }
}
