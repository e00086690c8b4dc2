/*
 * Scrolls a row of five UI Text copies across the screen in a loop. Start loads the prefab and
 * creates the list, so it must run before anything else. SetBannerText builds the copies, and
 * StartBanner fades them in and sets playBanner. Update then moves each copy by direction every
 * frame and snaps the whole row back when the last copy reaches the middle of the viewport.
 * StopBanner fades the copies out and halts them, but they stay as children.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class BannerScript : MonoBehaviour
    {
        
        [Header("Configuration")]
        public Vector3 startPosOffset;
        /// <summary>
        /// With more than one string, only the first two are shown, alternating; with exactly one,
        /// every copy shows it.
        /// </summary>
        public string[] inputStrings;
        public Vector3 direction;
        public Font bannerFont;
        public int textSize;
        public TextAnchor textAlignment;
        public Color textColor;

        private bool playBanner = false;
        private System.Collections.Generic.List<GameObject> bannerTexts;
        private GameObject bannerTextPrefab;

        private Vector3 viewportStartPos;
        private Text bannerTextReference;

        private void Start()
        {
            DOTween.Init();

            bannerTextPrefab = Resources.Load("Prefabs/UIElements/BannerText") as GameObject;

            viewportStartPos = Camera.main.ScreenToViewportPoint(transform.position);
            // texts made before a ReInitialize stay in the list, so StartBanner still reaches them
            if (bannerTexts == null)
                bannerTexts = new System.Collections.Generic.List<GameObject>();
        }

        /// <summary>
        /// Runs Start again, which reloads the prefab and recomputes viewportStartPos from the
        /// current position; the list and its texts are kept.
        /// </summary>
        public void ReInitialize()
        {
            Start();
        }

        private void Update()
        {
            if (playBanner)
            {
                for (int i = 0; i < bannerTexts.Count; i++)
                {
                    bannerTexts[i].transform.position += (direction * Time.deltaTime);
                    // Only the last copy, the one placed furthest left, decides when the row
                    // resets.
                    if (i + 1 == bannerTexts.Count)
                    {
                        // Movement is scaled by frame time, so direction is in units per second;
                        // once the last copy's x reaches 0.5 in viewport terms, every copy goes
                        // back to its start offset.
                        if (Camera.main.ScreenToViewportPoint(bannerTexts[i].transform.position).x >= 0.5f)
                        {
                            RestartBannerScroll();
                        }
                    }
                }
            }
        }

        public void SetBannerText()
        {
            // new texts replace the ones made before
            foreach (GameObject oldText in bannerTexts)
            {
                Destroy(oldText);
            }
            bannerTexts.Clear();

            // this is a series of 5 banners
            for (int i = 0; i < 5; i++)
            {
                GameObject bannerText = Instantiate(bannerTextPrefab, Vector3.zero, Quaternion.identity, gameObject.transform);
                bannerText.transform.localPosition = Vector3.zero;
                bannerText.GetComponent<Text>().font = bannerFont;
                bannerText.GetComponent<Text>().fontSize = textSize;
                bannerText.GetComponent<Text>().alignment = textAlignment;
                bannerText.GetComponent<Text>().color = textColor;
                // A zero-duration fade makes each copy invisible at once, so nothing shows until a
                // StartBanner call fades it in.
                bannerText.GetComponent<Text>().DOFade(0, 0);

                if (i > 0)
                {
                    // Each copy sits further left by 0.7 of its own width per index; with a
                    // 400-wide rect, copy 2 starts at x = -560, so neighbours overlap by 0.3 of a
                    // width.
                    bannerText.transform.localPosition = new Vector3(bannerText.transform.localPosition.x - (bannerText.GetComponent<RectTransform>().rect.width * i * 0.7f), 0, 0);
                }
                if (inputStrings.Length > 1)
                {
                    bannerText.GetComponent<Text>().text = inputStrings[i%2];
                }
                else
                {
                    bannerText.GetComponent<Text>().text = inputStrings[0];
                }

                bannerTexts.Add(bannerText);
            }
        }

        private void RestartBannerScroll()
        {
            for (int i = 0; i < bannerTexts.Count; i++)
            {
                // Uses the prefab's rect width rather than each copy's, giving the same spacing as
                // SetBannerText when the two widths match.
                bannerTexts[i].transform.localPosition = new Vector3(-(bannerTextPrefab.GetComponent<RectTransform>().rect.width * i * 0.7f), 0, 0);
            }
        }

        public void StartBanner()
        {
            // Texts are built only when the object has no children; otherwise the existing copies
            // are reused with their current strings.
            if (transform.childCount == 0)
            {
                SetBannerText();
            }
            for (int i = 0; i < bannerTexts.Count; i++)
            {
                bannerTexts[i].GetComponent<Text>().DOFade(1, 0.25f);
            }
            playBanner = true;
        }

        public void StartBanner(int index, string text)
        {
            // Writes one entry and then rebuilds every copy, so the new string shows at once;
            // index must lie within inputStrings.
            inputStrings[index] = text;
            SetBannerText();

            for (int i = 0; i < bannerTexts.Count; i++)
            {
                bannerTexts[i].GetComponent<Text>().DOFade(1, 0.25f);
            }
            playBanner = true;
        }

        public void StartBanner(string[] textStrings)
        {
            // Copies inputStrings.Length entries, so textStrings needs at least that many; extra
            // entries are ignored.
            for (int i = 0; i < inputStrings.Length; i++)
            {
                inputStrings[i] = textStrings[i];
            }
            SetBannerText();

            for (int i = 0; i < bannerTexts.Count; i++)
            {
                bannerTexts[i].GetComponent<Text>().DOFade(1, 0.25f);
            }
            playBanner = true;
        }

        public void StopBanner()
        {
            for (int i = 0; i < bannerTexts.Count; i++)
            {
                // The fade leaves the texts in the list, so a later StartBanner() reuses them.
                bannerTexts[i].GetComponent<Text>().DOFade(0, 0.25f);
            }
            playBanner = false;
        }
    }
}
