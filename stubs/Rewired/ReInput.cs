// Stand-in for Rewired's ReInput (Rewired input plugin, not available here): the players, actions and gamepad of the
// project's input configuration (ProjectSettings/Input.json) and the controller events; only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal class Config
        {
            public List<InputAction> actions;
            public List<PlayerConfig> players;
            public JoystickConfig joystick;
        }
        internal class PlayerConfig { public int id; public string descriptiveName; public List<ActionElementMap> keyboard; }
        internal class JoystickConfig { public string name; public Guid hardwareTypeGuid; public List<ActionElementMap> elements; }

        public sealed class PlayerHelper
        {
            public IList<Player> Players { get { Sync(); return playerList; } }
            public Player GetPlayer(int playerId) { return Players.First(p => p.id == playerId); }
        }

        public sealed class ControllerHelper
        {
            public Joystick GetJoystick(int joystickId) { Sync(); return joysticks.FirstOrDefault(j => j.id == joystickId); }
        }

        public sealed class MappingHelper
        {
            public InputAction GetAction(string actionName) { Sync(); return config.actions.FirstOrDefault(a => a.name == actionName); }
        }

        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent, ControllerDisconnectedEvent, ControllerPreDisconnectEvent;

        internal static Config config;
        internal static readonly Keyboard keyboard = new Keyboard();
        private static List<Player> playerList;
        private static readonly List<Joystick> joysticks = new List<Joystick>();
        private static int sceneLoad = -1;
        // Rewired's FixedUpdate loop: in a fixed step, a key held in any frame since the last fixed step reads as pressed,
        // against the keys held at the last fixed step.
        internal static readonly HashSet<KeyCode> heldSinceFixed = new HashSet<KeyCode>(), heldAtFixed = new HashSet<KeyCode>();

        static ReInput()
        {
            Host.ResetHooks += () => { config = null; sceneLoad = -1; joysticks.Clear(); heldSinceFixed.Clear(); heldAtFixed.Clear(); };
            Host.FrameStart += () => heldSinceFixed.UnionWith(Host.HeldKeys);
            Host.PhysicsStep += () => { heldAtFixed.Clear(); heldAtFixed.UnionWith(Host.HeldKeys); heldSinceFixed.Clear(); };
        }

        // Loads the configuration on first use. Like Rewired's Input Manager placed in each scene, every scene starts with all
        // maps enabled and no event handlers (the scripts disable maps when leaving a scene and never enable "Player" again).
        internal static void Sync()
        {
            if (config == null)
            {
                var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
                config = JsonSerializer.Deserialize<Config>(File.ReadAllText(Path.Combine(Host.DataPath, "ProjectSettings", "Input.json")), options);
                playerList = config.players.Select(p => new Player(p)).ToList();
            }
            if (sceneLoad == Host.SceneLoads) return;
            sceneLoad = Host.SceneLoads;
            foreach (Player p in playerList) p.controllers.maps.SetAllMapsEnabled(true);
            ControllerConnectedEvent = ControllerDisconnectedEvent = ControllerPreDisconnectEvent = null;
        }

        internal static InputAction Action(int id) { Sync(); return config.actions.FirstOrDefault(a => a.id == id); }

        // The gamepad appears, goes to the first player without a joystick (Rewired's auto-assign), then the event is raised.
        internal static void Connect()
        {
            Sync();
            if (joysticks.Count > 0) return;
            var j = new Joystick { id = 0, name = config.joystick.name, hardwareTypeGuid = config.joystick.hardwareTypeGuid };
            joysticks.Add(j);
            playerList.FirstOrDefault(p => p.controllers.joystickCount == 0)?.controllers.AddController(j, true);
            Raise(ControllerConnectedEvent, j);
        }

        internal static void Disconnect()
        {
            Sync();
            if (joysticks.Count == 0) return;
            Joystick j = joysticks[0];
            Raise(ControllerPreDisconnectEvent, j);
            foreach (Player p in playerList) p.controllers.RemoveController(j);
            joysticks.Remove(j);
            Raise(ControllerDisconnectedEvent, j);
        }

        private static void Raise(Action<ControllerStatusChangedEventArgs> handlers, Controller c)
        {
            if (handlers != null) Host.Guard(() => handlers(new ControllerStatusChangedEventArgs(c)));
        }
    }
}
