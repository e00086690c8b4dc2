/*
 * Builds small scenes from loaded assets and game scripts, then checks what the objects end up
 * holding: a player made from character data, sound effects and music played through an audio
 * mixer, a dynamic text that fades out, and the serve alert that spawns the ball. Each test calls
 * Empty() first and creates only the objects its scripts use. It advances the game with Frames and
 * checks state at fixed frame counts. Four of the five tests finish by asserting that
 * Host.Exceptions is empty.
 */
using Type = System.Type;
using System.IO;
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class AssetTests : GameTest
    {
        [Fact]
        public void APlayerIsBuiltFromItsCharacterData()
        {
            Empty();
            new GameObject("ControllerManager", typeof(ControllerManager));
            // Index 1 yields PlayerID 1 and a state tied to ControllerManager.player2, so this
            // checks the second player's wiring, including layer 14 on the root and on the Spiker
            // child.
            GameObject p2 = GeneratePlayer.MakePlayer("Marc", 1, "Color2", new Vector3(3, 0, 0), Quaternion.identity);

            PlayerMovement movement = p2.GetComponent<PlayerMovement>();
            // These numbers are Marc's character data, so changing that data means changing these
            // assertions.
            Assert.Equal(new[] { 14f, 40f, 20f }, new[] { movement.movementSpeed, movement.jumpHeight, movement.slideSpeed });
            PlayerSpike spike = p2.GetComponentInChildren<PlayerSpike>();
            Assert.Equal(3f, spike.spikePower);
            Assert.Equal(new Vector2(8, 42), spike.setVelocity);
            Assert.Equal(new Vector2(34, -28), spike.spikeVelocity);
            Assert.Equal(1, spike.PlayerID);
            PlayerState state = p2.GetComponent<PlayerState>();
            Assert.Equal(0.5f, state.fatigueReduction);
            Assert.Equal(0.75f, state.stunRate);
            Assert.Equal(1.2f, p2.GetComponent<PlayerPhysicsObject>().CurrentGravityMultiplier);
            // Color2 must tint both the body sprite and the spiker; Color32 is compared as Color,
            // so each byte becomes a fraction of 255, e.g. 60 gives about 0.235.
            Color32 colour = new Color32(60, 190, 110, 255);
            Assert.Equal((Color)colour, p2.transform.Find("Sprite").GetComponent<SpriteRenderer>().color);
            Assert.Equal((Color)colour, p2.transform.Find("Spiker").GetComponent<SpriteRenderer>().color);
            Assert.Equal(14, p2.layer);
            Assert.Equal(14, p2.transform.Find("Spiker").gameObject.layer);
            Assert.Equal(new Vector3(3, 0, 0), p2.transform.position);
            Assert.Same(ControllerManager.player2, state.thisPlayer);
        }

        [Fact]
        public void AnEffectPlaysThroughTheMixersSfxGroupAndIsGoneAfterThreeSeconds()
        {
            Empty();
            new GameObject("Prefs", typeof(PlayerPrefs_FSpike));
            // Master/SFX is the group that both the one-shot effect and the volume test are
            // expected to output to.
            var mixer = new AudioMixer("Mixer", new[] { "Master", "Master/Music", "Master/SFX" }, new[] { "Normal" });
            new GameObject("Audio", typeof(AudioManager)).GetComponent<AudioManager>().mixer = mixer;
            Frames(1);

            AudioManager.instance.PlaySFX("Jump");
            AudioSource source = Object.FindObjectOfType<OneShotAudioScript>().GetComponent<AudioSource>();
            Assert.Equal("Jump", source.clip.name);
            Assert.Same(mixer.FindMatchingGroups("Master/SFX")[0], source.outputAudioMixerGroup);
            Assert.True(source.isPlaying);
            Assert.Contains("Jump", Host.SoundsStarted);
            // After 181 frames the one-shot's AudioSource must be destroyed; the check uses ==
            // null because a destroyed Unity object compares equal to null while the reference
            // itself remains.
            Frames(181);
            Assert.True(source == null);

            // The volume test plays the Select sound through the same group.
            AudioManager.instance.FXVolumeTest();
            Assert.Equal("Select", Host.SoundsStarted[Host.SoundsStarted.Count - 1]);
            // The volume test's source is the manager's second AudioSource, index 1 in
            // GetComponents order.
            AudioSource test = AudioManager.instance.GetComponents<AudioSource>()[1];
            Assert.True(test.isPlaying);
            Assert.Same(mixer.FindMatchingGroups("Master/SFX")[0], test.outputAudioMixerGroup);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MusicThatDoesNotLoopFadesAndStopsWithoutAnError()
        {
            Empty();
            new GameObject("Prefs", typeof(PlayerPrefs_FSpike));
            new GameObject("Audio", typeof(AudioManager)).GetComponent<AudioManager>().mixer = new AudioMixer("Mixer", new[] { "Master" }, new[] { "Normal" });
            Frames(1);

            // Per the test's name, this music does not loop; the test only requires that a 0.2
            // fade, 15 frames and a stop leave Host.Exceptions empty.
            AudioManager.PlayMusic(false, false, 0f);
            AudioManager.FadeMusicOut(0.2f);
            Frames(15);
            AudioManager.StopMusic();
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ADynamicTextFadesOutAfterItsLifetimeAndIsThenGone()
        {
            Empty();
            // Resources.Load returns Object, so the instantiated copy is cast back to GameObject.
            var text = (GameObject)Object.Instantiate(Resources.Load("Prefabs/UIElements/DynamicText"), Vector3.zero, Quaternion.identity);
            text.GetComponent<DynamicTextScript>().Config("P1 FAULT!!!", 1f);
            CanvasGroup group = text.GetComponent<CanvasGroup>();

            // With a lifetime of 1 passed to Config, alpha must still be 1 after 60 frames, lie
            // between 0.01 and 0.99 after 120, and the object must be destroyed by 140.
            Frames(60);
            Assert.Equal(1f, group.alpha);
            Frames(60);
            Assert.True(text != null);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            Frames(20);
            Assert.True(text == null);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>
        /// Creates a named object with the given components; a parent is joined without keeping
        /// world position, so the local transform stays at its defaults.
        /// </summary>
        private static GameObject O(string name, GameObject parent, params Type[] components)
        {
            var g = new GameObject(name, components);
            if (parent != null) g.transform.SetParent(parent.transform, false);
            return g;
        }

        [Fact]
        public void TheServeAlertSpawnsTheBallOnTheGivenSideAfterTheRespawnTime()
        {
            Empty();
            // The match settings file is written before any frame runs, with a score limit of 7
            // and a time limit of 120.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "MatchSettings.json"), "{\"ScoreLimit\": 7, \"TimeLimit\": 120}");
            O("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            O("Prefs", null, typeof(PlayerPrefs_FSpike));
            O("ControllerManager", null, typeof(ControllerManager));
            O("Level", null, typeof(LevelManager));
            // Only the spawn points get positions; the other objects below carry just their names,
            // a tag and the listed components.
            O("P1Spawn", null).transform.position = new Vector3(-8, -6, 0);
            O("P2Spawn", null).transform.position = new Vector3(8, -6, 0);
            foreach (string name in new[] { "P1Conf", "P2Conf", "Fader", "BallTracker" }) O(name, null);
            foreach (string name in new[] { "Instructions", "Confirmations" }) O(name, null, typeof(CanvasGroup));
            O("Timer", null, typeof(Text));
            GameObject hud = O("GameHUD", null, typeof(CanvasGroup));
            O("GameEndMenu", hud);
            O("ContactMarker", hud, typeof(CanvasGroup));
            CanvasGroup alert = O("BallServeAlert", null, typeof(CanvasGroup), typeof(BallServeAlertScript)).GetComponent<CanvasGroup>();
            O("GameManager", null, typeof(GameManager));
            Frames(1);

            // Side 1 must serve from P2Spawn: the ball appears at x = 8, not at P1Spawn's -8.
            BallServeAlertScript.instance.StartAlert(1);
            Frames(30);
            Assert.Equal(1f, alert.alpha);
            // After StartAlert, alpha is 1 at frame 30, there is still no ball at 174, a WAITING
            // ball exists by 186, and alpha is back to 0 by 216.
            Frames(144);
            Assert.Null(Object.FindObjectOfType<BallScript>());
            Frames(12);
            BallScript ball = Object.FindObjectOfType<BallScript>();
            Assert.Equal(new Vector3(8, 1.5f, 0), ball.transform.position);
            Assert.Equal(BallStates.WAITING, ball.currentState);
            Frames(30);
            Assert.Equal(0f, alert.alpha);
            Assert.Empty(Host.Exceptions);
        }
    }
}
