namespace ControlValley
{
    /// <summary>
    /// A request as the Crowd Control app sends it; Newtonsoft fills the fields by their wire
    /// names.
    /// </summary>
    public class CrowdRequest
    {
        public int id;
        public string code;
        public int quantity;
        // Milliseconds; 0 when the app asks for no duration.
        public int duration;
        // 0 test, 1 start, 2 stop, 255 keep-alive.
        public int type;
        public string message;

        public int GetReqID()
        {
            return id;
        }

        public string GetReqCode()
        {
            return code;
        }
    }
}
