// Stand-in for UnityEngine's Camera (Unity engine, not available here): an unrotated orthographic camera on a 1920x1080 (16:9) screen, only the members the game's scripts call.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float Aspect = 16f / 9f, ScreenWidth = 1920, ScreenHeight = 1080;

        public float orthographicSize = 5;

        // The enabled Camera on the first active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                return Host.LiveObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
                    .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        // x and y from 0 to 1 across the view; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / (2 * orthographicSize * Aspect) + 0.5f, (position.y - c.y) / (2 * orthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2 * orthographicSize * Aspect, c.y + (position.y - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / ScreenWidth, position.y / ScreenHeight, position.z);
        }
    }
}
