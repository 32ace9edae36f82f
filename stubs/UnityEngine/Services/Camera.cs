// Stands in for the engine's Camera: a perspective camera looking along +z with no rotation.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; }

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // The view's height in world units at depth d in front of the camera.
        float Height(float d) => 2f * d * Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
        static float Aspect => (float)Screen.width / Screen.height;

        // x, y from 0 to 1 across the view; z the depth in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float d = position.z - c.z, h = Height(d);
            return new Vector3(0.5f + (position.x - c.x) / (h * Aspect), 0.5f + (position.y - c.y) / h, d);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = Height(position.z);
            return new Vector3(c.x + (position.x / Screen.width - 0.5f) * h * Aspect, c.y + (position.y / Screen.height - 0.5f) * h, c.z + position.z);
        }
    }
}
