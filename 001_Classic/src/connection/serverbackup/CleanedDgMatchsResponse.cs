using System.Collections.Generic;

namespace Classic.connection.serverbackup
{
    /// <summary>
    /// The delayed matches the backend cancelled or found to remind, or an error message.
    /// </summary>
    public class CleanedDgMatchsResponse
    {
        public CleanedDgMatchsResponse(string errorMessage)
        {
            ErrorMessage = errorMessage;
            CleanedMatchs = new List<CleanedMatch>();
        }

        public CleanedDgMatchsResponse(List<CleanedMatch> cleanedMatchs)
        {
            CleanedMatchs = cleanedMatchs;
        }

        public string ErrorMessage { get; }
        public List<CleanedMatch> CleanedMatchs { get; }
    }
}
