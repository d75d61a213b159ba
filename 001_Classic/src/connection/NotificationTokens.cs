/*
 * Maps one license number to a SQLite row that stores a device-id-to-token dictionary as a JSON
 * string. Reads deserialize that string and each change writes a new JSON string back to the
 * column.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using SQLite;

namespace Classic.connection
{
	[Table(TABLE_NAME)]
	public class NotificationTokens
    {
        public const string TABLE_NAME = "tokens";

        /// <summary>
        /// Serializes the given dictionary straight into the stored column.
        /// </summary>
        private NotificationTokens(string licenseNumber, Dictionary<string, string> tokensByDeviceId)
        {
            LicenseNumber = licenseNumber;
            TokensByDeviceIdJson = JsonConvert.SerializeObject(tokensByDeviceId);
        }

        public NotificationTokens(string licenseNumber, string deviceId, string token) : this(licenseNumber,
            new Dictionary<string, string> {{deviceId, token}})
        { }
        
        // SQLite automatically initialize members when retrieving them from database
        public NotificationTokens() { }
		
        [PrimaryKey, Column("license_num")]
        public string LicenseNumber { get; set; }

        [Column("tokens_by_id")]
        public string TokensByDeviceIdJson { get; set; }

        /// <summary>
        /// Deserializes a new dictionary on every access, so edits to the returned object are lost
        /// unless the JSON is rewritten, as both methods below do.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> TokensByDeviceId => JsonConvert.DeserializeObject <Dictionary<string, string>>(TokensByDeviceIdJson);

        /// <summary>
        /// Each device keeps exactly one token; an existing device id has its token replaced.
        /// </summary>
        public void ReplaceOrAdd(string deviceId, string token)
        {
            Dictionary<string, string> tokensByDeviceId = TokensByDeviceId;
            
            if (tokensByDeviceId.ContainsKey(deviceId))
                tokensByDeviceId[deviceId] = token;
            else
                tokensByDeviceId.Add(deviceId, token);
			
            TokensByDeviceIdJson = JsonConvert.SerializeObject(tokensByDeviceId);
        }

        /// <summary>
        /// Matches on token values, not device ids, so every device holding a listed token is
        /// dropped.
        /// </summary>
        public void RemoveTokens(IEnumerable<string> tokensToRemove)
        {
            Dictionary<string, string> tokensByDeviceId = TokensByDeviceId;

            // ToList takes a snapshot first, since removing entries while enumerating the
            // dictionary itself would throw.
            foreach (KeyValuePair<string, string> kvp in tokensByDeviceId.Where(kvp => tokensToRemove.Contains(kvp.Value)).ToList())
                tokensByDeviceId.Remove(kvp.Key);
			
            TokensByDeviceIdJson = JsonConvert.SerializeObject(tokensByDeviceId);
        }
    }
}
