/*
 * Chat panel contract: the entry field and its focus, the text waiting to be sent, and methods to
 * add received messages or clear the chat.
 */
using TalreLia.connection.clientserver;
using TalreLia.connection.clientserver.serverbackup;

namespace TalreLia.uiutils
{
    public interface ITchatLayout
    {

        bool IsEntryFocused { get; }

        string TchatMessageToSend { get; }

        CustomRegularEntry Entry { get; }

        void FocusEntry();
        void UnfocusEntry();
        void ClearTchatMessageToSend();

        /// <summary>
        /// params accepts one or more messages in a single call.
        /// </summary>
        void TchatMessageReceived(params TchatMessage[] messages);

        void ClearTchat();

    }
}
