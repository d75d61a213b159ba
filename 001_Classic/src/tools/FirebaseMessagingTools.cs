/*
 * Reads the stored player and device ids and sends a new notification token to the game server
 * over a short-lived TCP connection. The connection picks the test or default port from the player
 * id, waits at most 8 seconds to connect, sends one framed JSON message, and then shuts down and
 * closes the socket. Failures are logged instead of thrown, and logging falls back to the console
 * if the logger itself throws.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Classic.connection;
using Classic.utils;
using TalreLia.connection.clientserver;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace Classic.tools
{
    public static class FirebaseMessagingTools
    {
        public static void GetPrefsPlayerAndDeviceId(out string playerId, out string deviceId)
        {
            // On any exception both outputs are set to null, so callers always receive assigned
            // values.
            try
            {
                playerId = BasePage.PreferencesHelper.GetStringFromPrefs(
                    "online_mode_last_connected_player_id_key", null);
                deviceId = BasePage.PreferencesHelper.GetStringFromPrefs(
                    "device_id_key", null);
            }
            catch (Exception e)
            {
                TryLogError("GetPrefsPlayerAndDeviceId ERROR | " + e);

                playerId = null;
                deviceId = null;
            }
        }
        
        public static void ConnectAndSendNewTokenMessage(string deviceId, string playerId, string newToken)
        {
            // Test player ids go to the test server port and all others to the default port.
            var serverPort = !TestTool.IsTestPlayerId(playerId) ? ClassicConstants.DefaultServerPort : ClassicConstants.TestServerPort;
            var remoteEndPoint = new IPEndPoint(IPAddress.Parse(BasePage.Connector.IpAddress), serverPort);
            
            Socket clientSocket = null;
            try
            {
                clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                var result = clientSocket.BeginConnect(remoteEndPoint, null, null);
                // The wait's result is ignored; whether to proceed is decided by checking
                // Connected afterwards.
                result.AsyncWaitHandle.WaitOne(8000, true);
                if (clientSocket.Connected)
                {
                    clientSocket.EndConnect(result);
                    SendNewTokenMessage(clientSocket, deviceId, playerId, newToken);
                }
                else
                {
                    // The finally block closes the socket again; its ignored catches tolerate the
                    // repeated close.
                    clientSocket.Close();
                    TryLogError("SendNewTokenMessage ERROR | Problem while connecting to server: timeout expired");
                }
            }
            catch (Exception e)
            {
                TryLogError("SendNewTokenMessage ERROR | " + e);
            }
            finally
            {
                // Shutdown and Close are wrapped separately, so Close still runs when Shutdown
                // throws on an unconnected or closed socket.
                try { clientSocket?.Shutdown(SocketShutdown.Both); } catch (Exception) { /* ignored */ }
                try { clientSocket?.Close(); } catch (Exception) { /* ignored */ }
            }
        }

        private static void SendNewTokenMessage(Socket socket, string deviceId, string playerId, string newToken)
        {
            var message = new Message(MessageType.SET_NOTIFICATION_TOKEN, playerId, 
                new NotificationTokenPayload(deviceId, newToken));
                
            try
            {
                var messageJson = MessageJson.GetJson(message);
                // The JSON is wrapped between the MessagesHandler start and end tags and encoded
                // as UTF-8 before sending.
                byte[] messageBytes = Encoding.UTF8.GetBytes(MessagesHandler.MessageStartTag + messageJson + MessagesHandler.MessageEndTag);
                if (socket.Send(messageBytes) == 0)
                    TryLogError("SendNewTokenMessage ERROR | No bytes sent");
            }
            catch (Exception e)
            {
                TryLogError("SendNewTokenMessage ERROR | " + e);
            }
        }

        /// <summary>
        /// Any exception thrown by Logger.Log is swallowed and the message goes to the console
        /// instead.
        /// </summary>
        public static void TryLogError(string message)
        {
            try
            {
                Logger.Log(message);
            }
            catch (Exception)
            {
                Console.WriteLine(message);
            }
        }
    }
}
