// Start of the outside-server replacements (federation web API, Classic's match backup, account
// API) on 127.0.0.1: dotnet run --project stubs -- DATA_FOLDER [PORT]
namespace Stubs.Servers;

public static class Program
{
	public static void Main(string[] args) => FederationServer.Run(args);
}
