/*
 * Read-only view of an online player: id, first and last names, club, rank text, several name
 * formats and the IsNotLicencie flag.
 */
using TalreLia.utils;

namespace TalreLia.connection.clientserver
{
    public interface IOnlinePlayer
    {
        string Id { get; }

        string FirstName { get; }

        string LastName { get; }

        string Club { get; }

        string RankStr { get; }

        string CompleteName { get; }

        string CompleteInvertedName { get; }

        string TruncatedName { get; }

        bool IsNotLicencie { get;  }
    }
}
