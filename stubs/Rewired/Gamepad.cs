// Stand-in for plugging in and pulling out the gamepad (hardware that Rewired detects, not available here): the host-facing side.
namespace UnityEngine
{
    public static partial class Host
    {
        public static void ConnectGamepad() { Rewired.ReInput.Connect(); }
        public static void DisconnectGamepad() { Rewired.ReInput.Disconnect(); }
    }
}
