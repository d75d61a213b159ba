/*
 * SQLite row types for the master and games tables of a session or export file, plus the JSON form
 * of a stored game. A games row gives back its JSON, deciphering it first when asked. That JSON
 * then yields a TournamentGame built from its parameters and from rounds converted with the game's
 * pulled-letters count.
 */
using Newtonsoft.Json;
using SQLite;
using TalreLia.tools;
using TalreLia.utils;
using TalreLia.drivengame;

namespace TalreLia.ToppingTournament;

#pragma warning disable CS8632

// ----------- LOAD DB FILE MASTER -------------

[Table("master")]
public class TournamentExportDatabaseMasterDb {
    /// <summary>
    /// The creation date is stored as text in the same format that TournamentGameParameters parses.
    /// </summary>
    public TournamentExportDatabaseMasterDb(string id, string name, DateTime creationDate, int format, int version) {
        Id = id;
        Name = name;
        CreationDate = DateTools.DateToString(creationDate, "yyyy-MM-ddTHH:mm:ssK");
        Format = format;
        Version = version;
    }
    /// <summary>
    /// The parameterless constructor lets SQLite build rows when reading a table.
    /// </summary>
    public TournamentExportDatabaseMasterDb() { }

    [Column("id")] public string Id { get; set; }
    [Column("nom")] public string? Name { get; set; }
    [Column("date_creation")] public string CreationDate { get; set; }
    [Column("format")] public int Format { get; set; }
    [Column("version")] public int Version { get; set; }
    
}

// ------------ LOAD PART TABLE ------------

[Table("parties")]
public class TournamentGameDb {
    public TournamentGameDb() { }
    public TournamentGameDb(int gameNum, string json) {
        GameNum = gameNum;
        Json = json;
    }

    [Column("numero")] public int GameNum { get; set; }
    [Column("partie")] public string Json { get; set; }

    /// <summary>
    /// When asked to decipher, a failed decryption returns null instead of an exception; plain JSON
    /// is deserialized as it is.
    /// </summary>
    public TournamentGameJson? GetGameJson(bool isCiphered) {
        string? json;
        if (isCiphered) {
            json = CipheringTool.Decrypt(Json);
            if (json == null)
                return null;
        } else
            json = Json;
        return JsonConvert.DeserializeObject<TournamentGameJson>(json);
    }
}

// ----------- CIPHERED GAMES -------------

[Serializable]
public class TournamentGameJson {
    
    public TournamentGameJson(TournamentGameParametersJson tournamentGameParametersJson, 
                              Dictionary<int, TournamentGameRoundJson> tournamentGameRoundsJson) {
        TournamentGameParametersJson = tournamentGameParametersJson;
        TournamentGameRoundsJson = tournamentGameRoundsJson;
    }

    // JSON Properties
    [JsonProperty("parametres")]
    public TournamentGameParametersJson TournamentGameParametersJson { get; set; }
    /// <summary>
    /// Rounds are keyed by number, and DrivenGame builds its rounds in the dictionary's enumeration
    /// order.
    /// </summary>
    [JsonProperty("coups")]
    public Dictionary<int, TournamentGameRoundJson> TournamentGameRoundsJson { get; set; }

    // Getters
    [JsonIgnore]
    public TournamentGame TournamentGame => new(DrivenGame, TournamentGameParametersJson.TournamentGameParameters);
    
    // Private getters

    [JsonIgnore]
    private DrivenGame DrivenGame {
        // A new DrivenGame is built on each access, and every round uses the game-wide
        // pulled-letters count.
        get {
            List<DrivenGameRound> res = new();
            
            foreach (var rgameRound in TournamentGameRoundsJson) {
                res.Add(rgameRound.Value.GetDrivenGameRound(TournamentGameParametersJson.PulledLettersNumber));
            }
            
            return new DrivenGame(res);
        }
    }
    
}
