// Stand-in for Rewired's Player (Rewired input plugin, not available here): actions read from the keyboard the host holds
// through the player's keyboard map, its controllers and its map categories; only the members the game's scripts call.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        public int id { get; }
        public string descriptiveName { get; }
        public readonly ControllerHelper controllers;

        internal Player(ReInput.PlayerConfig config)
        {
            id = config.id;
            descriptiveName = config.descriptiveName;
            controllers = new ControllerHelper(config.keyboard);
        }

        public bool GetButton(string actionName) { return Value(ReInput.mapping.GetAction(actionName), Host.HeldKeys) != 0; }
        public bool GetButton(int actionId) { return Value(ReInput.Action(actionId), Host.HeldKeys) != 0; }
        public bool GetButtonDown(string actionName) { return Down(ReInput.mapping.GetAction(actionName)); }
        public bool GetButtonDown(int actionId) { return Down(ReInput.Action(actionId)); }
        public bool GetButtonUp(string actionName) { return Down(ReInput.mapping.GetAction(actionName), true); }
        public float GetAxisRaw(string actionName) { return Value(ReInput.mapping.GetAction(actionName), Host.HeldKeys); }

        private bool Down(InputAction action, bool up = false)
        {
            bool now = Value(action, Time.inFixedStep && !up ? ReInput.heldSinceFixed : Host.HeldKeys) != 0;
            bool before = Value(action, Time.inFixedStep ? ReInput.heldAtFixed : Host.PreviousKeys) != 0;
            return up ? before && !now : now && !before;
        }

        // Sum of the held keys bound to the action (+1 or -1 by their axis contribution); a disabled category reads as nothing.
        private float Value(InputAction action, HashSet<KeyCode> keys)
        {
            ReInput.Sync();
            if (!controllers.hasKeyboard || controllers.maps.disabled.Contains(action.category)) return 0f;
            // Only the player's keyboard map is read, so a gamepad assigned to the player never
            // moves an action in this stub, unlike Rewired, which also reads the player's
            // joysticks.
            float value = controllers.keyboardMap.Where(m => m.action == action.name && keys.Contains(m.keyCode))
                .Sum(m => m.axisContribution == Pole.Positive ? 1f : -1f);
            return Mathf.Clamp(value, -1f, 1f);
        }

        public sealed class ControllerHelper
        {
            public bool hasKeyboard = true;
            public readonly MapHelper maps;
            internal readonly List<ActionElementMap> keyboardMap;
            private readonly List<Joystick> joysticks = new List<Joystick>();

            internal ControllerHelper(List<ActionElementMap> keyboard) { keyboardMap = keyboard; maps = new MapHelper(this); }

            public Keyboard Keyboard { get { return hasKeyboard ? ReInput.keyboard : null; } }
            public IList<Joystick> Joysticks { get { return joysticks; } }
            public int joystickCount { get { return joysticks.Count; } }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                var joystick = (Joystick)controller;
                if (removeFromOtherPlayers) foreach (Player p in ReInput.players.Players) p.controllers.RemoveController(joystick);
                if (!joysticks.Contains(joystick)) joysticks.Add(joystick);
            }

            public void RemoveController(Controller controller) { joysticks.Remove(controller as Joystick); }
        }

        public sealed class MapHelper
        {
            internal readonly HashSet<string> disabled = new HashSet<string>();
            private readonly ControllerHelper owner;

            internal MapHelper(ControllerHelper owner) { this.owner = owner; }

            public void SetMapsEnabled(bool state, string categoryName)
            {
                ReInput.Sync();
                if (state) disabled.Remove(categoryName);
                else disabled.Add(categoryName);
            }

            public void SetAllMapsEnabled(bool state)
            {
                ReInput.Sync();
                disabled.Clear();
                if (!state) disabled.UnionWith(ReInput.config.actions.Select(a => a.category));
            }

            public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
            {
                string action = ReInput.Action(actionId).name;
                // The controller's type alone picks the maps here, not which controller it is,
                // while Rewired searches the maps of the given controller.
                return Maps(controller.type, skipDisabledMaps).FirstOrDefault(m => m.action == action);
            }

            public IEnumerable<ActionElementMap> ButtonMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                return Maps(controllerType, skipDisabledMaps).Where(m => m.action == actionName && m.elementType == "Button");
            }

            public IEnumerable<ActionElementMap> AxisMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps)
            {
                return Maps(controllerType, skipDisabledMaps).Where(m => m.action == actionName && m.elementType == "Axis");
            }

            // The keyboard map is the player's own; an assigned gamepad uses the configuration's one layout.
            private IEnumerable<ActionElementMap> Maps(ControllerType type, bool skipDisabled)
            {
                List<ActionElementMap> list = type == ControllerType.Keyboard ? owner.keyboardMap
                    : owner.joystickCount > 0 ? ReInput.config.joystick.elements : new List<ActionElementMap>();
                return list.Where(m => !skipDisabled || !disabled.Contains(ReInput.mapping.GetAction(m.action).category));
            }
        }
    }
}
