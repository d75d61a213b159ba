/*
 * Wire form of a Message. The type is sent as an integer id, and the payload is carried as a
 * nested JSON string. GetJson turns a Message into this form and then into text. From parses the
 * text and rebuilds the payload through a PayloadHelper, which picks the payload class from the
 * message type.
 */
using Newtonsoft.Json;

namespace TalreLia.connection.clientserver;

[Serializable]
public class MessageJson
{
    /// <summary>
    /// Serializes the payload on its own, so the outer JSON holds it as a string; a null payload
    /// stays null.
    /// </summary>
    public MessageJson(string messageId, long messageTimestamp, MessageType messageType, string senderId,
        Payload payload = null) : this(messageId, messageTimestamp, MessageTypeHelper.GetMessageId(messageType), senderId,
        payload == null ? null : JsonConvert.SerializeObject(payload))
    {
    }

    [JsonConstructor]
    public MessageJson(string messageId, long messageTimestamp, int messageTypeId, string senderId,
        string payloadJson = null)
    {
        MessageId = messageId;
        MessageTimestamp = messageTimestamp;
        MessageTypeId = messageTypeId;
        SenderId = senderId;
        PayloadJson = payloadJson;
    }

    [JsonProperty("message_id")]
    public string MessageId { get; set; }

    [JsonProperty("message_timestamp")]
    public long MessageTimestamp { get; set; }

    [JsonProperty("message_type_id")]
    public int MessageTypeId { get; set; }

    [JsonProperty("sender_id")]
    public string SenderId { get; set; }

    [JsonProperty("payload")]
    public string PayloadJson { get; set; }

    /// <summary>
    /// Needs MessageType first, since the helper uses the type to decide how to read PayloadJson.
    /// </summary>
    private Payload GetPayload(PayloadHelper payloadHelper)
    {
        return payloadHelper.Load(MessageType, PayloadJson);
    }

    [JsonIgnore]
    public MessageType MessageType => MessageTypeHelper.GetMessageType(MessageTypeId);

    /// <summary>
    /// The reverse of GetJson: one framed message body in, a full Message with its original id and
    /// time out.
    /// </summary>
    public static Message From(string jsonData, PayloadHelper payloadHelper)
    {
        return JsonConvert.DeserializeObject<MessageJson>(jsonData).GetMessage(payloadHelper);
    }

    private Message GetMessage(PayloadHelper payloadHelper)
    {
        return new Message(MessageId, MessageTimestamp, MessageType, SenderId, GetPayload(payloadHelper));
    }

    public static string GetJson(Message message)
    {
        return JsonConvert.SerializeObject(new MessageJson(message.MessageId, message.MessageTimestamp,
            message.MessageType, message.SenderId, message.Payload));
    }
}
