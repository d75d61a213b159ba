/*
 * In-game backup entry for a player keyed by "licence". It reports IsLicencie as true and returns
 * PlayerId as Id.
 */
using TalreLia.tools;
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver.serverbackup
{

    [System.Serializable]
    public class LicenciePlayerInfoInBackupJson : PlayerInfoInBackupJson
    {

        [JsonProperty("licence")]
        public string PlayerId { get; set; }

        public LicenciePlayerInfoInBackupJson(string playerId, string hexaColor, string handLetters, string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum) : base(hexaColor, handLetters, firstName, lastName, playerStateInt, teamId, forfeitRoundNum)
        {
            PlayerId = playerId;
        }

        public override bool IsLicencie => true;

        public override string Id => PlayerId;

        public override PlayerInfoInBackupJson BuildPlayerInfoIn(string firstName, string lastName, int playerStateInt, int teamId, int forfeitRoundNum)
        {
            // This entry is already in the in-game form, so a call here is reported by AssertTool
            // and returns null.
            AssertTool.ShouldNotBeCalled();
            return null;
        }
    }
}
