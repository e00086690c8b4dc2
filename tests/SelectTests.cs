/*
 * The select screen: both arrows pick characters, practice mode's second arrow,
 * the return-to-title prompt, the stage chooser, and the control mapper opened from the screen.
 */
using System.Linq;
using LorreNex.FinalSpike;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test feeds key taps, clicks and frame waits as command strings and checks the text that
    /// each "show" step returns, together with the static state of SelectScreenManager.
    /// </summary>
    public class SelectTests : GameTest, System.IDisposable
    {
        // Started on its own, as `dotnet run --project example -- SelectScreen` does; practice mode is not left behind.
        public SelectTests() { GameManager.CurrentGameType = GameType.NONE; }
        /// <summary>
        /// The game type is static, so it is reset after each test too; a test that enters practice
        /// or VS mode through the title would otherwise carry that mode into the next test.
        /// </summary>
        public void Dispose() { GameManager.CurrentGameType = GameType.NONE; }

        /// <summary>
        /// Read after Play, so it refers to the select screen that the test has just loaded.
        /// </summary>
        private static SelectScreenManager Manager { get { return SelectScreenManager.instance; } }

        [Fact]
        public void ArrowsMovePickAndDropCharacters()
        {
            string shown = Play("SelectScreen", "wait 150", "tap F", "wait 2", "tap G", "wait 2", "tap D", "wait 2", "show");
            // Slot 0 holds P1's pick; G dropped the pick that F made, so the slot is back to null.
            Assert.Null(Manager.currentSelectedCharacters[0]);
            // With no "Question" in the output, dropping a pick has not opened the return-to-title
            // prompt.
            Assert.DoesNotContain("Question", shown);
            // The pattern wants Marc's first stat to be Mass at Very High, and then a second
            // "Name: Marc" further on.
            Assert.Matches("Name: Marc\nLabel: Mass\nLevel: Very High[\\s\\S]*Name: Marc", shown);
            // Splitting on "Name: " and taking element 1 keeps only the text between the first and
            // second names, so only the first panel's seven labels are checked, in order.
            Assert.Equal(new[] { "Mass", "Speed", "Jump", "Slide", "Stamina", "Stun", "Spike" },
                System.Text.RegularExpressions.Regex.Matches(shown.Split("Name: ")[1], "Label: (\\w+)").Select(m => m.Groups[1].Value));

            shown = Run("tap F", "wait 2", "tap LeftArrow", "wait 2", "show");
            // Rosa's Mass level is High, where Marc's is Very High.
            Assert.Contains("Name: Rosa\nLabel: Mass\nLevel: High", shown);
            // The wait of 30 frames gives the screen time to move on to the stage chooser once
            // both picks are in.
            shown = Run("tap RightArrow", "wait 2", "tap K", "wait 30", "show");
            // Both players may pick the same character, and the colours then come out as Color1
            // and Color2, one per slot.
            Assert.Equal(new[] { "Marc", "Marc" }, Manager.currentSelectedCharacters);
            Assert.Equal(new[] { "Color1", "Color2" }, SelectScreenManager.CharaColors);
            Assert.Equal(SelectScreenStates.STAGESELECT, SelectScreenManager.currentState);
            // P2 confirmed last here and is named as the stage chooser; in the other tests, too,
            // the player who picks last chooses.
            Assert.Contains("SelectingPlayer: P2 CHOOSE A STAGE", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void PracticeModeDrivesBothArrowsFromPlayerOne()
        {
            // Practice mode is reached through the title, so the title sets the game type before
            // the select screen loads.
            string shown = Play("Title", "wait 110", "tap Tab", "wait 180", "click StartBtn", "wait 60", "click PracticeBtn", "wait 120");
            Assert.Equal("SelectScreen", Host.ActiveScene);
            // In practice mode P2's confirm key K picks nothing: the second slot stays null and no
            // P2 icon exists yet.
            shown = Run("wait 150", "tap K", "wait 2", "show");
            Assert.Contains("PRACTICE MODE", shown);
            Assert.Null(Manager.currentSelectedCharacters[1]);
            Assert.Null(GameObject.Find("P2Icon"));

            Run("tap F", "wait 2");
            // Once P1 confirms with F, the second arrow appears, still driven by P1's keys.
            Assert.NotNull(GameObject.Find("P2Icon"));
            shown = Run("tap A", "wait 2", "tap F", "wait 30", "show");
            // Both picks came from P1, so P1 is the one who chooses the stage.
            Assert.Equal(new[] { "Rosa", "Rosa" }, Manager.currentSelectedCharacters);
            Assert.Contains("SelectingPlayer: P1 CHOOSE A STAGE", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void CancellingWithNoPickOffersReturnToTitle()
        {
            // With nothing picked, P2's cancel key L opens the prompt, which names P2 as the
            // canceller and has Yes preselected.
            string shown = Play("SelectScreen", "wait 150", "tap L", "wait 2", "show");
            Assert.Contains("CancelerPlayer: P2:", shown);
            Assert.Contains("selected: YesBtn", shown);
            // A second L closes the prompt again.
            shown = Run("tap L", "wait 2", "show");
            Assert.DoesNotContain("Question", shown);

            // G opens the prompt from P1's side; Yes and 180 frames land on the title scene.
            shown = Run("tap G", "wait 2", "click YesBtn", "wait 180", "show");
            Assert.Contains("scene: Title", shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void StageChooserSwitchesRandomizesCancelsAndConfirms()
        {
            // From the host's start, so the title has written the match settings that the stage reads.
            Play("Title", "wait 120", "tap Tab", "wait 120", "click StartBtn", "wait 60", "click LocalVsBtn", "wait 150");
            // Coming from Local VS sets the game type that the stage chooser and the stage scene
            // read.
            Assert.Equal(GameType.VS_SINGLES, GameManager.CurrentGameType);
            // P2 picks first and P1 last, so P1 chooses the stage.
            string shown = Run("wait 150", "tap K", "wait 2", "tap F", "wait 30", "tap A", "wait 40", "show");
            Assert.Contains("SelectingPlayer: P1 CHOOSE A STAGE", shown);
            Assert.Contains("DisplayName: Ftelia Beach", shown);
            // Two taps of D step to the evening Miami Beach stage.
            shown = Run("tap D", "wait 40", "tap D", "wait 40", "show");
            Assert.Contains("DisplayName: Miami Beach (Evening)", shown);

            Run("tap G", "wait 30");
            Assert.Equal(SelectScreenStates.CHARASELECT, SelectScreenManager.currentState);
            // Cancelling in the stage chooser also clears both picks to a new two-slot array of
            // nulls.
            Assert.Equal(new string[2], Manager.currentSelectedCharacters);
            // Both pick in the same frame: P1 chooses the stage.
            Assert.Contains("SelectingPlayer: P1 CHOOSE A STAGE", Run("down F", "down K", "wait 1", "up F", "up K", "wait 30", "show"));
            // G leaves the stage chooser again, so the next round starts from character select.
            Run("tap G", "wait 30");

            // P1 picks first and P2 last this time, so P2 chooses, and UpArrow starts the random
            // pick.
            shown = Run("tap F", "wait 2", "tap K", "wait 30", "tap UpArrow", "wait 10", "show");
            Assert.Contains("RandomText: RANDOM", shown);
            Assert.Contains("SelectingPlayer: P2 CHOOSE A STAGE", shown);
            // The state stays in stage select while the random choice runs for 60 more frames.
            Run("wait 60");
            Assert.Equal(SelectScreenStates.STAGESELECT, SelectScreenManager.currentState);
            // The stage list is keyed by the index as a string, so the expected scene is whatever
            // stage the random pick stopped on.
            string stage = StageSelectManager.Instance.StageListJSONNode[StageSelectManager.Instance.CurrentStageIndex.ToString()]["StageName"].Value;
            shown = Run("tap K", "wait 200", "show");
            Assert.Contains("scene: " + stage, shown);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void RemapButtonOpensAndClosesControlMapper()
        {
            // While the mapper is open, D still moves the character cursor behind it, here to
            // Rosa.
            string shown = Play("SelectScreen", "wait 150", "tap R", "wait 2", "tap D", "wait 2", "show");
            Assert.Contains("Header: CONTROLS", shown);
            Assert.Contains("Name: Rosa", shown);
            // Done closes the mapper, and the next D moves the cursor back to Marc.
            shown = Run("click DoneBtn", "tap D", "wait 2", "show");
            Assert.DoesNotContain("CONTROLS", shown);
            Assert.Contains("Name: Marc\nLabel", shown);

            // P also opens the mapper, this time as the BTNCONFIG state, and Done returns the
            // screen to CHARASELECT.
            Run("tap P", "wait 2");
            Assert.Equal(SelectScreenStates.BTNCONFIG, SelectScreenManager.currentState);
            Run("click DoneBtn");
            Assert.Equal(SelectScreenStates.CHARASELECT, SelectScreenManager.currentState);
            Assert.Empty(Host.Exceptions);
        }
    }
}
