using Newtonsoft.Json;
using TalreLia.ToppingTournament;

namespace TalreLia.connection.clientserver;

[Serializable]
public class OnlinePlayer
{
    public OnlinePlayer()
    {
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

    [JsonIgnore]
    public string CompleteName => FirstName + " " + LastName;

    [JsonIgnore]
    public string TruncatedName => FirstName[0] + ". " + LastName;

    /// <summary>
    /// A seat holder standing for a player still to come (Classic's matchmaking), not a person.
    /// </summary>
    [JsonIgnore]
    public virtual bool IsVirtualPlayer => false;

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
