/*
 * Turns held direction buttons into a horizontal input vector and keeps the facing direction
 * current. Each frame, unless x input is ignored, button 20 gives +1 and button 21 gives -1, with
 * 20 winning when both are held. Outside pause, facing follows input in most states and follows
 * actual velocity while sliding, spiking, air-spiking or stunned. It is left as it is on win or
 * lose. PlayerMovement reads the vector in its FixedUpdate.
 */
using UnityEngine;

namespace LorreNex.FinalSpike {
    public class PlayerInput : MonoBehaviour {

        public Vector2 playerInputVector { get; private set; }
        public bool ignoreXInput { get; private set; }

        // Use this for initialization
        void Start() {
        }

        // Update is called once per frame
        void Update() {
            // While x input is ignored, the vector keeps its last value rather than dropping to
            // zero.
            if(!ignoreXInput) {
                int inputX = 0;
                if(GetComponent<PlayerState>().thisPlayer.GetButton(20)) {
                    inputX = 1;
                } else if(GetComponent<PlayerState>().thisPlayer.GetButton(21)) {
                    inputX = -1;
                }

                playerInputVector = new Vector2(inputX, 0);
            }

            if(!PauseManager.IsPaused) {
                // Default sits mid-switch, but the listed states still go to their own cases.
                switch(GetComponent<PlayerState>().currentState) {
                    case PlayerStates.WIN:
                    case PlayerStates.LOSE:
                        break;
                    default:
                        // Zero input leaves facing unchanged, so the player keeps looking the last
                        // way they moved.
                        if(GetComponent<PlayerInput>().playerInputVector.x != 0) {
                            GetComponent<PlayerState>().raycastCont.collisionsInfo.facingDir = (GetComponent<PlayerInput>().playerInputVector.x > 0) ? 1 : -1;
                        }
                        break;
                    case PlayerStates.SLIDING:
                    case PlayerStates.SPIKING:
                    case PlayerStates.AIRSPIKING:
                    case PlayerStates.STUNNED:
                        // Facing takes the sign of the real velocity; zero velocity keeps the old
                        // facing.
                        if(GetComponent<PlayerPhysicsObject>().CurrentVelocity.x != 0) {
                            GetComponent<PlayerState>().raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(GetComponent<PlayerPhysicsObject>().CurrentVelocity.x);
                        }
                        break;
                }
            }

        } // END Update //

        /// <summary>
        /// Sets ignoreXInput to a new value.
        /// </summary>
        /// <param name="newValue"></param>
        public void SetIgnoreXInput(bool newValue) {
            ignoreXInput = newValue;
        }
    }
}
