using System.IO;
using TalreLia.tools;

namespace TalreLia.utils
{
    /// <summary>
    /// The folders the user sees: the app's folder in the user's documents (mobile: the app data
    /// folder) and, inside it, the saved games and the online-mode games.
    /// </summary>
    public class BasePaths
    {
        public static string AppDirectoryPath => Path.Combine(PlatformDependant.BaseAppParentFolder, PlatformDependant.AppName);

        public static string TalreLiaGamesDirectoryPath => Path.Combine(AppDirectoryPath, "Parties");

        public static string OnlineModeDirectoryPath => Path.Combine(AppDirectoryPath, "Battle");
    }
}
