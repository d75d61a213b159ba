/*
 * Gives access to the app-wide client-server Connector through one read-only property.
 */
namespace TalreLia;

public interface IApp
{

    public TalreLia.connection.clientserver.Connector Connector { get; }

}
