/*
 * Announces each serve. It sits on the BallServeAlert object, whose CanvasGroup GameManager hides
 * at start. StartAlert fades the alert in. After GameManager.BallRespawnTime seconds it serves the
 * ball on the given side (0 left, 1 right) and fades the alert out again. A new alert replaces one
 * still waiting. Deactivating the object (GameManager does so at game end) stops a pending serve.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike {
    public class BallServeAlertScript : MonoBehaviour {

        public static BallServeAlertScript instance;

        public float fadeTime = 0.25f;

        private int serveSide;

        void Awake() {
            instance = this;
        }

        public void StartAlert(int side) {
            serveSide = side;
            StopCoroutine("Alert");
            StartCoroutine("Alert");
        }

        private IEnumerator Alert() {
            GetComponent<CanvasGroup>().DOFade(1f, fadeTime);
            yield return new WaitForSeconds(GameManager.BallRespawnTime);
            GameManager.Instance.SpawnBall(serveSide);
            GetComponent<CanvasGroup>().DOFade(0f, fadeTime);
        }
    }
}
