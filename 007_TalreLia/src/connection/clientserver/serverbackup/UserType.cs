/*
 * Kinds of player the backup converter tells apart by id key: LICENCIE, NOT_LICENCIE and BOT.
 */
namespace TalreLia.connection.clientserver.serverbackup
{
    public enum UserType
    {
        LICENCIE,
        NOT_LICENCIE,
        BOT
    }
}
