// Stands for the push messaging service (Firebase Cloud Messaging) that delivers Classic's
// delayed-game notifications to the players' devices, which cannot be had here: it records every
// notification it is asked to send, in the order asked, and prints one line for each.
namespace Stubs.Push;

public record PushNotification(string Token, string Title, string Body, IReadOnlyDictionary<string, string> Data);

public static class PushMessaging
{
	private static readonly List<PushNotification> sent = new();

	/// <summary>Records one notification to a device token.</summary>
	public static void Send(string token, string title, string body, IDictionary<string, string> data = null)
	{
		lock (sent)
			sent.Add(new PushNotification(token, title, body, new Dictionary<string, string>(data ?? new Dictionary<string, string>())));
		Console.WriteLine($"push: {token} \"{title}\" {body}");
	}

	/// <summary>The notifications asked so far.</summary>
	public static List<PushNotification> Sent
	{
		get
		{
			lock (sent)
				return sent.ToList();
		}
	}
}
