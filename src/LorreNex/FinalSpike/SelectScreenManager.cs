/*
 * Runs a two-player character and stage selection screen as a state machine. Awake reads the grid
 * layout from a JSON file, loads the portrait sprites, builds the selection grid and queues an
 * intro animation; the intro's final callback enters CHARASELECT. SetSelectState swaps the
 * delegate that Update invokes each frame and runs entry actions that depend on the previous
 * state. Picks land in currentSelectedCharacters through AddPlayerToSelected. Once both slots are
 * filled, stage input is read from the player in stageChooser. Choosing a stage enters END, which
 * publishes the picks in the static ChosenCharas and fades to the loading screen through
 * LoadLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using SimpleJSON;

using Rewired;
using Rewired.UI.ControlMapper;
using Rewired.Platforms;

using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

namespace LorreNex.FinalSpike
{
    public class SelectScreenManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened manager in the scene.
        /// </summary>
        public static SelectScreenManager instance;

        /// <summary>
        /// Slot 0 is player 1 and slot 1 is player 2; null means that player has not picked yet.
        /// The loops poll these slots every frame.
        /// </summary>
        public string[] currentSelectedCharacters;
        /// <summary>
        /// END assigns the picks array itself here, not a copy, so later writes to
        /// currentSelectedCharacters are visible through this field too.
        /// </summary>
        public static string[] ChosenCharas;
        public static string[] CharaColors;

        /// <summary>
        /// A Time.timeSinceLevelLoad value, set to one second after entering
        /// STAGESELECT_RANDOMIZING; RandomizingStageUpdateLoop stops once it is reached.
        /// </summary>
        public float stopRandomizeTime;

        /// <summary>
        /// Stays null while a stage can still be picked; SelectingStageUpdateLoop ignores stage
        /// input once it is set, and END passes it to LoadLevel.
        /// </summary>
        public string chosenStage;

        /// <summary>
        /// Indexed [column, row]. Cells beyond the JSON entry count stay null because their boxes
        /// are destroyed in MakeGrid.
        /// </summary>
        public static GameObject[,] grid2DArray;

        #region States
        /// <summary>
        /// Starts at SETUP in Awake and otherwise changes only through SetSelectState, which also
        /// picks the matching stateUpdate.
        /// </summary>
        public static SelectScreenStates currentState { get; protected set; }
        protected delegate void StateUpdate();
        /// <summary>
        /// Null means Update does nothing: during SETUP until the intro finishes, in BTNCONFIG, and
        /// after END.
        /// </summary>
        protected StateUpdate stateUpdate;
        #endregion

        #region Screen Elements
        private GameObject returnMenu;

        private GameObject p1Icon;
        private GameObject p2Icon;

        private GameObject p1Portrait;
        private GameObject p2Portrait;

        private GameObject charaSelectBanner;

        public  SelectPortraitScript p1PortScript { get; private set; }
        public SelectPortraitScript p2PortScript { get; private set; }

        private GameObject selectBoxPrefab;
        private GameObject p1CharaArrowPrefab;
        private GameObject p2CharaArrowPrefab;

        /// <summary>
        /// Scene positions captured before PlaceScreenElements pushes the elements off screen;
        /// MoveScreenElements tweens them back to these positions.
        /// </summary>
        private Vector3 p1PortStartPos;
        private Vector3 p2PortStartPos;
        private Vector3 charaSelectBannerStartPos;

        private Image fader;
        /// <summary>
        /// Read by the CHARASELECT and STAGESELECT entry actions to tell first entry apart from a
        /// return.
        /// </summary>
        private SelectScreenStates previousState;

        /// <summary>
        /// Spacing between grid boxes in local units; columns go right by xOffset and rows go down
        /// by yOffset.
        /// </summary>
        public int xOffset;
        public int yOffset;
        [Header("Selection Box Config")]
        public float scaleFactor = 1;

        /// <summary>
        /// Intro fade sequence. Awake creates it before PlaceScreenElements and MakeGrid, because
        /// both append to it.
        /// </summary>
        private Sequence selectLoadSequence;

        #endregion
        /// <summary>
        /// At most four columns. For example, 10 JSON entries give 4 columns and CeilToInt(10/4) =
        /// 3 rows; 3 entries give 3 columns and 1 row.
        /// </summary>
        public int NumRows { get; private set; }
        public int NumCols { get; private set; }

        public static JSONNode selectScreenJSONNode;
        public static Dictionary<string, Sprite> smallPortSprites;
        public static Dictionary<string, Sprite> bigPortSprites;

        /// <summary>
        /// -1 means no stage chooser yet; otherwise 0 or 1 is the Rewired player index whose input
        /// drives stage selection.
        /// </summary>
        public int stageChooser = -1;

        public ControlMapper controlMapper;

        private ButtonPromptScript[] returnButtonPrompts;
        private ButtonPromptScript[] mappingPrompts;
        /// <summary>
        /// Order matters here: charaSelectBanner must be found before PlaceScreenElements, the
        /// sequence must exist before elements append to it, and NumRows/NumCols must be set before
        /// MakeGrid sizes the grid.
        /// </summary>
        private void Awake()
        {
            currentState = SelectScreenStates.SETUP;
            DOTween.Init();
            instance = this;
            // Cleared so SelectingStageUpdateLoop accepts a stage pick.
            instance.chosenStage = null;
            currentSelectedCharacters = new string[2];
            CharaColors = new string[2];

            mappingPrompts = controlMapper.transform.Find("Canvas/Button Prompt Container_Horizontal").GetComponentsInChildren<ButtonPromptScript>();

            returnMenu = GameObject.Find("Return Prompt");
            returnButtonPrompts = GameObject.Find("ReturnPromptContainer").GetComponentsInChildren<ButtonPromptScript>();
            // Hidden only after the Find calls above, because GameObject.Find does not return
            // inactive objects.
            returnMenu.SetActive(false);

            selectBoxPrefab = Resources.Load("Prefabs/UIElements/SelectBox") as GameObject;
            p1CharaArrowPrefab = Resources.Load("Prefabs/UIElements/P1CharaSelectArrow") as GameObject;
            p2CharaArrowPrefab = Resources.Load("Prefabs/UIElements/P2CharaSelectArrow") as GameObject;

            // Top-level entries are keyed by the box index as a string ("0", "1", ...), and the
            // entry count sets the grid size.
            selectScreenJSONNode = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "/CharaSelect.json");

            smallPortSprites = new Dictionary<string, Sprite>();
            foreach(Sprite s in Resources.LoadAll<Sprite>("Images/Select Screen/Portraits_Small"))
            {
                // Sprite names are the keys; two sprites with the same name would make
                // Dictionary.Add throw.
                smallPortSprites.Add(s.name, s);
            }

            bigPortSprites = new Dictionary<string, Sprite>();
            foreach (Sprite s in Resources.LoadAll<Sprite>("Images/Select Screen/Portraits_Big"))
            {
                bigPortSprites.Add(s.name, s);
            }

            charaSelectBanner = GameObject.Find("CharaSelectBanner");
            if(GameManager.CurrentGameType == GameType.PRACTICE) {
                charaSelectBanner.GetComponent<BannerScript>().inputStrings[0] = "PRACTICE MODE";
            }

            fader = GameObject.Find("Fader").GetComponent<Image>();

            // With fewer than four entries everything fits on one row.
            if (selectScreenJSONNode.Count < 4)
                NumRows = 1;
            else {
                NumRows = Mathf.CeilToInt(selectScreenJSONNode.Count / 4f);
            }

            if (selectScreenJSONNode.Count < 4)
                NumCols = selectScreenJSONNode.Count;
            else
                NumCols = 4;

            selectLoadSequence = DOTween.Sequence();
            PlaceScreenElements();
            MakeGrid();
            MoveScreenElements(0.1f);

            // If the game type is still its default value, it falls back to VS_SINGLES. In
            // practice mode, player 2's UI input map is switched off.
            switch (GameManager.CurrentGameType)
            {
                case default(GameType):
                    GameManager.CurrentGameType = GameType.VS_SINGLES;
                    break;
                case GameType.PRACTICE:
                    ControllerManager.player2.controllers.maps.SetMapsEnabled(false, "UI");
                    break;
            }

        }

        // Update is called once per frame
        void Update()
        {
            // The delegate is null while no state loop applies, so Update does nothing then.
            if (stateUpdate != null)
            {
                stateUpdate.Invoke();
            }
        }


        /// <summary>
        /// Runs each frame in CHARASELECT: it assigns the stage chooser, moves to stage select once
        /// both slots are filled, and handles cancel and remap presses.
        /// </summary>
        void SelectingCharasUpdateLoop()
        {
            switch (GameManager.CurrentGameType)
            {
                case GameType.VS_SINGLES:
                    // The first player to lock in hands the stage pick to the other. If player 1
                    // picks first, stageChooser becomes 1; if player 2 has picked, it becomes 0.
                    // After that the value stays until both picks are cleared.
                    if (instance.stageChooser == -1)
                    {
                        if (instance.currentSelectedCharacters[0] != null && instance.currentSelectedCharacters[1] == null)
                        {
                            instance.stageChooser = 1;
                        }
                        else if (instance.currentSelectedCharacters[1] != null)
                        {
                            instance.stageChooser = 0;
                        }
                    }
                    break;
                case GameType.PRACTICE:
                    // In practice mode player 1 always chooses the stage.
                    instance.stageChooser = 0;
                    break;
            }

            // When both players have undone their picks, the chooser is reset so the first-to-pick
            // rule can run again.
            if(instance.stageChooser != -1 && instance.currentSelectedCharacters[0] == null && instance.currentSelectedCharacters[1] == null)
            {
                instance.stageChooser = -1;
            }

            if (currentSelectedCharacters[0] != null && currentSelectedCharacters[1] != null)
            {
                SetSelectState(SelectScreenStates.STAGESELECT);
            }

            // Only a player who has not picked can open the return prompt; if both press on the
            // same frame, player 1 wins.
            if(currentSelectedCharacters[0] == null && ControllerManager.player1.GetButtonDown("UICancel")) {
                ToggleReturnToMainPrompt(0);
            } else if(currentSelectedCharacters[1] == null && ControllerManager.player2.GetButtonDown("UICancel")) {
                ToggleReturnToMainPrompt(1);
            }

            // Action id 18 opens the remap menu; player 1 is checked first.
            if(ControllerManager.player1.GetButtonDown(18)) {
                OpenRemapMenu(0);
            } else if(ControllerManager.player2.GetButtonDown(18)) {
                OpenRemapMenu(1);
            }
            switch (GameManager.CurrentGameType) {
                case GameType.VS_SINGLES:
                    break;
                case GameType.PRACTICE:
                    // In practice mode, player 2's cursor stays hidden until player 1 has picked.
                    if(currentSelectedCharacters[0] == null) {
                        p2Icon.SetActive(false);
                    } else {
                        p2Icon.SetActive(true);
                    }
                    break;
            }
        }

        void SelectingStageUpdateLoop()
        {
            // Axes come from the Rewired player at index stageChooser, so a chooser must be set
            // before this state is entered.
            float horizontalAxis = ReInput.players.Players[instance.stageChooser].GetAxisRaw("UIHorizontal");
            float verticalAxis = ReInput.players.Players[instance.stageChooser].GetAxisRaw("UIVertical");

            if (instance.chosenStage == null)
            {
                // No new switch starts while a stage image change is still animating, so a held
                // stick does not start a switch every frame.
                if(!StageSelectManager.Instance.IsSwitchingStageImage && horizontalAxis != 0) {
                    StageSelectManager.Instance.SwitchStageImage(horizontalAxis);
                }
                
                // Submit is accepted from the chooser or from player 2.
                if (ReInput.players.Players[instance.stageChooser].GetButtonDown("UISubmit") || ControllerManager.player2.GetButtonDown("UISubmit"))
                {
                    // The stage name is looked up in the stage list JSON under the current stage
                    // index as a string key.
                    instance.chosenStage = StageSelectManager.Instance.StageListJSONNode[StageSelectManager.Instance.CurrentStageIndex.ToString()]["StageName"];

                    GameObject.Find("ImageFlash").GetComponent<Image>().DOFade(1, 0.2f).SetLoops(2, LoopType.Yoyo);
                    AudioManager.instance.PlaySFX("CharaSelect");
                    instance.SetSelectState(SelectScreenStates.END);
                }

                // Cancel from either player only hides the stage select panel; the state is left
                // unchanged here.
                if(ControllerManager.player1.GetButtonDown("UICancel") || ControllerManager.player2.GetButtonDown("UICancel")) {
                    StageSelectManager.Instance.HideStageSelect();
                }
            }

            // Pushing up starts the one-second random stage roll.
            if(verticalAxis > 0) {
                SetSelectState(SelectScreenStates.STAGESELECT_RANDOMIZING);
            }
        }

        /// <summary>
        /// Runs RandomizeStage every frame until stopRandomizeTime. Returning to STAGESELECT then
        /// toggles the randomize image off instead of reopening the panel.
        /// </summary>
        void RandomizingStageUpdateLoop() {
            StageSelectManager.Instance.RandomizeStage();

            if(Time.timeSinceLevelLoad >= stopRandomizeTime) {
                SetSelectState(SelectScreenStates.STAGESELECT);
            }
        }

        void CancelingStateUpdateLoop()
        {
            // Either player's cancel closes the prompt again, because ToggleReturnToMainPrompt
            // flips its visibility.
            if(ControllerManager.player1.GetButtonDown("UICancel")) {
                ToggleReturnToMainPrompt(0);
            } else if(ControllerManager.player2.GetButtonDown("UICancel")) {
                ToggleReturnToMainPrompt(1);
            }
        }
        
        //Screen Formation
        void MakeGrid()
        {

            // Boxes are named by row-major index, index = y * NumCols + x. With four columns, the
            // box at x = 1, y = 2 is "9".
            grid2DArray = new GameObject[NumCols, NumRows];

            int index = 0;

            for (int y = 0; y < NumRows; y++)
            {
                for (int x = 0; x < NumCols; x++)
                {
                    GameObject newBox = Instantiate(instance.selectBoxPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                    newBox.name = index.ToString();

                    // Cells without a JSON entry are destroyed. For example, 10 entries in a 4x3
                    // grid destroy boxes "10" and "11", leaving those cells null.
                    if (selectScreenJSONNode[newBox.name] != null)
                    {
                        // Child sprites, except those whose names contain "Mid", fade in one after
                        // another, 0.05 s each, on the intro sequence.
                        for(int i = 0; i < newBox.GetComponentsInChildren<SpriteRenderer>().Length; i++)
                        {
                            if(!newBox.GetComponentsInChildren<SpriteRenderer>()[i].name.Contains("Mid"))
                            {
                                selectLoadSequence.Append(newBox.GetComponentsInChildren<SpriteRenderer>()[i].DOFade(1f, 0.05f));
                            }
                        }

                        // The parent is set before localPosition is overwritten, so the position
                        // is taken relative to this manager.
                        newBox.transform.SetParent(transform, true);

                        newBox.transform.localScale *= scaleFactor;

                        newBox.transform.localPosition = new Vector3(x * xOffset, -(y * yOffset), 0);

                        newBox.GetComponent<SelectBoxScript>().Initialize(index, x, y, selectScreenJSONNode[newBox.name]);

                        grid2DArray[x, y] = newBox;

                        // One-second shake; strength 1 and vibrato 30, fading out.
                        newBox.transform.DOShakePosition(1, 1, 30, 90, false, true);
                    }
                    else
                    {
                        Destroy(newBox);
                    }

                    // Every cell, kept or destroyed, adds a hit sound and a 0.1 s pause to the
                    // intro sequence.
                    selectLoadSequence.AppendCallback(delegate () { AudioManager.instance.PlaySFX("BallPlayerHit"); });
                    selectLoadSequence.AppendInterval(0.1f);
                    
                    index++;
                }
            }

            // A second pass fades in each remaining box's own sprite, after all the child fades
            // above.
            for (int y = 0; y < NumRows; y++)
            {
                for (int x = 0; x < NumCols; x++)
                {
                    GameObject curBox = null;

                    if (grid2DArray[x,y] != null)
                    {
                        curBox = grid2DArray[x, y];
                    }

                    if (curBox != null && selectScreenJSONNode[curBox.name] != null)
                    {
                        selectLoadSequence.Append(curBox.GetComponent<SpriteRenderer>().DOFade(1, 0.05f));
                    }
                }
            }
        }

        /// <summary>
        /// Records each element's start position, then appends zero-duration moves as the first
        /// intro steps. The portraits go 500 units off to the left and right, and the banner moves
        /// by its startPosOffset.
        /// </summary>
        void PlaceScreenElements()
        {
            p1Portrait = GameObject.Find("P1Portrait");
            p1PortScript = p1Portrait.GetComponent<SelectPortraitScript>();
            p1PortStartPos = p1Portrait.transform.position;
            selectLoadSequence.Append(p1Portrait.transform.DOMove(p1PortStartPos + Vector3.left * 500, 0));

            p2Portrait = GameObject.Find("P2Portrait");
            p2PortScript = p2Portrait.GetComponent<SelectPortraitScript>();
            p2PortStartPos = p2Portrait.transform.position;
            selectLoadSequence.Append(p2Portrait.transform.DOMove(p2PortStartPos + Vector3.right * 500, 0));
           
            charaSelectBannerStartPos = charaSelectBanner.transform.position;
            selectLoadSequence.Append(charaSelectBanner.transform.DOMove(charaSelectBanner.transform.position + charaSelectBanner.GetComponent<BannerScript>().startPosOffset, 0));
        }

        /// <summary>
        /// The portraits and banner slide back at 1.0 s, 1.2 s and 1.4 s, each followed by a shake
        /// and a slam sound. With the 0.1 s Awake passes, the banner shake ends at 1.4 + 0.1 + 0.5
        /// = 2.0 s. The appended callbacks run after that, starting the music and entering
        /// CHARASELECT.
        /// </summary>
        void MoveScreenElements(float moveCompletionTime)
        {
            Sequence seq = DOTween.Sequence();

            seq.Insert(1f, p1Portrait.transform.DOMove(p1PortStartPos, moveCompletionTime));
            seq.Insert(1f + moveCompletionTime, p1Portrait.transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
            // Shakes the whole grid along with player 1's slam.
            seq.Insert(1f + moveCompletionTime, transform.DOShakePosition(0.5f, 2, 60, 90, false, true));
            seq.InsertCallback(1f + moveCompletionTime, delegate () { AudioManager.instance.PlaySFX("SelectSlam"); });

            seq.Insert(1.2f, p2Portrait.transform.DOMove(p2PortStartPos, moveCompletionTime));
            seq.Insert(1.2f + moveCompletionTime, p2Portrait.transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
            seq.InsertCallback(1.2f + moveCompletionTime, delegate () { AudioManager.instance.PlaySFX("SelectSlam"); });

            seq.Insert(1.4f, charaSelectBanner.transform.DOMove(charaSelectBannerStartPos, moveCompletionTime));
            seq.Insert(1.4f + moveCompletionTime, GameObject.Find("CharaSelectBanner").transform.DOShakePosition(0.5f, 30, 30, 90, false, true));
            seq.InsertCallback(1.4f + moveCompletionTime, delegate () { AudioManager.instance.PlaySFX("SelectSlam"); });

            seq.AppendCallback(delegate () { AudioManager.PlayMusic(true, true, 1f); });
            seq.AppendCallback(delegate { SetSelectState(SelectScreenStates.CHARASELECT); });

            seq.Play();
        }

        /// <summary>
        /// Writes a pick into slot index (0 or 1); SelectingCharasUpdateLoop sees the change on the
        /// next frame.
        /// </summary>
        public void AddPlayerToSelected(string playerName, int index)
        {
            currentSelectedCharacters[index] = playerName;
        }

        /// <summary>
        /// Disables every player's UI map so no input arrives during the transition, and stores the
        /// target scene for the loading screen. The music then fades over 2 s while the fader
        /// reaches full in 1 s, and one second later "LoadingScreen" is loaded.
        /// </summary>
        public void LoadLevel(string level)
        {
            foreach(Rewired.Player rPlayer in ReInput.players.Players) {
                rPlayer.controllers.maps.SetMapsEnabled(false, "UI");
            }

            if(returnMenu.activeInHierarchy) {
                returnMenu.SetActive(false);
            }
            
            LoadScreenManager.sceneToLoad = level;
            Sequence seq = DOTween.Sequence();
            seq.InsertCallback(0f, delegate () { AudioManager.FadeMusicOut(2); });
            seq.Append(fader.GetComponent<CanvasGroup>().DOFade(1, 1));
             seq.AppendInterval(1).AppendCallback(delegate () { SceneManager.LoadScene("LoadingScreen"); });
        }

        /// <summary>
        /// Flips the return prompt, and its visibility after the flip chooses the branch. Closing
        /// restores both cursors, both inputs and CHARASELECT. Opening focuses YesBtn, dims the
        /// screen and gives input only to the cancelling player.
        /// </summary>
        public void ToggleReturnToMainPrompt(int cancelingPlayer)
        {
            returnMenu.SetActive(!returnMenu.activeSelf);

            bool isActive = returnMenu.activeInHierarchy;

            switch (isActive)
            {
                case false:
                    GameObject.Find("Rewired Event System").GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(null);
                    p1Icon.SetActive(true);
                    p2Icon.SetActive(true);

                    fader.GetComponent<CanvasGroup>().alpha = 0;

                    ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                    ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");
                    SetSelectState(SelectScreenStates.CHARASELECT);
                    break;
                case true:
                    GameObject.Find("Rewired Event System").GetComponent<UnityEngine.EventSystems.EventSystem>().SetSelectedGameObject(returnMenu.transform.Find("YesBtn").gameObject);
                    // cancelingPlayer 0 shows "P1:" and 1 shows "P2:".
                    GameObject.Find("CancelerPlayer").GetComponent<Text>().text = "P" + (cancelingPlayer + 1) + ":";
                    p1Icon.SetActive(false);
                    p2Icon.SetActive(false);

                    fader.GetComponent<CanvasGroup>().alpha = 0.9f;

                    // The other player's UI map is disabled so only the canceller can answer, and
                    // the label backing takes that player's outline colour.
                    switch(cancelingPlayer) {
                        case 0:
                            ControllerManager.player2.controllers.maps.SetMapsEnabled(false, "UI");
                            GameObject.Find("CancelerBack").GetComponent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor0;
                            break;
                        case 1:
                            ControllerManager.player1.controllers.maps.SetMapsEnabled(false, "UI");
                            GameObject.Find("CancelerBack").GetComponent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor1;
                            break;
                    }

                    // The prompts are pointed at the cancelling player so their glyphs match that
                    // player's controller.
                    for(int i = 0; i < returnButtonPrompts.Length; i++) {
                        returnButtonPrompts[i].playerID = cancelingPlayer;
                        returnButtonPrompts[i].ReloadGlyphs();
                    }

                    SetSelectState(SelectScreenStates.CHARASELECTCANCEL);
                    break;
            }
        }

        /// <summary>
        /// Requesting the current state does nothing, so entry actions never rerun. Otherwise the
        /// old state is saved as previousState before the entry actions run.
        /// </summary>
        public void SetSelectState(SelectScreenStates newState)
        {
            if(currentState != newState)
            {
                previousState = currentState;
                currentState = newState;

                switch (currentState)
                {
                    case SelectScreenStates.BTNCONFIG:
                        // Per-frame polling stops while the control mapper is open.
                        stateUpdate = null;
                        break;
                    case SelectScreenStates.CHARASELECT:
                        charaSelectBanner.GetComponent<BannerScript>().StartBanner();
                        stateUpdate = SelectingCharasUpdateLoop;

                        // First entry after the intro spawns the cursors on cell [0,0] for player
                        // 1 and cell [NumCols-1,0] for player 2, one unit toward the camera, so
                        // both cells must hold boxes. Player 2's stat bars are given id 1.
                        if (previousState == SelectScreenStates.SETUP)
                        {
                            switch(GameManager.CurrentGameType) {
                                case GameType.VS_SINGLES:
                                    p1Icon = Instantiate(instance.p1CharaArrowPrefab, grid2DArray[0, 0].transform.position + Vector3.back, Quaternion.identity);
                                    p1Icon.name = "P1Icon";
                                    p1PortScript.Initialize(0);
                                    p1Icon.GetComponent<SelectArrowScript>().Init(0);

                                    p2Icon = Instantiate(instance.p2CharaArrowPrefab, grid2DArray[NumCols - 1,0].transform.position + Vector3.back, Quaternion.identity);
                                    p2Icon.name = "P2Icon";
                                    p2PortScript.Initialize(1);
                                    p2Icon.GetComponent<SelectArrowScript>().Init(1);

                                    foreach(StatBarScript stat in p2PortScript.GetComponentsInChildren<StatBarScript>()) {
                                        stat.id = 1;
                                    }

                                    GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                                    GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                                    break;
                                case GameType.PRACTICE:
                                    p1Icon = Instantiate(instance.p1CharaArrowPrefab, grid2DArray[0, 0].transform.position + Vector3.back, Quaternion.identity);
                                    p1Icon.name = "P1Icon";
                                    p1PortScript.Initialize(0);
                                    p1Icon.GetComponent<SelectArrowScript>().Init(0);

                                    p2Icon = Instantiate(instance.p2CharaArrowPrefab, grid2DArray[NumCols - 1,0].transform.position + Vector3.back, Quaternion.identity);
                                    p2Icon.name = "P2Icon";

                                    // Practice mode fades in only player 1's control panel.
                                    GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);

                                    p2PortScript.Initialize(1);
                                    p2Icon.GetComponent<SelectArrowScript>().Init(1);
                                    foreach(StatBarScript stat in p2PortScript.GetComponentsInChildren<StatBarScript>()) {
                                        stat.id = 1;
                                    }
                                    break;
                            }
                        }
                        else if(previousState == SelectScreenStates.STAGESELECT)
                        {
                            GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                            GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                            instance.currentSelectedCharacters = new string[2];
                            ChosenCharas = instance.currentSelectedCharacters;
                            stageChooser = -1;

                            ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                            ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");

                            p1Icon.GetComponent<SelectArrowScript>().DeselectBox();
                            p2Icon.GetComponent<SelectArrowScript>().DeselectBox();
                        } else if(previousState == SelectScreenStates.CHARASELECTCANCEL) {
                            GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                            GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                        }
                        break;
                    case SelectScreenStates.STAGESELECT:
                        GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                        GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                        // First entry stops the banner and opens the stage panel; returning from
                        // randomizing toggles the randomize image back instead.
                        if(previousState != SelectScreenStates.STAGESELECT_RANDOMIZING) {
                            charaSelectBanner.GetComponent<BannerScript>().StopBanner();
                            StageSelectManager.Instance.ShowStageSelect();
                        } else {
                            StageSelectManager.Instance.ToggleRandomizeImage();
                        }
                        
                        stateUpdate = SelectingStageUpdateLoop;

                        // Only the stage chooser keeps UI input; in practice mode the chooser is
                        // 0, so player 2's map is disabled.
                        switch (stageChooser)
                        {
                            case 0:
                                ControllerManager.player1.controllers.maps.SetMapsEnabled(true, "UI");
                                ControllerManager.player2.controllers.maps.SetMapsEnabled(false, "UI");
                                break;
                            case 1:
                                ControllerManager.player1.controllers.maps.SetMapsEnabled(false, "UI");
                                ControllerManager.player2.controllers.maps.SetMapsEnabled(true, "UI");
                                break;
                        }
                        break;
                    case SelectScreenStates.CHARASELECTCANCEL:
                        GameObject.Find("P1Controls").GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                        GameObject.Find("P2Controls").GetComponent<CanvasGroup>().DOFade(0, 0.25f);
                        stateUpdate = CancelingStateUpdateLoop;
                        break;
                    case SelectScreenStates.STAGESELECT_RANDOMIZING:
                        StageSelectManager.Instance.ToggleRandomizeImage();
                        stateUpdate = RandomizingStageUpdateLoop;
                        // The roll lasts one second from entry.
                        stopRandomizeTime = Time.timeSinceLevelLoad + 1f;
                        break;
                    case SelectScreenStates.END:
                        stateUpdate = null;

                        // Publishes the picks by reference.
                        if(instance.currentSelectedCharacters != null) {
                            ChosenCharas = instance.currentSelectedCharacters;
                        } else {
                            ChosenCharas[0] = "Rosa";
                            ChosenCharas[1] = "Marc";
                        }

                        foreach(ButtonPromptScript prompt in GameObject.FindObjectsOfType<ButtonPromptScript>()) {
                            prompt.HidePrompt();
                            prompt.HidePrompt();
                        }

                        // All UI input is disabled before the scene transition starts.
                        foreach(Rewired.Player rPlayer in ReInput.players.Players) {
                            rPlayer.controllers.maps.SetMapsEnabled(false, "UI");
                        }

                        instance.LoadLevel(instance.chosenStage);
                        break;
                }
            }
        }

        /// <summary>
        /// Both cursor scripts are disabled so they ignore input while the mapper is open, and
        /// BTNCONFIG stops the state loop.
        /// </summary>
        public void OpenRemapMenu(int closer) {
            p1Icon.GetComponent<SelectArrowScript>().enabled = false;
            p2Icon.GetComponent<SelectArrowScript>().enabled = false;
            controlMapper.Open();
            SetSelectState(SelectScreenStates.BTNCONFIG);
        }

        /// <summary>
        /// Returns to CHARASELECT from BTNCONFIG. None of the previousState branches match, so only
        /// the banner restarts and the selection loop resumes.
        /// </summary>
        public void CloseRemapMenu() {
            p1Icon.GetComponent<SelectArrowScript>().enabled = true;
            p2Icon.GetComponent<SelectArrowScript>().enabled = true;
            controlMapper.Close(true);
            SetSelectState(SelectScreenStates.CHARASELECT);
        }
    }
}
