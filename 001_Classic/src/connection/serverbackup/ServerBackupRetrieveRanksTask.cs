/*
 * Retrieves all players' ranks on a worker task, logs how long the request took, then handles the
 * response on the UI thread. A non-null ErrorMessage goes to the static failure handler; otherwise
 * the ranks are handed to the server instance.
 */
using System.Threading.Tasks;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
	public class ServerBackupRetrieveRanksTask
	{
		void OnPreExecute()
		{
		}

		void OnPostExecute(ClassicServer server, RetrieveRankResponse retrieveRankResponse)
		{
			if (retrieveRankResponse.ErrorMessage != null)
			{
				ClassicServer.RetrieveRanksFailed(retrieveRankResponse.ErrorMessage);
			}
			else
			{
				server.RanksRetrieved(retrieveRankResponse.PlayersRank, true);
			}
		}

		public async void DoInBackgroundAsync(ClassicServer server)
		{
			PlatformDependant.RunOnUiThread(OnPreExecute);

			// The elapsed time covers only the awaited Task.Run, not the UI-thread handling.
			long time = TimeUtils.CurrentTickTimeMillis();

			RetrieveRankResponse response = await Task.Run(() => Run());

			Logger.Log("Retrieving ranks time: " + (TimeUtils.CurrentTickTimeMillis() - time) + " ms");

			PlatformDependant.RunOnUiThread(() => OnPostExecute(server, response));
		}

		private static async Task<RetrieveRankResponse> Run()
		{
			return await ServerBackupTool.RetrievePlayersRank();
		}
	}
}
