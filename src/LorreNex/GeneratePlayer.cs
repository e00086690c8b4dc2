/*
 * Builds a player character from the Blank_Raycast prefab and configures it from the entry named
 * nameRef in StreamingAssets/CharaData.json. Movement speeds, colour variant, mass, spike values
 * and stamina and stun rates all come from that entry. The hand sprite and both animator
 * controllers load from Resources folders named after nameRef.
 */
using UnityEngine;

using SimpleJSON;
using UnityEngine.SceneManagement;

namespace LorreNex
{
    namespace FinalSpike
    {
        public class GeneratePlayer : MonoBehaviour
        {
            public static GeneratePlayer instance;

            /// <summary>
            /// color names a sub-object of the character's entry that holds Color_R, Color_G and
            /// Color_B; the JSON file is read again on each call.
            /// </summary>
            public static GameObject MakePlayer(string nameRef, int playID, string color, Vector3 newPosition, Quaternion newRotation)
            {
                //Parse chara data
                JSONNode jPlayerData = FileIOUtil.ReadJsonFromFile(Application.streamingAssetsPath + "/CharaData.json");

                GameObject playerPrefab = Resources.Load("Prefabs/Characters/Blank_Raycast") as GameObject;
                GameObject newPlayer;

                newPlayer = Instantiate(playerPrefab, newPosition, newRotation);
                newPlayer.name = nameRef;

                //Call this AFTER the name is changed, but BEFORE anything else is called
                newPlayer.GetComponent<PlayerMovement>().InitId(playID, jPlayerData[nameRef]["MoveSpeed"].AsFloat, jPlayerData[nameRef]["JumpHeight"].AsFloat, jPlayerData[nameRef]["SlideSpeed"].AsFloat);

                // Channels are stored as 0-255 numbers and cast to byte, so fractions are dropped
                // (127.9 becomes 127); alpha is always fully opaque.
                Color32 col = new Color32((byte)(jPlayerData[nameRef][color]["Color_R"].AsFloat), (byte)(jPlayerData[nameRef][color]["Color_G"].AsFloat), (byte)(jPlayerData[nameRef][color]["Color_B"].AsFloat), 255);
                // The same colour tints the body and hand sprites and is passed to
                // PlayerState.Init.
                newPlayer.transform.Find("Sprite").GetComponent<SpriteRenderer>().color = col;
                newPlayer.transform.Find("Spiker").GetComponent<SpriteRenderer>().color = col;

                //Call these AFTER setting up the movement controller
                newPlayer.GetComponent<PlayerState>().Init(playID, col, nameRef);

                //Physics and movement
                newPlayer.GetComponent<PlayerPhysicsObject>().SetGravityMultiplier(jPlayerData[nameRef]["Mass"].AsFloat);

                //Assign the correct sprite for the player's hand
                newPlayer.transform.Find("Spiker").GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Characters/Players/" + nameRef + "/" + nameRef + "_Hand");

                //Spike
                newPlayer.GetComponentInChildren<PlayerSpike>().Init(jPlayerData[nameRef]["SpikePower"].AsFloat, 0.1f, 0.3f, jPlayerData[nameRef]["StunTime"].AsFloat, jPlayerData[nameRef]["SetVelX"].AsFloat, jPlayerData[nameRef]["SetVelY"].AsFloat, jPlayerData[nameRef]["SpikeVelX"].AsFloat, jPlayerData[nameRef]["SpikeVelY"].AsFloat);

                //Animations
                newPlayer.transform.Find("Sprite").GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animations/Players/" + nameRef + "/" + nameRef + "_AnimCtrl") as RuntimeAnimatorController;
                // The hand controller path has no underscore before Hand (nameRef +
                // Hand_AnimCtrl), unlike the hand sprite path (nameRef + _Hand).
                newPlayer.transform.Find("Spiker").GetComponent<Animator>().runtimeAnimatorController = Resources.Load("Animations/Players/" + nameRef + "/" + nameRef + "Hand_AnimCtrl") as RuntimeAnimatorController;

                //State
                newPlayer.GetComponent<PlayerState>().fatigueReduction = jPlayerData[nameRef]["StaminaRegen"].AsFloat;
                newPlayer.GetComponent<PlayerState>().stunRate = jPlayerData[nameRef]["StunReduction"].AsFloat;

                return newPlayer;
            }
        }
    }
}
