/*
 * Plays one footstep clip, picked at random from the level's list, at half volume through the
 * audio manager, which finds the clip by its name.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class FootstepSound : MonoBehaviour
    {

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void PlayStepSound()
        {
            int soundCount = LevelManager.instance.footstepSounds.Count;

            // The integer Random.Range excludes its maximum, so every index from 0 to count-1 can
            // be picked.
            AudioManager.instance.PlaySFX(LevelManager.instance.footstepSounds[Random.Range(0, soundCount)].name, .5f);
        }
    }
}
