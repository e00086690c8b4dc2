/*
 * At Awake, builds a table of controller button sprites for each joystick map assigned in the
 * inspector. The data comes from a JSON lookup file in streaming assets, keyed by joystick GUID.
 * For each GUID, the file gives an image folder, a button count and one relative image name per
 * index. Each index becomes a ButtonEntry whose element id equals that index. The static lookups
 * go through the single Instance: they find the controller whose joystick GUID matches, then
 * return the sprite for an element id and axis range.
 */
using UnityEngine;
using System;

public class ControllerButtons : MonoBehaviour
{
    private SimpleJSON.JSONNode lookupTable;
    private string dirPath;

    /// <summary>
    /// One controller, holding its Rewired joystick map and the button sprites filled in at Awake.
    /// </summary>
    [System.Serializable]
    private class ControllerEntry
    {
        public string name;
        public Rewired.Data.Mapping.HardwareJoystickMap joystick;
        public ButtonEntry[] buttons;

        //returns the sprite the controller entry has for the button given
        // return null if nothing was found
        public Sprite GetButton(int elementIdentifierId, Rewired.AxisRange axisRange)
        {
            if (buttons == null)
            { return null; }

            // Returns at the first entry with a matching id, even when that entry gives null for
            // the requested range.
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i] == null) continue;
                if (buttons[i].elementIdentifierId != elementIdentifierId) continue;
                return buttons[i].GetButton(axisRange);
            }
            return null;
        }
    }

    [System.Serializable]
    private class ButtonEntry
    {
        public int elementIdentifierId;
        public Sprite button;
        public Sprite buttonPos;
        public Sprite buttonNeg;

        public Sprite GetButton(Rewired.AxisRange axisRange)
        {
            switch (axisRange)
            {
                case Rewired.AxisRange.Full:
                    return button;

                case Rewired.AxisRange.Positive:
                    // The half-axis ranges fall back to the full sprite when no directional sprite
                    // is set, and any other range value returns null.
                    return buttonPos != null ? buttonPos : button;

                case Rewired.AxisRange.Negative:
                    return buttonNeg != null ? buttonNeg : button;
            }
            return null;
        }
    }

    [SerializeField] private ControllerEntry[] controllers;
    private static ControllerButtons Instance;

    private void Awake()
    {
        Instance = this;

        lookupTable = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/ControllerLookupTable.json");

        for (int i = 0; i < Instance.controllers.Length; i++)
        {
            // TotalCount sets how many entries this controller gets, with ids running from 0 to
            // TotalCount-1.
            int totalButtonCount = lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["buttonInfo"]["TotalCount"].AsInt;
            Instance.controllers[i].buttons = new ButtonEntry[totalButtonCount];

            for (int j = 0; j < totalButtonCount; j++)
            {
                ButtonEntry b = new ButtonEntry();
                // The resource path is Images/UI/, then imgFolderLoc, then the name stored under
                // the index's string key; for example, j=3 reads key "3".
                string buttonPath = "Images/UI/" + lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["imgFolderLoc"] + lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["buttonInfo"][j.ToString()].Value;
                b.elementIdentifierId = j;

                if (Resources.Load<Sprite>(buttonPath) == null)
                {
                }
                else
                {
                    b.button = Resources.Load<Sprite>(buttonPath);
                }

                // Directional variants are looked up by appending " +" or " -" to the same path.
                // Missing variants reuse the base sprite, which may itself be null.
                if (Resources.Load<Sprite>(buttonPath + " +") == null)
                {
                    b.buttonPos = Resources.Load<Sprite>(buttonPath);
                }
                else
                {
                    b.buttonPos = Resources.Load<Sprite>(buttonPath + " +");
                }
                if (Resources.Load<Sprite>(buttonPath + " -") == null)
                {
                    b.buttonNeg = Resources.Load<Sprite>(buttonPath);
                }
                else
                {
                    b.buttonNeg = Resources.Load<Sprite>(buttonPath + " -");
                }
                controllers[i].buttons[j] = b;
            }
        }
    }

    //returns the sprite the controller entry has for the button given
    // return null if nothing was found
    public static Sprite GetButton(Guid joystickGuid, int elementIdentifierId, Rewired.AxisRange axisRange)
    {
        // A missing instance or a missing controller array gives null rather than an error.
        if (Instance == null)
        {
            return null;
        }
        if (Instance.controllers == null)
        {
            return null;
        }

        for (int i = 0; i < Instance.controllers.Length; i++)
        {
            if (Instance.controllers[i] == null)
                continue;
            if (Instance.controllers[i].joystick == null)
                continue;
            if (Instance.controllers[i].joystick.Guid != joystickGuid)
                continue;
            return Instance.controllers[i].GetButton(elementIdentifierId, axisRange);
        }
        return null;
    }

    /// <summary>
    /// Loads any sprite by file name from the matching controller's image folder. When several
    /// controllers match, the last one wins; when none match, the result is null.
    /// </summary>
    public static Sprite GetSpriteWithName(Guid joystickGuid, string key)
    {
        Sprite sprite = null;

        for (int i = 0; i < Instance.controllers.Length; i++)
        {
            if (Instance.controllers[i].joystick.Guid == joystickGuid)
            {
                sprite = Resources.Load<Sprite>("Images/UI/" + Instance.lookupTable[Instance.controllers[i].joystick.Guid.ToString()]["imgFolderLoc"] + key);
            }
        }
        return sprite;
    }
}
