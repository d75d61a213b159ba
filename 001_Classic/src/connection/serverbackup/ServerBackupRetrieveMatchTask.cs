/*
 * Fetches a regular match from the backup server and reports the outcome to the server object on
 * the UI thread. DoInBackgroundAsync awaits Run on a worker task, then OnPostExecute checks the
 * pair's first element, the error message. If it is non-null the retrieval fails; otherwise the
 * cast match is passed on. moveToCloneRoom is carried through unchanged.
 */
using System.Threading.Tasks;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
	public class ServerBackupRetrieveMatchTask
	{
		void OnPreExecute()
		{
		}

		void OnPostExecute(ClassicServer server, string playerId, RetrievedClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson> match, bool moveToCloneRoom, string errorMessage)
		{
			if (errorMessage != null)
			{
				server.MatchRetrievingFailed(errorMessage, playerId);
			}
			else
			{
				// The trailing 0 is passed as a fixed value.
				server.MatchRetrieved(match, playerId, moveToCloneRoom, 0);
			}
		}

		public async void DoInBackgroundAsync(ClassicServer server, string playerId, int matchId, bool moveToCloneRoom)
		{
			PlatformDependant.RunOnUiThread(OnPreExecute);

			Pair<string, IRetrievedBaseClassicMatchInfo> result = await Task.Run(() => Run(server, matchId));

			PlatformDependant.RunOnUiThread(() => OnPostExecute(server, playerId, (RetrievedClassicMatchInfo<TalreLia.connection.clientserver.serverbackup.GameWithRoundSettingsBackupJson>)result.second, moveToCloneRoom, result.first));
		}

		private static async Task<Pair<string, IRetrievedBaseClassicMatchInfo>> Run(ClassicServer server, int matchId)
		{
			// During maintenance no request is made; the message with a null match makes
			// OnPostExecute report failure.
			if (server.IsRennetoServerInMaintenance)
			{
				return new Pair<string, IRetrievedBaseClassicMatchInfo>("Le serveur est en maintenance.", null);
			}

			return await ServerBackupTool.GetMatch<MatchSettingsBackupJson, ClassicSettings>(matchId, false, true);
		}
	}
}
