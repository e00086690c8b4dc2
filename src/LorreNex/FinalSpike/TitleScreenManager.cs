/*
 * Runs the title scene: an opening tween plays, the scene waits for Start from either player, then
 * slides the menus in and moves between them with DOTween sequences. Each menu change turns off UI
 * input, animates, and then sets the state from the new menu's name. That state picks the selected
 * control and the visible button prompts. Match settings live in a JSON file under the streaming
 * assets folder; they are read into the dropdowns and toggles at start and written back on save.
 * Choosing a match, or Start in exhibition mode, fades out and loads the loading scene.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Rewired;
using Rewired.UI.ControlMapper;
using SimpleJSON;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class TitleScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the last instance that woke; other objects reach this manager through
        /// it.
        /// </summary>
        public static TitleScreenManager Instance = null;

        /// <summary>
        /// Starts as the enum's default value; Update treats INITIALIZE as "waiting for Start" and
        /// every other value as "menus active".
        /// </summary>
        private TitleScreenStates currentState;

        public TitleScreenStates CurrentState
        {
            get { return currentState; }
        }

        /// <summary>
        /// Updated only when SetCurrentState gets a state different from the current one, so a
        /// repeated call keeps the older previous state.
        /// </summary>
        private TitleScreenStates previousState;

        public TitleScreenStates PreviousState
        {
            get { return previousState; }
        }

        public GameObject mainMenu;
        public GameObject gameTypeMenu;
        public GameObject optionsMenu;
        public GameObject matchSetMenu;
        public GameObject controlsMenu;
        public GameObject soundMenu;
        public GameObject creditsMenu;

        public GameObject versionInfo;

        public Image titleImage;
        /// <summary>
        /// Full-screen image faded to opaque before a scene load or quit; the scene change or quit
        /// waits for that fade to finish.
        /// </summary>
        public Image fader;

        //Match Settings

        public Dropdown matchPointDropdownMenu;
        /// <summary>
        /// The option texts must be numbers, except the last option, which stands for "no time
        /// limit" and is saved as -1.
        /// </summary>
        public Dropdown matchTimerDropdownMenu;
        public Toggle camShakeToggle;
        public Toggle twoPointsToggle;
        public Toggle ballSwitchToggle;

        /// <summary>
        /// When true, Start skips the menus and goes straight to LoadSelectScreen; currentMenu is
        /// then never set.
        /// </summary>
        public static bool ExhibitionMode;

        /// <summary>
        /// The menu being shown or slid in. MenuSwitch's callbacks read this field when they fire,
        /// not when the sequence is built.
        /// </summary>
        private GameObject currentMenu;
        private GameObject previousMenu;
        /// <summary>
        /// Awake reads entries 0 and 1, so the list needs at least two containers. Update relabels
        /// each container's second-to-last child, so each container needs at least two children.
        /// </summary>
        public List<GameObject> controlPromptContainer;
        /// <summary>
        /// Every prompt object from the first two containers, gathered once in Awake and shown or
        /// hidden as a group.
        /// </summary>
        private List<GameObject> prompts;

        /// <summary>
        /// Stays false until the opening sequence ends, so pressing Start during the title slam
        /// does nothing.
        /// </summary>
        private bool allowStartInput;
        private bool menuActive;
        /// <summary>
        /// Blocks a second MenuSwitch until the running switch sequence completes; only
        /// SwitchSequenceComplete clears it.
        /// </summary>
        private bool isSwitchingMenu;

        private Sequence openingSequence;
        private Sequence menuSequence;

        /// <summary>
        /// Resting local position of every menu. Menus are placed 2500 units to its left to slide
        /// in from offscreen.
        /// </summary>
        private Vector3 menuHomePos = Vector3.zero;

        /// <summary>
        /// Match settings as loaded or reset. SaveMatchSettings builds a fresh object and doesn't
        /// write into this one.
        /// </summary>
        private JSONNode gamePrefs;

        /// <summary>
        /// Sets up the singleton and hides the menus before the first frame. It loads the saved
        /// match settings into the UI and builds the opening sequence, which ends by letting Start
        /// be pressed.
        /// </summary>
        private void Awake()
        {
            //Initialize DOTween
            DOTween.Init();

            //Singleton

            Instance = this;

            //Reset Game Manager

            GameManager.CurrentGameType = GameType.NONE;

            //Pre-emptively cull out menu items

            mainMenu.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
            // The main menu is made transparent and non-interactive here. It only becomes visible
            // at 1.25 s into the menu sequence that Start triggers.
            mainMenu.GetComponent<CanvasGroup>().interactable = false;

            // These menus can't take clicks until MenuSwitch makes one of them current.
            gameTypeMenu.GetComponent<CanvasGroup>().interactable = false;
            optionsMenu.GetComponent<CanvasGroup>().interactable = false;
            matchSetMenu.GetComponent<CanvasGroup>().interactable = false;
            soundMenu.GetComponent<CanvasGroup>().interactable = false;
            creditsMenu.GetComponent<CanvasGroup>().interactable = false;

            //Version Info initialization

            versionInfo.GetComponent<Text>().text = "VERSION: 1.02";

            //Check for match settings file and initialize it if it doesn't exist

            MatchSettingsCheck();

            //Initialize title

            titleImage.transform.DOScale(5.0f, 0.0f);

            //Create Opening Sequence

            openingSequence = DOTween.Sequence();

            //Backdrop
            openingSequence.Insert(0.0f, GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f));

            //Opening Title Settle
            openingSequence.Append(titleImage.transform.DOScale(1.0f, 0.25f));
            // The title drops from scale 5 to 1 in 0.25 s and then shakes for 0.5 s. The slam
            // sound starts with the shake, so it lands at 0.25 s.
            openingSequence.Append(titleImage.transform.DOShakePosition(0.5f, 30.0f, 30, 90.0f, false).OnStart(() => AudioManager.instance.PlaySFX("TitleSlam")));
            openingSequence.AppendInterval(1.0f);
            // After a further 1 s pause, StartInput runs about 1.75 s into the sequence.
            openingSequence.AppendCallback(() => StartInput());

            // Prompts from both containers go in one list, so show and hide rules apply to both
            // sets together.
            prompts = new List<GameObject>();
            //Set Button Prompts from Container
            foreach (Transform child in controlPromptContainer[0].transform)
            {
                prompts.Add(child.gameObject);
            }

            foreach (Transform child in controlPromptContainer[1].transform)
            {
                prompts.Add(child.gameObject);
            }
        }

        /// <summary>
        /// Loads the match settings file, or creates it with the defaults (score 21, time 300 s,
        /// camera shake on, the two other rules off). In both cases gamePrefs is set before
        /// LoadOptionChanges reads it.
        /// </summary>
        private void MatchSettingsCheck()
        {
            if (File.Exists(Application.streamingAssetsPath + "/MatchSettings.json"))
            {
                gamePrefs = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/MatchSettings.json");

                LoadOptionChanges();
            }
            else
            {
                JSONClass newJsonData = new JSONClass();

                newJsonData["ScoreLimit"].AsInt = 21;
                newJsonData["TimeLimit"].AsInt = 300;
                newJsonData["CamShakeEnabled"].AsBool = true;
                newJsonData["TwoPointsRule"].AsBool = false;
                newJsonData["BallSwitch"].AsBool = false;

                //Write out match settings
                FileIOUtil.WriteJsonToFile(Application.streamingAssetsPath + "/MatchSettings.json", newJsonData);
                // The freshly written defaults are reused as gamePrefs, so the file doesn't have
                // to be read back.
                gamePrefs = newJsonData;

                LoadOptionChanges();
            }
        }

        /// <summary>
        /// Has two modes. While in INITIALIZE with input allowed, it waits for button 11 from
        /// either player. Otherwise, each frame it relabels the confirm prompt for the selected
        /// control and handles Cancel as "back".
        /// </summary>
        private void Update()
        {
            //Title Initialization
            if (currentState == TitleScreenStates.INITIALIZE && allowStartInput == true)
            {
                //Start
                if (ControllerManager.player1.GetButtonDown(11) || ControllerManager.player2.GetButtonDown(11))
                {
                    // Cleared at once, so holding or pressing Start again can't build a second
                    // menu sequence.
                    allowStartInput = false;

                    if (ExhibitionMode == false)
                    {
                        //Get menu button positions

                        Vector3 btn1Pos = mainMenu.transform.Find("StartBtn").position;
                        Vector3 btn2Pos = mainMenu.transform.Find("OptionsBtn").position;
                        Vector3 btn3Pos = mainMenu.transform.Find("CreditsBtn").position;
                        Vector3 btn4Pos = mainMenu.transform.Find("QuitBtn").position;

                        //Set menu button position off screen

                        mainMenu.transform.Find("StartBtn").DOMoveX(-2500.0f, 0.0f);
                        // The four buttons are parked 2500 units apart. Their real x positions
                        // were saved above, and each tween in the sequence below slides one back.
                        mainMenu.transform.Find("OptionsBtn").DOMoveX(-5000.0f, 0.0f);
                        mainMenu.transform.Find("CreditsBtn").DOMoveX(-7500.0f, 0.0f);
                        mainMenu.transform.Find("QuitBtn").DOMoveX(-10000.0f, 0.0f);

                        //Show Prompts
                        foreach (GameObject g in prompts)
                        {
                            // Every prompt is shown first; any prompt listing a Cancel action is
                            // then hidden, since the main menu has no back step.
                            g.SetActive(true);
                            foreach (string s in g.GetComponent<ButtonPromptScript>().prompts)
                            {
                                //Hide Cancel
                                if (s.Contains("Cancel"))
                                {
                                    g.SetActive(false);
                                    break;
                                }
                            }
                        }

                        //Sequence
                        GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOPause();
                        // The endless yoyo fade started in StartInput is paused so it can't fight
                        // the fade-out inserted at time 0.
                        menuSequence = DOTween.Sequence();

                        //Backdrop & Brief Silence
                        menuSequence.Insert(0.0f, GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(0.0f, 0.25f));

                        //Title Settle
                        menuSequence.Insert(0.75f, titleImage.transform.DOMove(GameObject.Find("TitlePos").transform.position, 0.25f));
                        // At 0.75 s the title moves to the TitlePos marker and shrinks to 0.4
                        // scale over 0.25 s, clearing space for the menu.
                        menuSequence.Insert(0.75f, titleImage.transform.DOScale(Vector3.one * 0.4f, 0.25f));

                        //Menu settle & enable interactivity
                        menuSequence.InsertCallback(1.25f, () =>
                        {
                            // The main menu becomes interactive and fades in at 1.25 s, the same
                            // moment the first button starts sliding.
                            mainMenu.GetComponent<CanvasGroup>().interactable = true;
                        });
                        menuSequence.InsertCallback(1.25f, () =>
                        {
                            mainMenu.GetComponent<CanvasGroup>().DOFade(1f, 0.5f);
                        });
                        menuSequence.Insert(1.25f, GameObject.Find("TitlePrompts").GetComponent<CanvasGroup>().DOFade(1f, 0.5f));
                        //Play Button
                        menuSequence.Insert(1.25f, mainMenu.transform.Find("StartBtn").DOMoveX(btn1Pos.x, 0.25f).OnComplete(() =>
                        {
                            // Each button takes 0.25 s, so Start lands at 1.5 s, Options at 1.75
                            // s, Credits at 2.0 s and Quit at 2.25 s. Each landing shakes the
                            // whole menu.
                            mainMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false);
                        }));

                        //Options Button
                        menuSequence.Insert(1.5f, mainMenu.transform.Find("OptionsBtn").DOMoveX(btn2Pos.x, 0.25f).OnComplete(() =>
                        {
                            mainMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false);
                        }));

                        //Credits Button
                        menuSequence.Insert(1.75f, mainMenu.transform.Find("CreditsBtn").DOMoveX(btn3Pos.x, 0.25f).OnComplete(() =>
                        {
                            mainMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false);
                        }));

                        //Quit Button
                        menuSequence.Insert(2.0f, mainMenu.transform.Find("QuitBtn").DOMoveX(btn4Pos.x, 0.25f).OnComplete(() =>
                        {
                            mainMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false);
                        }));

                        // These title shakes, and the sounds below, are timed to the four button
                        // landings at 1.5, 1.75, 2.0 and 2.25 s.
                        menuSequence.Insert(1.5f, titleImage.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                        menuSequence.Insert(1.75f, titleImage.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                        menuSequence.Insert(2.0f, titleImage.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                        menuSequence.Insert(2.25f, titleImage.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));

                        //Play Sound

                        menuSequence.InsertCallback(1.5f, () => AudioManager.instance.PlaySFX("SelectSlam"));
                        // One slam sound per button landing.
                        menuSequence.InsertCallback(1.75f, () => AudioManager.instance.PlaySFX("SelectSlam"));
                        menuSequence.InsertCallback(2.0f, () => AudioManager.instance.PlaySFX("SelectSlam"));
                        menuSequence.InsertCallback(2.25f, () => AudioManager.instance.PlaySFX("SelectSlam"));
                        // At 2.5 s the Start button is selected, so the first directional input
                        // has a target.
                        menuSequence.InsertCallback(2.5f, () => EventSystem.current.SetSelectedGameObject(mainMenu.transform.Find("StartBtn").gameObject));
                        menuSequence.InsertCallback(2.5f, () =>
                        {
                            // Only player 1's UI maps are turned on here. SwitchSequenceComplete
                            // later turns them on for every player.
                            ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                        });

                        menuActive = true;

                        //Set Current Menu to Main Menu
                        currentMenu = mainMenu;

                        //Switch to the main menu state once the sequence completes
                        menuSequence.OnComplete(() =>
                        {
                            // The state stays INITIALIZE until the whole sequence ends. Update
                            // meanwhile takes the other branch, but the Cancel check there skips
                            // INITIALIZE.
                            SetCurrentState(TitleScreenStates.MAIN);
                        });
                    }
                    //Exhibition Mode Shortcut
                    else
                    {
                        // Exhibition mode leaves currentMenu null; LoadSelectScreen checks
                        // ExhibitionMode before touching it.
                        LoadSelectScreen();
                    }
                }
            }
            else
            {
                // This branch also runs during INITIALIZE before Start is allowed; only the Cancel
                // handling below checks the state.
                if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null)
                {
                    // Pressing submit on the SFX slider plays a sample sound at the current effect
                    // volume setting.
                    if (EventSystem.current.currentSelectedGameObject == GameObject.Find("SFXSlider"))
                    {
                        if (ControllerManager.player1.GetButtonDown("UISubmit") || ControllerManager.player2.GetButtonDown("UISubmit"))
                        {
                            AudioManager.instance.PlaySFX("Jump");
                        }
                    }

                    // Runs every frame. It sets the second-to-last prompt in each container to
                    // "Play Sound" on the SFX slider and "Select" everywhere else.
                    switch (EventSystem.current.currentSelectedGameObject.name)
                    {
                        default:
                            for (int i = 0; i < controlPromptContainer.Count; i++)
                            {
                                controlPromptContainer[i].transform.GetChild(controlPromptContainer[i].transform.childCount - 2).GetComponent<ButtonPromptScript>().ChangeLabelText("Select");
                            };
                            break;
                        case "SFXSlider":
                            for (int i = 0; i < controlPromptContainer.Count; i++)
                            {
                                controlPromptContainer[i].transform.GetChild(controlPromptContainer[i].transform.childCount - 2).GetComponent<ButtonPromptScript>().ChangeLabelText("Play Sound");
                            };
                            break;
                    }
                }

                //Title Controls
                if (ControllerManager.player1.GetButtonDown("UICancel") || ControllerManager.player2.GetButtonDown("UICancel"))
                {
                    //Back

                    if (currentState != TitleScreenStates.INITIALIZE && currentState != TitleScreenStates.MAIN)
                    {
                        // Every menu except Controls goes back straight to the main menu,
                        // including the match and sound settings submenus.
                        switch (currentState)
                        {
                            case TitleScreenStates.MAIN:
                                break;
                            case TitleScreenStates.GAMETYPE:
                            case TitleScreenStates.OPTIONS:
                            case TitleScreenStates.OPT_MATCHSETTINGS:
                            case TitleScreenStates.OPT_SOUNDSETTINGS:
                            case TitleScreenStates.CREDITS:
                                {
                                    MenuSwitch(mainMenu);

                                    AudioManager.instance.PlaySFX("UICancel");

                                    break;
                                }
                            // In the Controls state only the cancel sound plays; this method
                            // doesn't switch menus here.
                            case TitleScreenStates.CONTROLS:
                                {
                                    AudioManager.instance.PlaySFX("UICancel");
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by the opening sequence. It starts the endless pulse of the instruction text and
        /// then lets Start be read.
        /// </summary>
        private void StartInput()
        {
            // Infinite yoyo loop over 1 s each way. The menu sequence pauses it before fading the
            // text out.
            GameObject.Find("Instruction Text").GetComponent<CanvasGroup>().DOFade(1f, 1f).SetLoops(-1, LoopType.Yoyo);
            allowStartInput = true;
        }

        /// <summary>
        /// Moves from currentMenu to newMenu with one of three animations: a slide out and slide in
        /// between ordinary menus, a slide in only when leaving Controls, or a slide out only when
        /// entering Controls. UI maps stay off for all players until the sequence completes.
        /// </summary>
        public void MenuSwitch(GameObject newMenu)
        {
            if (isSwitchingMenu == false)
            {
                // Set before anything else so that calls from UI events during the animation are
                // dropped.
                isSwitchingMenu = true;

                EventSystem.current.SetSelectedGameObject(null);

                Sequence menuSwitchSequence = DOTween.Sequence();

                // Completion sets the state and turns input back on. A null newMenu leaves the
                // sequence empty.
                menuSwitchSequence.OnComplete(() => SwitchSequenceComplete());

                //Disable interactivity
                foreach (Player p in ReInput.players.Players)
                {
                    // All players lose UI navigation here, including player 2, whose maps the
                    // opening sequence never turned on.
                    p.controllers.maps.SetMapsEnabled(false, "UI");
                }

                if (newMenu != null)
                {
                    //Set references
                    previousMenu = currentMenu;
                    currentMenu = newMenu;

                    // Credits take the whole screen: the title, the version text and every button
                    // prompt are hidden. SetCurrentState brings the title and version back when
                    // the main menu returns.
                    if (newMenu.name == "Credits Menu")
                    {
                        titleImage.DOFade(0.0f, 0.25f);

                        if (versionInfo != null)
                        {
                            versionInfo.GetComponent<CanvasGroup>().DOFade(0.0f, 0.25f);
                        }

                        foreach (GameObject g in prompts)
                        {
                            g.SetActive(false);
                        }
                    }

                    //Append reverse of conventional menu slide
                    if (previousMenu != null)
                    {
                        // Ordinary switch, with times. The old menu slides 2500 left from 0 to
                        // 0.25 s. The new menu snaps offscreen and waits until 0.5 s. Visibility
                        // and interactivity swap instantly. The new menu slides in from 0.5 to
                        // 0.75 s. The shake and slam sound hit at 0.75 s, when it lands.
                        if (previousMenu != controlsMenu && currentMenu != controlsMenu)
                        {
                            // The target is measured from where the old menu sits when the
                            // sequence is built, not from menuHomePos.
                            menuSwitchSequence.Append(previousMenu.transform.DOLocalMoveX(previousMenu.transform.localPosition.x - 2500f, 0.25f));
                            menuSwitchSequence.Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x - 2500f, 0.0f));
                            menuSwitchSequence.AppendInterval(0.25f);
                            menuSwitchSequence.AppendCallback(() =>
                            {
                                // The old menu stops taking clicks only once it is offscreen. It
                                // then turns transparent, so it is hidden before the next menu
                                // becomes visible.
                                previousMenu.GetComponent<CanvasGroup>().interactable = false;
                            });
                            menuSwitchSequence.Append(previousMenu.GetComponent<CanvasGroup>().DOFade(0f, 0.0f));
                            menuSwitchSequence.Append(currentMenu.GetComponent<CanvasGroup>().DOFade(1f, 0.0f));
                            menuSwitchSequence.AppendCallback(() =>
                            {
                                currentMenu.GetComponent<CanvasGroup>().interactable = true;
                            });

                            //Slide in new menu

                            menuSwitchSequence.Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x, 0.25f));
                            // Inserted at 0.75 s to match the moment the new menu's slide-in ends.
                            menuSwitchSequence.Insert(0.75f, currentMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                            menuSwitchSequence.Insert(0.75f, GameObject.Find("TitleContainer").transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                            menuSwitchSequence.Insert(0.75f, GameObject.Find("TitlePrompts").transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));

                            //Play Sound
                            menuSwitchSequence.InsertCallback(0.75f, () => AudioManager.instance.PlaySFX("SelectSlam"));
                        }
                        //Since it's the upper right corner, version info slides really far and takes forever, so we give the appearance of a disjoint switch
                        else if (previousMenu == controlsMenu)
                        {
                            // Leaving Controls: there is no slide-out. The new menu snaps
                            // offscreen, waits 0.25 s, slides in from 0.25 to 0.5 s, and is made
                            // opaque at 0.5 s. The shake, the version text fade-in and the sound
                            // all start at 0.5 s.
                            menuSwitchSequence.Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x - 2500f, 0.0f));
                            menuSwitchSequence.AppendInterval(0.25f);
                            menuSwitchSequence.AppendCallback(() =>
                            {
                                currentMenu.GetComponent<CanvasGroup>().interactable = true;
                            });
                            menuSwitchSequence.Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x, 0.25f));
                            menuSwitchSequence.Append(currentMenu.GetComponent<CanvasGroup>().DOFade(1f, 0.0f));
                            menuSwitchSequence.Insert(0.5f, currentMenu.transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                            menuSwitchSequence.Insert(0.5f, GameObject.Find("TitleContainer").transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                            menuSwitchSequence.Insert(0.5f, GameObject.Find("TitlePrompts").transform.DOShakePosition(0.25f, 60.0f, 60, 90.0f, false));
                            menuSwitchSequence.Insert(0.5f, versionInfo.GetComponent<CanvasGroup>().DOFade(1f, 0.25f));
                            menuSwitchSequence.InsertCallback(0.5f, () => AudioManager.instance.PlaySFX("SelectSlam"));

                        }
                        else if (currentMenu == controlsMenu)
                        {
                            // Entering Controls: the old menu slides out, turns transparent, and
                            // the version text fades over the next 0.25 s. Nothing slides in; the
                            // Controls state opens its mapper once the sequence completes.
                            menuSwitchSequence.Append(previousMenu.transform.DOLocalMoveX(menuHomePos.x - 2500f, 0.25f));
                            menuSwitchSequence.Append(previousMenu.GetComponent<CanvasGroup>().DOFade(0f, 0.0f));
                            menuSwitchSequence.Append(versionInfo.GetComponent<CanvasGroup>().DOFade(0f, 0.25f));
                            menuSwitchSequence.AppendInterval(0.25f);
                            menuSwitchSequence.AppendCallback(() =>
                            {
                                previousMenu.GetComponent<CanvasGroup>().interactable = false;
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a switch sequence finishes. It turns the current menu's GameObject name into a
        /// state, so the names below must match the scene objects exactly. An unmatched name leaves
        /// the state as it is, but input and the switch lock are still restored.
        /// </summary>
        private void SwitchSequenceComplete()
        {
            //Assign menu switch to state
            switch (currentMenu.name)
            {
                case "Main Menu":
                    SetCurrentState(TitleScreenStates.MAIN);
                    break;
                case "Game Type Menu":
                    SetCurrentState(TitleScreenStates.GAMETYPE);
                    break;
                case "Options Menu":
                    SetCurrentState(TitleScreenStates.OPTIONS);
                    break;
                case "Match Settings Menu":
                    SetCurrentState(TitleScreenStates.OPT_MATCHSETTINGS);
                    break;
                case "Controls Menu":
                    SetCurrentState(TitleScreenStates.CONTROLS);
                    break;
                case "Sound Settings Menu":
                    SetCurrentState(TitleScreenStates.OPT_SOUNDSETTINGS);
                    break;
                case "Credits Menu":
                    SetCurrentState(TitleScreenStates.CREDITS);
                    break;
            }

            //Restore interactivity
            foreach (Player p in ReInput.players.Players)
            {
                // Turns UI maps on for every player, ending the lockout that MenuSwitch began.
                p.controllers.maps.SetMapsEnabled(true, "UI");
            }

            isSwitchingMenu = false;
        }

        /// <summary>
        /// Records the previous state only on a real change, then always re-runs the setup for the
        /// current state (selection, credits, control mapper) and the prompt refresh.
        /// </summary>
        public void SetCurrentState(TitleScreenStates newState)
        {
            if (currentState != newState)
            {
                previousState = currentState;
                currentState = newState;
            }

            switch (currentState)
            {
                case TitleScreenStates.MAIN:
                    {
                        EventSystem.current.SetSelectedGameObject(mainMenu.transform.Find("StartBtn").gameObject);
                        // Coming back from Credits restores what MenuSwitch faded out for them and
                        // resets the credits scroll.
                        if (previousState == TitleScreenStates.CREDITS)
                        {
                            titleImage.DOFade(1f, 0.25f);
                            versionInfo.GetComponent<CanvasGroup>().DOFade(1f, 0.25f);

                            CreditsPageScroll.ResetCredits();
                        }
                        break;
                    }
                case TitleScreenStates.GAMETYPE:
                    EventSystem.current.SetSelectedGameObject(gameTypeMenu.transform.Find("LocalVsBtn").gameObject);
                    break;
                case TitleScreenStates.OPTIONS:
                    EventSystem.current.SetSelectedGameObject(optionsMenu.transform.Find("MatchSettingsBtn").gameObject);
                    break;
                case TitleScreenStates.CREDITS:
                    // Nothing is selected during the credits, so directional input doesn't move
                    // focus while they roll.
                    EventSystem.current.SetSelectedGameObject(null);
                    CreditsPageScroll.StartCredits();
                    break;
                case TitleScreenStates.OPT_MATCHSETTINGS:
                    EventSystem.current.SetSelectedGameObject(matchPointDropdownMenu.gameObject);
                    break;
                case TitleScreenStates.CONTROLS:
                    // Controls don't use the EventSystem selection; the ControlMapper component is
                    // opened directly.
                    controlsMenu.GetComponent<ControlMapper>().Open();
                    break;
                case TitleScreenStates.OPT_SOUNDSETTINGS:
                    EventSystem.current.SetSelectedGameObject(AudioManager.instance.MusicVolumeSlider.gameObject);
                    PlayerPrefs_FSpike.instance.LoadAudioPrefsToSliders();
                    break;
            }

            // Prompts are left alone in INITIALIZE; the opening sequence shows them itself.
            if (currentState != TitleScreenStates.INITIALIZE)
            {
                RefreshPrompt();
            }
        }

        /// <summary>
        /// Parses the name against the GameType enum, matching case; for example "NONE" gives
        /// GameType.NONE. A name that matches no member throws.
        /// </summary>
        public void SetGameType(string newType)
        {
            GameManager.CurrentGameType = (GameType)System.Enum.Parse(typeof(GameType), newType);
        }

        /// <summary>
        /// Starts the move to the select screen. It stops UI input, records the target scene, fades
        /// out the music, slides the current menu right, and fades to black before loading the
        /// loading scene.
        /// </summary>
        public void LoadSelectScreen()
        {
            //Disable interactivity
            foreach (Player p in ReInput.players.Players)
            {
                p.controllers.maps.SetMapsEnabled(false, "UI");
            }

            // This static is set before the scene change; the loading scene is the one that is
            // loaded afterward.
            LoadScreenManager.sceneToLoad = "SelectScreen";

            //Disable EventSystem to prevent lingering selection of menu buttons
            if (EventSystem.current != null)
            {
                // Turning off the EventSystem stops a menu button from staying selected, and
                // taking Submit, while the fade runs.
                EventSystem.current.enabled = false;
            }

            IntroloopPlayer.Instance.StopFade(0.25f);

            Sequence loadSceneSequence = DOTween.Sequence();

            //Make menu slide off
            if (!ExhibitionMode)
            {
                // Outside exhibition mode, the menu slides right (the opposite way to menu
                // switches) from 0 to 0.25 s. A 0.25 s pause follows, so the fade runs from 0.5 to
                // 1.5 s and the scene loads at 1.5 s. In exhibition mode the fade starts at 0.
                loadSceneSequence.Append(currentMenu.transform.DOLocalMoveX(menuHomePos.x + 2500f, 0.25f));
                loadSceneSequence.AppendInterval(0.25f);
            }

            //Fade out
            loadSceneSequence.Append(fader.DOFade(1, 1.0f).OnComplete(() => SceneManager.LoadScene("LoadingScreen")));
        }

        //Load option settings from screen
        private void LoadOptionChanges()
        {
            // Selects the score option whose text equals the stored value as a string; for
            // example, ScoreLimit 21 matches the option "21". If nothing matches, the dropdown
            // keeps its current value. If texts repeat, the last match wins.
            for (int i = 0; i < matchPointDropdownMenu.options.Count; i++)
            {
                if (matchPointDropdownMenu.options[i].text == gamePrefs["ScoreLimit"].Value)
                {
                    matchPointDropdownMenu.value = i;
                }
            }

            for (int i = 0; i < matchTimerDropdownMenu.options.Count; i++)
            {
                // A stored -1 matches the last timer option, the "no limit" entry, since that
                // option's text isn't a number.
                if (matchTimerDropdownMenu.options[i].text == gamePrefs["TimeLimit"].Value || (i == matchTimerDropdownMenu.options.Count - 1 && gamePrefs["TimeLimit"].AsInt == -1))
                {
                    matchTimerDropdownMenu.value = i;
                }
            }

            // The three toggles are set straight from the stored booleans.
            camShakeToggle.isOn = gamePrefs["CamShakeEnabled"].AsBool;
            twoPointsToggle.isOn = gamePrefs["TwoPointsRule"].AsBool;
            ballSwitchToggle.isOn = gamePrefs["BallSwitch"].AsBool;
        }

        /// <summary>
        /// Builds new settings from the UI and writes them to the match settings file, then flashes
        /// the save notice.
        /// </summary>
        public void SaveMatchSettings()
        {
            JSONClass newJsonData = new JSONClass();

            // The score is read from the caption text, so each score option must parse as an int,
            // or int.Parse throws.
            newJsonData["ScoreLimit"].AsInt = int.Parse(matchPointDropdownMenu.captionText.text);

            // Index 3 is saved as -1. LoadOptionChanges reads -1 back as the last option, so the
            // two agree only while the timer dropdown has exactly four options.
            switch (matchTimerDropdownMenu.value)
            {
                case 3:
                    newJsonData["TimeLimit"].AsInt = -1;
                    break;
                default:
                    newJsonData["TimeLimit"].AsInt = int.Parse(matchTimerDropdownMenu.captionText.text);
                    break;
            }

            newJsonData["TwoPointsRule"].AsBool = twoPointsToggle.isOn;
            newJsonData["CamShakeEnabled"].AsBool = camShakeToggle.isOn;
            newJsonData["BallSwitch"].AsBool = ballSwitchToggle.isOn;

            // This overwrites the settings file created or read in MatchSettingsCheck.
            FileIOUtil.WriteJsonToFile(Application.streamingAssetsPath + "/MatchSettings.json", newJsonData);

            RunMatchSaveNotif();
        }

        /// <summary>
        /// Puts the same defaults as MatchSettingsCheck into gamePrefs and shows them in the UI.
        /// Nothing goes to disk until SaveMatchSettings runs.
        /// </summary>
        public void ResetOptionsToDefault()
        {
            gamePrefs["ScoreLimit"].AsInt = 21;
            gamePrefs["TimeLimit"].AsInt = 300;
            gamePrefs["CamShakeEnabled"].AsBool = true;
            gamePrefs["TwoPointsRule"].AsBool = false;
            gamePrefs["BallSwitch"].AsBool = false;

            LoadOptionChanges();
        }

        /// <summary>
        /// Fades the match save notice in over 0.5 s and back out over 0.5 s, since two yoyo loops
        /// make one round trip. A save during the flash restarts the running tween instead of
        /// adding a second one.
        /// </summary>
        public void RunMatchSaveNotif()
        {
            // GameObject.Find returns null for a missing or inactive object, so the notice object
            // must exist and be active when this runs.
            if (!DOTween.IsTweening(GameObject.Find("MatchSettingSaveNotif").GetComponent<TMP_Text>()))
            {
                GameObject.Find("MatchSettingSaveNotif").GetComponent<TMP_Text>().DOFade(1.0f, 0.5f).SetLoops(2, LoopType.Yoyo);
            }
            else
            {
                DOTween.Restart(GameObject.Find("MatchSettingSaveNotif").GetComponent<TMP_Text>());
            }
        }

        /// <summary>
        /// Same flash as the match notice, on the sound settings notice.
        /// </summary>
        public void RunSoundSaveNotif()
        {
            if (!DOTween.IsTweening(GameObject.Find("SoundSettingSaveNotif").GetComponent<TMP_Text>()))
            {
                GameObject.Find("SoundSettingSaveNotif").GetComponent<TMP_Text>().DOFade(1.0f, 0.5f).SetLoops(2, LoopType.Yoyo);
            }
            else
            {
                DOTween.Restart(GameObject.Find("SoundSettingSaveNotif").GetComponent<TMP_Text>());
            }
        }

        /// <summary>
        /// Fades the screen to black over 0.5 s, waits 0.25 s, and quits at 0.75 s.
        /// </summary>
        public void QuitGame()
        {
            Sequence quitGameSequence = DOTween.Sequence();

            //Fade out
            quitGameSequence.Append(fader.DOFade(1, 0.5f));
            quitGameSequence.AppendInterval(0.25f);
            quitGameSequence.AppendCallback(() => Application.Quit());
        }

        /// <summary>
        /// Sets prompt visibility for the state: the main menu hides every prompt with a Cancel
        /// action, and the submenus turn those prompts back on. Other states, such as Credits and
        /// Controls, leave prompts as they are.
        /// </summary>
        private void RefreshPrompt()
        {
            switch (currentState)
            {
                case TitleScreenStates.MAIN:
                    foreach (GameObject g in prompts)
                    {
                        g.SetActive(true);
                        foreach (string s in g.GetComponent<ButtonPromptScript>().prompts)
                        {
                            //Hide Cancel
                            if (s.Contains("Cancel"))
                            {
                                g.SetActive(false);
                                break;
                            }
                        }
                    }
                    break;
                // Here only Cancel prompts are turned on; prompts that are already hidden stay
                // hidden.
                case TitleScreenStates.GAMETYPE:
                case TitleScreenStates.OPTIONS:
                case TitleScreenStates.OPT_MATCHSETTINGS:
                case TitleScreenStates.OPT_SOUNDSETTINGS:
                    foreach (GameObject g in prompts)
                    {
                        foreach (string s in g.GetComponent<ButtonPromptScript>().prompts)
                        {
                            //Show Cancel
                            if (s.Contains("Cancel"))
                            {
                                g.SetActive(true);
                                break;
                            }
                        }
                    }
                    break;
            }
        }
    }
}
