using System.Net.Sockets;

namespace ControlValley
{
    /// <summary>
    /// Tells the app whether the effect with this code can be picked now; not tied to a request.
    /// </summary>
    public class CrowdStatus
    {
        public enum Status
        {
            STATUS_READY = 0x82,
            STATUS_NOTREADY = 0x83
        }

        public int id;
        public string code;
        public Status status;
        public string message;
        // 1 marks an effect status message.
        public int type = 1;

        public CrowdStatus(int id, string code, Status status, string message)
        {
            this.id = id;
            this.code = code;
            this.status = status;
            this.message = message;
        }

        public void Send(Socket socket)
        {
            ControlClient.SendMessage(socket, this);
        }
    }
}
