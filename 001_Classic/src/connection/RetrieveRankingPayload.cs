/*
 * Requests a ranking, with TopRanking set for the top ranking. A missing top_ranking value makes
 * the JSON constructor's bool cast throw.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	public class RetrieveRankingPayload : Payload
	{
		private const string TOP_RANKING_KEY = "top_ranking";

		public RetrieveRankingPayload(bool topRanking)
		{
			TopRanking = topRanking;
		}

		[JsonConstructor]
		public RetrieveRankingPayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			TopRanking = (bool)json[TOP_RANKING_KEY];
		}

		[JsonProperty("top_ranking")]
		public bool TopRanking { get; set; }
	}
}
