/*
 * Builds small scenes by hand and steps a fixed number of frames to check three animations: the
 * scoreboard score blinking, a ripple sprite fading in, moving, fading and being destroyed, and
 * the referee's hand turning toward a side and back. Each check falls at a set frame count, so a
 * change to the timing of these scripts shows up here.
 */
using LorreNex.FinalSpike;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TweenTests : GameTest
    {
        private static GameObject Child(string name, GameObject parent, params System.Type[] components)
        {
            var g = new GameObject(name, components);
            // With false, the child keeps its local transform, so it sits at the parent's origin.
            g.transform.SetParent(parent.transform, false);
            return g;
        }

        [Fact]
        public void TheScoreBlinksAndEndsVisible()
        {
            Empty();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            var board = new GameObject("Scoreboard");
            board.transform.position = new Vector3(-5, 0, 0);
            Text score = Child("Score", Child("Canvas", board, typeof(Canvas)), typeof(Text)).GetComponent<Text>();
            ScoreboardScript script = board.AddComponent<ScoreboardScript>();
            // One frame runs before BlinkScore is called, so the blink starts on a component that
            // is already running.
            Frames(1);

            script.BlinkScore();
            Frames(1);
            // The alpha flips between 0 and 1: hidden after frame 1, shown by frame 19, hidden
            // again by frame 34, and visible once more by frame 184, with the text still reading
            // 0.
            Assert.Equal(0f, score.color.a);
            Frames(18);
            Assert.Equal(1f, score.color.a);
            Frames(15);
            Assert.Equal(0f, score.color.a);
            Frames(150);
            Assert.Equal(1f, score.color.a);
            Assert.Equal("0", score.text);
        }

        [Fact]
        public void ARippleFadesInMovesAndIsDestroyed()
        {
            Empty();
            var ripple = new GameObject("Ripple", typeof(SpriteRenderer));
            SpriteRenderer sprite = ripple.GetComponent<SpriteRenderer>();
            sprite.color = new Color(1, 1, 1, 0);
            sprite.sortingOrder = 5;
            // The ripple starts transparent at sorting order 5 with a vertical offset of 1.
            ripple.AddComponent<WaveRippleAnimation>().vertOffset = 1;

            // By frame 46 it has faded in and risen part way, still at order 5.
            Frames(46);
            Assert.Equal(1f, sprite.color.a, 0.02f);
            Assert.InRange(ripple.transform.localPosition.y, 0.1f, 0.8f);
            Assert.Equal(5, sprite.sortingOrder);
            // By frame 190 it sits at 0.85, one sorting order lower, and is partly faded.
            Frames(144);
            Assert.Equal(0.85f, ripple.transform.localPosition.y, 0.01f);
            Assert.Equal(4, sprite.sortingOrder);
            Assert.InRange(sprite.color.a, 0.05f, 0.95f);
            Frames(40);
            // == is used because a destroyed Unity object compares equal to null even while the C#
            // reference is still held.
            Assert.True(ripple == null);
        }

        [Fact]
        public void TheRefereeTurnsTheScoringSidesHandAndBack()
        {
            Empty();
            var referee = new GameObject("Referee");
            Transform left = Child("RefLeftHand", referee, typeof(SpriteRenderer)).transform;
            Transform right = Child("RefRightHand", referee, typeof(SpriteRenderer)).transform;
            // The hands start at 60 and 300 degrees, with the right hand invisible.
            left.localRotation = Quaternion.Euler(0, 0, 60);
            right.localRotation = Quaternion.Euler(0, 0, 300);
            right.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            referee.AddComponent<RefScript>();
            Frames(1);

            // Side 1 turns the right hand: after 70 frames its angle has a sine of 0, so 0 or 180
            // degrees, and it is opaque, while the left hand stays at 60.
            RefScript.StartRotHand(1);
            Frames(70);
            Assert.Equal(0f, System.Math.Sin(right.localRotation.eulerAngles.z * Mathf.Deg2Rad), 0.01);
            Assert.Equal(1f, right.GetComponent<SpriteRenderer>().color.a, 0.01f);
            Assert.Equal(60f, left.localRotation.eulerAngles.z, 0.5f);
            // After 130 more frames, 200 in all, the right hand is back at 300 degrees and
            // invisible again.
            Frames(130);
            Assert.Equal(300f, right.localRotation.eulerAngles.z, 0.5f);
            Assert.Equal(0f, right.GetComponent<SpriteRenderer>().color.a, 0.01f);
        }
    }
}
