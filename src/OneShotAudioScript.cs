/*
 * Removes its own game object 2.5 seconds after Start, so anything on it lives only that long.
 */
using UnityEngine;

public class OneShotAudioScript : MonoBehaviour {

    // Use this for initialization
    void Start () {
        Invoke("DestroySelf", 2.5f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void DestroySelf() {
        Destroy(gameObject);
    }
} // END OneShotAudioScript //
