// Stand-in for the Unity engine: Camera (nothing drawn) with real projection maths from its transform, fov and the screen.
namespace UnityEngine
{
    /// <summary>
    /// Computes projection and point conversions from the transform, fieldOfView or
    /// orthographicSize, aspect and the screen or target texture size, but produces no image:
    /// Render and RenderWithShader return without drawing, where Unity renders the view.
    /// </summary>
    public class Camera : Behaviour
    {
        private float m_aspect = -1f;
        private bool m_customProjection;
        private Matrix4x4 m_projection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        /// <summary>
        /// The getter hands out the stored array itself, so writing into it changes the camera at
        /// once; Unity returns a copy that takes effect only when assigned back.
        /// </summary>
        public float[] layerCullDistances { get; set; } = new float[32];

        // The first enabled, active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // The camera rendering right now: never, as nothing is rendered.
        public static Camera current
        {
            get { return null; }
        }

        private Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        // Follows the pixel size until set; ResetAspect follows it again.
        public float aspect
        {
            get { Rect p = pixelRect; return m_aspect >= 0f ? m_aspect : (p.height > 0f ? p.width / p.height : 1f); }
            set { m_aspect = value; }
        }

        public void ResetAspect()
        {
            m_aspect = -1f;
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_customProjection)
                {
                    return m_projection;
                }
                float n = nearClipPlane, f = farClipPlane;
                Matrix4x4 m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = 1f / (t * aspect);
                    m.m11 = 1f / t;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
            set { m_projection = value; m_customProjection = true; }
        }

        // Camera space looks down -z, as in Unity.
        public Matrix4x4 cameraToWorldMatrix
        {
            get
            {
                Quaternion q = transform.rotation;
                Vector3 r = q * Vector3.right, u = q * Vector3.up, b = -(q * Vector3.forward), p = transform.position;
                Matrix4x4 m = new Matrix4x4();
                m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
                m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
                m.m02 = b.x; m.m12 = b.y; m.m22 = b.z;
                m.m03 = p.x; m.m13 = p.y; m.m23 = p.z; m.m33 = 1f;
                return m;
            }
        }

        // Half the view height at a distance along the view direction.
        private float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        private Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z);
            return new Vector3(0.5f + l.x / (2f * h * aspect), 0.5f + l.y / (2f * h), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeight(position.z);
            Vector3 l = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
            return transform.position + transform.rotation * l;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect p = pixelRect;
            return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // From the near plane, away from the eye (or straight ahead for an orthographic camera).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, dir);
        }

        // Whether a box reaches into the view volume (its bounding sphere against the frustum sides).
        internal bool Sees(Bounds b)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (b.center - transform.position);
            float r = b.extents.magnitude, h = HalfHeight(Mathf.Max(l.z, 0f));
            return l.z + r >= nearClipPlane && l.z - r <= farClipPlane && Mathf.Abs(l.y) <= h + r && Mathf.Abs(l.x) <= h * aspect + r;
        }

        // Copies the settings, the transform and the layer of another camera.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            cullingMask = other.cullingMask;
            backgroundColor = other.backgroundColor;
            renderingPath = other.renderingPath;
            targetTexture = other.targetTexture;
            rect = other.rect;
            m_aspect = other.m_aspect;
            layerCullDistances = (float[])other.layerCullDistances.Clone();
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        public void Render()
        {
        }

        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }
    }
}
