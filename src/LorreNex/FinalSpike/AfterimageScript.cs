/*
 * Leaves a trail of fading copies of a sprite while enabled. The sprite is this object's own
 * SpriteRenderer or, failing that, the first one among its children. Every spawnInterval seconds
 * of game time a new object copies the sprite, flip, colour, sorting and transform. The copy
 * starts at startAlpha times the sprite's alpha, fades to nothing over fadeTime and is then
 * destroyed. PlayerMovement, PlayerState and BallScript switch the trail through enabled.
 */
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike {
    public class AfterimageScript : MonoBehaviour {

        public float spawnInterval = 0.05f;
        public float fadeTime = 0.25f;
        public float startAlpha = 0.5f;

        private SpriteRenderer source;
        private float timer;

        void Awake() {
            source = GetComponentInChildren<SpriteRenderer>();
        }

        void Update() {
            timer -= Time.deltaTime;
            if(timer > 0f) { return; }
            timer = spawnInterval;

            SpriteRenderer copy = new GameObject("Afterimage", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            copy.sprite = source.sprite;
            copy.flipX = source.flipX;
            copy.sortingLayerName = source.sortingLayerName;
            // One sorting step behind the sprite, so the trail never covers it.
            copy.sortingOrder = source.sortingOrder - 1;
            Color c = source.color;
            copy.color = new Color(c.r, c.g, c.b, c.a * startAlpha);
            copy.DOFade(0f, fadeTime);
            Destroy(copy.gameObject, fadeTime);
        }
    }
}
