/*
 * A player's big portrait on the select screen: the character's large image on the child named
 * Portrait and its name on the child named Name. StatBarScript reads currentCharaName every frame
 * from the first, so Awake already names the first character of CharaSelect.json and Start shows
 * it. After Initialize, the player's select arrow calls ShowChara with the character under it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorreNex.FinalSpike {
    public class SelectPortraitScript : MonoBehaviour {

        public string currentCharaName;

        void Awake() {
            currentCharaName = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaSelect.json")["0"]["CharaName"].Value;
        }

        // Start, not Awake: the portrait sprites are loaded in SelectScreenManager's Awake.
        void Start() {
            ShowChara(currentCharaName);
        }

        // The player's select arrow keeps the portrait on its character from here on.
        public void Initialize(int playerId) {
            ShowChara(currentCharaName);
        }

        public void ShowChara(string charaName) {
            currentCharaName = charaName;
            transform.Find("Portrait").GetComponent<Image>().sprite = SelectScreenManager.bigPortSprites[charaName];
            transform.Find("Name").GetComponent<Text>().text = charaName;
        }
    }
}
