/*
 * Animates one wave ripple with a DOTween sequence and then destroys it. Starting from its own
 * local position, it fades in over a quarter of waveSpeed while moving to an offset end position
 * over the full waveSpeed. At the halfway point it lowers its sorting order by one, and from 75%
 * it fades out over half of waveSpeed.
 */
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    public class WaveRippleAnimation : MonoBehaviour
    {
        static float waveSpeed = 3f;

        private Sequence waveSequence;

        private Vector3 endPos, startPos;
        private GameObject waveRipplePrefab;

        public  float vertOffset;

        private static int currentSortLayer;




        // Start is called before the first frame update
        void Start()
        {
            DOTween.Init();
            endPos = transform.localPosition;
            // The end point rises by vertOffset minus WaveSpawnerScript.WaveYStart from the
            // ripple's own start position.
            endPos.y += (vertOffset - WaveSpawnerScript.WaveYStart);

            // Shared by all ripples: it keeps the first nonzero sorting order seen, since zero
            // counts as not yet set.
            if (currentSortLayer == 0) { currentSortLayer = this.GetComponent<SpriteRenderer>().sortingOrder; }
           

            startPos = Vector3.zero;

            waveSequence = DOTween.Sequence();

            waveSequence.Insert(0, GetComponent<SpriteRenderer>().DOFade(1, waveSpeed/4));
            waveSequence.Insert(0, transform.DOLocalMove(endPos, waveSpeed));

            waveSequence.InsertCallback(waveSpeed/2, () => { GetComponent<SpriteRenderer>().sortingOrder--; });

            // With waveSpeed 3 the fade-out runs from 2.25 s to 3.75 s, after the move ends at 3
            // s, so the appended destroy fires at 3.75 s.
            waveSequence.Insert(waveSpeed * 0.75f, GetComponent<SpriteRenderer>().DOFade(0, waveSpeed / 2));

            waveSequence.AppendCallback(() => { Destroy(gameObject); });

        }

        public static float WaveSpeed
        {
            get { return waveSpeed; }
        }

        public static int CurrentSortLayer
        {
            get { return currentSortLayer; }
        }
    }
}
