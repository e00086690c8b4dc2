/*
 * Turns this object about its z axis at five degrees per second.
 */
using UnityEngine;

public class SunScript : MonoBehaviour
{
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0, 5 * Time.deltaTime);
    }
}
