/*
 * Runs queued callbacks one at a time, in the order they were added, on a single background task
 * started by the constructor. AddCallbackToQueue only adds to a BlockingCollection.
 * CancelCallbacksExecution ends the waiting loop, after which the task runs whatever is still
 * queued and then stops.
 */
using System.Collections.Concurrent;
using TalreLia.utils;

namespace TalreLia.connection.clientserver.serverbackup;

public class ServerBackupHandler
{
    private readonly BlockingCollection<Action> messagesSendingQueue = new();
    private string OnlineMode { get; }
    private string RoomId { get; }

    public ServerBackupHandler(string onlineMode, string roomId)
    {
        OnlineMode = onlineMode;
        RoomId = roomId;
        StartSending();
    }

    private CancellationTokenSource? CancellationTokenSource { get; set; }
    
    public void AddCallbackToQueue(Action callback)
    {
        messagesSendingQueue.Add(callback);
    }

    public void CancelCallbacksExecution()
    {
        CancellationTokenSource?.Cancel();
        Logger.Log(OnlineMode + " | Cancelling backup callbacks for room " + RoomId);
    }

    private void StartSending()
    {
        CancellationTokenSource = new CancellationTokenSource();
        CancellationToken sendingMessagesToken = CancellationTokenSource.Token;
        
        Task.Run(() =>
        {
            try
            {
                // The pattern is true while the source is unset or not cancelled. A cancelled Take
                // throws OperationCanceledException, which DequeueAndExecute swallows, so the loop
                // re-checks the condition and exits.
                while (CancellationTokenSource is not { IsCancellationRequested: true })
                {
                    DequeueAndExecute(messagesSendingQueue, sendingMessagesToken);
                }
                
                // Drains what is left without a token; callbacks added after this drain finishes
                // are not run.
                while (messagesSendingQueue.Any())
                {
                    DequeueAndExecute(messagesSendingQueue);
                }
            }
            catch (Exception e)
            {
                Logger.Log(OnlineMode + " ERROR | " + e);
            }
            finally
            {
                Logger.Log(OnlineMode + " | Room " + RoomId + " callback queue cleared");
            }
        });
    }

    /// <summary>
    /// A callback that throws is logged and swallowed, so one failing callback does not stop the
    /// ones queued behind it.
    /// </summary>
    private void DequeueAndExecute(BlockingCollection<Action> queue, CancellationToken? cancellationToken = null)
    {
        try
        {
            Action actionToExecute = cancellationToken.HasValue ? queue.Take(cancellationToken.Value) : queue.Take();
            actionToExecute();
        }
        catch (OperationCanceledException)
        {
            // Ignored
        }
        catch (Exception e)
        {
            Logger.Log(OnlineMode + " ERROR | Problem while dequeuing/executing callback: " + e);
        }
    }
}
