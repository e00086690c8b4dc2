/*
 * Scrolls the credits panel upward at a steady linear pace and returns to the title screen's main
 * menu when the scroll ends. The static start and reset calls reach the single panel through the
 * instance stored in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    public class CreditsPageScroll : MonoBehaviour
    {
        private static CreditsPageScroll Instance;
        private static float creditsSpeed = 30f;

        public static Vector3 creditsStartPos;

        public ButtonPromptScript backPrompt;

        void Awake()
        {
            Instance = this;
            DOTween.Init();
            creditsStartPos = transform.localPosition;
        }

        void Update()
        {

        }

        public static void StartCredits()
        {
            // The tween moves local Y to 3350 over creditsSpeed seconds (30), whatever the
            // starting height.
            Instance.transform.DOLocalMoveY(3350, creditsSpeed).SetEase(Ease.Linear).OnComplete(() =>
            {
                TitleScreenManager.Instance.MenuSwitch(TitleScreenManager.Instance.mainMenu);
            });
        }

        public static void ResetCredits()
        {
            // Killing the transform's tweens first means a reset stops a running scroll before it
            // reaches OnComplete.
            DOTween.Kill(Instance.transform);
            Instance.transform.localPosition = creditsStartPos;
        }

    }
}
