/*
 * A player's cursor on the character select grid (SelectScreenManager.grid2DArray). Init binds it
 * to a player and that player's portrait, and starts it on the grid cell nearest to where the
 * manager placed it. While the manager is in CHARASELECT, each press of UIHorizontal or UIVertical
 * moves it one cell, wrapping around and skipping empty cells, and the portrait follows the
 * character under it. UISubmit picks that character, in Color2 when the other player already has
 * it in Color1, otherwise in Color1; UICancel drops the pick. Input is read in LateUpdate, after
 * the manager's Update, so a cancel that drops a pick does not also open the return prompt. The
 * first frame after the arrow is enabled or activated is skipped, so the press that closed a menu
 * or picked the first character is not taken again. In practice mode player 1 drives both arrows;
 * the manager shows the second one only after player 1 has picked.
 */
using UnityEngine;

namespace LorreNex.FinalSpike {
    public class SelectArrowScript : MonoBehaviour {

        private int playerId;
        private int gridX;
        private int gridY;
        private int lastH;
        private int lastV;
        private bool skipFrame;
        private SelectPortraitScript portrait;

        void OnEnable() {
            skipFrame = true;
        }

        public void Init(int newPlayerId) {
            playerId = newPlayerId;
            portrait = playerId == 0 ? SelectScreenManager.instance.p1PortScript : SelectScreenManager.instance.p2PortScript;

            float best = float.MaxValue;
            for(int x = 0; x < SelectScreenManager.grid2DArray.GetLength(0); x++) {
                for(int y = 0; y < SelectScreenManager.grid2DArray.GetLength(1); y++) {
                    GameObject box = SelectScreenManager.grid2DArray[x, y];
                    if(box == null) { continue; }
                    float dist = Mathf.Abs(box.transform.position.x - transform.position.x) + Mathf.Abs(box.transform.position.y - transform.position.y);
                    if(dist < best) {
                        best = dist;
                        gridX = x;
                        gridY = y;
                    }
                }
            }
            portrait.ShowChara(CharaUnderArrow());
        }

        void LateUpdate() {
            Rewired.Player input = (playerId == 0 || GameManager.CurrentGameType == GameType.PRACTICE) ? ControllerManager.player1 : ControllerManager.player2;
            int h = AxisStep(input.GetAxisRaw("UIHorizontal"));
            int v = AxisStep(input.GetAxisRaw("UIVertical"));

            if(!skipFrame && SelectScreenManager.currentState == SelectScreenStates.CHARASELECT) {
                if(SelectScreenManager.instance.currentSelectedCharacters[playerId] == null) {
                    if(h != 0 && h != lastH) {
                        MoveArrow(h, 0);
                    } else if(v != 0 && v != lastV) {
                        // Up is positive on the axis, and grid rows count downward.
                        MoveArrow(0, -v);
                    } else if(input.GetButtonDown("UISubmit")) {
                        PickCharacter();
                    }
                } else if(input.GetButtonDown("UICancel")) {
                    DeselectBox();
                    AudioManager.instance.PlaySFX("UICancel");
                }
            }

            skipFrame = false;
            lastH = h;
            lastV = v;
        }

        // Drops this player's pick and shows the character under the arrow again.
        public void DeselectBox() {
            SelectScreenManager.instance.AddPlayerToSelected(null, playerId);
            portrait.ShowChara(CharaUnderArrow());
        }

        private void MoveArrow(int dx, int dy) {
            GameObject[,] grid = SelectScreenManager.grid2DArray;
            int cols = grid.GetLength(0);
            int rows = grid.GetLength(1);
            do {
                gridX = (gridX + dx + cols) % cols;
                gridY = (gridY + dy + rows) % rows;
            } while(grid[gridX, gridY] == null);

            transform.position = grid[gridX, gridY].transform.position + Vector3.back;
            portrait.ShowChara(CharaUnderArrow());
            AudioManager.instance.PlaySFX("CursorMove");
        }

        private void PickCharacter() {
            string chara = CharaUnderArrow();
            int other = 1 - playerId;
            bool otherHasColor1 = SelectScreenManager.instance.currentSelectedCharacters[other] == chara && SelectScreenManager.CharaColors[other] == "Color1";
            SelectScreenManager.CharaColors[playerId] = otherHasColor1 ? "Color2" : "Color1";
            SelectScreenManager.instance.AddPlayerToSelected(chara, playerId);
            AudioManager.instance.PlaySFX("CharaSelect");
        }

        private string CharaUnderArrow() {
            return SelectScreenManager.grid2DArray[gridX, gridY].GetComponent<SelectBoxScript>().charaName;
        }

        private static int AxisStep(float axis) {
            return axis > 0.5f ? 1 : (axis < -0.5f ? -1 : 0);
        }
    }
}
