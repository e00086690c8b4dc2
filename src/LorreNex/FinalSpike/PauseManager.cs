using UnityEngine;
using Rewired;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
// import section and audio classes
using UnityEngine.Audio;

namespace LorreNex.FinalSpike
{
    public class PauseManager : MonoBehaviour
    {
        // a reference to our instance of this class
        public static PauseManager instance = null;
        EventSystem eventSys;
        GameObject pauseMenu;
        GameObject buttonPromptObj;
        public static bool IsPaused = false;
        // the player whose settings we are currently handling
        Player pauseOwner;

        void Start()
        {
            instance = this;
            eventSys = GameObject.Find("Rewired Event System").GetComponent<EventSystem>();
            pauseMenu = GameObject.Find("PauseMenu");
            pauseMenu.SetActive(false);

            buttonPromptObj = transform.FindAnyChild<Transform>("ButtonPrompts_Horizontal").gameObject;
            buttonPromptObj.SetActive(false);
        }

        void Update()
        {
            // use the start button to handle pausing
            if (GameManager.Instance.CurrentGameState == GameStates.PLAY)
            {
                if (ControllerManager.player1.GetButtonDown("Start"))
                {
                    TogglePause(ControllerManager.player1);
                }
                else if (ControllerManager.player2.GetButtonDown("Start"))
                {
                    TogglePause(ControllerManager.player2);
                }
            }
        }

        // this function handles pausing
        public void TogglePause(Player source)
        {
            // throw logic into the appropriate if statements
            // to handle getting who paused and logging that
            if (IsPaused == false)
            {
                // make sure we don't override the original pauser
                if (pauseOwner == null)
                {
                    pauseMenu.SetActive(true);

                    // show the on screen button prompts for the pausing player
                    buttonPromptObj.SetActive(true);

                    // Set the time scale to zero to pause the game
                    Time.timeScale = 0;
                    pauseOwner = source;
                    // handle map enabling here
                    source.controllers.maps.SetMapsEnabled(true, "UI");
                    
                    // modify the UI based upon who pressed the start button (a player's name)

                    // Change the name text to the appropriate source
                    pauseMenu.transform.Find("PauseHeader").GetComponent<Text>().text = pauseOwner.descriptiveName + " Paused";

                    // Now, make sure to set the "Continue" button
                    // as the focus of the Event System so that on
                    // submit will count as a click on the "Continue" button
                    eventSys.SetSelectedGameObject(pauseMenu.transform.Find("ResumeBtn").gameObject);

                    // call ApplyPauseSnapshot to muffle the music.
                    AudioManager.instance.ApplyPauseSnapshot();

                    foreach (var item in buttonPromptObj.GetComponentsInChildren<ButtonPromptScript>())
                    {
                        item.playerID = source.id;
                        item.ReloadGlyphs();
                    }
                }
            }

            // the original pausing player presses start again to resume the game via this code
            else if (IsPaused == true)
            {
                if (source == pauseOwner)
                {
                    // Resume the game
                    eventSys.SetSelectedGameObject(null);
                    buttonPromptObj.SetActive(false);
                    pauseMenu.SetActive(false);

                    // Set the time scale to one to resume the game
                    Time.timeScale = 1;
                    // stop the players from touching the UI Maps
                    source.controllers.maps.SetMapsEnabled(false, "UI");

                    // call ApplyNormalSnapshot to clear the volume.
                    AudioManager.instance.ApplyNormalSnapshot();

                    pauseOwner = null;
                }
            }

            // the game stays paused while a player owns the pause
            IsPaused = pauseOwner != null;
        }

        // this function is for exiting the game when a player is paused
        public void StopPause()
        {
            eventSys.SetSelectedGameObject(null);
            buttonPromptObj.SetActive(false);
            pauseMenu.SetActive(false);

            // if we don't reset the time scale on exit the game will pause no matter what from here on out
            Time.timeScale = 1;

            // also need to reset is paused to be safe
            IsPaused = false;
            pauseOwner = null;

            // call ApplyNormalSnapshot to clear the volume.
            AudioManager.instance.ApplyNormalSnapshot();

            // loop through the players and disable their maps
            foreach (Player player in ReInput.players.Players)
            {
                player.controllers.maps.SetMapsEnabled(false, "UI");
            }
        }
    }
}
