/*
 * Keeps each star's Animator off for a random 0.25 to 0.5 seconds after Start, so stars spawned
 * together do not twinkle in step.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class StarScript : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            this.gameObject.GetComponent<Animator>().enabled = false;
            // Invoke finds StartAnim by its name string.
            Invoke("StartAnim", Random.Range(.25f, .5f));
        }

        // Update is called once per frame
        void Update()
        {

        }

        void StartAnim()
        {
            this.gameObject.GetComponent<Animator>().enabled = true;
        }
    }
}
