/*
 * Fills one character stat bar on the select screen: each frame it takes the current character's
 * value for the stat named by this GameObject, divides it by that stat's maximum from
 * StatMinMax.json, and tweens the fill amount, colour and level text to match. Awake finds the
 * owning SelectPortraitScript up the hierarchy, loads both JSON files from StreamingAssets and
 * sets the short label from the object name, so the GameObject's name must match the stat keys in
 * both files.
 */
using DG;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike
{
    public class StatBarScript : MonoBehaviour 
    {
        #region Cached External References

        private SelectPortraitScript parentPortScriptRef;
        private SimpleJSON.JSONNode charaDataJSONNode;
        private SimpleJSON.JSONNode statMinMaxJSONNode;

        #endregion

        #region Stat Bar Components

        private Image barFill;
        private Text statLevel;
        private Text statLabel;

        #endregion

        public int id;

        // Use this for initialization
        void Awake()
        {
            DOTween.Init();
            // GetComponentInParent searches from the great-grandparent upward, so the portrait
            // script must sit at that level or above.
            parentPortScriptRef = transform.parent.parent.parent.GetComponentInParent<SelectPortraitScript>();
            charaDataJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");
            statMinMaxJSONNode = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/StatMinMax.json");

            barFill = GetComponent<Image>();
            statLevel = transform.parent.Find("Level").GetComponent<Text>();
            statLabel = transform.parent.parent.Find("Label").GetComponent<Text>();

            // Names outside this list keep whatever label text the scene already holds.
            switch (this.name) 
            {
                case "Mass": 
                    statLabel.text = "Mass";
                    break;
                case "MoveSpeed":
                    statLabel.text = "Speed";
                    break;
                case "JumpHeight":
                    statLabel.text = "Jump";
                    break;
                case "SlideSpeed":
                    statLabel.text = "Slide";
                    break;
                case "StaminaRegen":
                    statLabel.text = "Stamina";
                    break;
                case "StunReduction":
                    statLabel.text = "Stun";
                    break;
                case "SpikePower":
                    statLabel.text = "Spike";
                    break;
                default: break;
            }
        }
        
        // Update is called once per frame
        void Update()
        {
            // Runs every frame, so when the portrait's currentCharaName changes the bar follows
            // without any other call.
            CalculateStat(this.name, 
                charaDataJSONNode[parentPortScriptRef.currentCharaName][this.name].AsFloat, 
                statMinMaxJSONNode[this.name]["Min"].AsFloat, 
                statMinMaxJSONNode[this.name]["Max"].AsFloat);
        }

        #region Methods

        public void CalculateStat(string statName, float value, float min, float max)
        {
            // Only max scales the bar; e.g. value 7 with max 10 gives 0.7, which tweens the fill
            // to 0.7 and falls in the High band.
            var percent = value / max;
            barFill.DOFillAmount(percent, 1f);
            
            // Bands are tested in order, so each percent lands in exactly one; 0.76 and above,
            // including values over the maximum, read Very High.
            if (percent < 0.40)
            {
                statLevel.text = "Very Low";
                barFill.DOColor(Color.magenta, 1f);
            } else if (percent >= 0.4 && percent < 0.50)
            {
                statLevel.text = "Low";
                barFill.DOColor(Color.blue, 1f);
            } else if (percent >= 0.5 && percent < 0.6)
            {
                statLevel.text = "Average";
                barFill.DOColor(Color.green, 1f);
            } else if (percent >= 0.6 && percent < 0.76)
            {
                statLevel.text = "High";
                barFill.DOColor(Color.yellow, 1f);
            } else
            {
                statLevel.text = "Very High";
                barFill.DOColor(Color.red, 1f);
            }
        }

        #endregion
    }

}
