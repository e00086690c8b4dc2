/*
 * Keeps a flame sprite on the ball: at start it mirrors horizontally only when the ball's x
 * velocity is negative (Mathf.Sign(0) is 1, so a still ball leaves it unmirrored), then each frame
 * it sits 0.4 units left of the ball and destroys itself once the ball is gone.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using DG.Tweening;

namespace LorreNex.FinalSpike
{
    public class FlamesScript : MonoBehaviour
    {
        private void Start()
        {
            GetComponent<SpriteRenderer>().flipX = (Mathf.Sign(GameManager.Instance.Ball.GetComponent<PhysicsObject_Raycast>().CurrentVelocity.x) == 1) ? false : true;
        }

        private void Update()
        {
            if (GameManager.Instance.Ball != null)
            {
                transform.position = new Vector3(
                    GameManager.Instance.Ball.transform.position.x - 0.4f,
                    GameManager.Instance.Ball.transform.position.y,
                    GameManager.Instance.Ball.transform.position.z);
            }
            else
            {
                Destroy(gameObject);
            }

        }

    }
}
