using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;

namespace ControlValley
{
    /// <summary>
    /// The script's connection to the Crowd Control app on this machine. Everything runs on the
    /// game's thread, once a frame or less, so nothing here may block.
    /// </summary>
    public class ControlClient
    {
        private static readonly IPEndPoint AppEndPoint = new IPEndPoint(IPAddress.Loopback, 58430);
        // A refused try is repeated after this long rather than every frame.
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);

        // Null while not connected; the effect handlers send on it directly.
        public static Socket Socket = null;

        public Dictionary<string, CrowdDelegate> Delegate;
        public Queue<CrowdRequest> Requests = new Queue<CrowdRequest>();
        public bool connect = false;
        public bool connectmsg = false;
        public bool disconnectmsg = false;
        public string message = "";

        private Socket connecting = null;
        private IAsyncResult connectResult = null;
        private DateTime nextTry = DateTime.MinValue;
        // Bytes of a message whose NUL has not arrived yet.
        private readonly List<byte> received = new List<byte>();

        /// <summary>
        /// Keeps the connection: starts a connect without waiting for it, picks up its result on a
        /// later frame, and notices when the app has gone away.
        /// </summary>
        public void NetworkCycle()
        {
            if (Socket != null)
            {
                // A socket that reads as ready with nothing to read has been closed by the app.
                if (Socket.Poll(0, SelectMode.SelectRead) && Socket.Available == 0)
                {
                    Stop();
                    disconnectmsg = true;
                    nextTry = DateTime.Now + RetryDelay;
                }
                return;
            }

            if (connectResult == null)
            {
                if (DateTime.Now < nextTry)
                    return;
                connecting = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                connectResult = connecting.BeginConnect(AppEndPoint, null, null);
                return;
            }

            if (!connectResult.IsCompleted)
                return;
            try
            {
                connecting.EndConnect(connectResult);
                Socket = connecting;
                connect = true;
                connectmsg = true;
            }
            catch (SocketException)
            {
                connecting.Close();
                nextTry = DateTime.Now + RetryDelay;
            }
            connecting = null;
            connectResult = null;
        }

        /// <summary>
        /// Reads what has arrived, splits it on NUL and queues the start requests; a part message
        /// waits for the rest.
        /// </summary>
        public void ClientCycle()
        {
            if (Socket == null || Socket.Available == 0)
                return;

            var buffer = new byte[Socket.Available];
            int count = Socket.Receive(buffer);
            for (int i = 0; i < count; i++)
            {
                if (buffer[i] != 0)
                {
                    received.Add(buffer[i]);
                    continue;
                }

                var req = JsonConvert.DeserializeObject<CrowdRequest>(Encoding.UTF8.GetString(received.ToArray()));
                received.Clear();
                if (!string.IsNullOrEmpty(req.message))
                    message = req.message;
                // Only a start request asks for an effect; keep-alives and the rest get no reply.
                if (req.type == 1)
                    Requests.Enqueue(req);
            }
        }

        public void Stop()
        {
            if (connecting != null)
            {
                connecting.Close();
                connecting = null;
                connectResult = null;
            }
            if (Socket != null)
            {
                Socket.Close();
                Socket = null;
            }
            received.Clear();
            connect = false;
        }

        /// <summary>
        /// Writes one message as JSON and a NUL. Callers send whether or not the app is there, so
        /// with no open socket, or one the app has just left, the message is dropped.
        /// </summary>
        internal static void SendMessage(Socket socket, object message)
        {
            if (socket == null || !socket.Connected)
                return;
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message) + "\0");
            try
            {
                socket.Send(bytes);
            }
            catch (SocketException)
            {
            }
        }
    }
}
