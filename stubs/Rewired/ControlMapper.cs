// Stand-in for Rewired's ControlMapper (Rewired input plugin, not available here): the controls screen opens and closes; only the members the game's scripts call.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
    public class ControlMapper : MonoBehaviour
    {
        // What closing the screen does in the scene (set by the scene that holds the mapper).
        public Action ScreenClosed;

        public void Open() { gameObject.SetActive(true); }

        public void Close(bool save)
        {
            if (!gameObject.activeSelf) return;
            gameObject.SetActive(false);
            ScreenClosed?.Invoke();
        }
    }
}
