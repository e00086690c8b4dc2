/*
 * Shows one team's score and can make it blink. Start picks the team from which half of the main
 * camera's viewport the object sits in. Update then copies that team's score from GameManager
 * every frame, so the text tracks the score without being told of changes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace LorreNex.FinalSpike {
    public class ScoreboardScript : MonoBehaviour {

        public int TeamID {
            get { return teamID; }
        }

        private int teamID;
        private Text scoreText;

        // Use this for initialization
        void Start() {
            DOTween.Init();
            // Left of the viewport middle is team 0; exactly 0.5 or further right is team 1.
            if(Camera.main.WorldToViewportPoint(transform.position).x < 0.5f) {
                teamID = 0;
            } else {
                teamID = 1;
            }

            scoreText = GetComponentInChildren<Canvas>().GetComponentInChildren<Text>();
        }

        // Update is called once per frame
        void Update() {
            switch(teamID) {
                case 0:
                    scoreText.text = GameManager.P1TeamScore.ToString();
                    break;
                case 1:
                    scoreText.text = GameManager.P2TeamScore.ToString();
                    break;
            }
        }

        public void BlinkScore() {
            // Each loop hides the text at once, waits 0.25 s, shows it and waits 0.25 s again. Six
            // loops last 3 s and end visible.
            Sequence blinkSeq = DOTween.Sequence();
            blinkSeq.SetLoops(6);
            blinkSeq.Append(scoreText.DOFade(0, 0));
            blinkSeq.AppendInterval(0.25f);
            blinkSeq.Append(scoreText.DOFade(1, 0));
            blinkSeq.AppendInterval(0.25f);
        }
    } // END ScoreboardScript //
}
