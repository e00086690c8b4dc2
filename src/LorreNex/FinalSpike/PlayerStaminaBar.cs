/*
 * Shows a player's fatigue as a coloured fill bar inside that player's canvas. Every frame the
 * fill tweens toward PlayerState.NormalizedFatigue. LateUpdate then sorts the fill into three
 * bands, and each band sets a colour, a warning mark and an optional pulsing scale. PlayerState
 * decides when the bar fades in or out through ShowStaminaBar and HideStaminaBar.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class PlayerStaminaBar : MonoBehaviour
    {
        private Image barImage;
        private PlayerState playerStateRef;
        /// <summary>
        /// Last band applied, where 0 is below half, 1 is from half up to three quarters and 2 is
        /// three quarters or more. Comparing against it stops the tweens restarting on every frame.
        /// Hiding sets it to -1, so the band is applied again when the bar is shown.
        /// </summary>
        private int fatigueLevel;
        public bool staminaBarVisible;
        private Vector3 defaultScale;

        private void Start()
        {
            DOTween.Init();
            GetComponentInChildren<Text>().DOText(string.Empty, 0f);
            barImage = transform.Find("Stamina").GetComponent<Image>();
            // The lookup starts from the parent, so the bar must sit under a transform that has a
            // PlayerState above it.
            playerStateRef = transform.parent.GetComponentInParent<PlayerState>();
            defaultScale = transform.localScale;
        }

        private void Update()
        {
            // The fill eases over 0.1 seconds instead of jumping. As a result, the band checks in
            // LateUpdate lag slightly behind the real fatigue value.
            barImage.DOFillAmount(playerStateRef.NormalizedFatigue, 0.1f);
        }

        private void LateUpdate()
        {
            if (staminaBarVisible)
            {
                //0
                if (barImage.fillAmount < 0.5f && fatigueLevel != 0)
                {
                    if (fatigueLevel == 2)
                    {
                        transform.DOKill();
                        transform.localScale = defaultScale;
                    }

                    fatigueLevel = 0;
                    barImage.DOColor(Color.green, 0.5f);
                    GetComponentInChildren<Text>().DOText(string.Empty, 0f);
                }

                //1
                if (barImage.fillAmount >= 0.5f && barImage.fillAmount < 0.75f && fatigueLevel != 1)
                {
                    if (fatigueLevel == 2)
                    {
                        transform.DOKill();
                        transform.localScale = defaultScale;
                    }

                    fatigueLevel = 1;
                    barImage.DOColor(Color.yellow, 0.5f);
                    GetComponentInChildren<Text>().DOFade(1f, 0.5f);
                    GetComponentInChildren<Text>().DOText("!", 0f);
                }

                //2
                if (barImage.fillAmount >= 0.75f && fatigueLevel != 2)
                {
                    fatigueLevel = 2;
                    barImage.DOColor(Color.red, 0.5f);
                    GetComponentInChildren<Text>().DOText("!!", 0f);
                    transform.DOPunchScale(defaultScale * 0.01f, 2f, 2, 0.25f).SetLoops(-1);
                }
            }
        }

        public void ShowStaminaBar()
        {
            GetComponent<CanvasGroup>().DOFade(1f, 0.25f);
            // The frame takes the owning player's colour each time the bar is shown.
            transform.Find("StaminaFrame").GetComponent<Image>().color = playerStateRef.defaultColor;
            staminaBarVisible = true;
        }

        public void HideStaminaBar()
        {
            // Kills the band-2 pulse before hiding, so the bar reappears at its normal size.
            transform.DOKill();
            transform.localScale = defaultScale;
            GetComponentInChildren<Text>().DOText(string.Empty, 0f);
            fatigueLevel = -1;

            GetComponent<CanvasGroup>().DOFade(0f, 0.25f);
            staminaBarVisible = false;
        }
    }
}
