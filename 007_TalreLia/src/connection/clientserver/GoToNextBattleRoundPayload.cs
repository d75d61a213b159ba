/*
 * Announces the next round number together with the points each player earned, as floats keyed by
 * player ID under round_points.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
    [Serializable]
	public class GoToNextBattleRoundPayload : GoToNextRoundPayload
	{
        #region Payload
		private const string ROUND_POINTS_KEY = "round_points";

        [JsonProperty(ROUND_POINTS_KEY)] public Dictionary<string, float> RoundPoints { get; set; }

		public GoToNextBattleRoundPayload(string gameRoomId, Dictionary<string, float> roundPoints, int roundNum) : base(gameRoomId, roundNum)
		{
            RoundPoints = roundPoints;
		}

        [JsonConstructor]
        public GoToNextBattleRoundPayload(string payloadJson) : base(payloadJson)
        {
			JObject payloadObject = JObject.Parse(payloadJson);
			// Turns the token back into JSON text and parses it again; a missing key throws at
			// ToString.
			RoundPoints = JsonConvert.DeserializeObject<Dictionary<string, float>>(payloadObject[ROUND_POINTS_KEY].ToString());
        }
        #endregion
    }
}
