/*
 * One box of the character select grid. SelectScreenManager instantiates the box, places it and
 * calls Initialize with its running index, its grid cell and its CharaSelect.json entry. The box
 * keeps the character's name (the entry's CharaName) and its cell for the select arrows, and puts
 * the character's small portrait on its child named Portrait.
 */
using UnityEngine;
using SimpleJSON;

namespace LorreNex.FinalSpike {
    public class SelectBoxScript : MonoBehaviour {

        public int index;
        public int gridX;
        public int gridY;
        public string charaName;

        public void Initialize(int newIndex, int x, int y, JSONNode node) {
            index = newIndex;
            gridX = x;
            gridY = y;
            charaName = node["CharaName"].Value;
            transform.Find("Portrait").GetComponent<SpriteRenderer>().sprite = SelectScreenManager.smallPortSprites[charaName];
        }
    }
}
