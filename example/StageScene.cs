/*
 * The match scene, one builder for every stage in StageList.json: the court (floor, net, spawn
 * points, side walls), the pregame texts, the HUD with its end menu, the pause menu, the cameras,
 * the stage's LevelManager subclass and its ambience, with the names, components and values that
 * the game's scripts look up. World units: the floor's top is at y -9, the net (6 high) at x 0, the spawn points at x -10 and 10,
 * the cameras frame x -26.7..26.7 and y -15..15. The HUD sits in the same world units.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LorreNex.FinalSpike;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    internal static partial class Scenes
    {
        /// <summary>
        /// The floor box is centred at FloorY - 2 with height 4, so it spans -13 to -9 and its top
        /// lies exactly at FloorY.
        /// </summary>
        private const float FloorY = -9f;

        /// <summary>
        /// The stage name comes from StageList.json and also selects the LevelManager_ subclass and
        /// the evening look.
        /// </summary>
        private static void Stage(string name)
        {
            // This comes first because Camera.main, read a few lines down, is the camera that
            // Managers creates.
            Managers(false);
            // A name ending in "Evening" gets the evening colours, five stars and a lower sun.
            bool evening = name.EndsWith("Evening");

            // The shakes move the effects camera; the main camera eases after it.
            GameObject fx = Obj("EffectsCamera", null, typeof(Camera), typeof(CameraShake)).At(0, 0);
            fx.tag = "EffectsCamera";
            // An orthographic size of 15 is a half-height of 15 units. At a 16:9 aspect the
            // half-width is 15 × 16 / 9 ≈ 26.7.
            fx.GetComponent<Camera>().orthographicSize = 15;
            Set(fx.GetComponent<CameraShake>(), "shakeAmt", 0.2f, "hitstopDuration", 0.1f, "shakeDuration", 0.3f);
            Camera cam = Camera.main;
            cam.orthographicSize = 15;
            // A profile with ColorGrading is attached to the main camera through a
            // PostProcessVolume.
            var profile = new PostProcessProfile();
            profile.AddSettings<ColorGrading>();
            cam.gameObject.AddComponent<PostProcessVolume>().profile = profile;
            cam.gameObject.AddComponent<CameraFollow>().target = fx.transform;

            // The subclass is found by name in LevelManager's own assembly, for example
            // LorreNex.FinalSpike.LevelManager_ followed by the stage name. Fetching it as
            // typeof(LevelManager) returns that subclass instance.
            LevelManager level = (LevelManager)Obj("LevelManager", null, typeof(LevelManager).Assembly.GetType("LorreNex.FinalSpike.LevelManager_" + name)).GetComponent(typeof(LevelManager));
            // The sand gradient and ball colour switch on evening. The footstep list is set empty,
            // not null.
            Set(level, "sandColorGradient", evening ? Grad(new Color(0.8f, 0.6f, 0.45f, 1), new Color(0.65f, 0.5f, 0.4f, 1)) : Grad(new Color(0.95f, 0.85f, 0.6f, 1), new Color(0.85f, 0.7f, 0.45f, 1)), "ballColor", evening ? new Color(1, 0.7f, 0.4f, 1) : new Color(1, 0.95f, 0.5f, 1),
                "footstepSounds", new List<AudioClip>(), "cheerDelay", 0.5f);

            // The court: players stand on the floor, the net parts the sides, the walls keep players in view.
            Box("Floor", 12, 0, FloorY - 2, 80, 4);
            // Layer 11, tagged "Net". Its centre at FloorY + 3 = -6 with height 6 makes it span -9
            // to -3, so it stands on the floor's top.
            Box("Net", 11, 0, FloorY + 3, 0.5f, 6).tag = "Net";
            // The walls are layer 0 at x ±28 and 2 wide, so their inner faces at ±27 lie just
            // outside the framed ±26.7. They are 60 high, spanning y -30 to 30.
            Box("LeftSide_Ball", 0, -28, 0, 2, 60);
            Box("RightSide_Ball", 0, 28, 0, 2, 60);
            Obj("P1Spawn", null).At(-10, FloorY);
            Obj("P2Spawn", null).At(10, FloorY);
            // The serve lines share the spawn points' x values, -10 and 10.
            ServeLine("P1ServeLine", -10);
            ServeLine("P2ServeLine", 10);
            // The referee is at FloorY + 7 = -2. Its two hands are rotated 90° each way.
            GameObject referee = Obj("Referee", null, typeof(RefScript)).At(0, FloorY + 7);
            Obj("RefLeftHand", referee, typeof(SpriteRenderer)).transform.localRotation = Quaternion.Euler(0, 0, 90);
            Obj("RefRightHand", referee, typeof(SpriteRenderer)).transform.localRotation = Quaternion.Euler(0, 0, -90);
            // Both hand sprites start fully transparent.
            foreach (SpriteRenderer hand in referee.GetComponentsInChildren<SpriteRenderer>()) hand.color = Color.clear;

            GameObject canvas = UI("Canvas", null, typeof(Canvas));
            Label("InstructionsText", UI("Instructions", canvas, typeof(CanvasGroup)).At(0, 4), "Press Start when you are ready!");
            GameObject confirmations = UI("Confirmations", canvas, typeof(CanvasGroup));
            // The ready labels sit over the spawn x values, -10 and 10.
            Label("P1Conf", confirmations, "P1 READY!").gameObject.At(-10, 0);
            Label("P2Conf", confirmations, "P2 READY!").gameObject.At(10, 0);

            GameObject hud = UI("GameHUD", canvas, typeof(CanvasGroup));
            // The HUD starts at alpha 0, so show prints none of its texts until that alpha rises.
            hud.GetComponent<CanvasGroup>().alpha = 0;
            // Timer at y 13 and target score at y 11, both near the frame's top edge at y 15.
            Label("Timer", hud, "").gameObject.At(0, 13);
            Label("TgtScore", hud, "").gameObject.At(0, 11);
            Scoreboard("P1Scoreboard", hud, -10);
            Scoreboard("P2Scoreboard", hud, 10);
            GameObject marker = UI("ContactMarker", hud, typeof(Image), typeof(CanvasGroup));
            marker.GetComponent<CanvasGroup>().alpha = 0;
            UI("ScoringCharacter", marker, typeof(Image));
            GameObject banner = UI("GameEndBanner", hud, typeof(Image), typeof(CanvasGroup), typeof(BannerScript)).At(0, 6);
            banner.GetComponent<CanvasGroup>().alpha = 0;
            // Both input strings start null. Direction is (2, 0, 0) here, against 100 on the
            // select screen's banners.
            Set(banner.GetComponent<BannerScript>(), "inputStrings", new string[2], "direction", new Vector3(2, 0, 0), "textSize", 48,
                "textAlignment", TextAnchor.MiddleCenter, "textColor", Color.white);
            GameObject endMenu = UI("GameEndMenu", hud, typeof(CanvasGroup));
            endMenu.GetComponent<CanvasGroup>().alpha = 0;
            UI("WinnerImage", endMenu, typeof(Image));
            // One rematch menu per player: player 0 at x -12 and player 1 at x 12.
            RematchMenu(endMenu, 0, -12);
            RematchMenu(endMenu, 1, 12);

            GameObject alert = UI("BallServeAlert", canvas, typeof(CanvasGroup), typeof(BallServeAlertScript)).At(0, 8);
            Label("BallServeAlertText", alert, "GET READY!");
            // The tracker sits at y 14, one unit under the frame's top edge.
            GameObject tracker = UI("BallTracker", canvas, typeof(Image)).At(0, 14);
            UI("BallImg", tracker, typeof(Image));
            UI("Fader", canvas, typeof(Image), typeof(CanvasGroup)).GetComponent<CanvasGroup>().alpha = 0;

            // Pause: the pausing player's prompts, the menu's buttons wired as their OnClick lists.
            GameObject pause = UI("PauseManager", canvas, typeof(PauseManager));
            GameObject menu = UI("PauseMenu", pause, typeof(Image));
            Label("PauseHeader", menu, "");
            // Each lambda looks up PauseManager.instance or GameManager.Instance only when
            // clicked. The GameManager itself is created last in this method, after these buttons
            // exist.
            PauseButton("ResumeBtn", menu, 2, () => PauseManager.instance.StopPause());
            PauseButton("RestartBtn", menu, 1, () => GameManager.Instance.RestartGame());
            PauseButton("CharaSelectBtn", menu, 0, () => GameManager.Instance.ReturnToCharaSelect());
            PauseButton("TitleBtn", menu, -1, () => GameManager.Instance.ReturnToTitle());
            PauseButton("QuitBtn", menu, -2, () => GameManager.Instance.QuitGame());
            GameObject prompts = UI("ButtonPrompts_Horizontal", pause);
            Prompt(prompts, "UISubmit", "Select");
            Prompt(prompts, "UICancel", "Back");

            // Ambience.
            GameObject spectators = Obj("Spectators", null);
            // One animator controller, loaded once, is shared by all eight spectators.
            var cheer = Resources.Load<RuntimeAnimatorController>("Animations/Spectators/Spectator_AnimCtrl");
            // The spectators are spaced 6 apart at y FloorY + 11 = 2: for i = 0 x is -21, and for
            // i = 7 it is 21.
            for (int i = 0; i < 8; i++)
                Obj("Spectator" + i, spectators, typeof(SpriteRenderer), typeof(Animator), typeof(SpectatorScript)).At(-21 + 6 * i, FloorY + 11)
                    .GetComponent<Animator>().runtimeAnimatorController = cheer;
            // Clouds spawn from x -32, left of the framed edge at -26.7, every 4 seconds with a
            // vertical jitter of ±2.
            Set(Obj("Clouds", null, typeof(CloudSpawnerScript)).At(-32, 11).GetComponent<CloudSpawnerScript>(),
                "spawnDelay", 4f, "verticalOffsetRange", new Vector2(-2, 2), "cloudSpeed", 3f);
            GameObject boat = Obj("Boat", null, typeof(BoatScript)).At(-16, 4);
            foreach (string part in new[] { "Sail", "Mast", "Body" }) Obj(part, boat, typeof(SpriteRenderer));
            Set(boat.GetComponent<BoatScript>(), "sinMagnitude", 0.1f, "mastColors", Grad(Color.white, new Color(0.8f, 0.8f, 0.8f, 1)),
                "sailColors", Grad(Color.white, Color.red), "bodyColors", Grad(Color.white, Color.blue));
            // The water sprite at y 2 doubles as the wave spawner's waterTransform, and the Wave
            // prefab is loaded from Resources.
            GameObject water = Obj("Water", null, typeof(SpriteRenderer), typeof(WaveSpawnerScript)).At(0, 2);
            water.GetComponent<SpriteRenderer>().color = new Color(0.3f, 0.6f, 0.9f, 1);
            Set(water.GetComponent<WaveSpawnerScript>(), "waterTransform", water.transform, "waveYOffset", 0.05f,
                "wavePrefab", Resources.Load<GameObject>("Prefabs/Game Objects/Wave"));
            Set(Obj("WaterReflections", null, typeof(WaterReflectionSpawnerScript)).At(-24, 3).GetComponent<WaterReflectionSpawnerScript>(),
                "numReflections", 9, "xOffset", 6f, "yOffset", 0f);
            if (evening)
                for (int i = 0; i < 5; i++) Obj("Star" + i, null, typeof(SpriteRenderer), typeof(Animator), typeof(StarScript)).At(-20 + 10 * i, 12 - i % 2 * 2);
            // The sun sits at y 11 by day and y 4 in the evening.
            Obj("Sun", null, typeof(SpriteRenderer), typeof(SunScript)).At(18, evening ? 4 : 11);
            // Sand at FloorY - 3 = -12. Its three particle emitters are at local x -20, 0 and 20.
            GameObject sandObj = Obj("Sand", null, typeof(SpriteRenderer)).At(0, FloorY - 3);
            for (int i = 0; i < 3; i++) Obj("SandParticles", sandObj, typeof(ParticleSystem), typeof(SandParticleScript)).At(-20 + 20 * i, 0);

            // Added after every court, HUD, menu and ambience object above exists.
            Obj("GameManager", null, typeof(GameManager));
        }

        // A match reads the match settings that the title writes (TitleScreenManager.Awake) when they are missing; a stage
        // opened on its own before any title has none, so the host opens the title first.
        private static Gradient Grad(Color from, Color to)
        {
            // Two colour keys blend linearly from the first colour at time 0 to the second at time
            // 1.
            return new Gradient { colorKeys = new[] { new GradientColorKey { color = from, time = 0 }, new GradientColorKey { color = to, time = 1 } } };
        }

        private static GameObject Box(string name, int layer, float x, float y, float width, float height)
        {
            // Only a BoxCollider2D, centred on (x, y) with the given size. The caller picks the
            // layer: 12 for the floor, 11 for the net, 0 for the walls.
            GameObject g = Obj(name, null, typeof(BoxCollider2D)).At(x, y);
            g.layer = layer;
            g.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
            return g;
        }

        private static void ServeLine(string name, float x)
        {
            // The root stands on the floor at (x, FloorY). The Arrow child at local y 9 therefore
            // ends up at world y 0.
            GameObject arrow = Obj("Arrow", Obj(name, null, typeof(ServeLineScript)).At(x, FloorY), typeof(SpriteRenderer)).At(0, 9);
            // The text box has its own Canvas under the arrow and starts at alpha 0. Its label is
            // named after the line, for example "P1ServeLineText".
            GameObject box = UI("TextBox", UI("Canvas", arrow, typeof(Canvas)), typeof(CanvasGroup));
            box.GetComponent<CanvasGroup>().alpha = 0;
            Label(name + "Text", box, "SERVE!");
        }

        private static void Scoreboard(string name, GameObject hud, float x)
        {
            // Substring(0, 2) keeps the "P1" or "P2" prefix, giving a label such as "P1Score" that
            // starts at "0". The label goes under a Canvas on a scoreboard at (x, 12).
            Label(name.Substring(0, 2) + "Score", UI("Canvas", UI(name, hud, typeof(ScoreboardScript)).At(x, 12), typeof(Canvas)), "0");
        }

        private static void RematchMenu(GameObject endMenu, int player, float x)
        {
            // The menus are named P1Rematch or P2Rematch from player + 1. Each starts hidden, with
            // RematchManager.playerID set to the 0-based player.
            GameObject rematch = UI("P" + (player + 1) + "Rematch", endMenu, typeof(CanvasGroup), typeof(RematchManager)).At(x, -4);
            rematch.GetComponent<CanvasGroup>().alpha = 0;
            rematch.GetComponent<RematchManager>().playerID = player;
            GameObject container = UI("MenuContainer", rematch);
            string[] options = { "Rematch", "Character Select", "Main Menu" };
            // The options stack at local y 0, -2 and -4. Each option image holds a label, and all
            // three labels share the same name, such as "P1 option".
            for (int i = 0; i < options.Length; i++) Label("P" + (player + 1) + " option", UI(options[i], container, typeof(Image)).At(0, -2 * i), options[i]);
            // The pointer starts 4 units left of the first option.
            UI("Pointer", rematch, typeof(Image)).At(-4, 0);
        }

        // One below the other, for moving between them by keys.
        private static void PauseButton(string name, GameObject menu, float y, Action onClick)
        {
            // Resume at y 2 down to Quit at y -2, one unit apart. Each button also gets
            // UIButtonSoundEvent.
            Button(name, menu, onClick).gameObject.At(0, y).AddComponent<UIButtonSoundEvent>();
        }

        private static void Prompt(GameObject parent, string action, string text)
        {
            // Named after its action, for example "UISubmitPrompt", with one Glyph image. Unlike
            // the select screen's Prompt, it sets no playerID.
            GameObject prompt = UI(action + "Prompt", parent, typeof(ButtonPromptScript));
            UI("Glyph", prompt, typeof(Image));
            UI("Label", prompt, typeof(TMP_Text));
            Set(prompt.GetComponent<ButtonPromptScript>(), "prompts", new[] { action }, "customTextKey", text, "textColor", Color.white);
        }
    }
}
