/*
 * Returns a ranking to the asking player, marked as the top ranking or not, with an optional error
 * message. The sender fills it from values, and the receiver rebuilds every field from the JSON
 * text.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	public class PlayersRankingPayload : Payload
	{
		private const string RANKING_KEY = "ranking";
		private const string IS_TOP_RANKING_KEY = "is_top_ranking";
		private const string ASKER_PLAYER_ID_KEY = "asker_player_id";
		private const string ERROR_MESSAGE_KEY = "error";

		/// <summary>
		/// errorMessage defaults to null, so a payload built without it carries no error.
		/// </summary>
		public PlayersRankingPayload(List<PlayerRank> ranking, bool isTopRanking, string askerPlayerId, string errorMessage = null)
		{
			Ranking = ranking;
			IsTopRanking = isTopRanking;
			AskerPlayerId = askerPlayerId;
			ErrorMessage = errorMessage;
		}

		[JsonConstructor]
		public PlayersRankingPayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			Ranking = json[RANKING_KEY].ToObject<List<PlayerRank>>();
			IsTopRanking = (bool)json[IS_TOP_RANKING_KEY];
			AskerPlayerId = (string)json[ASKER_PLAYER_ID_KEY];
			// A missing error key leaves ErrorMessage null, whereas a missing is_top_ranking or
			// ranking key throws.
			ErrorMessage = (string)json[ERROR_MESSAGE_KEY];
		}

		[JsonProperty("ranking")]
		public List<PlayerRank> Ranking { get; set; }

		[JsonProperty("is_top_ranking")]
		public bool IsTopRanking { get; set; }

		[JsonProperty("asker_player_id")]
		public string AskerPlayerId { get; set; }

		[JsonProperty("error")]
		public string ErrorMessage { get; set; }
	}
}
