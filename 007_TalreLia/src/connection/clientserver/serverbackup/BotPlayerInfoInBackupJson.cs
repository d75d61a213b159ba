/*
 * In-game backup entry for a bot. It is identified by BotId, which also serves as Id, and it
 * reports IsBot as true.
 */
using TalreLia.tools;
using Newtonsoft.Json;
using System;

namespace TalreLia.connection.clientserver.serverbackup
{

    [System.Serializable]
    public class BotPlayerInfoInBackupJson : PlayerInfoInBackupJson
    {

        [JsonProperty("bot")]
        public string BotId { get; set; }

        public BotPlayerInfoInBackupJson(string botId, string hexaColor, string handLetters, string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum) : base(hexaColor, handLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum)
        {
            BotId = botId;
            // Replaces the first name set by the base class with the name that OnlineBotHelper
            // gives for this bot id.
            FirstName = OnlineBotHelper.GetBotName(BotId);
        }

        public override bool IsBot => true;

        public override string Id => BotId;

        public override PlayerInfoInBackupJson BuildPlayerInfoIn(string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum)
        {
            // This entry is already in the in-game form, so a call here is reported by AssertTool
            // and returns null.
            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }
}
