/*
 * Drives the title screen with command strings and checks its text dump, menu state, saved JSON
 * files, mixer levels, sounds and music. Most tests go through Title, which puts the steps that
 * open the main menu ahead of their own commands, and then continue with Run. The settings tests
 * write and read MatchSettings.json and Preferences.json in the streaming assets folder, so a file
 * written in one step is what the menu loads in the next. Mixer levels are read back through the
 * audio manager's mixer.
 */
using System.IO;
using System.Linq;
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TitleTests : GameTest
    {
        /// <summary>
        /// Waits 110 frames for the opening, presses Tab, then waits 180 frames so the main menu
        /// has finished sliding in before a test's own commands run.
        /// </summary>
        private static readonly string[] Opened = { "wait 110", "tap Tab", "wait 180" };

        /// <summary>
        /// Concat keeps the opening steps first, so each test's commands start on the open main
        /// menu.
        /// </summary>
        private static string Title(params string[] commands) { return Play("Title", Opened.Concat(commands).ToArray()); }

        private static string Data(string name) { return Path.Combine(Application.streamingAssetsPath, name); }

        /// <summary>
        /// Reads a named mixer parameter, such as MusicVolume or SFXVolume, from the audio
        /// manager's mixer.
        /// </summary>
        private static float Mixer(string name)
        {
            AudioManager.instance.mixer.GetFloat(name, out float value);
            return value;
        }

        [Fact]
        public void StartSlidesTheMainMenuIn()
        {
            // Before any key, only the PRESS START prompt is shown and the menu buttons are
            // absent.
            string shown = Play("Title", "wait 110", "show");
            Assert.Contains("Instruction Text: PRESS START", shown);
            Assert.DoesNotContain("StartBtn", shown);
            shown = Run("tap Return", "wait 180", "show");
            Assert.Contains("Text: QuitBtn", shown);
            Assert.Contains("selected: StartBtn", shown);
            Assert.Equal(TitleScreenStates.MAIN, TitleScreenManager.Instance.CurrentState);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ExhibitionModeGoesStraightToTheSelectScreen()
        {
            // As `dotnet run --project example -- --exhibition` starts.
            Example.Session.Start("--exhibition");
            // In exhibition mode, opening with Tab leads to the select screen instead of the main
            // menu.
            Assert.Contains("scene: SelectScreen", Run("wait 110", "tap Tab", "wait 150", "show"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MenusSwitchAndCancelGoesBackToTheMainMenu()
        {
            // Start opens the VS submenu with Local VS preselected; G backs out, and Options opens
            // the options submenu.
            Assert.Contains("selected: LocalVsBtn", Title("click StartBtn", "wait 60", "show"));
            string shown = Run("tap G", "wait 60", "click OptionsBtn", "wait 60", "show");
            Assert.Contains("selected: MatchSettingsBtn", shown);
            Assert.Contains("Label: <sprite name=\"L\"> Back", shown);
            // L backs out just as G does, returning to Start with the cancel sound.
            shown = Run("tap L", "wait 60", "show");
            Assert.Contains("selected: StartBtn", shown);
            Assert.Contains("UICancel", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MenusWorkByKeysAlone()
        {
            // S moves one step down from Start to Options, and F confirms it, which selects Match
            // Settings inside.
            string shown = Title("tap S", "wait 1", "tap F", "wait 60", "show");
            Assert.Contains("selected: MatchSettingsBtn", shown);
            Assert.Contains("CursorMove, CharaSelect", shown);
            // Into the match settings; down to the two-point toggle, flip it, down to Save and save.
            Assert.Contains("selected: MatchPointDropdown", Run("tap F", "wait 60", "show"));
            Run("tap S", "wait 1", "tap S", "wait 1", "tap S", "wait 1", "tap F", "wait 1", "tap S", "wait 1", "tap S", "wait 1");
            Assert.True(GameObject.Find("TwoPointsToggle").GetComponent<Toggle>().isOn);
            shown = Run("tap F", "wait 30", "show");
            Assert.Contains("selected: MatchSaveBtn", shown);
            Assert.Contains("MatchSettingSaveNotif: Settings saved!", shown);
            // The saved file is read back, so this covers the write to disk and not only the
            // toggle on screen.
            Assert.True(FileIOUtil.ReadJsonFromFile(Data("MatchSettings.json"))["TwoPointsRule"].AsBool);
            // G from inside the match settings goes straight back to Start.
            shown = Run("tap G", "wait 60", "show");
            Assert.Contains("selected: StartBtn", shown);
            Assert.Contains("UICancel", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void MatchSettingsAreCreatedShownSavedAndReset()
        {
            string shown = Title("click OptionsBtn", "wait 60", "click MatchSettingsBtn", "wait 60", "show");
            // With nothing saved yet, the defaults show as a score limit of 21 and a time limit of
            // 300.
            Assert.Contains("ScoreLimit: 21", shown);
            Assert.Contains("TimeLimit: 300", shown);
            // The number after a dropdown click is the option index: index 1 of the points list
            // saves 11, and index 3 of the timer list saves -1.
            shown = Run("click MatchPointDropdown 1", "click MatchTimerDropdown 3", "click TwoPointsToggle", "click MatchSaveBtn", "wait 30", "show");
            Assert.Contains("MatchSettingSaveNotif: Settings saved!", shown);
            SimpleJSON.JSONNode saved = FileIOUtil.ReadJsonFromFile(Data("MatchSettings.json"));
            Assert.Equal(11, saved["ScoreLimit"].AsInt);
            Assert.Equal(-1, saved["TimeLimit"].AsInt);
            Assert.True(saved["TwoPointsRule"].AsBool);
            // Default resets the controls at once, with no wait: the score limit goes back to 21
            // and the two-point toggle goes off.
            shown = Run("click MatchDefaultBtn", "show");
            Assert.Contains("ScoreLimit: 21", shown);
            Assert.False(GameObject.Find("TwoPointsToggle").GetComponent<Toggle>().isOn);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SavedMatchSettingsWithoutTimeLimitShowTheLastTimerOption()
        {
            // The file written here maps TimeLimit -1 to the No Limit option, and each toggle is
            // set from its own flag.
            System.IO.File.WriteAllText(Data("MatchSettings.json"), "{\"ScoreLimit\":15,\"TimeLimit\":-1,\"CamShakeEnabled\":false,\"TwoPointsRule\":true,\"BallSwitch\":true}");
            string shown = Title("click OptionsBtn", "wait 60", "click MatchSettingsBtn", "wait 60", "show");
            Assert.Contains("ScoreLimit: 15", shown);
            Assert.Contains("TimeLimit: No Limit", shown);
            Assert.False(GameObject.Find("CamShakeToggle").GetComponent<Toggle>().isOn);
            Assert.True(GameObject.Find("BallSwitchToggle").GetComponent<Toggle>().isOn);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void SoundSettingsLoadSaveDefaultAndPlayATestSound()
        {
            System.IO.File.WriteAllText(Data("Preferences.json"), "{\"MusicVolume\":-20,\"SFXVolume\":-10}");
            Title("click OptionsBtn", "wait 60", "click SoundSettingsBtn", "wait 60");
            // The music slider takes the saved value as it is, and the SFX value goes straight to
            // the mixer.
            Assert.Equal(-20f, GameObject.Find("MusicSlider").GetComponent<Slider>().value);
            Assert.Equal(-10f, Mixer("SFXVolume"));
            // With the music slider selected, one tap of D raises it by 10, from -20 to -10.
            Run("tap D", "wait 1");
            Assert.Equal(-10f, Mixer("MusicVolume"));
            // A click with a number sets that slider, here to 0.5, which puts music at -30;
            // clicking the SFX slider without a number only selects it, and F then plays its test
            // sound, Jump.
            string shown = Run("click MusicSlider 0.5", "click SFXSlider", "show", "tap F", "show");
            Assert.Equal(-30f, Mixer("MusicVolume"));
            Assert.Contains("Label: Play Sound", shown);
            Assert.Contains("sounds: Jump", shown);
            Assert.Contains("SoundSettingSaveNotif: Settings saved!", Run("click SoundSaveBtn", "wait 30", "show"));
            // Saving writes the current music level, -30, to Preferences.json.
            Assert.Equal(-30f, FileIOUtil.ReadJsonFromFile(Data("Preferences.json"))["MusicVolume"].AsFloat);
            Run("click SoundDefaultBtn");
            // Default sets music to -15 and SFX to -9, not to the values in the saved file.
            Assert.Equal(-15f, Mixer("MusicVolume"));
            Assert.Equal(-9f, Mixer("SFXVolume"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void CreditsScrollThenReturnToTheMainMenuReset()
        {
            string shown = Title("click CreditsBtn", "wait 600", "show");
            Transform credits = Object.FindObjectOfType<CreditsPageScroll>().transform;
            Assert.Contains("CreditsText: CREDITS", shown);
            Assert.DoesNotContain("VersionInfo", shown);
            // After 600 frames the credits are part way up, between 500 and 1500, and the version
            // info is hidden.
            Assert.InRange(credits.localPosition.y, 500f, 1500f);
            shown = Run("wait 1500", "show");
            Assert.Contains("selected: StartBtn", shown);
            Assert.Contains("VersionInfo", shown);
            // 1500 more frames end the scroll, back on the main menu, with the page reset to -600
            // for the next showing.
            Assert.Equal(new Vector3(0, -600, 0), credits.localPosition);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ControlMapperOpensFromOptionsAndClosesBack()
        {
            string shown = Title("click OptionsBtn", "wait 60", "click ControlsBtn", "wait 60", "show");
            // Controls switches the state to CONTROLS and hides the version info; Done returns to
            // the options submenu and removes the Controls Menu object.
            Assert.Equal(TitleScreenStates.CONTROLS, TitleScreenManager.Instance.CurrentState);
            Assert.Contains("Text: DoneBtn", shown);
            Assert.DoesNotContain("VersionInfo", shown);
            shown = Run("click DoneBtn", "wait 60", "show");
            Assert.Contains("selected: MatchSettingsBtn", shown);
            Assert.Null(GameObject.Find("Controls Menu"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void VsReachesTheSelectScreenThroughTheLoadingScreen()
        {
            // Input is off once the choice is made: the second click is refused.
            Assert.Contains("scene: LoadingScreen", Title("click StartBtn", "wait 60", "click LocalVsBtn", "wait 20", "click PracticeBtn", "wait 80", "show"));
            // The game type is set when Local VS is chosen, and 40 more frames take the loading
            // screen on to the select screen.
            Assert.Equal(GameType.VS_SINGLES, GameManager.CurrentGameType);
            Assert.Contains("scene: SelectScreen", Run("wait 40", "show"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void QuitEndsTheHost()
        {
            Title("click QuitBtn", "wait 60");
            // Quit ends the session, which Session.Ended reports.
            Assert.True(Example.Session.Ended);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TitleAndMenuSoundsPlay()
        {
            Assert.Contains("sounds: TitleSlam", Play("Title", "wait 110", "show"));
            // Each "sounds" line lists the clips played since the previous show, in order: opening
            // the menu plays four SelectSlam and then a cursor move.
            Assert.Contains("sounds: SelectSlam, SelectSlam, SelectSlam, SelectSlam, CursorMove", Run("tap Tab", "wait 180", "show"));
            Assert.Contains("sounds: CursorMove, CharaSelect, CursorMove", Run("click OptionsBtn", "show"));
            Assert.Contains("SelectSlam", Run("wait 60", "tap G", "wait 60", "show"));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LoopingMusicPlaysThroughIntroloopWhoseLoggerSaysSo()
        {
            TextWriter console = System.Console.Out;
            var log = new StringWriter();
            System.Console.SetOut(log);
            try { Assert.Contains("music: Title Theme: Playing", Play("Title", "wait 90", "show")); }
            finally { System.Console.SetOut(console); }
            // The log is checked only after restoring the writer, so it holds just what was
            // written while the title played.
            Assert.Contains("[Introloop] Playing Title Theme", log.ToString());
        }

        [Fact]
        public void PromptsShowKeyboardGlyphsThenGamepadGlyphsAfterConnect()
        {
            Play("Title", "wait 30");
            // Before any gamepad connects, the four prompts show the keyboard glyphs.
            Assert.Equal(new[] { "F", "G", "K", "L" }, Object.FindObjectsOfType<ButtonPromptScript>().Select(p => p.GetComponentInChildren<Image>().sprite.name));
            string shown = Run("connect", "wait 80", "tap Tab", "wait 180", "click StartBtn", "wait 60", "show");
            // After connect, the first two prompts switch to A and B while K and L stay, and the
            // Back label follows with B.
            Assert.Equal(new[] { "A", "B", "K", "L" }, Object.FindObjectsOfType<ButtonPromptScript>().Select(p => p.GetComponentInChildren<Image>().sprite.name));
            Assert.Contains("Label: <sprite name=\"B\"> Back", shown);
            Assert.Empty(Host.Exceptions);
        }
    }
}
