// Stand-in for the Unity engine: Camera, a perspective camera that maps points between world, screen and viewport.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        private float m_FieldOfView = 60f;

        /// <summary>The first enabled camera tagged MainCamera, or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        private float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        /// <summary>Viewport x and y run 0..1 across the view; z is the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        /// <summary>Screen x and y in pixels; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float vx = Screen.width > 0 ? position.x / Screen.width : 0.5f;
            float vy = Screen.height > 0 ? position.y / Screen.height : 0.5f;
            Vector3 local = new Vector3((vx - 0.5f) * 2f * halfHeight * aspect, (vy - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
