/*
 * Looks up a licensed player by license number in a local SQLite database opened read-only. Each
 * lookup opens the database, loads every row into a dictionary keyed by license number, closes it
 * and then picks the requested entry; any failure while loading is logged and gives null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classic.connection;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.ToppingTournament;
using TalreLia.utils;
using SQLite;

namespace Classic.tools
{
    public static class ClassicDatabaseTool
    {
        public static ClassicOnlinePlayer GetClassicPlayerFromLicenciesDatabase(string playerId)
        {
            Dictionary<string, ClassicOnlinePlayer> classicPlayers = GetClassicPlayersFromLicenciesDatabase();
            // Null comes back both when loading failed and when no row has this license number.
            return classicPlayers == null || !classicPlayers.ContainsKey(playerId) ? null : classicPlayers[playerId];
        }
        
        private static Dictionary<string, ClassicOnlinePlayer> GetClassicPlayersFromLicenciesDatabase()
        {
            var dbPath = BasePage.FileTool.LicensedPlayersEditableFilePath;
            Dictionary<string, ClassicOnlinePlayer> classicPlayers = null;
            try
            {
                var sqLiteConnection = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadOnly, true);
                classicPlayers = LoadLicensedPlayers(sqLiteConnection);
                DatabaseTool.CloseReadOnlyDatabase(sqLiteConnection);
            }
            catch (Exception e)
            {
                Logger.Log("db_licencies_problem (" + dbPath + "): " + e);
            }

            return classicPlayers;
        }
        
        private static Dictionary<string, ClassicOnlinePlayer> LoadLicensedPlayers(SQLiteConnection sqLiteConnection)
        {
            // ToDictionary throws on a duplicate or null license number; the caller's catch then
            // turns that into a null result for every lookup.
            return sqLiteConnection.Table<LicensedPlayer> ().ToDictionary((LicensedPlayer licensedPlayer) => licensedPlayer.LicenseNumber,
                (LicensedPlayer licensedPlayer) => new ClassicOnlinePlayer(licensedPlayer.FirstName, licensedPlayer.LastName, 
                    licensedPlayer.LicenseNumber, licensedPlayer.Ranking, licensedPlayer.Category, licensedPlayer.Club, null));
        }
    }
}
