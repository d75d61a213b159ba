/*
 * Short backup entry for a bot, keyed by "bot", with colour and hand letters. BuildPlayerInfoIn
 * turns it into the fuller in-game entry, adding names, state, team and forfeit round while
 * keeping the bot id, colour and letters.
 */
using Newtonsoft.Json;
using System;

namespace TalreLia.connection.clientserver.serverbackup
{

    [System.Serializable]
    public class BotPlayerInfoBackupJson : PlayerInfoBackupJson
    {

        [JsonProperty("bot")]
        public string BotId { get; set; }

        [JsonConstructor]
        public BotPlayerInfoBackupJson(string botId, string hexaColor, string handLetters) : base(hexaColor, handLetters)
        {
            BotId = botId;
        }

        public override PlayerInfoInBackupJson BuildPlayerInfoIn(string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum)
        {
            return new BotPlayerInfoInBackupJson(BotId, HexaColor, HandLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum);
        }
    }
}
