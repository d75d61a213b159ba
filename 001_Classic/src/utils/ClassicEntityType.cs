/*
 * Names the kinds of participant: server and client, their local variants, and debug.
 */
namespace Classic.utils
{
    public enum ClassicEntityType
    {
        SERVER,
        CLIENT,
        DEBUG,
        LOCAL_SERVER,
        LOCAL_CLIENT
    }
}
