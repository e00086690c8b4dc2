/*
 * In LateUpdate, eases the camera so that the target sits at the viewport centre plus an offset.
 * When no target is set, it takes the object named Player.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Vector3 offset;
    public Transform target;
    public float dampTime = 0.25f;

    private Vector3 velocity = Vector3.zero;

    void Start()
    {
    }

    void LateUpdate()
    {
        if (target)
        {
            Vector3 point = Camera.main.WorldToViewportPoint(target.position);
            // delta is the world-space gap between the target and the screen-centre point at the
            // target's depth.
            Vector3 delta = target.position - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
            Vector3 destination = transform.position + delta + offset;
            transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
        }
        else
        {
            target = GameObject.Find("Player")?.transform;
        }
    }
}
