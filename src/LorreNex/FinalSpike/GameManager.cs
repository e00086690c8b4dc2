using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Rewired;

using TMPro;

#if UNITY_EDITOR
using UnityEditor;
#endif

using SimpleJSON;

using DG.Tweening;

namespace LorreNex.FinalSpike
{
    /// <summary>
    /// PlayMode agnostic connector script. Why not just use GameModeManager.cs for all functionalities? *Gestures towards Nintendo*
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        // Designates this Unity object as the "root" game manager, or rather the primary game manager to contain all HUD updates and custom behavior logic depending on GameManager.GameType.
        public static GameManager Instance;
        public static GameType CurrentGameType;

        public static int P1TeamScore;
        public static int P2TeamScore;
        public static int ScoreLimit;

        public int WinningTeam { get { return winningTeam; } }
        private int winningTeam = -1;

        public static int NumFaults;

        private float startingGameTime;

        public float CurrentGameTime { get { return currentGameTime; } }

        private float currentGameTime;

        private float ballSpawnYVel = 46.5f;

        private bool clockStopped = true;

        public static float BallRespawnTime;

        public bool allowCamShake;

        public bool twoPointsRule;
        public bool switchBallOnScore;

        public bool p1Confirm;
        public bool p2Confirm;

        private bool halfTimeReached;
        private bool quarterTimeReached;
        private bool tenSecondAlert;

        //
        //  This script holds references        to everything in the game that is both unique and useful, like spawn points and player objects.
        // 

        private GameObject p1SpawnPoint;
        private GameObject p2SpawnPoint;

        public GameObject P1SpawnPoint
        {
            get { return p1SpawnPoint; }
        }

        public GameObject P2SpawnPoint
        {
            get { return p2SpawnPoint; }
        }

        private GameObject p1;
        private GameObject p2;

        // Are we confirmed;
        private GameObject p1Conf;
        private GameObject p2Conf;

        public GameObject P1 { get { return p1; } }
        public GameObject P2 { get { return p2; } }

        public GameObject Ball { get { return ball; } }

        private GameObject ballPrefab;
        private GameObject ball;

        private GameObject dynamicTextPrefab;

        private GameObject crowdContainer;

        private GameObject gameHud;

        private GameObject gameEndMenu;

        private GameObject fader;

        private GameObject ballTracker;

        private GameObject ballServeAlert;

        private GameObject contactMarker;

        private GameObject instructions;

        // Need this here so our state machine can actively keep track of our current game loop state.
        private GameObject gameOver;

        private GameObject[] ballWalls;

        private GameStates currentGameState;
        private GameStates previousGameState;

        // Called every fixed update with the behavior of the current game state.
        protected delegate void StateUpdate();
        protected StateUpdate stateUpdate;

        public GameStates CurrentGameState { get { return Instance.currentGameState; } }

        //
        //              BALL          SETTINGS
        //  
        protected BallScript ballScript;
        public BallScript BallScript { get { return ballScript; } }

        protected RematchManager[] rematchMenus = new RematchManager[2];

        protected List<ScoreboardScript> scoreboards;

        private JSONNode charaDataJSONNode;

        public static int CurrentTeamToScoreFor = -1;

        private Sequence endSequence;

        void Awake()
        {
            Instance = this;

            DOTween.Init();

            charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

            // VS Singles is the default mode.
            if (CurrentGameType == GameType.NONE)
            {
                CurrentGameType = GameType.VS_SINGLES;
            }

            JSONNode matchSettings = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "MatchSettings.json");

            ScoreLimit = matchSettings["ScoreLimit"].AsInt;
            startingGameTime = CurrentGameType == GameType.PRACTICE ? -1 : matchSettings["TimeLimit"].AsInt; // We don't need a timer in practice mode.

            BallRespawnTime = 3f;

            // Optional

            twoPointsRule = matchSettings["TwoPointsRule"].AsBool;
            allowCamShake = matchSettings["CamShakeEnabled"].AsBool;
            switchBallOnScore = matchSettings["BallSwitch"].AsBool;

            //
            // Create our players. Grab their starting spawn points from the level.
            //
            currentGameTime = startingGameTime != -1 ? startingGameTime : 0f;

            p1SpawnPoint = GameObject.Find("P1Spawn");
            p2SpawnPoint = GameObject.Find("P2Spawn");

            ballWalls = new GameObject[2];
            ballWalls[0] = GameObject.Find("LeftSide_Ball");
            ballWalls[1] = GameObject.Find("RightSide_Ball");

            // This shouldn't be null, but just in case we started from here instead of the main menu, we can use a default character.
            if (SelectScreenManager.ChosenCharas != null)
            {
                p1 = GeneratePlayer.MakePlayer(SelectScreenManager.ChosenCharas[0], 0, SelectScreenManager.CharaColors[0], p1SpawnPoint.transform.position, p1SpawnPoint.transform.rotation);
                p2 = GeneratePlayer.MakePlayer(SelectScreenManager.ChosenCharas[1], 1, SelectScreenManager.CharaColors[1], p2SpawnPoint.transform.position, p2SpawnPoint.transform.rotation);
            }
            else
            {
                p1 = GeneratePlayer.MakePlayer("Rosa", 0, "Color1", p1SpawnPoint.transform.position, p1SpawnPoint.transform.rotation);
                p2 = GeneratePlayer.MakePlayer("Marc", 1, "Color1", p2SpawnPoint.transform.position, p2SpawnPoint.transform.rotation);
            }

            p1.name = "P1";
            p2.name = "P2";

            p1.GetComponent<PlayerMovement>().InitId(0);
            p2.GetComponent<PlayerMovement>().InitId(1);

            p1.GetComponent<PlayerState>().SetCurrentState(PlayerStates.IDLE);
            p2.GetComponent<PlayerState>().SetCurrentState(PlayerStates.IDLE); // Just to make sure that their state machines are initialized

            // We enabled the all map controls, which might cause issues during gameplay. Let's just disable them here so that we can turn them on later.
            for (int i = 0; i < ReInput.players.Players.Count; i++)
            {
                ReInput.players.Players[i].controllers.maps.SetMapsEnabled(false, "UI");
            }

            p1Conf = GameObject.Find("P1Conf");
            p2Conf = GameObject.Find("P2Conf");

            ballPrefab = Resources.Load("Prefabs/Game Objects/Volleyball_Raycast") as GameObject;
            dynamicTextPrefab = Resources.Load("Prefabs/UIElements/DynamicText") as GameObject;
            crowdContainer = GameObject.Find("Spectators");

            gameHud = GameObject.Find("GameHUD");

            gameEndMenu = gameHud.transform.Find("GameEndMenu").gameObject;

            RematchManager[] allRematchesInScene = FindObjectsOfType<RematchManager>();

            foreach (RematchManager rematchManager in allRematchesInScene)
            {
                // IMPORTANT: RematchManagers MUST have their ID assigned in the Unity Editor!!!
                rematchMenus[rematchManager.playerID] = rematchManager;
            }

            gameEndMenu.SetActive(false);

            fader = GameObject.Find("Fader");

            ballTracker = GameObject.Find("BallTracker");
            ballTracker.SetActive(false);

            ballServeAlert = GameObject.Find("BallServeAlert");
            ballServeAlert.GetComponent<CanvasGroup>().alpha = 0f;

            contactMarker = gameHud.transform.Find("ContactMarker").gameObject;

            instructions = GameObject.Find("Instructions");

            P1TeamScore = 0;
            P2TeamScore = 0;

            previousGameState = GameStates.NONE;

            p1Conf.SetActive(false);
            p2Conf.SetActive(false);

            scoreboards = new List<ScoreboardScript>(FindObjectsOfType<ScoreboardScript>());

            GameObject.Find("Instructions").GetComponent<CanvasGroup>().alpha = 1f;

            GameObject.Find("Confirmations").GetComponent<CanvasGroup>().alpha = 1f;

            // Infinity timer with game configured for such a thing.
            if (startingGameTime < 0)
            {
                GameObject.Find("Timer").GetComponent<Text>().text = "∞";
            }

            // Kick off the game loop here.
            SetGameState(GameStates.PREGAME);
        }

        void Start()
        {
            StartCoroutine(ClearEmptyObjects());
        }

        IEnumerator ClearEmptyObjects()
        {
            while(GameObject.Find("New Game Object"))
            {
                Destroy(GameObject.Find("New Game Object"));

                yield return null;
            }
        }

        void FixedUpdate()
        {

            // This HUD-based timer should only appear in VS mode obviously. Practice mode will have no need for a game clock.
            if (startingGameTime > 0)
                GameObject.Find("Timer").GetComponent<Text>().text = Mathf.FloorToInt(currentGameTime).ToString();

            if (!PauseManager.IsPaused && stateUpdate != null)
            {
                stateUpdate();
            }
        }

        private void PreGameConfirmation()
        {
            // A couple of things need to happen in PreGame before actually starting the game loop.
            // First: Both players need to confirm via text that they are ready to play

            switch(CurrentGameType)
            {
                case GameType.VS_SINGLES:

                    if(ControllerManager.player1.GetButtonDown("Start"))
                    {
                        p1Confirm = !p1Confirm;

                        p1Conf.SetActive(p1Confirm);
                    }

                    if (ControllerManager.player2.GetButtonDown("Start"))
                    {
                        p2Confirm = !p2Confirm;

                        p2Conf.SetActive(p2Confirm);
                    }

                    if (p1Confirm && p2Confirm)
                    {
                        instructions.GetComponent<CanvasGroup>().DOFade(0, 1f);
                        GameObject.Find("Confirmations").GetComponent<CanvasGroup>().DOFade(0, 1f);
                        gameHud.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(() => 
                        SetGameState(GameStates.PLAY));
                    }

                    break;

                case GameType.PRACTICE:

                    if(ControllerManager.player1.GetButtonDown("Start"))
                    {
                        p1Confirm = !p1Confirm;

                        p1Conf.SetActive(p1Confirm);
                    }

                    if(p1Confirm)
                    {
                        instructions.GetComponent<CanvasGroup>().DOFade(0, 1f);
                        GameObject.Find("Confirmations").GetComponent<CanvasGroup>().DOFade(0, 1f);
                        gameHud.GetComponent<CanvasGroup>().DOFade(1, 1f).OnComplete(() =>
                        SetGameState(GameStates.PLAY));
                    }

                    break;
            }
        }

        private void PlayUpdates()
        {
            switch(CurrentGameType)
            {
                case GameType.VS_SINGLES:

                    GameObject.Find("TgtScore").GetComponent<Text>().text = "Winner at: " +  ScoreLimit + " points";


                    if (startingGameTime != -1 && currentGameTime <= 0 && ballScript.hasScored)
                    {
                        if (!twoPointsRule)
                        {
                            if (P1TeamScore >= P2TeamScore || P2TeamScore >= P1TeamScore)
                            {
                                SetGameState(GameStates.GAMEEND);
                            }
                        }
                        else
                        {
                            if (P1TeamScore - 2 >= P2TeamScore && P1TeamScore >= ScoreLimit || P2TeamScore - 2 >= P1TeamScore && P2TeamScore >= ScoreLimit)
                            {
                                SetGameState(GameStates.GAMEEND);
                            }
                        }
                    }
                    else
                    {
                        if ((P1TeamScore >= ScoreLimit || P2TeamScore >= ScoreLimit) && (!twoPointsRule || Mathf.Abs(P1TeamScore - P2TeamScore) >= 2))
                        {
                            SetGameState(GameStates.GAMEEND);
                        }
                    }

                    // In VS mode, there's a clock, so there will be additional behaviors to exist in this state alongside the standard play updates.

                    if (!clockStopped)
                        currentGameTime -= Time.deltaTime;

                    if(startingGameTime != -1)
                    {
                        if (!halfTimeReached && Mathf.FloorToInt(currentGameTime) <= (startingGameTime / 2))
                        {
                            halfTimeReached = true;

                            GameObject.Find("Timer").transform.DOScale(1.5f, 0.25f).SetLoops(6, LoopType.Yoyo);

                            AudioManager.instance.PlaySFX("HalfTimeAlert");
                        }

                        if(!quarterTimeReached && Mathf.FloorToInt(currentGameTime) <= (startingGameTime / 4))
                        {
                            quarterTimeReached = true;

                            GameObject.Find("Timer").GetComponent<Text>().DOColor(Color.red, 0.25f);
                            GameObject.Find("Timer").transform.DOScale(1.5f, 0.25f).SetLoops(6, LoopType.Yoyo);

                            AudioManager.instance.PlaySFX("QuarterTimeAlert");
                        }

                        if(!tenSecondAlert && Mathf.FloorToInt(currentGameTime) <= 10)
                        {
                            tenSecondAlert = true;

                            InvokeRepeating("TenSecondCount", 0f, 1f);
                        }

                        if(tenSecondAlert && IsInvoking("TenSecondCount") && currentGameTime <= 1)
                        {
                            CancelInvoke("TenSecondCount");
                        }

                        if (currentGameTime < 0 && !Instance.clockStopped)
                        {
                            currentGameTime = 0;
                            StopGameClock(true);
                        }
                    }

                    break;
                case GameType.PRACTICE:

                    GameObject.Find("TgtScore").GetComponent<Text>().text = "Practice Mode!";

                    break;
            }

            // Finally, the ball tracker.
            if(ball != null)
            {
                // Only appears whenever the ball goes past the camera bounds
                if(Camera.main.WorldToViewportPoint(ball.transform.position).y >= 1f)
                {
                    if (ballTracker.activeSelf == false)
                    {
                        ballTracker.SetActive(true);
                    }


                    ballTracker.transform.position = new Vector3(ball.transform.position.x, ballTracker.transform.position.y, ballTracker.transform.position.z);

                    ballTracker.GetComponent<Image>().color = LevelManager.instance.ballColor;
                    ballTracker.transform.Find("BallImg").GetComponent<Image>().color = LevelManager.instance.ballColor;
                }
                else
                {
                    ballTracker.SetActive(false);
                }
                
            }
        }
        
        private void TenSecondCount()
        {
            AudioManager.instance.PlaySFX("TenSecBlip");
        }

        public void RestartGame()
        {
            for (int i = 0; i < ReInput.players.Players.Count; i++)
            {
                ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
            }

            PauseManager.instance.StopPause();

            AudioManager.FadeMusicOut(0.2f);

            endSequence = DOTween.Sequence();

            LoadScreenManager.sceneToLoad = SceneManager.GetActiveScene().name;

            if (currentGameState == GameStates.GAMEEND)
            {
                endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0f, 0.5f));
            }

            endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1f, 0.5f));

            endSequence.AppendInterval(0.25f);

            endSequence.AppendCallback(() =>
            {
                SceneManager.LoadScene("LoadingScreen");
            });
        }

        public void ReturnToCharaSelect()
        {
            for (int i = 0; i < ReInput.players.Players.Count; i++)
            {
                ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
            }

            PauseManager.instance.StopPause();

            AudioManager.FadeMusicOut(0.2f);

            LoadScreenManager.sceneToLoad = "SelectScreen";

            endSequence = DOTween.Sequence();

            if(currentGameState == GameStates.GAMEEND)
            {
                endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0f, 0.5f));
            }

            endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1f, 0.5f));
            
            endSequence.AppendInterval(0.25f);

            endSequence.AppendCallback(() =>
            {
                SceneManager.LoadScene("LoadingScreen");
            });
        }

        public void ReturnToTitle()
        {
            for (int i = 0; i < ReInput.players.Players.Count; i++)
            {
                ReInput.players.Players[i].controllers.maps.SetAllMapsEnabled(false);
            }

            PauseManager.instance.StopPause();

            AudioManager.FadeMusicOut(0.2f);

            LoadScreenManager.sceneToLoad = "Title";

            endSequence = DOTween.Sequence();

            if (currentGameState == GameStates.GAMEEND)
            {
                endSequence.Append(FindObjectOfType<BannerScript>().GetComponent<CanvasGroup>().DOFade(0f, 0.5f));
            }

            endSequence.Append(fader.GetComponent<CanvasGroup>().DOFade(1f, 0.5f));

            endSequence.AppendInterval(0.25f);

            endSequence.AppendCallback(() =>
            {
                SceneManager.LoadScene("LoadingScreen");
            });
        }

        public void SetGameState(GameStates newState)
        {
            if (newState != currentGameState)
            {
                previousGameState = currentGameState;

                currentGameState = newState;

                switch (currentGameState)
                {
                    case GameStates.NONE:
                        stateUpdate = null;
                        break;
                    case GameStates.PREGAME:
                        stateUpdate = PreGameConfirmation;
                        break;
                    case GameStates.PLAY:

                        ballServeAlert.GetComponent<BallServeAlertScript>().StartAlert(0);
                        AudioManager.PlayMusic(true, true, 1f);
                        stateUpdate = PlayUpdates;
                        break;
                    case GameStates.GAMEEND:

                        if (IsInvoking("TenSecondCount"))
                        {
                            CancelInvoke("TenSecondCount");
                        }

                        foreach (Player p in ReInput.players.Players)
                        {
                            p.controllers.maps.SetMapsEnabled(false, "Player");
                            p.controllers.maps.SetMapsEnabled(true, "UI");
                        }

                        Instance.ballTracker.SetActive(false);
                        ballServeAlert.SetActive(false);
                        Instance.ResetPlayerFatigue();



                        stateUpdate = DecideNextScreen;

                        AudioManager.FadeMusicOut(0.5f);


                        if (ball != null)
                        {
                            Destroy(ball);
                        }

                        Destroy(GameObject.Find("TgtScore"));

                        if (P1TeamScore != P2TeamScore)
                        {
                            if (P1TeamScore == ScoreLimit || P1TeamScore > P2TeamScore)
                            {
                                winningTeam = 0;

                                p1.GetComponent<PlayerState>().SetCurrentState(PlayerStates.WIN);

                                p2.GetComponent<PlayerState>().SetCurrentState(PlayerStates.LOSE);
                            }
                            else if (P2TeamScore == ScoreLimit || P1TeamScore < P2TeamScore)
                            {
                                winningTeam = 1;

                                p2.GetComponent<PlayerState>().SetCurrentState(PlayerStates.WIN);

                                p1.GetComponent<PlayerState>().SetCurrentState(PlayerStates.LOSE);

                            }
                        }
                        else
                        {
                            winningTeam = -1;

                            p1.GetComponent<PlayerState>().SetCurrentState(PlayerStates.LOSE);
                            p2.GetComponent<PlayerState>().SetCurrentState(PlayerStates.LOSE);
                        }

                        Image winnerImg = gameEndMenu.transform.Find("WinnerImage").GetComponent<Image>();

                        BannerScript gameEndBanner = FindObjectOfType<BannerScript>();

                        if (winningTeam != -1)
                        {
                            winnerImg.transform.DOScale(5f, 0f);

                            Sprite winnerSprite = Resources.Load<Sprite>("Images/Victory Portraits/" + (winningTeam == 0 ? p1.GetComponent<PlayerState>().playerName : p2.GetComponent<PlayerState>().playerName) + "_Victory");

                            winnerImg.sprite = winnerSprite;
                            winnerImg.color = winningTeam == 0 ? p1.GetComponent<PlayerState>().defaultColor : p2.GetComponent<PlayerState>().defaultColor;
                            gameEndBanner.GetComponent<Image>().color = winnerImg.color;

                        }

                        rematchMenus[0].transform.DOLocalMoveX(rematchMenus[0].transform.localPosition.x - 650, 0f);
                        rematchMenus[1].transform.DOLocalMoveX(rematchMenus[1].transform.localPosition.x + 650, 0f);

                        gameEndBanner.transform.DOLocalMoveY(gameEndBanner.transform.localPosition.y + 200f, 0f);


                        Sequence gameEndSeq = DOTween.Sequence();

                        float delayRematch = 2.5f;

                        AudioManager.instance.PlaySFX("MatchEndWhistle");

                        gameEndSeq.AppendCallback(() =>
                        {
                            MakeText("GAME SET!", 1f, Vector3.zero);
                        });

                        gameEndSeq.InsertCallback(delayRematch - 0.5f, () =>
                        {
                            gameEndMenu.SetActive(true);
                        });

                        if(winningTeam != -1)
                        {
                            gameEndSeq.Insert(delayRematch - 0.5f, winnerImg.transform.DOScale(1f, 0.1f).OnComplete(() =>
                            {
                                winnerImg.transform.DOShakePosition(0.1f, 15f, 10, 90, false, true);
                            }));

                            gameEndSeq.InsertCallback(delayRematch - 0.4f, () =>
                            {
                                AudioManager.instance.PlaySFX("SelectSlam");
                            });
                        }

                        gameEndSeq.InsertCallback(delayRematch, () =>
                        {
                            AudioManager.instance.PlayMusicOneShot("MatchEndSting");
                        });

                        gameEndSeq.Insert(delayRematch, gameEndBanner.transform.DOLocalMoveY(gameEndBanner.transform.localPosition.y - 50f, 0.25f));

                        gameEndSeq.Insert(delayRematch, rematchMenus[0].transform.DOLocalMoveX(rematchMenus[0].transform.localPosition.x + 25f, 0.25f));
                        gameEndSeq.Insert(delayRematch, rematchMenus[1].transform.DOLocalMoveX(rematchMenus[1].transform.localPosition.x - 25f, 0.25f));

                        gameEndSeq.Insert(delayRematch, rematchMenus[0].GetComponent<CanvasGroup>().DOFade(1f, 0.25f));
                        gameEndSeq.Insert(delayRematch, rematchMenus[1].GetComponent<CanvasGroup>().DOFade(1f, 0.25f));


                        gameEndMenu.GetComponent<CanvasGroup>().DOFade(1f, 1f);

                        gameEndBanner.GetComponent<CanvasGroup>().DOFade(1f, 1f);

                        foreach (RematchManager rman in rematchMenus)
                        {
                            rman.Init();
                        }

                        string[] bannerText = new string[2];

                        if(winningTeam != -1)
                        {
                            bannerText[0] = "THIS GAME'S WINNER";

                            bannerText[1] = winningTeam == 0 ? charaDataJSONNode[p1.GetComponent<PlayerState>().playerName]["FullName"].Value : charaDataJSONNode[p2.GetComponent<PlayerState>().playerName]["FullName"].Value;
                        }
                        else
                        {
                            bannerText[0] = "TOO BAD!";
                            bannerText[1] = "IT'S A DRAW GAME!";
                            
                        }

                        gameEndBanner.ReInitialize();
                        gameEndBanner.StartBanner(bannerText);

                        break;
                }
            }
        }

        public void SetScoreLimit(int newScoreLimit)
        {
            ScoreLimit = newScoreLimit;
        }

        public void SetGameTime(float newValue)
        {
            Instance.currentGameTime = newValue;
        }

        public void BallOutOfBounds()
        {
            Instance.StopGameClock(true);
            Instance.ResetPlayerFatigue();

            int oppositeBall = (ballScript.LastHitID == 0) ? 1 : 0; // Set the ball to come from the player who did not touch it.

            if (ballScript.LastHitID == 0)
            {
                MakeText("P1 Out of Bounds!", BallRespawnTime, scoreMessageSpawnPos);
            }
            else if (ballScript.LastHitID == 1)
            {
                MakeText("P2 Out of Bounds!", BallRespawnTime, scoreMessageSpawnPos);
            }

            if((startingGameTime > 0 && CurrentGameTime > 0) || startingGameTime < 0 || twoPointsRule) // If non-infinity timer or infinity timer works, or the two-point rule plays on
                BallServeAlertScript.instance.StartAlert(oppositeBall);
        }

        Vector3 scoreMessageSpawnPos = Vector3.down * 10f;

        public void ScoreBall()
        {
            Instance.StopGameClock(true);
            Instance.ResetPlayerFatigue();

            // Clear all messages and trigger the background to pulse with color.
            LevelManager.instance.ScoreEffects();

            contactMarker.transform.position = Ball.transform.position + Vector3.up * 1.5f;

            contactMarker.GetComponent<CanvasGroup>().DOFade(1, 1f);

            if (Camera.main.WorldToViewportPoint(Instance.ball.transform.position).x > 0.5f)
            {
                CurrentTeamToScoreFor = 0;

                contactMarker.GetComponent<Image>().color = P1.GetComponentInChildren<SpriteRenderer>().color;
                contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().sprite
                    = Resources.Load<Sprite>("Images/Main Game/" + P1.GetComponent<PlayerState>().playerName + "Head");
            }                
            else if (Camera.main.WorldToViewportPoint(Instance.ball.transform.position).x < 0.5f)
            {
                CurrentTeamToScoreFor = 1;

                contactMarker.GetComponent<Image>().color = P2.GetComponentInChildren<SpriteRenderer>().color;
                contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().sprite
                    = Resources.Load<Sprite>("Images/Main Game/" + P2.GetComponent<PlayerState>().playerName + "Head");
            }

            contactMarker.transform.Find("ScoringCharacter").GetComponent<Image>().color = contactMarker.GetComponent<Image>().color;

            RefScript.StartRotHand(CurrentTeamToScoreFor);

            for (int i = 0; i < scoreboards.Count; i++)
            {
                if (scoreboards[i].TeamID == CurrentTeamToScoreFor)
                {
                    scoreboards[i].BlinkScore();
                }
            }

            switch (CurrentTeamToScoreFor)
            {
                case 0:
                    P1TeamScore++;

                    if(P1TeamScore != ScoreLimit)
                    {
                        if (Instance.ballScript.ballFault)
                        {
                            MakeText("P2 FAULT!!!", BallRespawnTime, scoreMessageSpawnPos);
                        }
                    }

                    break;

                case 1:
                    P2TeamScore++;

                    if (P2TeamScore != ScoreLimit)
                    {
                        if (Instance.ballScript.ballFault)
                        {
                            MakeText("P1 FAULT!!!", BallRespawnTime, scoreMessageSpawnPos);
                        }
                    }


                    break;
            }

            if(CurrentGameType == GameType.PRACTICE || (P1TeamScore < ScoreLimit && P2TeamScore < ScoreLimit) || (twoPointsRule && Mathf.Abs(P1TeamScore - P2TeamScore) < 2))
            {
                int ballSpawnSide = -1;

                if (CurrentTeamToScoreFor == 0)
                {
                    ballSpawnSide = switchBallOnScore ? 1 : 0;
                }
                else if (CurrentTeamToScoreFor == 1)
                {
                    ballSpawnSide = switchBallOnScore ? 0 : 1;
                }

                if ((startingGameTime > 0 && CurrentGameTime > 0) || startingGameTime < 0 || twoPointsRule) // If non-infinity timer or infinity timer works, or the two-point rule plays on
                    BallServeAlertScript.instance.StartAlert(ballSpawnSide);
            }            
        }

        /// <summary>
        ///     Spawns the Ball in a given location; side 0 is left, 1 is right.
        /// </summary>
        /// <param name="side">(int) Determines which player will receive the ball</param>
        public void SpawnBall(int side)
        {
            foreach(ServeLineScript sls in FindObjectsOfType<ServeLineScript>())
            {
                if (sls.ID == side)
                    sls.Activate();
            }

            contactMarker.GetComponent<CanvasGroup>().DOFade(0, 1f);

            if (currentGameState != GameStates.GAMEEND)
            {
                CurrentTeamToScoreFor = -1;

                if (Instance.ball != null)
                {
                    Destroy(Instance.ball);
                }

                switch (side)
                {
                    case 0:
                        Instance.ball = Instantiate(Instance.ballPrefab, p1SpawnPoint.transform.position + Vector3.up * 7.5f, Quaternion.identity);
                        Instance.ballScript = Instance.ball.GetComponent<BallScript>();
                        break;

                    case 1:
                        Instance.ball = Instantiate(Instance.ballPrefab, p2SpawnPoint.transform.position + Vector3.up * 7.5f, Quaternion.identity);
                        Instance.ballScript = Instance.ball.GetComponent<BallScript>();
                        break;
                }

                Instance.ball.name = "Ball";
                BallScript.LastServedSide = side;
            }

            // Possible edge case: If a ball goes out of bounds after the 2nd to last player on the 2 point rule, ball goes to GAMEEND AND never resets ball position, leading to a big bug
            else
            {
                if(Instance.ball != null)
                    Destroy(Instance.ball);

                return;
            }
        }

        public static void MakeText(string textToMake, float textLifetime, Vector3 pos)
        {
            GameObject newText = Instantiate(Instance.dynamicTextPrefab, Vector3.zero, Quaternion.identity);
            newText.GetComponent<RectTransform>().SetParent(Instance.gameHud.GetComponentInParent<Canvas>().transform, false);
            newText.GetComponent<RectTransform>().position = pos;
            newText.GetComponent<DynamicTextScript>().Config(textToMake, textLifetime);
        }

        public void StopGameClock(bool newValue)
        {
            Instance.clockStopped = newValue;
        }

        public void ResetPlayerFatigue()
        {
            p1.GetComponent<PlayerState>().ResetFatigue();
            p2.GetComponent<PlayerState>().ResetFatigue();
        }

        private void DecideNextScreen()
        {
            if (rematchMenus[0].isSelected && rematchMenus[1].isSelected)
            {
                if(rematchMenus[0].CurrentOption == 2 || rematchMenus[1].CurrentOption == 2)
                {
                    ReturnToTitle();
                }
                else if(rematchMenus[0].CurrentOption == 1 || rematchMenus[1].CurrentOption == 1)
                {
                    ReturnToCharaSelect();
                }
                else
                {
                    if(rematchMenus[0].CurrentOption == 0 && rematchMenus[1].CurrentOption == 0)
                    {
                        RestartGame();
                    }
                }

                SetGameState(GameStates.NONE);
            }

        }

        public void QuitGame()
        {
            Sequence endSeq = DOTween.Sequence().SetUpdate(true);

            endSeq.Append(fader.GetComponent<CanvasGroup>().DOFade(1f, 0.5f));
            
            endSeq.AppendInterval(0.25f);

            endSeq.AppendCallback(() =>
            {
                Application.Quit();
            });
        } 
    }
}
