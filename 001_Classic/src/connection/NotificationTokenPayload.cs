/*
 * Pairs a device id with a notification token, set from values when sent or read from the
 * device_id and token keys of the JSON text. Missing keys give null.
 */
using TalreLia.connection.clientserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Classic.connection
{
	public class NotificationTokenPayload : Payload
	{
		private const string DEVICE_ID_KEY = "device_id";
		private const string TOKEN_KEY = "token";

		public NotificationTokenPayload(string deviceId, string token)
		{
			DeviceId = deviceId;
			Token = token;
		}

		[JsonConstructor]
		public NotificationTokenPayload(string payloadJson)
		{
			var json = JObject.Parse(payloadJson);

			DeviceId = (string)json[DEVICE_ID_KEY];
			Token = (string)json[TOKEN_KEY];
		}

		[JsonProperty("device_id")]
		public string DeviceId { get; set; }

		[JsonProperty("token")]
		public string Token { get; set; }
	}
}
