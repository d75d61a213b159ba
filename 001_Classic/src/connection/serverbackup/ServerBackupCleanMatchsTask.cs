/*
 * Asks the backup service to clean Dg matches of one cleaning type and reports the outcome to the
 * server. DoInBackgroundAsync runs the request on a pool thread through Task.Run. OnPostExecute
 * then runs on the UI thread. It sends a null ErrorMessage to server.DgMatchsCleaned with the full
 * response, and any other message to the static ClassicServer.DgMatchCleaningFailed.
 */
using System.Threading.Tasks;
using TalreLia.tools;

namespace Classic.connection.serverbackup
{
    public class ServerBackupCleanMatchsTask
    {
        private void OnPreExecute()
        {
        }

        private void OnPostExecute(ClassicServer server, DgCleaningType dgCleaningType,
            CleanedDgMatchsResponse result)
        {
            if (result.ErrorMessage == null)
            {
                server.DgMatchsCleaned(dgCleaningType, result);
            }
            else
            {
                ClassicServer.DgMatchCleaningFailed(dgCleaningType, result.ErrorMessage);
            }
        }

        public async void DoInBackgroundAsync(ClassicServer server, DgCleaningType dgCleaningType)
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);
            CleanedDgMatchsResponse result = await Task.Run(() => Run(dgCleaningType));
            PlatformDependant.RunOnUiThread(() => OnPostExecute(server, dgCleaningType, result));
        }

        private static async Task<CleanedDgMatchsResponse> Run(DgCleaningType dgCleaningType)
        {
            return await ServerBackupTool.TryCleanDgMatchs(dgCleaningType);
        }
    }
}
