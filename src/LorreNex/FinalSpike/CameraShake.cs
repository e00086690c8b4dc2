/*
 * Jitters this camera object for a duration measured in unscaled time. It can also freeze game
 * time as a hit-stop for the first hitstopDuration seconds. Other code reaches it through the
 * static Instance set in Start. The jitter moves the camera only while shakeAmt is positive and
 * the game manager allows camera shake. When the shake ends, the time scale is forced back to 1
 * and the camera jumps to the position it had at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class CameraShake : MonoBehaviour
    {
        public static CameraShake Instance;

        public float shakeAmt = 0.1f;

        public float hitstopDuration = 1.0f;
        public float shakeDuration = 1.0f;

        public bool IsShaking = false;
        Vector3 camPos;

        GameObject mainCamera;

        void Start()
        {
            Instance = this;
            mainCamera = this.gameObject;
            camPos = this.transform.position;
        }


        public void StartShake(bool hitStop)
        {
            StartCoroutine(ShakeCam(shakeDuration, hitStop));
        }

        public void StartShake(float newDuration, bool hitstop)
        {
            StartCoroutine(ShakeCam(newDuration, hitstop));
        }

        IEnumerator ShakeCam(float shakeDuration, bool doHitstop)
        {
            float time = 0;
            IsShaking = true;

            if (doHitstop)
            {
                // With timeScale at 0, scaled delta time stops, which is why the loop counts with
                // unscaledDeltaTime.
                Time.timeScale = 0;
            }

            while (time < shakeDuration)
            {
                //set the position to be the new position
                if (shakeAmt > 0 && GameManager.Instance.allowCamShake)
                {
                    //Determines how much the camera will appear screen-shake-ing
                    float quakeAmt = Random.value * shakeAmt * 2 - shakeAmt;
                    Vector3 smoothPos = mainCamera.transform.position;
                    // One random value moves both x and y, so the jitter runs along a diagonal.
                    // For example, shakeAmt 0.1 gives a step between -0.1 and 0.1 each frame. The
                    // steps add to the current position and build up until StopShaking restores
                    // camPos.
                    smoothPos.x += quakeAmt;
                    smoothPos.y += quakeAmt;
                    mainCamera.transform.position = smoothPos;
                }
                time += Time.unscaledDeltaTime;

                if (doHitstop && time >= hitstopDuration)
                {
                    Time.timeScale = 1;
                }
                yield return null;
            }

            // When hitstopDuration is longer than the shake, this check does not pass, but
            // StopShaking still resets the time scale.
            if (time >= hitstopDuration && Time.timeScale != 1)
            {
                Time.timeScale = 1;
            }
            StopShaking();
        }

        private void StopShaking()
        {
            Time.timeScale = 1;
            StopCoroutine("ShakeCam");
            // camPos is the position captured once in Start, not the position from before this
            // shake began.
            mainCamera.transform.position = camPos;
            IsShaking = false;
        }
    }
}
