/*
 * At Start, gives each sand particle system a start colour sampled once at a random point on the
 * level's sand gradient, so emitters differ in tint.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class SandParticleScript : MonoBehaviour
    {
        ParticleSystem particleSys;
        ParticleSystem.MainModule mainModule;

        void Start()
        {
            particleSys = GetComponent<ParticleSystem>();
            mainModule = particleSys.main;
            mainModule.startColor = LevelManager.instance.sandColorGradient.Evaluate(Random.Range(0f, 1f));
        }

        void Update()
        {

        }
    }
}
