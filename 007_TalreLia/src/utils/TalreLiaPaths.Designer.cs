using System.IO;

namespace TalreLia.utils {
    public class TalreLiaPaths : BasePaths
    {
        // Partie en local
        public string TalreLiaGamesDirectoryPath => Path.Combine(AppDirectoryPath, "Parties");
        
        // Tournois en ligne
        public string TalreLiaTournamentDirectoryPath => Path.Combine(AppDirectoryPath, "Simultané en ligne");
        
        // Partie en ligne
        public string TalreLiaOnlineGamesDirectoryPath => Path.Combine(AppDirectoryPath, "Partie en ligne");
    }
}
