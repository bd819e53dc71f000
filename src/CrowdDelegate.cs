namespace ControlValley
{
    /// <summary>
    /// Handles one effect request for its code and returns the reply to send.
    /// </summary>
    public delegate CrowdResponse CrowdDelegate(ControlClient client, CrowdRequest req);
}
