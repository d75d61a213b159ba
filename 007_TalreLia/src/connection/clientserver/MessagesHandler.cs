/*
 * Base for both ends of a socket connection. It frames each message as UTF-8 JSON between start
 * and end tags built from the app name. Sending to one destination goes through its own queue,
 * drained by a background task: StartSending(dstId) must be called before AddMessageToQueue, and
 * CancelMessageSending stops the loop but still lets queued messages go out. StartListening reads
 * a socket on a background task, splits the stream back into messages and passes each to the
 * subclass's MessageReceived. Local messages skip sockets and run one after another on a
 * continuation chain.
 */
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.connection.clientserver;

public abstract class MessagesHandler
{
    private class MessageToSend(Socket socket, Message message, string dstId)
    {
        public Socket Socket { get; } = socket;
        public Message Message { get; } = message;
        public string DstId { get; } = dstId;
    }

    /// <summary>
    /// Built once per instance and used for both framing and parsing; the static properties build
    /// the same text on every call.
    /// </summary>
    private readonly string messageStartTag = "<" + PlatformDependant.AppName + ">";
    private readonly string messageEndTag = "</" + PlatformDependant.AppName + ">";

    public static string MessageStartTag => "<" + PlatformDependant.AppName + ">";
    public static string MessageEndTag => "</" + PlatformDependant.AppName + ">";

    protected static BasePage BasePage => PlatformDependant.CurrentPage;

    /// <summary>
    /// One entry per destination id: a token source that stops its sending loop and the queue that
    /// loop takes from.
    /// </summary>
    private ConcurrentDictionary<string, Pair<CancellationTokenSource, BlockingCollection<MessageToSend>>>
        MessagesSendingQueue { get; } =
        new ConcurrentDictionary<string, Pair<CancellationTokenSource, BlockingCollection<MessageToSend>>>();

    protected PayloadHelper PayloadHelper { get; }
    public bool IsLocal { get; }
    protected long TotalBytesSent { get; set; } = 0;
    protected long TotalBytesReceived { get; set; } = 0;

    public abstract string Id { get; }

    public abstract string OnlineMode { get; }

    protected abstract void MessageReceived(Socket srcSocket, Message message);

    /// <summary>
    /// The tail of the chain of local handlings; each new message continues from it.
    /// </summary>
    private Task LocalMessagesHandling { get; set; } = Task.CompletedTask;

    /// <summary>
    /// A message handed over in-process (training game, bots), with no socket. As a socket's, it is
    /// handled after the ones before it and on another thread, never inside its sender's handling.
    /// </summary>
    public void LocalMessageReceived(Message message)
    {
        // The lock stops two callers from reading the same tail, which would let their handlings
        // run side by side instead of in order.
        lock (this)
        {
            LocalMessagesHandling = LocalMessagesHandling.ContinueWith(_ =>
            {
                try
                {
                    MessageReceived(null, message);
                }
                catch (Exception e)
                {
                    Logger.Log(OnlineMode + " ERROR | Handle message error: " + e);
                }
            });
        }
    }

    protected MessagesHandler(PayloadHelper payloadHelper)
    {
        PayloadHelper = payloadHelper;
    }

    /// <summary>
    /// A local handler (training game on this device) hands messages over in memory, not by socket.
    /// </summary>
    protected MessagesHandler(PayloadHelper payloadHelper, bool isLocal) : this(payloadHelper)
    {
        IsLocal = isLocal;
    }

    /// <summary>
    /// A message handed over in memory goes through JSON like a sent one, so the receiver never
    /// shares the sender's payload objects.
    /// </summary>
    protected static Message CloneMessage(Message message, PayloadHelper payloadHelper)
    {
        return MessageJson.From(MessageJson.GetJson(message), payloadHelper);
    }

    /// <summary>
    /// A null socket means a local destination and the message is dropped here; a socket with no
    /// queue for dstId throws.
    /// </summary>
    protected virtual void AddMessageToQueue(Socket socket, Message message, string dstId)
    {
        if (socket != null)
        {
            if (MessagesSendingQueue.ContainsKey(dstId))
            {
                MessagesSendingQueue[dstId].second.Add(new MessageToSend(socket, message, dstId));
            }
            else
            {
                throw new Exception("MessagesSendingQueue should contain key '" + dstId + "'");
            }
        }
    }

    /// <summary>
    /// With no id, every destination's loop is cancelled; an unknown id does nothing.
    /// </summary>
    protected void CancelMessageSending(string dstId = null)
    {
        if (dstId != null) //< Сancel for a specific player
        {
            if (MessagesSendingQueue.ContainsKey(dstId))
            {
                MessagesSendingQueue[dstId].first.Cancel();
                Logger.Log(OnlineMode + " | Cancelling sending queue for player " + dstId);
            }
        }
        else //< Сancel for all players
        {
            Logger.Log(OnlineMode + " | Cancelling sending queue for players " + String.Join(", ", MessagesSendingQueue.Keys));
            foreach (var sendingQueue in MessagesSendingQueue)
            {
                sendingQueue.Value.first.Cancel();
            }
        }
    }

    /// <summary>
    /// A queue left over for dstId is replaced. The task first sends until cancelled, then drains
    /// what is still queued without a token, so a message added before cancelling still goes out.
    /// </summary>
    protected void StartSending(string dstId)
    {
        var queue = new BlockingCollection<MessageToSend>();
        var sendingMessagesTokenSource = new CancellationTokenSource();
        var sendingMessagesToken = sendingMessagesTokenSource.Token;

        if (MessagesSendingQueue.ContainsKey(dstId))
        {
            Logger.Log(OnlineMode + " ERROR | " + dstId + " exists yet in queue");
            MessagesSendingQueue.TryRemove(dstId, out _);
        }
        var queueEntry = new Pair<CancellationTokenSource, BlockingCollection<MessageToSend>>(
            sendingMessagesTokenSource, queue);
        if (MessagesSendingQueue.TryAdd(dstId, queueEntry))
        {
            Task.Run(() =>
            {
                try
                {
                    // Sending messages
                    while (!sendingMessagesTokenSource.IsCancellationRequested)
                    {
                        DequeueAndSendMessage(queue, sendingMessagesToken);
                    }

                    // Sending last messages
                    while (queue.Any())
                    {
                        DequeueAndSendMessage(queue);
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(OnlineMode + " ERROR | " + e);
                }
                finally
                {
                    // Removes the key only if its value still matches queueEntry, so a queue put
                    // in by a later StartSending for the same id is left in place.
                    MessagesSendingQueue.TryRemove(
                        new KeyValuePair<string, Pair<CancellationTokenSource, BlockingCollection<MessageToSend>>>(
                            dstId, queueEntry));
                    Logger.Log(OnlineMode + " | Player's " + dstId + " queue removed");
                }
            });
        }
        else
        {
            throw new Exception("New BlockingCollection was not added to MessagesSendingQueue");
        }
    }

    private void DequeueAndSendMessage(BlockingCollection<MessageToSend> queue,
        CancellationToken? cancellationToken = null)
    {
        try
        {
            // In the first loop, Take waits with the token and throws OperationCanceledException
            // on cancel, which ends the wait. The drain loop calls it without a token, and only
            // after queue.Any() finds an item.
            MessageToSend message = cancellationToken != null ? queue.Take(cancellationToken.Value) : queue.Take();
            SendMessage(message.Socket, message.Message, message.DstId);
        }
        catch (OperationCanceledException)
        {
            // Cancellation has occurred, break the loop
        }
        catch (Exception e)
        {
            Logger.Log(OnlineMode + " ERROR | Problem while dequeuing/sending message: " + e);
        }
    }

    /// <summary>
    /// Failures are only logged, so a lost message does not stop the queue. KEEP_ALIVE messages are
    /// sent without being logged.
    /// </summary>
    protected void SendMessage(Socket socket, Message message, string dstId)
    {
        try
        {
            var messageJson = MessageJson.GetJson(message);

            if (message.MessageType != MessageType.KEEP_ALIVE)
            {
                LogMessageSent(Id, dstId, message.MessageId, message.MessageType, messageJson);
            }
            // ReSharper disable once ArgumentsStyleLiteral
            var messageBytes = Encoding.UTF8.GetBytes(messageStartTag + messageJson + messageEndTag);
            var bytesSent = socket.Send(messageBytes);
            if (bytesSent == 0)
            {
                throw new Exception("0 bytes sent");
            }

            TotalBytesSent += bytesSent;
        }
        catch (Exception e)
        {
            Logger.Log(OnlineMode + " ERROR | Problem while sending message: " + e);
        }
    }

    /// <summary>
    /// Keep-alive is set before the read loop starts, and reading runs on a background task so this
    /// call returns at once.
    /// </summary>
    protected void StartListening(Socket socket)
    {
        SetKeepAliveOn(socket);

        Task.Run(() => { ListeningMessages(socket); });
    }

    private void ListeningMessages(Socket socket)
    {
        try
        {
            // The outer loop starts again with fresh buffers after a SocketException inside, as
            // long as the socket still reports a connection.
            while (IsSocketConnected(socket))
            {
                var buffer = new byte[1024];
                // One decoder per read loop keeps a UTF-8 character split across two reads, which
                // are 1024 bytes at most, and finishes it on the next read.
                var decoder = Encoding.UTF8.GetDecoder();
                var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
                string data = null;

                try
                {
                    while (IsSocketConnected(socket))
                    {
                        var bytesReceived = socket.Receive(buffer);
                        TotalBytesReceived += bytesReceived;
                        var charCount = decoder.GetChars(buffer, 0, bytesReceived, chars, 0);
                        // data starts as null; appending to null in C# gives just the new text.
                        data += new string(chars, 0, charCount);
                        // Only the unparsed tail is kept, for example the start of a message whose
                        // end tag has not arrived yet.
                        data = HandleMessage(socket, data);
                    }

                    if (data != null)
                    {
                        Logger.Log(OnlineMode + " ERROR | Still data not handled: " + data);
                    }
                }
                catch (SocketException)
                {
                }
                catch (Exception e)
                {
                    Logger.Log(OnlineMode + " ERROR | Listening messages error: " + e);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log(OnlineMode + " ERROR | Problem while listening for messages: " + e);
        }
        finally
        {
            // The subclass hook runs only once the socket is found disconnected, not after an
            // error while the link is still up.
            if (!IsSocketConnected(socket))
            {
                ErrorWhileListeningMessages(socket);
            }
        }
    }

    protected static bool IsSocketConnected(Socket socket)
    {
        if (!socket.Connected)
        {
            return false;
        }

        try
        {
            // Poll waits 1 ms. Readable with 0 bytes available means the peer closed, so that
            // gives false. Not readable, or readable with data waiting, gives true.
            bool blockingState = socket.Poll(1000, SelectMode.SelectRead);
            bool connectionState = (socket.Available == 0);

            return !blockingState || !connectionState;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private string HandleMessage(Socket socket, string data)
    {
        // A message whose handling fails is dropped, not the partly received one after it.
        string dataAfterParsing = null;
        try
        {
            var messagesString = new List<string>();
            dataAfterParsing = ParseMessages(data, messagesString);

            // Handle messages
            if (messagesString.Any())
            {
                foreach (var messageStr in messagesString)
                {
                    var message = MessageJson.From(messageStr, PayloadHelper);
                    if (message.MessageType != MessageType.KEEP_ALIVE)
                    {
                        LogMessageReceived(Id, message.SenderId, message.MessageId, message.MessageType,
                            messageStr);
                    }

                    MessageReceived(socket, message);
                }
            }

            return dataAfterParsing;
        }
        catch (Exception e)
        {
            Logger.Log(OnlineMode + " ERROR | Handle message error: " + e);
        }

        return dataAfterParsing;
    }

    private void LogMessageSent(string id, string dstId, string messageId, MessageType messageType, string messageStr)
    {
        Logger.Log(OnlineMode + " | '" + id + "' sends message " + messageType + " (" + messageId +
                   ") to '" + dstId + "' -> " + messageStr);
    }

    private void LogMessageReceived(string id, string srcId, string messageId, MessageType messageType,
        string messageStr)
    {
        Logger.Log(OnlineMode + " | '" + id + "' received message " + messageType + " (" + messageId + ") from '" + srcId + "' -> " + messageStr);
    }

    /// <summary>
    /// Adds each complete framed body to messages and returns the unframed rest, or null once
    /// everything is used. For example "&lt;A&gt;{a}&lt;/A&gt;&lt;A&gt;{b" adds "{a}" and returns
    /// "&lt;A&gt;{b". An exception before data is shortened ends parsing and returns null.
    /// </summary>
    private string ParseMessages(string data, ICollection<string> messages)
    {
        while (data.Length > 0)
        {
            var lengthBeforeParsing = data.Length;

            try
            {
                var startTagPosition = data.IndexOf(messageStartTag, StringComparison.Ordinal);
                // Both tags are searched from the start of data, so the first end tag closes the
                // first start tag.
                var endTagPosition = data.IndexOf(messageEndTag, StringComparison.Ordinal);

                if (startTagPosition > -1 && endTagPosition > -1)
                {
                    var jsonStart = startTagPosition + messageStartTag.Length;
                    var message = data.Substring(jsonStart, endTagPosition - jsonStart);

                    messages.Add(message);

                    data = data.Substring(endTagPosition + messageEndTag.Length);
                }
                else
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                Logger.Log(OnlineMode + " ERROR | ParseMessages error: " + data + "\n" + e);

                if (data.Length == lengthBeforeParsing)
                {
                    break;
                }

                Logger.Log(OnlineMode + " ERROR | ParseMessages error (continue parsing)");
            }
        }

        return null;
    }

    protected virtual void ErrorWhileListeningMessages(Socket socket)
    {
    }

    /// <summary>
    /// Packs three 4-byte unsigned values, on, time and interval, into one 12-byte array in that
    /// order and hands it to the socket option.
    /// </summary>
    private static void SetKeepAliveOn(Socket socket)
    {
        uint on = 1;
        uint keepAliveTime = 1000; // Keep alive packet sending interval (ms)
        uint keepAliveInterval = 500; // If no response for the interval, send again (ms)

        int size = System.Runtime.InteropServices.Marshal.SizeOf(on);
        byte[] inOptionValues = new byte[size * 3];
        BitConverter.GetBytes(on).CopyTo(inOptionValues, 0);
        BitConverter.GetBytes(keepAliveTime).CopyTo(inOptionValues, size);
        BitConverter.GetBytes(keepAliveInterval).CopyTo(inOptionValues, size * 2);

        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, inOptionValues);
    }

    /// <summary>
    /// Shutdown or Close on an already closed socket throws, and that is swallowed so callers can
    /// disconnect without checks.
    /// </summary>
    protected static void DisconnectSocket(Socket socket)
    {
        try
        {
            socket.Shutdown(SocketShutdown.Both);
            socket.Close();
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
