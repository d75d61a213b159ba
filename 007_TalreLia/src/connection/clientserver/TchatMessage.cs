/*
 * Builds chat messages for display, either from an incoming chat payload or from a stored line
 * that carries a text timestamp.
 */
using System;

namespace TalreLia.connection.clientserver;

public class TchatMessage
{
    public OnlinePlayer Sender { get; }
    public string Message { get; }
    public DateTime DateTime { get; }
    public bool CanBeDisplayed { get; }
    
    public TchatMessage(OnlinePlayer sender, string message, DateTime dateTime, bool canBeDisplayed)
    {
        Sender = sender;
        Message = message;
        DateTime = dateTime;
        CanBeDisplayed = canBeDisplayed;
    }

    public static TchatMessage BuildFromPayload(TchatMessagePayload tchatMessagePayload, bool canBeDisplayed)
    {
        // The payload carries no time, so the message is stamped with the local time at which it
        // is built.
        return new TchatMessage(tchatMessagePayload.Player, tchatMessagePayload.Text, DateTime.Now, canBeDisplayed);
    }

    /// <summary>
    /// A line of a match's stored tchat; its timestamp is written "yyyy-MM-dd HH:mm:ss".
    /// </summary>
    public static TchatMessage BuildFromTchatLine(OnlinePlayer sender, string text, string timestamp, bool canBeDisplayed)
    {
        return new TchatMessage(sender, text, TalreLia.tools.DateTools.ConvertToDateTime(timestamp, "yyyy-MM-dd HH:mm:ss"), canBeDisplayed);
    }
}
