using LitJson;

namespace MMONetworkFrame
{
    /// <summary>
    /// Log sinks of the network frame; the game points them at Debug.Log / Debug.LogError.
    /// </summary>
    public delegate void Log(string msg);

    public delegate void LogError(string msg);

    /// <summary>
    /// Called with each JSON packet a connection receives.
    /// </summary>
    public delegate void JsonPacketProcessor(Connection conn, JsonData json);

    /// <summary>
    /// Called when a connection changes state (lost or shut down).
    /// </summary>
    public delegate void ConnectionChangeCallback(Connection conn);
}
