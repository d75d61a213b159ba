/*
 * Holds a player's profile as carried in JSON, identified by its licence number, which also serves
 * as Id and PlayerId. The profile can be built from separate fields or copied from a
 * TournamentPlayer, and the empty constructor serves deserialization. The name and rank properties
 * are virtual so derived player types can show them differently. Equality and the hash compare all
 * six profile strings.
 */
using Newtonsoft.Json;
using TalreLia.ToppingTournament;

namespace TalreLia.connection.clientserver;

[Serializable]
public class OnlinePlayer : IOnlinePlayer
{
    public OnlinePlayer()
    {
    }

    /// <summary>
    /// The playerId argument is stored as the licence number, which is the player's id.
    /// </summary>
    public OnlinePlayer(string firstName, string lastName, string playerId, string ranking, string category, string club)
    {
        FirstName = firstName;
        LastName = lastName;
        LicenseNumber = playerId;
        Ranking = ranking;
        Category = category;
        Club = club;
    }

    public OnlinePlayer(TournamentPlayer tournamentPlayer)
    {
        FirstName = tournamentPlayer.FirstName;
        LastName = tournamentPlayer.LastName;
        LicenseNumber = tournamentPlayer.LicenseNumber;
        Ranking = tournamentPlayer.Ranking;
        Category = tournamentPlayer.Category;
        Club = tournamentPlayer.Club;
    }

    [JsonProperty("first_name")]
    public string FirstName { set; get; }

    [JsonProperty("last_name")]
    public string LastName { set; get; }

    [JsonProperty("license_num")]
    public string LicenseNumber { set; get; }

    [JsonProperty("ranking")]
    public string Ranking { set; get; }

    [JsonProperty("category")]
    public string Category { set; get; }

    [JsonProperty("club")]
    public string Club { set; get; }

    [JsonIgnore]
    public string Id => LicenseNumber;

    /// <summary>
    /// Licence numbers are digits only; bots, the local player and not-licencié accounts use other ids.
    /// </summary>
    public static bool IsPlayerLicencie(string playerId) => !string.IsNullOrEmpty(playerId) && playerId.All(char.IsDigit);

    [JsonIgnore]
    public bool IsBot => OnlineBotHelper.IsBot(Id);

    [JsonIgnore]
    public string PlayerId => Id;

    [JsonIgnore]
    public virtual string CompleteName => FirstName + " " + LastName;

    [JsonIgnore]
    public virtual string CompleteInvertedName => LastName + " " + FirstName;

    /// <summary>
    /// Initial of the first name plus the last name: "Jean" and "Dupont" give "J. Dupont".
    /// </summary>
    [JsonIgnore]
    public virtual string TruncatedName => FirstName[0] + ". " + LastName;

    [JsonIgnore]
    public virtual string RankStr => Ranking;

    [JsonIgnore]
    public bool IsNotLicencie => !IsPlayerLicencie(Id);

    /// <summary>
    /// A rated mode shows the rating as the rank; no rating, no rank.
    /// </summary>
    protected static string GetRankStr(int? elo) => elo?.ToString();

    /// <summary>
    /// A seat holder standing for a player still to come (Classic's matchmaking), not a person.
    /// </summary>
    [JsonIgnore]
    public virtual bool IsVirtualPlayer => false;

    /// <summary>
    /// The first check is a reference test. The exact type must then match, so an instance of a
    /// derived class never equals a base OnlinePlayer with the same fields.
    /// </summary>
    public override bool Equals(object o)
    {
        if (this == o)
        {
            return true;
        }

        if (o == null || GetType() != o.GetType())
        {
            return false;
        }

        var that = (OnlinePlayer)o;

        if (!FirstName.Equals(that.FirstName))
        {
            return false;
        }

        if (!LastName.Equals(that.LastName))
        {
            return false;
        }

        if (!LicenseNumber.Equals(that.LicenseNumber))
        {
            return false;
        }

        if (!Ranking.Equals(that.Ranking))
        {
            return false;
        }

        if (!Category.Equals(that.Category))
        {
            return false;
        }

        if (!Club.Equals(that.Club))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Combines the same six fields as Equals with the multiplier 31, so equal players get equal
    /// hashes.
    /// </summary>
    public override int GetHashCode()
    {
        var result = FirstName.GetHashCode();
        result = 31 * result + LastName.GetHashCode();
        result = 31 * result + LicenseNumber.GetHashCode();
        result = 31 * result + Ranking.GetHashCode();
        result = 31 * result + Category.GetHashCode();
        result = 31 * result + Club.GetHashCode();
        return result;
    }
}
