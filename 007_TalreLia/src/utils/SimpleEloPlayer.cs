/*
 * An immutable record of a player's identifier, last name, first name and Elo rating, where the
 * rating may be null.
 */
namespace TalreLia.utils
{
    public class SimpleEloPlayer
    {
        public SimpleEloPlayer(string identifier, string lastName, string firstName, int? elo)
        {
            Identifier = identifier;
            LastName = lastName;
            FirstName = firstName;
            Elo = elo;
        }

        public string Identifier { get; }

        public string LastName { get; }

        public string FirstName { get; }

        public int? Elo { get; }
    }
}
