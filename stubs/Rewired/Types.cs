// Stand-in for Rewired's controllers, actions, element maps and enums (Rewired input plugin, not available here): only the members the game's scripts call.
using System;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Joystick }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }

    public class Controller
    {
        public ControllerType type { get; internal set; }
        internal int id;
        internal string name;
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() { type = ControllerType.Keyboard; name = "Keyboard"; }
    }

    public sealed class Joystick : Controller
    {
        public Guid hardwareTypeGuid { get; internal set; }
        internal Joystick() { type = ControllerType.Joystick; }
    }

    public sealed class InputAction
    {
        public int id;
        public string name;
        [JsonInclude] internal string category;
    }

    // One binding of an action to a controller element, as listed in Input.json.
    public sealed class ActionElementMap
    {
        public int elementIdentifierId;
        public AxisRange axisRange;
        public KeyCode keyCode;
        public Pole axisContribution;
        [JsonInclude] internal string action;
        [JsonInclude] internal string elementType = "Button";
    }

    public sealed class ControllerStatusChangedEventArgs
    {
        public string name { get; }
        public int controllerId { get; }
        public ControllerType controllerType { get; }
        internal ControllerStatusChangedEventArgs(Controller c) { name = c.name; controllerId = c.id; controllerType = c.type; }
    }
}

namespace Rewired.Data.Mapping
{
    // A gamepad layout reference as serialized in a scene or prefab: {"guid": "..."}.
    [Serializable]
    public class HardwareJoystickMap
    {
        public string guid;
        public Guid Guid { get { return new Guid(guid); } }
    }
}

namespace Rewired.Platforms
{
    // SelectScreenManager imports this namespace without using any of its types.
    internal static class Unused { }
}
