/*
 * Drives the stage-select panel: Start loads every preview sprite into a name-keyed dictionary and
 * reads the numbered stage list from StageList.json, then Update repaints the prompt, its colour,
 * the stage name and the preview from currentStageIndex every frame. Input-facing methods only
 * move that index (SwitchStageImage steps and wraps it, RandomizeStage picks one), so the display
 * follows on the next frame. ShowStageSelect and HideStageSelect fade the CanvasGroup in and out,
 * and hiding hands control back to SelectScreenManager's character select once the fade ends.
 * Start must run before Update or the public methods, since they read the references it caches.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class StageSelectManager : MonoBehaviour 
    {
        public static StageSelectManager Instance;

        /// <summary>
        /// Keyed by sprite asset name, which must equal a stage's "StageName" entry in the JSON for
        /// Update to find its preview.
        /// </summary>
        public static Dictionary<string, Sprite> stagePreviewImages;

        #region cached references

        private Text stageNameDisplayText;
        private Text selectingCharacterText;
        private Image stagePreviewImage;
        private GameObject randomizeImage;
        /// <summary>
        /// Stage entries keyed by their index as a string ("0", "1", ...), each holding
        /// "DisplayName" and "StageName" fields, as read in Update.
        /// </summary>
        private SimpleJSON.JSONNode stageListJSONNode;

        private int currentStageIndex;
        /// <summary>
        /// True while SwitchStageImage's effect sequence runs; cleared by that sequence's final
        /// callback.
        /// </summary>
        private bool isSwitchingStageImage;

        private GameObject leftArrow;
        private GameObject rightArrow;
        #endregion

        #region properties

        public SimpleJSON.JSONNode StageListJSONNode { get { return stageListJSONNode; } }
        public int CurrentStageIndex { get { return currentStageIndex; } }
        public bool IsSwitchingStageImage { get { return isSwitchingStageImage; } }

        #endregion

        void Start()
        {
            DOTween.Init();
            Instance = this;

            // Runtime init
            GetComponent<CanvasGroup>().DOFade(0, 0);

            // Pull in Stage Preview Images
            stagePreviewImages = new Dictionary<string, Sprite>();
            foreach (var i in Resources.LoadAll<Sprite>("Images/Select Screen/StageImages"))
            {
                // Add throws if two sprites in the folder share a name.
                stagePreviewImages.Add(i.name, i);
            }

            stageListJSONNode = FileIOUtil.ReadJsonFromFile(PlayerPrefs_FSpike.PATH + "/StageList.json");

            // Cache references
            stageNameDisplayText = transform.Find("DisplayName").GetComponent<Text>();
            selectingCharacterText = GameObject.Find("SelectingPlayer").GetComponent<Text>();
            stagePreviewImage = transform.Find("PreviewImage").GetComponent<Image>();
            randomizeImage = transform.Find("RandomizeImage").gameObject;
            randomizeImage.SetActive(false);

            leftArrow = GameObject.Find("LeftArrow");
            rightArrow = GameObject.Find("RightArrow");
        }

        void Update()
        {
            // Select which player is choosing
            selectingCharacterText.text = string.Format("P{0} CHOOSE A STAGE", SelectScreenManager.instance.stageChooser + 1);
            // Only choosers 0 and 1 have a colour; any other value leaves the banner colour as it
            // was.
            switch (SelectScreenManager.instance.stageChooser)
            {
                case 0:
                    selectingCharacterText.GetComponentInParent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor0;
                    break;
                case 1:
                    selectingCharacterText.GetComponentInParent<Image>().color = Camera.main.GetComponent<cakeslice.OutlineEffect>().lineColor1;
                    break;
            }

            // Set display name for stage
            stageNameDisplayText.text = stageListJSONNode[currentStageIndex.ToString()]["DisplayName"].Value;
            // Throws KeyNotFoundException if the stage's StageName has no sprite of that name.
            stagePreviewImage.sprite = stagePreviewImages[stageListJSONNode[currentStageIndex.ToString()]["StageName"].Value];
        }

        #region public methods

        public void ShowStageSelect()
        {
            // Show button prompt for player and bring back the arrows
            foreach (Transform i in this.transform.Find("StageSelectPrompt/LayoutController"))
            {
                if (i.GetComponent<ButtonPromptScript>())
                {
                    i.GetComponent<ButtonPromptScript>().playerID = SelectScreenManager.instance.stageChooser;
                    i.GetComponent<ButtonPromptScript>().ReloadGlyphs();
                }
            }
            GetComponent<CanvasGroup>().DOFade(1, .25f);
            GetComponentInChildren<BannerScript>().StartBanner();

            // Bounce arrows to the right and left
            if (DOTween.IsTweening(rightArrow.transform))
            {
                rightArrow.transform.DORestart();
            } else 
            {            
                rightArrow.transform.DOMove(rightArrow.transform.position + Vector3.right * 15f, 1f).SetLoops(-1, LoopType.Yoyo);
            }

            if (DOTween.IsTweening(leftArrow.transform))
            {
                leftArrow.transform.DORestart();      
            } else 
            {
                leftArrow.transform.DOMove(leftArrow.transform.position + Vector3.left * 15f, 1f).SetLoops(-1, LoopType.Yoyo);
            }
        }

        public void HideStageSelect()
        {
            GetComponentInChildren<BannerScript>().StopBanner();
            // The state change waits for OnComplete, so character select only takes over after the
            // 0.25 s fade-out.
            GetComponent<CanvasGroup>().DOFade(0, .25f).OnComplete(() =>
            {
                SelectScreenManager.instance.SetSelectState(SelectScreenStates.CHARASELECT);
            });
        }

        public void RandomizeStage()
        {
            // Integer Random.Range excludes the upper bound, so the result runs from 0 to Count -
            // 1; e.g. 4 stages give 0 to 3.
            currentStageIndex = Random.Range(0, stageListJSONNode.Count);
        }

        /// <summary>
        /// Only the sign of movementDirection matters: positive steps forward, negative steps back,
        /// and zero changes no index but still plays the pulse and sound and sets the flag.
        /// </summary>
        public void SwitchStageImage(float movementDirection)
        {
            Sequence cursorFXSeq = DOTween.Sequence();
            cursorFXSeq.Insert(0, stagePreviewImage.transform.DOScale(.95f, .2f).SetLoops(2, LoopType.Yoyo));
            cursorFXSeq.InsertCallback(0, () =>
            {
                AudioManager.instance.PlaySFX("CursorMove");
            });

            isSwitchingStageImage = true;

            // Wraps at both ends: with 5 stages, index 4 moving right becomes 0, and index 0
            // moving left becomes 4.
            if (movementDirection > 0)
            {
                if (currentStageIndex + 1 < stageListJSONNode.Count)
                {
                    currentStageIndex++;
                }
                else 
                {
                    currentStageIndex = 0;
                }

                // Squashes the arrow to half width and back, starting 0.1 s into the pulse and
                // ending at 0.3 s.
                cursorFXSeq.Insert(.1f, rightArrow.transform.DOScale((new Vector3(rightArrow.transform.localScale.x / 2, rightArrow.transform.localScale.y * 1.01f)), .1f).SetLoops(2, LoopType.Yoyo));
            }
            else if (movementDirection < 0)
            {
                if (currentStageIndex - 1 > -1)
                {
                    currentStageIndex--;
                }
                else 
                {
                    currentStageIndex = stageListJSONNode.Count - 1;
                }

                cursorFXSeq.Insert(.1f, leftArrow.transform.DOScale((new Vector3(leftArrow.transform.localScale.x / 2, leftArrow.transform.localScale.y * 1.01f)), .1f).SetLoops(2, LoopType.Yoyo));
            }

            // The interval is appended after the sequence's longest tween, the 0.4 s preview pulse
            // (0.2 s there and 0.2 s back), so the flag clears at about 0.6 s.
            cursorFXSeq.AppendInterval(.2f);
            cursorFXSeq.AppendCallback(() =>
            {
                isSwitchingStageImage = false;
            });
        }

        public void ToggleRandomizeImage()
        {
            randomizeImage.SetActive(!randomizeImage.activeSelf);
        }

        #endregion
    }

}
