/*
 * Sends the lines of a match's tchat together with the base payload's integer match id. On receipt
 * the lines are rebuilt from the tchat array of the JSON text.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Classic.connection
{
	public class TchatBackupPayload : MatchIdPayload
	{
		private const string TCHAT_KEY = "tchat";

		public TchatBackupPayload(int matchId, List<TchatLine> tchatLines) : base(matchId)
		{
			TchatLines = tchatLines;
		}

		[JsonConstructor]
		public TchatBackupPayload(string payloadJson) : base(payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			TchatLines = json[TCHAT_KEY].ToObject<List<TchatLine>>();
		}

		[JsonProperty("tchat")]
		public List<TchatLine> TchatLines { get; set; }
	}
}
