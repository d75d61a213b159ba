/*
 * Fetches a delayed-game match from the backup server and hands the outcome to the server object
 * on the UI thread. DoInBackgroundAsync runs Run on a worker task. OnPostExecute then reports the
 * failure when the pair's first element, the error message, is non-null, or passes on the match
 * otherwise.
 */
using System.Threading.Tasks;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
	public class ServerBackupRetrieveDgMatchTask
	{
		void OnPreExecute()
		{
		}

		void OnPostExecute(ClassicServer server, string playerId, RetrievedDgClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson> match, string errorMessage)
		{
			if (errorMessage != null)
			{
				server.MatchRetrievingFailed(errorMessage, playerId);
			}
			else
			{
				server.MatchDgRetrieved(match, playerId);
			}
		}

		public async void DoInBackgroundAsync(ClassicServer server, string playerId, int matchId)
		{
			PlatformDependant.RunOnUiThread(OnPreExecute);

			Pair<string, IRetrievedBaseClassicMatchInfo> result = await Task.Run(() => Run(server, matchId));

			// The pair's second element is cast to the delayed-game match type; its first element
			// decides success or failure.
			PlatformDependant.RunOnUiThread(() => OnPostExecute(server, playerId, (RetrievedDgClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson>)result.second, result.first));
		}

		private static async Task<Pair<string, IRetrievedBaseClassicMatchInfo>> Run(ClassicServer server, int matchId)
		{
			// During maintenance no request is made; the message with a null match sends
			// OnPostExecute down the failure branch.
			if (server.IsRennetoServerInMaintenance)
			{
				return new Pair<string, IRetrievedBaseClassicMatchInfo>("Le serveur est en maintenance.", null);
			}

			return await ServerBackupTool.GetMatch<MatchDgSettingsBackupJson, ClassicDgSettings>(matchId, true, true);
		}
	}
}
