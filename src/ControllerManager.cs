using UnityEngine;
using LorreNex.FinalSpike;

using Rewired;


public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Controller for the first player
    /// </summary>
    public static Player player1;
    /// <summary>
    /// Controller for the second player
    /// </summary>
    public static Player player2;

    private void Awake()
    {
        // Initialize controllers
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        // Controller connect and disconnect callbacks
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;

        player1.controllers.hasKeyboard = true;
        player2.controllers.hasKeyboard = true;
    }

    /// <summary>
    /// Callback for when a controller gets connected
    /// </summary>
    /// <param name="args"></param>
    static void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);

        foreach (ButtonPromptScript b in FindObjectsOfType<ButtonPromptScript>())    b.ReloadGlyphs();
    }

    /// <summary>
    /// Callback for when a controller gets disconnected
    /// </summary>
    /// <param name="args"></param>
    static void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
    }

    static void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
    {
        Joystick j = ReInput.controllers.GetJoystick(args.controllerId);

        // Remove the controller from any player that has it assigned
        foreach (Player p in ReInput.players.Players)
        {
            if (p.controllers.joystickCount > 0 && p.controllers.Joysticks[0] == j)
            {
                p.controllers.RemoveController(j);
                p.controllers.hasKeyboard = true;
            }
        }

        foreach (ButtonPromptScript b in FindObjectsOfType<ButtonPromptScript>()) b.ReloadGlyphs();
    }

    private static void AssignJoystickToNextOpenPlayer(Joystick j)
    {
        foreach (Player p in ReInput.players.Players)
        {
            if (p.controllers.joystickCount > 0) continue;

            p.controllers.AddController(j, true);
            p.controllers.hasKeyboard = false;
            return;
        }
    }

    public static void ReInit()
    {
        player1 = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);

        // Controller connect and disconnect callbacks
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
    }
}
