/*
 * Builds a decorative boat with a random look and makes it bob. At start it loads every sprite
 * under one Resources folder and sorts them by name into sail and body pools. It then gives the
 * child objects named Sail and Body a random sprite from the matching pool, tints Sail, Mast and
 * Body from their gradients, and turns on a vertical sine bob after a random delay.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    public class BoatScript : MonoBehaviour
    {
        [Header ("Config")]
        public  float   sinMagnitude = 0.01f;

        private float   initYPos;
        private bool    startBob;
        public  Gradient mastColors;
        public Gradient sailColors;
        public Gradient bodyColors;

        private List<Sprite> boatParts;

        private Sprite chosenSail, chosenBody;

        private void Start()
        {
            DOTween.Init();
            boatParts = new List<Sprite>(Resources.LoadAll<Sprite>("Sprites/Game Objects/BoatParts"));
            initYPos = transform.localPosition.y;
            // Bobbing begins after a 0.5–1.5 s delay, but its phase comes from Time.time, so once
            // they are bobbing all boats move in step.
            Invoke("EnableBob", Random.Range(0.5f, 1.5f));

            List<Sprite> sails = new List<Sprite>();
            List<Sprite> bodies = new List<Sprite>();

            // "Body" is checked first, so a name containing both words goes only to bodies;
            // sprites matching neither word are ignored.
            foreach (Sprite s in boatParts)
            {
                if (s.name.Contains("Body"))
                {
                    bodies.Add(s);
                }
                else if (s.name.Contains("Sail"))
                {
                    sails.Add(s);
                }
            }

            // Only direct children named exactly Sail, Mast or Body are changed, and each needs a
            // SpriteRenderer; the sail and body pools each need at least one sprite for the index
            // picks below.
            foreach (Transform t in transform)
            {
                SpriteRenderer currentRend = t.GetComponent<SpriteRenderer>();
                switch (t.name)
                {

                    case "Sail":
                        chosenSail = sails[Random.Range(0, sails.Count)];
                        currentRend.sprite = chosenSail;
                        currentRend.color = sailColors.Evaluate(Random.Range(0f, 1f));
                        break;

                    case "Mast":
                        t.GetComponent<SpriteRenderer>().color = mastColors.Evaluate(Random.Range(0f, 1f));
                        break;
                    case "Body":
                        chosenBody = bodies[Random.Range(0, bodies.Count)];
                        t.GetComponent<SpriteRenderer>().color = bodyColors.Evaluate(Random.Range(0f, 1f));
                        currentRend.sprite = chosenBody;
                        break;
                }
            }
        }

        private void Update()
        {
            if(startBob)
            {
                // Oscillates around the Y position stored at Start with amplitude sinMagnitude and
                // a period of 2π seconds; X and Z are left as they are.
                transform.localPosition = new Vector3 
                    (
                    transform.localPosition.x, 
                    initYPos + (Mathf.Sin(Time.time) * sinMagnitude), 
                    transform.localPosition.z
                    );
            }
        }

        private void EnableBob ()
        {
            startBob = true;
        }


    }
}
