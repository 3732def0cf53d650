// A plain stand-in for the Unity engine, written from this project's calls: a perspective camera placed by
// its transform (vertical field of view, aspect from the screen), mapping between world and screen pixels.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first live, enabled camera.
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                    if (((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }

        public static Camera mainCamera { get { return main; } }

        // Half the view's height and width at depth 1.
        float HalfHeight { get { return (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float HalfWidth { get { return HalfHeight * Screen.width / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float depth = Vector3.Dot(d, transform.forward);
            float x = Vector3.Dot(d, transform.right) / (depth * HalfWidth);
            float y = Vector3.Dot(d, transform.up) / (depth * HalfHeight);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, depth);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * HalfWidth * position.z;
            float y = (position.y / Screen.height * 2f - 1f) * HalfHeight * position.z;
            return transform.position + transform.forward * position.z + transform.right * x + transform.up * y;
        }

        // The ray from the camera through the screen point, starting on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(start, start - transform.position);
        }
    }
}
