/*
 * Spawns a wave prefab as a child at once, then again every 0.6 times the ripple animation's wave
 * speed. Each wave copies this object's sprite colour and is raised by the shared start height
 * minus waveYOffset.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class WaveSpawnerScript : MonoBehaviour
    {
        public Transform waterTransform;
        public GameObject wavePrefab;
        public float waveYOffset;
        static float waveYStart = 0.15f;

        public static float WaveYStart { get => waveYStart;}

        void Start()
        {
            InvokeRepeating("SpawnWave", 0, WaveRippleAnimation.WaveSpeed * .6f);
        }

        void SpawnWave()
        {
            GameObject wave = Instantiate(wavePrefab, transform, false);

            wave.GetComponent<SpriteRenderer>().color = GetComponent<SpriteRenderer>().color;
            // For example, a prefab at local y 0 with waveYOffset 0.05 ends up at 0.15 - 0.05 =
            // 0.10.
            wave.transform.localPosition = new Vector3(wave.transform.localPosition.x, wave.transform.localPosition.y + waveYStart - waveYOffset, wave.transform.localPosition.z);
        }
    }
}
