/*
 * Plays whole matches by writing match settings, opening a stage through the host and feeding it
 * the same key commands a player would type. Results are read from the text that show prints and
 * from the game's statics. The command arrays are reusable stretches of play that Join strings
 * together. Each stretch assumes the state the one before it leaves, with Ready always first.
 * Scores, game type and the pause flag are statics that outlive the scene, so Dispose zeroes them
 * after every test. A few tests instead check a banner, the stamina bar or the stage decor
 * directly on their components.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MatchTests : GameTest, System.IDisposable
    {
        /// <summary>
        /// The settings are kept without braces so a test can Replace the text of one field; Match
        /// wraps them in braces before writing the file.
        /// </summary>
        private const string Settings = "\"ScoreLimit\":21,\"TimeLimit\":300,\"CamShakeEnabled\":true,\"TwoPointsRule\":false,\"BallSwitch\":false";
        // Both players press Start; the HUD fades in, the serve alert runs and the ball waits over P1's spawn point.
        private static readonly string[] Ready = { "tap Tab", "tap Return", "wait 300" };
        // P1 hops and sets the waiting ball high towards the net.
        private static readonly string[] SetServe = { "down W", "wait 2", "up W", "wait 8", "tap G" };
        // ...then runs after it and spikes it across the net.
        private static readonly string[] SpikeOver = { "wait 10", "down D", "wait 15", "up D", "down W", "wait 8", "tap F", "up W" };
        // P1 jumps into the waiting ball and spikes it into the net; it drops on P1's side.
        private static readonly string[] IntoNet = { "down W", "wait 15", "tap F", "wait 3", "up W", "wait 90" };
        // P1 turns left, sets the ball back over the own court, runs after it and spikes it past the screen's left edge.
        private static readonly string[] SpikeOut = Join(new[] { "down D", "wait 5", "up D", "wait 20", "tap A", "wait 20" }, SetServe,
            new[] { "wait 10", "down A", "wait 19", "up A", "down W", "wait 8", "tap F", "up W", "wait 95" });
        // P1 keeps the ball bouncing on the head for a while; it drops on P1's side.
        private static readonly string[] Dribble = { "down W", "wait 30", "up W", "wait 150" };

        // A match opened on its own after the title saved these match settings and chose the game type (a fresh process).
        private static string Match(string stage, string settings, GameType type, params string[] commands)
        {
            // The file is written before the stage opens, so the match picks up this test's
            // limits.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "MatchSettings.json"), "{" + settings + "}");
            GameManager.CurrentGameType = type;
            // With no characters chosen, the match sets up the players asserted later as Rosa and
            // Marc.
            SelectScreenManager.ChosenCharas = null;
            return Play(stage, commands);
        }

        private static string Match(params string[] commands) { return Match("MiamiBeach", Settings, GameType.VS_SINGLES, commands); }

        /// <summary>
        /// The parts are concatenated in order, so each stretch starts where the previous one
        /// ended.
        /// </summary>
        private static string[] Join(params string[][] parts) { return parts.SelectMany(p => p).ToArray(); }

        /// <summary>
        /// Id 0 gives P1; any other id gives P2.
        /// </summary>
        private static PlayerState Player(int id) { return (id == 0 ? GameManager.Instance.P1 : GameManager.Instance.P2).GetComponent<PlayerState>(); }

        [Fact]
        public void BothPlayersConfirmThenTheHudAndTheServeAlertBringTheBall()
        {
            // With only show, nothing has been pressed yet: instructions are up, both players
            // stand idle on their spawns at x = ±10, and no clock is shown.
            string shown = Match("show");
            Assert.Contains("InstructionsText: Press Start when you are ready!", shown);
            Assert.Contains("P1: (-10.00, -9.00) IDLE", shown);
            Assert.Contains("P2: (10.00, -9.00) IDLE", shown);
            Assert.DoesNotContain("Timer", shown);
            Assert.Equal("Rosa", Player(0).playerName);
            Assert.Equal(new Color(230 / 255f, 70 / 255f, 90 / 255f, 1), Player(0).defaultColor);
            Assert.Equal("Marc", Player(1).playerName);

            // Tab confirms P1 alone; P2's confirmation and the timer stay absent until both
            // players are in.
            shown = Run("tap Tab", "wait 60", "show");
            Assert.Contains("P1Conf: P1 READY!", shown);
            Assert.DoesNotContain("P2Conf", shown);
            Assert.DoesNotContain("Timer", shown);

            // Return confirms P2, and 70 frames later the HUD shows the 300-second clock and the
            // 21-point target from Settings, with no ball yet.
            shown = Run("tap Return", "wait 70", "show");
            Assert.Contains("Timer: 300", shown);
            Assert.Contains("TgtScore: Winner at: 21 points", shown);
            Assert.Contains("P1Score: 0", shown);
            Assert.Contains("BallServeAlertText: GET READY!", shown);
            Assert.Contains("music: MiamiBeach Theme: Playing", shown);
            Assert.DoesNotContain("Ball:", shown);

            // After 200 more frames the serve alert is gone and the ball waits at x=-10 over P1's
            // spawn, 7.5 above the players' y of -9.
            shown = Run("wait 200", "show");
            Assert.DoesNotContain("InstructionsText", shown);
            Assert.Contains("Ball: (-10.00, -1.50) WAITING", shown);
            Assert.Contains("P1ServeLineText: SERVE!", shown);
            Assert.DoesNotContain("BallServeAlertText", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PracticeStartsOnPlayerOneAloneWithoutAClock()
        {
            // Practice needs only P1's Tab, shows an endless clock and still serves from P1's
            // side.
            string shown = Match("MiamiBeach", Settings, GameType.PRACTICE, "tap Tab", "wait 300", "show");
            Assert.Contains("TgtScore: Practice Mode!", shown);
            Assert.Contains("Timer: ∞", shown);
            Assert.Contains("Ball: (-10.00, -1.50) WAITING", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData("MiamiBeach")]
        [InlineData("MiamiBeachEvening")]
        [InlineData("OdaibaBeach")]
        [InlineData("FteliaBeach")]
        public void OnEveryStageABallDroppedOnP1sSideScoresForP2(string stage)
        {
            string shown = Match(stage, Settings, GameType.VS_SINGLES, Join(Ready, IntoNet, new[] { "show" }));
            // Each stage runs its own LevelManager subclass, named after it.
            Assert.Equal("LevelManager_" + stage, LevelManager.instance.GetType().Name);
            Assert.Equal(1, GameManager.P2TeamScore);
            // The ball drops on P1's side at x=-1.88 after hitting the net, so P2 takes the point
            // and team 1 is recorded as the scorer.
            Assert.Contains("Ball: (-1.88, -8.00) SCORED", shown);
            Assert.Contains("P1Score: 0", shown);
            Assert.Contains("BallSpike, BallNetWallHit", shown);
            Assert.Contains("BallGroundHit_Soft, Cheer", shown);
            Assert.Contains("BallServeAlertText: GET READY!", shown);
            Assert.Equal(1, GameManager.CurrentTeamToScoreFor);
            // The referee's right hand is raised and the left one hidden, and the scorer's head
            // picture is Marc's.
            Assert.True(GameObject.Find("RefRightHand").GetComponent<SpriteRenderer>().color.a > 0.9f);
            Assert.Equal(0f, GameObject.Find("RefLeftHand").GetComponent<SpriteRenderer>().color.a);
            Assert.True(GameObject.Find("ContactMarker").GetComponent<CanvasGroup>().alpha > 0.9f);
            Assert.Equal("MarcHead", GameObject.Find("ScoringCharacter").GetComponent<Image>().sprite.name);

            shown = Run("wait 200", "show");
            Assert.Contains("P2Score: 1", shown);
            // Without BallSwitch the next serve goes to the scorer, so the ball now waits over
            // P2's spawn at x=10.
            Assert.Contains("Ball: (10.00, -1.50) WAITING", shown);
            Assert.Contains("P2ServeLineText: SERVE!", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WithBallSwitchTheServeGoesToTheSideThatLostThePoint()
        {
            // Only the BallSwitch field changes; the same point now puts the ball back at x=-10
            // for P1, the side that lost it.
            string shown = Match("MiamiBeach", Settings.Replace("\"BallSwitch\":false", "\"BallSwitch\":true"), GameType.VS_SINGLES,
                Join(Ready, IntoNet, new[] { "wait 200", "show" }));
            Assert.Contains("P2Score: 1", shown);
            Assert.Contains("Ball: (-10.00, -1.50) WAITING", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PlayersRunJumpHopCrouchSlideAndFastFall()
        {
            // P2 plays on the arrow keys, so P1 stays idle while P2's moves are tested.
            Match(Ready);
            string shown = Run("down LeftArrow", "wait 15", "show");
            // Fifteen frames of running carry P2 from 10 to 6.92, 3.08 to the left, and the sprite
            // flips to face left.
            Assert.Contains("P2: (6.92, -9.00) RUNNING", shown);
            Assert.True(GameManager.Instance.P2.transform.Find("Sprite").GetComponent<SpriteRenderer>().flipX);
            // A tap of RightArrow turns P2 back, but P2 still slides on to 6.36 from the run.
            shown = Run("up LeftArrow", "tap RightArrow", "wait 2", "show");
            Assert.Contains("P2: (6.36, -9.00) IDLE", shown);
            Assert.False(GameManager.Instance.P2.transform.Find("Sprite").GetComponent<SpriteRenderer>().flipX);

            // Holding up for 15 frames jumps to y=-3.30; a single tap later gives a lower hop that
            // is already falling at -7.43 after 14 frames.
            shown = Run("down UpArrow", "wait 15", "show");
            Assert.Contains("P2: (6.36, -3.30) JUMPING", shown);
            Assert.Contains("sounds: Jump", shown);
            shown = Run("up UpArrow", "wait 40", "show");
            Assert.Contains("P2: (6.36, -9.00) IDLE", shown);
            Assert.Contains("SandStep", shown);
            shown = Run("tap UpArrow", "wait 14", "show");
            Assert.Contains("P2: (6.36, -7.43) FALLING", shown);

            // Crouching first and then jumping starts a slide that carries P2 3.2 to the right,
            // from 6.36 to 9.56.
            shown = Run("wait 40", "down DownArrow", "wait 2", "show");
            Assert.Contains("P2: (6.36, -9.00) CROUCHING", shown);
            shown = Run("tap UpArrow", "wait 10", "show");
            Assert.Contains("P2: (9.56, -9.00) SLIDING", shown);
            Assert.Contains("sounds: GroundSlide", shown);
            // Jumping out of the slide while still holding down gives the SuperJump.
            shown = Run("tap UpArrow", "wait 10", "show");
            Assert.Contains("P2: (10.76, -6.49) JUMPING", shown);
            Assert.Contains("SuperJump", shown);
            // Releasing down and tapping it again in the air starts a fast fall, and 30 frames
            // later P2 stands at y=-9.
            shown = Run("up DownArrow", "wait 1", "tap DownArrow", "wait 2", "show");
            Assert.Contains("P2: (10.96, -7.51) FASTFALLING", shown);
            shown = Run("wait 30", "show");
            Assert.Contains("P2: (10.96, -9.00) IDLE", shown);
            Assert.Contains("GroundSlide", shown);
            // A set that meets no ball swings and puts the hand's hitbox away again.
            Run("tap L", "wait 40");
            Assert.False(GameManager.Instance.P2.GetComponentInChildren<PlayerSpike>().HandActive);

            // A second of running takes four steps, two each run cycle; standing still takes none.
            shown = Run("down LeftArrow", "wait 60", "show");
            // The pattern counts SandStep1 and SandStep2 alike; 60 frames of running give four
            // steps.
            Assert.Equal(4, Regex.Matches(shown, "SandStep[12]").Count);
            // The next show, after 60 frames standing, holds no step sound at all.
            Assert.DoesNotContain("SandStep", Run("up LeftArrow", "wait 60", "show"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASetThenASpikeAcrossTheNetScoresForP1()
        {
            string shown = Match(Join(Ready, SetServe, new[] { "wait 5", "show" }));
            // SetServe's set sends the ball up near P1, HITUP at x=-9.60.
            Assert.Contains("Ball: (-9.60, -0.05) HITUP", shown);
            Assert.Contains("BallSetHit", shown);
            // These are SpikeOver's commands with a 5-frame opening wait instead of 10, because 5
            // frames already passed before the show.
            shown = Run("wait 5", "down D", "wait 15", "up D", "down W", "wait 8", "tap F", "up W", "wait 5", "show");
            Assert.Contains("Ball: (-4.00, -0.75) SPIKED", shown);
            Assert.True(GameManager.Instance.Ball.GetComponent<LineRenderer>().enabled);
            // Right after the spike time is frozen at scale 0 with the ball's LineRenderer on; 30
            // frames later time runs again and the ball has landed hard at x=6.8 for P1.
            Assert.Equal(0f, Time.timeScale);
            Assert.Contains("BallSpike", shown);
            shown = Run("wait 30", "show");
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("Ball: (6.80, -8.40) SCORED", shown);
            Assert.Contains("BallGroundHit_Hard", shown);
            Assert.Equal(1, GameManager.P1TeamScore);
            // Team 0, P1, is the scorer, and after 200 frames P1 serves again from x=-10.
            Assert.Equal(0, GameManager.CurrentTeamToScoreFor);
            shown = Run("wait 200", "show");
            Assert.Contains("P1Score: 1", shown);
            Assert.Contains("Ball: (-10.00, -1.50) WAITING", shown);
            Assert.Empty(Host.Exceptions);
        }
        [Fact]
        public void ASlideChargesTheBallAndItsFlamingSpikeStunsTheOpponent()
        {
            // After the set P1 crouches and taps jump to slide under the ball, which readies it
            // (FSpikeReady); P2 steps left meanwhile, and P1's spike makes the ball FSPIKED.
            string shown = Match(Join(Ready, SetServe, new[] { "wait 3", "down S", "wait 5", "tap W", "wait 3", "up S", "down LeftArrow", "wait 10",
                "up LeftArrow", "wait 34", "down W", "wait 6", "tap F", "up W", "wait 10", "show" }));
            Assert.Contains("FSpikeReady", shown);
            Assert.Contains("Ball: (-1.36, -1.79) FSPIKED", shown);
            // Precision 2 rounds both values to two decimals before comparing them.
            Assert.Equal(-1.76f, GameObject.Find("Flames").transform.position.x, 2);
            shown = Run("wait 14", "show");
            // Fourteen frames later P2 is stunned, with fatigue above 0 and the stamina bar shown,
            // and the flames object is gone.
            Assert.Contains("P2: (7.48, -9.00) STUNNED", shown);
            Assert.True(Player(1).currentFatigue > 0);
            Assert.True(GameManager.Instance.P2.GetComponentInChildren<PlayerStaminaBar>().staminaBarVisible);
            Assert.Equal(Color.white, GameManager.Instance.P2.transform.Find("Sprite").GetComponent<SpriteRenderer>().color);
            Assert.Null(GameObject.Find("Flames"));
            // After 60 more frames P2 stands idle again with fatigue back at 0, and the point has
            // gone to P1.
            shown = Run("wait 60", "show");
            Assert.Contains("P2: (11.48, -9.00) IDLE", shown);
            Assert.Equal(0f, Player(1).currentFatigue);
            Assert.Equal(1, GameManager.P1TeamScore);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SettingAChargedBallIsAPowerSet()
        {
            // Same charge, but P1 meets the ball with G instead of F: a power set, with both the
            // spike and the set sound played.
            string shown = Match(Join(Ready, SetServe, new[] { "wait 3", "down S", "wait 5", "tap W", "wait 3", "up S", "wait 44",
                "down W", "wait 4", "tap G", "up W", "wait 6", "show" }));
            Assert.Contains("Ball: (-2.58, -2.74) PSET", shown);
            Assert.Contains("BallSpike, BallSetHit", shown);
            Assert.Equal(16, GameManager.Instance.Ball.layer);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SettingASpikedBallDeflectsIt()
        {
            // P2 steps left into the spiked ball's path and sets it with L: P2 is SETTING and the
            // ball is DEFLECTED.
            string shown = Match(Join(Ready, SetServe, SpikeOver, new[] { "down LeftArrow", "wait 4", "up LeftArrow", "wait 19", "tap L", "wait 5", "show" }));
            Assert.Contains("P2: (9.16, -9.00) SETTING", shown);
            Assert.Contains("Ball: (6.20, -7.55) DEFLECTED", shown);
            Assert.Equal(15, GameManager.Instance.Ball.layer);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ABallChargedOffTheServeThatLandsUntouchedIsAFault()
        {
            // P1 charges the ball straight off the serve with a slide and super jump and never
            // touches it again; it lands on P1's side at x=-10.92 as a fault and P2 scores.
            string shown = Match(Join(Ready, new[] { "down A", "wait 11", "up A", "tap D", "down S", "wait 2", "tap W", "wait 7", "down W", "up S",
                "wait 1", "down A", "wait 30", "up A", "up W", "wait 20", "show" }));
            Assert.Contains("SuperJump, FSpikeReady", shown);
            Assert.Contains("BGText: P1 FAULT!!!", shown);
            Assert.Contains("Ball: (-10.92, -8.46) SCORED", shown);
            Assert.True(GameManager.Instance.BallScript.ballFault);
            Assert.Equal(1, GameManager.P2TeamScore);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASpikePastTheScreenEdgeIsOutOfBoundsAndTheOpponentServes()
        {
            // P1 turns left, sets the ball back over the own court, runs after it and spikes it past the screen's left edge.
            string shown = Match(Join(Ready, SpikeOut, new[] { "show" }));
            // The ball goes out past x=-34 after hitting the ground hard; 200 frames later P2
            // serves from x=10.
            Assert.Contains("BGText: P1 Out of Bounds!", shown);
            Assert.Contains("Ball: (-34.20, -8.10) OUTOFBOUNDS", shown);
            Assert.Contains("BallGroundHit_Hard", shown);
            shown = Run("wait 200", "show");
            Assert.Contains("P2ServeLineText: SERVE!", shown);
            Assert.Contains("Ball: (10.00, -1.50) WAITING", shown);
            // Out of bounds scores for nobody, so the two scores still add up to zero.
            Assert.Equal(0, GameManager.P1TeamScore + GameManager.P2TeamScore);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASecondSpikePressNearTheBallSlowsTimeAndZooms()
        {
            // One more F press right after SpikeOver, while the ball is still close, slows time to
            // 0.3, zooms the main camera below its size of 15 and desaturates the picture.
            Match(Join(Ready, SetServe, SpikeOver, new[] { "wait 1", "tap F", "wait 3" }));
            Assert.Equal(0.3f, Time.timeScale);
            Assert.True(Camera.main.orthographicSize < 15);
            Assert.True(Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().saturation.value < 0);
            // Sixty frames later time scale, both cameras' sizes and saturation are back at 1, 15
            // and 0.
            Run("wait 60");
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(15f, Camera.main.orthographicSize);
            Assert.Equal(15f, GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize);
            Assert.Equal(0f, Camera.main.GetComponent<PostProcessVolume>().profile.GetSetting<ColorGrading>().saturation.value);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheStaminaBarWarnsAndPulsesSlightlyInTheTopBandEachTimeItIsShown()
        {
            Match(Ready);
            Transform bar = GameManager.Instance.P2.GetComponentInChildren<PlayerStaminaBar>().transform;
            // The bar's x scale before any fatigue is the base for the pulse check.
            float size = bar.localScale.x;
            // Two passes check that the pulse plays every time the bar is shown, not only the
            // first time.
            for (int shown = 0; shown < 2; shown++)
            {
                // Adding 3.5 fatigue brings up the !! warning; the largest scale seen over 30
                // frames must lie 0.1% to 2% above the base, so the pulse is visible but slight.
                Player(1).AddFatigue(3.5f);
                float largest = 0;
                for (int i = 0; i < 30; i++)
                {
                    Run("wait 1");
                    largest = System.Math.Max(largest, bar.localScale.x);
                }
                Assert.Contains("StaminaText: !!", Run("show"));
                Assert.InRange(largest, size * 1.001f, size * 1.02f);
                // Resetting fatigue and waiting 30 frames lets the bar settle before the next pass
                // shows it again.
                Player(1).ResetFatigue();
                Run("wait 30");
            }
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ABannerKeepsItsOwnTextSettingsAndItsFiveTexts()
        {
            Empty();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            BannerScript Banner(int textSize)
            {
                var banner = new GameObject("Banner", typeof(RectTransform), typeof(BannerScript)).GetComponent<BannerScript>();
                banner.inputStrings = new string[2];
                banner.textSize = textSize;
                banner.direction = new Vector3(2, 0, 0);
                return banner;
            }
            // Two banners with text sizes 30 and 60 share the scene, so a size taken from the
            // wrong banner would show.
            BannerScript small = Banner(30), large = Banner(60);
            Frames(1);
            small.StartBanner(new[] { "ONE", "TWO" });
            // The second StartBanner replaces the texts rather than adding to them: after a frame
            // the small banner has 5 children, all at size 30, with FOUR in child 1.
            small.StartBanner(new[] { "THREE", "FOUR" });
            Frames(1);
            Assert.Equal(5, small.transform.childCount);
            Assert.All(small.GetComponentsInChildren<Text>(), text => Assert.Equal(30, text.fontSize));
            Assert.Equal("FOUR", small.transform.GetChild(1).GetComponent<Text>().text);

            // Started again after a ReInitialize, the same texts fade in and scroll.
            small.StopBanner();
            // Thirty frames let the stop run its course before ReInitialize.
            Frames(30);
            small.ReInitialize();
            // Without arguments, StartBanner reuses THREE and FOUR.
            small.StartBanner();
            Vector3 start = small.transform.GetChild(0).position;
            Frames(30);
            // After 30 frames the first text is fully opaque and has moved from where it started.
            Assert.Equal(1f, small.transform.GetChild(0).GetComponent<Text>().color.a);
            Assert.NotEqual(start, small.transform.GetChild(0).position);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WhenTheClockRunsOutThePointEndsTheMatch()
        {
            // The 1-second clock runs out during Dribble, but the point still plays out; P2 takes
            // it, the timer turns red after both time alerts, and the game ends 0-1.
            string shown = Match("MiamiBeach", Settings.Replace("\"TimeLimit\":300", "\"TimeLimit\":1"), GameType.VS_SINGLES, Join(Ready, Dribble, new[] { "show" }));
            Assert.Contains("Timer: 0", shown);
            Assert.Contains("HalfTimeAlert, QuarterTimeAlert", shown);
            Assert.Equal(Color.red, GameObject.Find("Timer").GetComponent<Text>().color);
            Assert.Contains("BGText: GAME SET!", shown);
            Assert.Contains("P2: (10.00, -9.00) WIN", shown);
            Assert.Contains("P1: (-10.00, -9.00) LOSE", shown);
            Assert.Equal(GameStates.GAMEEND, GameManager.Instance.CurrentGameState);
            Assert.Equal(1, GameManager.P2TeamScore);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ABallOutAfterTimeUpWithEqualScoresEndsInADraw()
        {
            // Same 1-second clock with SpikeOut: out of bounds scores nothing, so the game ends
            // 0-0 as a draw and both players get LOSE.
            string shown = Match("MiamiBeach", Settings.Replace("\"TimeLimit\":300", "\"TimeLimit\":1"), GameType.VS_SINGLES, Join(Ready, SpikeOut, new[] { "show" }));
            Assert.Contains("BannerText(Clone): IT'S A DRAW GAME!", shown);
            Assert.Contains("P1: (-14.16, -9.00) LOSE", shown);
            Assert.Contains("P2: (10.00, -9.00) LOSE", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WithNoTimeLimitOnlyTheScoreLimitEndsTheMatch()
        {
            // A limit of -1 shows as ∞, and after a point the game stays in PLAY.
            string shown = Match("MiamiBeach", Settings.Replace("\"TimeLimit\":300", "\"TimeLimit\":-1"), GameType.VS_SINGLES,
                Join(Ready, IntoNet, new[] { "wait 200", "show" }));
            Assert.Contains("Timer: ∞", shown);
            Assert.Contains("P2Score: 1", shown);
            Assert.Contains("Ball: (10.00, -1.50) WAITING", shown);
            Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(300)]
        [InlineData(1)]
        public void WithTheTwoPointRuleAOnePointLeadAtTheLimitPlaysOnAndATwoPointLeadEndsTheMatch(int timeLimit)
        {
            // ScoreLimit 1 with the two-point rule, and BallSwitch on so the serve returns to P1
            // after each lost point and IntoNet can run twice.
            string settings = Settings.Replace("\"ScoreLimit\":21", "\"ScoreLimit\":1").Replace("\"TimeLimit\":300", "\"TimeLimit\":" + timeLimit)
                .Replace("\"TwoPointsRule\":false", "\"TwoPointsRule\":true").Replace("\"BallSwitch\":false", "\"BallSwitch\":true");
            string shown = Match("MiamiBeach", settings, GameType.VS_SINGLES, Join(Ready, IntoNet, new[] { "wait 200", "show" }));
            // The timer reads one below the limit, 299 for 300 and 0 for 1; in both runs a 1-0
            // lead is not enough and play goes on.
            Assert.Contains("Timer: " + (timeLimit - 1), shown);
            Assert.DoesNotContain("GAME SET", shown);
            Assert.Equal(GameStates.PLAY, GameManager.Instance.CurrentGameState);
            Assert.Equal(1, GameManager.P2TeamScore);
            Assert.Contains("Ball: (-10.00, -1.50) WAITING", shown);

            // A second IntoNet makes it 0-2, a two-point lead, and the match ends.
            shown = Run(Join(IntoNet, new[] { "show" }));
            Assert.Contains("BGText: GAME SET!", shown);
            Assert.Equal(2, GameManager.P2TeamScore);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheScoreLimitEndsTheMatchWithTheWinnersBannerAndBothChoosingRematchReloadsTheStage()
        {
            // With a score limit of 1, P2's first point ends the match: Marc Laurent gets the
            // winner's banner, the players take WIN and LOSE, and the target-score text is
            // removed.
            string shown = Match("MiamiBeach", Settings.Replace("\"ScoreLimit\":21", "\"ScoreLimit\":1"), GameType.VS_SINGLES, Join(Ready, IntoNet, new[] { "show" }));
            Assert.Contains("BGText: GAME SET!", shown);
            Assert.Contains("BannerText(Clone): THIS GAME'S WINNER", shown);
            Assert.Contains("BannerText(Clone): Marc Laurent", shown);
            Assert.Contains("P1: (-10.00, -9.00) LOSE", shown);
            Assert.Contains("P2: (10.00, -9.00) WIN", shown);
            Assert.Contains("MatchEndWhistle", shown);
            Assert.DoesNotContain("TgtScore", shown);
            Assert.Equal(1, GameManager.Instance.WinningTeam);
            // The banner's first child is tracked to show that it moves right over the next 200
            // frames.
            Transform bannerText = GameObject.Find("GameEndBanner").transform.GetChild(0);
            float bannerX = bannerText.position.x;
            shown = Run("wait 200", "show");
            Assert.True(bannerText.position.x > bannerX);
            // By then P1's menu stands on Rematch and P2's on Main Menu, the music has stopped and
            // Marc's victory picture is up.
            Assert.Contains("P1 option: Rematch", shown);
            Assert.Contains("P2 option: Main Menu", shown);
            Assert.Contains("SelectSlam, MatchEndSting", shown);
            Assert.Contains("music: Stopped", shown);
            Assert.Equal("Marc_Victory", GameObject.Find("WinnerImage").GetComponent<Image>().sprite.name);
            // The choice is acted on once, so the banner has faded out before the screen goes black.
            Run("tap F", "tap K", "wait 40");
            Assert.Equal(0f, GameObject.Find("GameEndBanner").GetComponent<CanvasGroup>().alpha);
            // Forty frames bring up the loading screen, and 40 more bring back MiamiBeach.
            Assert.Contains("scene: LoadingScreen", Run("wait 40", "show"));
            Assert.Contains("scene: MiamiBeach", Run("wait 40", "show"));
            // The reloaded match starts again when both press Start, and the players move.
            shown = Run(Join(Ready, new[] { "down D", "wait 30", "show", "up D" }));
            Assert.Contains("P1Score: 0", shown);
            // In 30 frames P1 runs from -10 to -2.64, 7.36 to the right.
            Assert.Contains("P1: (-2.64, -9.00) RUNNING", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Theory]
        [InlineData(1, 0, "SelectScreen")]
        [InlineData(1, 2, "Title")]
        public void TheRematchMenusLeadToCharacterSelectOrTheTitle(int p1Down, int p2Down, string scene)
        {
            Match("MiamiBeach", Settings.Replace("\"ScoreLimit\":21", "\"ScoreLimit\":1"), GameType.VS_SINGLES, Join(Ready, IntoNet, new[] { "wait 200" }));
            // S moves P1's menu down and DownArrow moves P2's, one option per tap with 20 frames
            // between, so each option index equals the number of taps.
            for (int i = 0; i < p1Down; i++) Run("tap S", "wait 20");
            for (int i = 0; i < p2Down; i++) Run("tap DownArrow", "wait 20");
            Assert.Equal(p1Down, FindObjectsOfType<RematchManager>().Single(r => r.playerID == 0).CurrentOption);
            Assert.Equal(p2Down, FindObjectsOfType<RematchManager>().Single(r => r.playerID == 1).CurrentOption);
            // F and K confirm both menus; 80 frames later the loading screen is up with the scene
            // for that pair of options queued.
            Assert.Contains("scene: LoadingScreen", Run("tap F", "tap K", "wait 80", "show"));
            Assert.Equal(scene, LoadScreenManager.sceneToLoad);
            Assert.Contains("scene: " + scene, Run("wait 40", "show"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ThePausingPlayerPausesAndResumesAndThePauseStopsOnLeaving()
        {
            // P1 pauses with Tab, and P2's Return during the pause does not take it over: the
            // header still names Player 1.
            string shown = Match(Join(Ready, new[] { "tap Tab", "wait 2", "tap Return", "wait 2", "show" }));
            Assert.Contains("PauseHeader: Player 1 Paused", shown);
            Assert.Contains("selected: ResumeBtn", shown);
            Assert.Contains("Label: Select", shown);
            // The submit prompt shows F on the keyboard, A once a gamepad is connected, and F
            // again after it is pulled.
            Assert.Equal("F", GameObject.Find("UISubmitPrompt").transform.Find("Glyph").GetComponent<Image>().sprite.name);
            // The pause stops time and switches the mixer to its Paused snapshot; resuming
            // restores scale 1 and the Normal snapshot.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("Paused", AudioManager.instance.mixer.currentSnapshot.name);
            Run("connect", "wait 2");
            Assert.Equal("A", GameObject.Find("UISubmitPrompt").transform.Find("Glyph").GetComponent<Image>().sprite.name);
            Run("disconnect", "wait 2");
            Assert.Equal("F", GameObject.Find("UISubmitPrompt").transform.Find("Glyph").GetComponent<Image>().sprite.name);
            shown = Run("tap Tab", "wait 2", "show");
            Assert.DoesNotContain("PauseHeader", shown);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("Normal", AudioManager.instance.mixer.currentSnapshot.name);
            // Clicking ResumeBtn resumes as Tab does, and the next Tab pauses again for the
            // restart step.
            shown = Run("tap Tab", "wait 2", "click ResumeBtn", "wait 2", "show");
            Assert.DoesNotContain("PauseHeader", shown);
            Assert.Contains("PauseHeader: Player 1 Paused", Run("tap Tab", "wait 2", "show"));
            // The pause menu's restart reloads the stage, where both press Start again and the players move.
            shown = Run(Join(new[] { "click RestartBtn", "wait 100" }, Ready, new[] { "down D", "wait 30", "show", "up D" }));
            Assert.Contains("P1: (-2.64, -9.00) RUNNING", shown);

            // Now P2 pauses with Return, and the prompt shows P2's K key.
            shown = Run("tap Return", "wait 2", "show");
            Assert.Contains("PauseHeader: Player 2 Paused", shown);
            Assert.Equal("K", GameObject.Find("UISubmitPrompt").transform.Find("Glyph").GetComponent<Image>().sprite.name);
            // TitleBtn queues Title and leaves time running and the pause flag cleared, so neither
            // carries into the next scene.
            Assert.Contains("scene: LoadingScreen", Run("click TitleBtn", "wait 50", "show"));
            Assert.Equal("Title", LoadScreenManager.sceneToLoad);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(PauseManager.IsPaused);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void QuitFromThePauseMenuFadesOutAndQuits()
        {
            // QuitBtn fades the Fader fully in and asks the host to quit within 60 frames.
            Match(Join(Ready, new[] { "tap Tab", "wait 2", "click QuitBtn", "wait 60" }));
            Assert.True(Host.QuitRequested);
            Assert.Equal(1f, GameObject.Find("Fader").GetComponent<CanvasGroup>().alpha);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheStageMovesCloudsBoatsWavesSunAndCheersOnAPoint()
        {
            Match("MiamiBeachEvening", Settings, GameType.VS_SINGLES, Ready);
            Transform clouds = GameObject.Find("Clouds").transform;
            // The evening stage has two clouds, nine water reflections, some water children, five
            // animated stars, tinted sand particles and a ball in the level's colour.
            Assert.Equal(2, clouds.childCount);
            float cloudX = clouds.GetChild(0).position.x;
            Assert.Equal(9, GameObject.Find("WaterReflections").transform.childCount);
            Assert.True(GameObject.Find("Water").transform.childCount > 0);
            Assert.All(FindObjectsOfType<StarScript>(), star => Assert.True(star.GetComponent<Animator>().enabled));
            Assert.Equal(5, FindObjectsOfType<StarScript>().Length);
            Assert.NotEqual(new Color(1, 1, 1, 1), FindObjectOfType<SandParticleScript>().GetComponent<ParticleSystem>().main.startColor.colorMin);
            Assert.Equal(LevelManager.instance.ballColor, GameManager.Instance.Ball.GetComponent<SpriteRenderer>().color);
            // Boat height and sun angle are stored as a baseline for the checks after the point.
            float boatY = GameObject.Find("Boat").transform.position.y, sun = GameObject.Find("Sun").transform.rotation.eulerAngles.z;

            // The first five IntoNet commands take the spike into the net; 12 frames later, with
            // CamShakeEnabled set, the camera has moved off x=0.
            Run(Join(IntoNet.Take(5).ToArray(), new[] { "wait 12" }));
            Assert.NotEqual(0f, Camera.main.transform.position.x);
            Run("wait 60");
            // Sixty frames on, the first cloud has drifted right, the boat and the sun have moved,
            // and every spectator plays Cheer with a _Cheer head.
            Assert.True(clouds.GetChild(0).position.x > cloudX);
            Assert.NotEqual(boatY, GameObject.Find("Boat").transform.position.y);
            Assert.NotEqual(sun, GameObject.Find("Sun").transform.rotation.eulerAngles.z);
            Assert.All(GameObject.Find("Spectators").GetComponentsInChildren<SpectatorScript>(), spectator =>
            {
                Assert.Equal("Cheer", spectator.GetComponent<Animator>().currentStateName);
                Assert.EndsWith("_Cheer", spectator.transform.Find("Head").GetComponent<SpriteRenderer>().sprite.name);
            });
            Assert.Empty(Host.Exceptions);
        }

        // The match's statics outlive its scene, as in a Unity process; the next test starts as a fresh one.
        public void Dispose()
        {
            // The chained assignment zeroes both scores; xUnit calls Dispose after each test
            // because the class is IDisposable.
            GameManager.P1TeamScore = GameManager.P2TeamScore = 0;
            GameManager.CurrentGameType = GameType.NONE;
            PauseManager.IsPaused = false;
        }

        /// <summary>
        /// The class is not a MonoBehaviour, so these wrappers let tests call Unity's object search
        /// unqualified; Object resolves to UnityEngine.Object here.
        /// </summary>
        private static T[] FindObjectsOfType<T>() where T : Object { return Object.FindObjectsOfType<T>(); }

        private static T FindObjectOfType<T>() where T : Object { return Object.FindObjectOfType<T>(); }
    }
}
