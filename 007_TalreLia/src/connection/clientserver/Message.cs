/*
 * Holds one message in memory with an id, a timestamp, a type, a sender and an optional payload.
 * The short constructor generates a fresh id and the current tick time. The full constructor
 * rebuilds a received message and keeps its original id and time.
 */
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

public class Message
{
    public Message(MessageType messageType, string senderId, Payload payload = null) : this(
        DatabaseTool.GenerateShortUuid, TimeUtils.CurrentTickTimeMillis(), messageType, senderId, payload)
    {
    }

    public Message(string messageId, long messageTimestamp, MessageType messageType, string senderId,
        Payload payload = null)
    {
        MessageId = messageId;
        MessageTimestamp = messageTimestamp;
        MessageType = messageType;
        SenderId = senderId;
        Payload = payload;
    }

    public string MessageId { get; }
    public long MessageTimestamp { get; }
    public MessageType MessageType { get; }
    public string SenderId { get; }
    public Payload Payload { get; }
}
