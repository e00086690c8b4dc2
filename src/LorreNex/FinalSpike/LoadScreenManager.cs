/*
 * Runs the LoadingScreen scene. Whatever leaves for another scene (the title, the select screen,
 * a match) stores that scene's name in sceneToLoad and then loads LoadingScreen. Once the loading
 * screen has been up for loadDelay seconds, this script loads the stored scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorreNex.FinalSpike {
    public class LoadScreenManager : MonoBehaviour {

        // Title when nothing has set a scene, so a loading screen opened on its own still leaves.
        public static string sceneToLoad = "Title";

        public float loadDelay = 0.5f;

        void Start() {
            Invoke("LoadNextScene", loadDelay);
        }

        private void LoadNextScene() {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
