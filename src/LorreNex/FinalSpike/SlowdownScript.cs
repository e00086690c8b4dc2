/*
 * Runs a short slow-motion effect when a player strikes the ball nearby. Each physics step, until
 * the parent BallScript reports a score, it scans a circle around this object for a player who
 * presses Spike or Set while spiking, airspiking or while the ball is charged, and then starts the
 * Slowdown coroutine. That coroutine lowers Time.timeScale, desaturates the post-process color
 * grading and zooms the main and effects cameras, then restores them all when its unscaled timer
 * runs out. ForceStopSlowdown restores the same state at once when nothing is in range or on quit.
 * isSlowedDown and canStartSlowdown keep two slowdowns from overlapping, and the static Instance
 * points at the instance that started last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace LorreNex.FinalSpike
{
    public class SlowdownScript : MonoBehaviour
    {
        /// <summary>
        /// Refilled only while the ball has not scored; otherwise it keeps the previous step's
        /// result, which the empty-range check at the end of FixedUpdate still reads.
        /// </summary>
        private Collider2D[] colliders;
        private PostProcessVolume ppv;

        /// <summary>
        /// Zooming stops once the sampled camera size would no longer stay above this value.
        /// </summary>
        private float      targetCamOrthoSize = 14f;
        private float     slowdownDetectionSize = 5.5f;
        private float     slowdownTimeScale = 0.3f;
        private float        currentCamSize;
        private float  defaultCamOrthoSize;
        /// <summary>
        /// Unscaled seconds added to currentDuration for each trigger.
        /// </summary>
        private float      defaultDuration = 0.6f;
        private float       currentDuration;
        /// <summary>
        /// Orthographic units removed per unscaled second while zooming.
        /// </summary>
        private float      zoomMultiplier = 2f;
        private float  slowdownMultiplier = 1f;

        public bool isSlowedDown; //bool indicating if slowdown is currently activated by user
        public bool canStartSlowdown = true; //bool for anti-spam purposes

        public static SlowdownScript Instance;

        //START========================================================
        private void Start() //on start
        {
            Instance = this; //allow static reference
            // Captured once, so every reset returns both cameras to the main camera's size at
            // Start.
            defaultCamOrthoSize = Camera.main.orthographicSize; //default cam size (for zooming) is equal to default cam size, and stored in a variable for flexibility
            ppv = Camera.main.GetComponent<PostProcessVolume>();
        }
        //END==========================================================

        //FIXEDUPDATE==================================================
        private void FixedUpdate() //on fixedupdate
        {
            if (!GetComponentInParent<BallScript>().hasScored)
            {
                // Using this layer's collision mask means only layers set to collide with it in
                // the 2D physics settings are found.
                colliders = Physics2D.OverlapCircleAll(transform.position, slowdownDetectionSize, Physics2D.GetLayerCollisionMask(gameObject.layer)); //detections anything around power hitter within radius slowdownDetectionSize

                for (int i = 0; i < colliders.Length; i++) //for everything detected
                {
                    if (colliders[i].GetComponent<PlayerState>()) //if detected collider is a player
                    {
                        PlayerState currentPlayer = colliders[i].GetComponent<PlayerState>(); //set as currentPlayer

                        if (currentPlayer.thisPlayer.GetButtonDown("Spike") || currentPlayer.thisPlayer.GetButtonDown("Set"))
                        {
                            // StartCoroutine runs Slowdown up to its first yield at once, setting
                            // isSlowedDown, so a second player in the same loop cannot start
                            // another one.
                            if (!isSlowedDown && !currentPlayer.GetComponentInChildren<PlayerSpike>().HandSwingUp && canStartSlowdown) //if slow-motion is currently inactive and the hand is not currently swinging up
                            {
                                if (currentPlayer.currentState == PlayerStates.SPIKING || currentPlayer.currentState == PlayerStates.AIRSPIKING || GetComponentInParent<BallScript>().ballCharged) //if the detected player is either spiking or airspiking
                                {
                                    // The gates above only pass when no slowdown is running, and
                                    // every exit path resets currentDuration to zero, so each
                                    // slowdown lasts 0.6 unscaled seconds.
                                    currentDuration += defaultDuration; 

                                    // Started by name so that StopCoroutine("Slowdown") in
                                    // ForceStopSlowdown can stop it.
                                    StartCoroutine("Slowdown");
                                }
                            }

                        }
                    }
                }
            }

            // Ends the effect early once nothing at all is inside the detection circle.
            if (isSlowedDown && colliders.Length == 0)
            {
                ForceStopSlowdown();
            }
        }
        //ENDFIXEDUPDATE===============================================

        //SLOWDOWN=====================================================
        public IEnumerator Slowdown() //call to perform slow-motion effect
        {
            float timer = 0f;

            Time.timeScale = slowdownTimeScale; //set timeScale
            isSlowedDown = true; //bool true for slowdown activated
            currentCamSize = Camera.main.orthographicSize; //current orthoSize of camera gets stored since it's variable.
            canStartSlowdown = false; //disallow starting slowdown to avoid spammage
            Debug.Log("Starting slowdown");

            // Paused frames do not advance the timer, so the effect waits out a pause.
            while (timer < currentDuration)
            {
                if (!PauseManager.IsPaused)
                {
                    timer += Time.unscaledDeltaTime * slowdownMultiplier; //timer goes up by deltaTime unscaled by timeScale

                    // Saturation drops by 1 per unpaused frame, so the total depends on frame
                    // rate: about 36 at 60 fps over 0.6 s.
                    ppv.profile.GetSetting<ColorGrading>().saturation.value -= 1; //to desaturate game colors
                    // Compares the size sampled after the last shrink against the target; while the
                    // test holds, both cameras shrink by 2 units per unscaled second.
                    if (currentCamSize - Time.unscaledDeltaTime > targetCamOrthoSize) //zoom only if the change in ortho size is bigger than the target ortho size
                    {
                        Camera.main.orthographicSize -= Time.unscaledDeltaTime * zoomMultiplier; //zoom in camera over timeScale
                        GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize -= Time.unscaledDeltaTime * zoomMultiplier;
                        currentCamSize = Camera.main.orthographicSize;
                    }
                }

                yield return null; //return and continue forever-loop
            }

            ppv.profile.GetSetting<ColorGrading>().saturation.value = 0; //reset PPV value
            Camera.main.orthographicSize = defaultCamOrthoSize; //reset cam ortho size
            GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize = defaultCamOrthoSize;
            currentDuration = 0f; //reset to zero
            Time.timeScale = 1f; //reset timeScale
            isSlowedDown = false; //slowdown goes false when finished
            // A scaled wait, but timeScale is already back to 1 here, so the cooldown is 0.05 s
            // unless something else changes timeScale.
            yield return new WaitForSeconds(0.05f); //wait before letting slowdown trigger again
            canStartSlowdown = true;
        }

        /// <summary>
        /// Stops the coroutine and restores the same state it would on finishing, but re-enables
        /// triggering at once, with no cooldown.
        /// </summary>
        public void ForceStopSlowdown() //force-stops slowdown coroutine
        {
            StopCoroutine("Slowdown"); //stop the coroutine

            isSlowedDown = false;
            canStartSlowdown = true;
            currentDuration = 0f; //reset to zero (just in case)

            ppv.profile.GetSetting<ColorGrading>().saturation.value = 0; //reset PPV value
            Camera.main.orthographicSize = defaultCamOrthoSize; //reset cam ortho size
            GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize = defaultCamOrthoSize;
            // Leaves timeScale alone while CameraShake reports shaking, so that effect keeps
            // control of it.
            if (!CameraShake.Instance.IsShaking)
                Time.timeScale = 1f; //reset timeScale 
        }

        void OnApplicationQuit()
        {
            ForceStopSlowdown();
        }
    }

    //ENDSLOWDOWN==================================================


}
