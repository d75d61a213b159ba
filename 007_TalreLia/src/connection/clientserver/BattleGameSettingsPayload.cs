/*
 * Game settings payload for battle rooms that adds a vocabulary level, serialized under voc_level.
 */
using TalreLia.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.connection.clientserver
{
	public class BattleGameSettingsPayload : GameSettingsPayload
	{
		public const string VOC_LEVEL_KEY = "voc_level";

		[JsonProperty(VOC_LEVEL_KEY)] public VocLevel VocLevel { get; set; }


		public BattleGameSettingsPayload(string gameRoomId, TalreLia.game.GameSettings gameSettings, bool isJokerGame, int odsNum,
			VocLevel vocLevel = VocLevel.ADULT, bool isGameOutdated = false) :
			base(gameRoomId, gameSettings, isJokerGame, odsNum, isGameOutdated)
		{
			VocLevel = vocLevel;
		}

		public BattleGameSettingsPayload(string payloadJson) : base(payloadJson)
		{
			JObject payloadObject = JObject.Parse(payloadJson);
			// JSON without voc_level gets the VocLevel whose int value is 3, while the other
			// constructor defaults to ADULT.
			VocLevel = (VocLevel)(payloadObject.ContainsKey(VOC_LEVEL_KEY) ? (int)payloadObject[VOC_LEVEL_KEY] : 3);
		}
	}
}
