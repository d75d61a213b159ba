/*
 * Lets a bot receive locally delivered messages and be torn down with Destroy.
 */
namespace TalreLia.connection.clientserver
{
    public interface IBotClient
    {
        void LocalMessageReceived(Message message);
        void Destroy();
    }
}
