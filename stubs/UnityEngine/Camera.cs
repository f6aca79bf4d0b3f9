// Stand-in for UnityEngine's Camera (Unity is not available here): an orthographic, rotation-free 2D view.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera, in an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.all)
                {
                    if (go == null || !go.activeInHierarchy || go.tag != "MainCamera") continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        public void Render() { }

        // Viewport (0..1 across the view, z = distance in front of the camera) to world and back.
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2 * orthographicSize) + 0.5f, w.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
