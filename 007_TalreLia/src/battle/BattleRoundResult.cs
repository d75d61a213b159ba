/*
 * Serializable result of one battle round: on top of the base word and found time, it holds the
 * IDs of the best players and whether the top word was found.
 */
using System;
using System.Collections.Generic;
using TalreLia.battle;
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalreLia.battle
{
	[Serializable]
	public class BattleRoundResult : BaseRoundResult
	{	
		[JsonProperty("best_players")]
		public List<string> BestPlayerIds { get; set; }

		[JsonProperty("top_found")]
		public bool HasTopBeenFound { get; set; }

		public BattleRoundResult(List<string> bestPlayerIds, OnlineWord word, int wordFoundTimeMs, bool hasTopBeenFound) : base(word, wordFoundTimeMs)
		{
			BestPlayerIds = bestPlayerIds;
			HasTopBeenFound = hasTopBeenFound;
		}
	}
}
