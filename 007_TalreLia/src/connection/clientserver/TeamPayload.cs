/*
 * Names a team by id within a room, and PayloadHelper builds it for JOIN_TEAM.
 */
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver;

[System.Serializable]
public class TeamPayload : GameRoomIdPayload
{
    private const string TEAM_ID_KEY = "team_id";
    
    [Newtonsoft.Json.JsonPropertyAttribute(TEAM_ID_KEY)]
    public string TeamId { get; set; }

    public TeamPayload(string gameRoomId, string teamId) : base(gameRoomId, false)
    {
        this.TeamId = teamId;
    }
    
    [Newtonsoft.Json.JsonConstructorAttribute]
    public TeamPayload(string payloadJson) : base (payloadJson)
    {
        JObject jObject = JObject.Parse(payloadJson);
        // A missing team_id key leaves TeamId null instead of throwing, because casting a null
        // token to string gives null.
        this.TeamId = (string)jObject[TEAM_ID_KEY];
    }
}
