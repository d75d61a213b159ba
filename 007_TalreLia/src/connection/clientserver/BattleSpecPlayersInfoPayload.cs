/*
 * Sends spectator info for the players of a room as a map from player ID to
 * SpecPlayerInfoTransfer, under spec_players_info.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace TalreLia.connection.clientserver
{
	[Serializable]
	public class BattleSpecPlayersInfoPayload : BaseSpecPlayersInfoPayload
	{
        #region Payload
        private const string SPEC_PLAYERS_INFO_KEY = "spec_players_info";

        [JsonProperty(SPEC_PLAYERS_INFO_KEY)] public Dictionary<string, SpecPlayerInfoTransfer> SpecPlayersInfoTransfer { get; set; }


		public BattleSpecPlayersInfoPayload(string gameRoomId, Dictionary<string, SpecPlayerInfoTransfer> specPlayersInfoTransfer) : base(gameRoomId, false)
		{
			SpecPlayersInfoTransfer = specPlayersInfoTransfer; 
		}

		[JsonConstructor]
		public BattleSpecPlayersInfoPayload(string payloadJson) : base(payloadJson)
		{
			JObject payloadObject = JObject.Parse(payloadJson);
			// A missing spec_players_info key gives a null token, so ToObject throws.
			SpecPlayersInfoTransfer = payloadObject[SPEC_PLAYERS_INFO_KEY].ToObject<Dictionary<string, SpecPlayerInfoTransfer>>();
		}
        #endregion
    }
}
