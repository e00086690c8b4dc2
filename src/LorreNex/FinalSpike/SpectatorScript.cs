/*
 * Gives a crowd member a random tinted body and a matching head, then makes it jump and switch to
 * a cheering head on request. Awake builds the head as a child sprite. Start picks sprites from
 * Resources and fills a name-to-sprite map. StartCheer and EndCheer use that map to switch between
 * a head and its "_Cheer" counterpart.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNex.FinalSpike
{
    public class SpectatorScript : MonoBehaviour
    {
        private float jumpSpeed = 0.5f;
        private float jumpHeight = 1.5f; 
        private bool frontFacing = true;

        private Vector3 initPos;
        private Sprite[] bodies, heads;
        private Dictionary<string, Sprite> headDict;
        string defaultHeadName;

        SpriteRenderer body;
        SpriteRenderer head;

        private void Awake()
        {
            DOTween.Init();
            initPos = transform.position;
            body = GetComponent<SpriteRenderer>();

            // The head is created in code 1.75 units above the body and drawn one sorting order
            // higher so it covers the body.
            var headObj = new GameObject();
            headObj.transform.SetParent(transform, false);
            headObj.name = "Head";
            headObj.AddComponent<SpriteRenderer>();
            headObj.transform.localPosition = Vector3.up * 1.75f;
            head = headObj.GetComponent<SpriteRenderer>();
            head.sortingLayerName = body.sortingLayerName;
            head.sortingOrder = body.sortingOrder + 1;
            headDict = new Dictionary<string, Sprite>();
        }

        void Start()
        {
            body.color = new Color(Random.Range(.2f, 1f), Random.Range(.2f, 1f), Random.Range(.2f, 1f), 1);
            float H, S, V;
            Color.RGBToHSV(body.color, out H, out S, out V);
            // Example: a pick of (1, 0.2, 0.2) is H 0, S 0.8, V 1; halving S and scaling V gives
            // (0.75, 0.45, 0.45), a duller, darker form of the same hue.
            S *= .5f;
            V *= .75f;
            body.color = Color.HSVToRGB(H, S, V);

            bodies = Resources.LoadAll<Sprite>("Sprites/Characters/Spectators/Bodies");
            heads = Resources.LoadAll<Sprite>("Sprites/Characters/Spectators/Heads");

            foreach (Sprite sprite in heads)
            {
                // Keys are sprite names, so two head sprites with the same name would make Add
                // throw.
                headDict.Add(sprite.name, sprite);
            }

            Sprite target = null;
            bool process = false;
            // Draws again until a head whose name lacks "Cheer" comes up, so the folder needs at
            // least one such sprite.
            while (process == false)
            {
                target = heads[Random.Range(0, heads.Length)];
                if (target.name.Contains("Cheer"))
                {
                    target = heads[Random.Range(0, heads.Length)];
                }
                else
                {
                    process = true;
                }
            }

            body.sprite = bodies[Random.Range(0, bodies.Length)];
            head.sprite = target;
            defaultHeadName = head.sprite.name;
            head.color = body.color;
        }

        void Update()
        {

        }

        public void StartCheer(float delay)
        {
            // change the head sprite to "cheer head"

            int end;
            if(GameManager.Instance.CurrentGameState == GameStates.GAMEEND)
            {
                // A loop count of -1 repeats forever, so at game end the crowd keeps jumping and
                // OnComplete never runs.
                end = -1;
            }
            else
            {
                // Six yoyo loops make three rises and three falls of 0.5 seconds each, about 3
                // seconds after the delay before EndCheer runs.
                end = 6;
            }

            GetComponent<Animator>().Play("Cheer");
            // Needs a sprite whose name is the current head's name plus "_Cheer".
            head.sprite = headDict[head.sprite.name + "_Cheer"];
            Sequence jump = DOTween.Sequence();
            jump.AppendInterval(delay);
            jump.Append(transform.DOMove(initPos + Vector3.up * jumpHeight, jumpSpeed, false).SetLoops(end, LoopType.Yoyo)
                .OnComplete(() => EndCheer()));
        }

        public void EndCheer()
        {
            // At game end the cheering head and animation are left in place.
            if(GameManager.Instance.CurrentGameState != GameStates.GAMEEND)
            {
                head.sprite = headDict[defaultHeadName];
                GetComponent<Animator>().Play("Idle");
            }
        }
    }
}
