using System.Net.Sockets;

namespace ControlValley
{
    /// <summary>
    /// The reply to one effect request, tied to it by id.
    /// </summary>
    public class CrowdResponse
    {
        public enum Status
        {
            STATUS_SUCCESS = 0,
            STATUS_FAILURE = 1,
            STATUS_RETRY = 3,
            STATUS_RUNNING = 5,
            STATUS_PAUSED = 6,
            STATUS_RESUMED = 7,
            STATUS_FINISHED = 8
        }

        public int id;
        public Status status;
        public string message;
        // Milliseconds left of a timed effect.
        public int timeRemaining;
        // 0 marks a reply to an effect request.
        public int type = 0;

        public CrowdResponse(int id, Status status, string message, int timeRemaining)
        {
            this.id = id;
            this.status = status;
            this.message = message;
            this.timeRemaining = timeRemaining;
        }

        public void Send(Socket socket)
        {
            ControlClient.SendMessage(socket, this);
        }
    }
}
