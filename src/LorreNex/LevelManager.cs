/*
 * Holds per-stage settings and effects. The base class keeps the stage colours and footstep clips,
 * registers itself as the static instance in Start, and has empty hooks for scoring effects and
 * for stopping cheers. The four beach stages share identical code: on Start each appends every SFX
 * clip whose name contains Sand to footstepSounds. On a score, each plays the Cheer sound and
 * starts every direct child of the Spectators object cheering after its own random delay of up to
 * cheerDelay.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNex
{
    namespace FinalSpike
    {
        public class LevelManager : MonoBehaviour
        {
            /// <summary>
            /// Set in Start, so it stays null until a manager has started; if a scene holds
            /// several, the last one to run Start is kept.
            /// </summary>
            public static LevelManager instance;

            public Gradient sandColorGradient;
            public Color ballColor;

            /// <summary>
            /// Subclasses only add to this list in Start, so clips already assigned stay and sand
            /// clips are appended after them.
            /// </summary>
            public List<AudioClip> footstepSounds;

            // Start is called before the first frame update
            protected virtual void Start()
            {
                instance = this;
            }

            /// <summary>
            /// Does nothing here; each beach subclass overrides it.
            /// </summary>
            public virtual void ScoreEffects()
            {
                
            }

            /// <summary>
            /// No class in this file overrides it, so it does nothing for these stages.
            /// </summary>
            public virtual void StopCheer()
            {
                
            }
        }

        public class LevelManager_MiamiBeach : LevelManager
        {
            /// <summary>
            /// Upper bound of the random delay passed to each spectator; Random.Range with floats
            /// is inclusive, so 0.5 gives delays from 0 to 0.5.
            /// </summary>
            public float cheerDelay;

            protected override void Start()
            {
                // Registers this manager as instance before the sand clips are loaded.
                base.Start();

                // Loads every clip under Resources/Audio/SFX on each stage start; Contains is
                // case-sensitive, so a name with a lowercase sand is not picked up.
                AudioClip[] audioClips = Resources.LoadAll<AudioClip>("Audio/SFX");
                foreach (AudioClip ac in audioClips)
                {
                    if (ac.name.Contains("Sand"))
                    {
                        footstepSounds.Add(ac);
                    }
                }
            }

            public override void ScoreEffects()
            {
                AudioManager.instance.PlaySFX("Cheer");
                // Without a Spectators object only the sound plays; only direct children are
                // iterated, and each one must carry a SpectatorScript.
                if (GameObject.Find("Spectators"))
                {
                    foreach (Transform spec in GameObject.Find("Spectators").transform)
                    {
                        // Each spectator draws its own delay, so the cheers start staggered.
                        spec.GetComponent<SpectatorScript>().StartCheer(Random.Range(0f, cheerDelay));
                    }
                }
            }
        }

        public class LevelManager_MiamiBeachEvening : LevelManager
        {
            /// <summary>
            /// Same role as the MiamiBeach cheerDelay.
            /// </summary>
            public float cheerDelay;

            protected override void Start()
            {
                base.Start();

                // Same sand clip filter as the other beach stages.
                AudioClip[] audioClips = Resources.LoadAll<AudioClip>("Audio/SFX");
                foreach (AudioClip ac in audioClips)
                {
                    if (ac.name.Contains("Sand"))
                    {
                        footstepSounds.Add(ac);
                    }
                }
            }

            public override void ScoreEffects()
            {
                AudioManager.instance.PlaySFX("Cheer");
                if (GameObject.Find("Spectators"))
                {
                    foreach (Transform spec in GameObject.Find("Spectators").transform)
                    {
                        spec.GetComponent<SpectatorScript>().StartCheer(Random.Range(0f, cheerDelay));
                    }
                }
            }
        }

        public class LevelManager_OdaibaBeach : LevelManager
        {
            /// <summary>
            /// Same role as the MiamiBeach cheerDelay.
            /// </summary>
            public float cheerDelay;

            protected override void Start()
            {
                base.Start();

                AudioClip[] audioClips = Resources.LoadAll<AudioClip>("Audio/SFX");
                foreach (AudioClip ac in audioClips)
                {
                    if (ac.name.Contains("Sand"))
                    {
                        footstepSounds.Add(ac);
                    }
                }
            }

            /// <summary>
            /// Same cheer effect as the other beach stages; a change here does not carry over to
            /// them.
            /// </summary>
            public override void ScoreEffects()
            {
                AudioManager.instance.PlaySFX("Cheer");
                if (GameObject.Find("Spectators"))
                {
                    foreach (Transform spec in GameObject.Find("Spectators").transform)
                    {
                        spec.GetComponent<SpectatorScript>().StartCheer(Random.Range(0f, cheerDelay));
                    }
                }
            }
        }

        public class LevelManager_FteliaBeach : LevelManager
        {
            /// <summary>
            /// Same role as the MiamiBeach cheerDelay.
            /// </summary>
            public float cheerDelay;

            protected override void Start()
            {
                base.Start();

                AudioClip[] audioClips = Resources.LoadAll<AudioClip>("Audio/SFX");
                foreach (AudioClip ac in audioClips)
                {
                    if (ac.name.Contains("Sand"))
                    {
                        footstepSounds.Add(ac);
                    }
                }
            }

            /// <summary>
            /// Same cheer effect as the other beach stages; a change here does not carry over to
            /// them.
            /// </summary>
            public override void ScoreEffects()
            {
                AudioManager.instance.PlaySFX("Cheer");
                if (GameObject.Find("Spectators"))
                {
                    foreach (Transform spec in GameObject.Find("Spectators").transform)
                    {
                        spec.GetComponent<SpectatorScript>().StartCheer(Random.Range(0f, cheerDelay));
                    }
                }
            }
        }
    }
}
