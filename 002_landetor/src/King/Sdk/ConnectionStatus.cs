using System.Runtime.InteropServices;

namespace King.Sdk
{
    /// <summary>
    /// Returned by value from ksdk_graph_get_connection_status: { int state; }.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ConnectionStatus
    {
        public ConnectionState State;
    }
}
