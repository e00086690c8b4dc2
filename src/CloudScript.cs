/*
 * Destroys a cloud once it lies more than half a viewport width past the right edge of the main
 * camera's view.
 */
using UnityEngine;

public class CloudScript : MonoBehaviour
{
    public bool moveOnStart;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(Camera.main.WorldToViewportPoint(transform.position).x > 1.5f)
        {
            Destroy(gameObject);
        }
    }
}
