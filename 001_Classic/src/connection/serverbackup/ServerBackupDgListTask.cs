/*
 * Fetches a player's Dg match list for the server and reports it on the UI thread to
 * DgListRetrieved or DgListRetrievingFailed. DoInBackgroundAsync picks the path first. A local
 * server skips the request and succeeds with an empty list. A server flagged in maintenance fails
 * with a fixed message. Otherwise, ServerBackupTool.GetMatchsList fills the list on a pool thread.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using TalreLia.connection.clientserver;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.connection.serverbackup
{
    public class ServerBackupDgListTask
    {
        private void OnPreExecute()
        {
            // Logging sits in OnPreExecute so it runs on the UI thread before any request starts.
            Logger.Log("DG list retrieving started...");
        }

        private void OnPostExecute(Socket srcSocket, ClassicServer server,
            ClassicOnlinePlayer player, string playerId,
            IEnumerable<IRetrievedBaseClassicMatchInfo> dgList, string liveMatchInProgressRoomId,
            string errorMessage)
        {
            if (errorMessage == null)
            {
                server.DgListRetrieved(srcSocket, player, playerId, dgList, liveMatchInProgressRoomId);
            }
            else
            {
                server.DgListRetrievingFailed(srcSocket, player, playerId, errorMessage, liveMatchInProgressRoomId);
            }
        }

        public async void DoInBackgroundAsync(Socket srcSocket, ClassicServer server,
            ClassicOnlinePlayer player, string playerId,
            string liveMatchInProgressRoomId, int[] states = null)
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            // The list is created here and filled in place by Run. OnPostExecute therefore sees
            // whatever entries were added, or none in the local and maintenance cases.
            List<IRetrievedBaseClassicMatchInfo> dgList = new List<IRetrievedBaseClassicMatchInfo>();
            string errorMessage;
            if (server.IsLocal)
            {
                errorMessage = null;
            }
            else if (server.IsRennetoServerInMaintenance)
            {
                errorMessage = "Serveur RenneTo en maintenance";
            }
            else
            {
                errorMessage = await Task.Run(() => Run(dgList, playerId, states));
            }
            PlatformDependant.RunOnUiThread(() => OnPostExecute(srcSocket, server, player, playerId, dgList,
                liveMatchInProgressRoomId, errorMessage));
        }

        /// <summary>
        /// Requests matches with Dg settings types for the given states, which may be null, with
        /// tournament id 0.
        /// </summary>
        private static async Task<string> Run(List<IRetrievedBaseClassicMatchInfo> dgList,
            string playerId, int[] states)
        {
            return await ServerBackupTool.GetMatchsList<MatchDgSettingsBackupJson, ClassicDgSettings>(
                dgList, playerId, states, 0, true, true);
        }
    }
}
