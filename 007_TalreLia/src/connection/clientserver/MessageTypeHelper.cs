/*
 * Maps message types to the integer ids sent on the wire and back again. WRONG_ONLINE_MODE_VERSION
 * and TRY_CONNECT_AS_PLAYER get fixed negative ids, -2 and -1. Every other type uses its enum
 * value.
 */
namespace TalreLia.connection.clientserver;

public abstract class MessageTypeHelper
{
    private const int WrongOnlineModeVersionId = -2;
    private const int TryConnectAsPlayerId = -1;

    public static int GetMessageId(MessageType messageType)
    {
        if (messageType == MessageType.WRONG_ONLINE_MODE_VERSION)
        {
            return WrongOnlineModeVersionId;
        }

        if (messageType == MessageType.TRY_CONNECT_AS_PLAYER)
        {
            return TryConnectAsPlayerId;
        }

        return (int)messageType;
    }

    /// <summary>
    /// Checks the two negative ids first; any other integer is cast straight to the enum,
    /// unchecked.
    /// </summary>
    public static MessageType GetMessageType(int messageTypeId)
    {
        if (messageTypeId == WrongOnlineModeVersionId)
        {
            return MessageType.WRONG_ONLINE_MODE_VERSION;
        }

        if (messageTypeId == TryConnectAsPlayerId)
        {
            return MessageType.TRY_CONNECT_AS_PLAYER;
        }

        return (MessageType)messageTypeId;
    }
}
