// Stand-in for the Unity engine (UnityEngine.Camera, CameraClearFlags, GeometryUtility): cameras keep their settings
// and do the real projection math (perspective, viewport rect on the stand-in's screen); nothing is
// rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_OrthographicSize = 5f;
        private float m_NearClipPlane = 0.3f;
        private float m_FarClipPlane = 1000f;
        private float m_Aspect = -1f;
        private Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        private int m_CullingMask = -1;
        private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        // The first enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in allCameras)
                {
                    if (camera.m_GameObject.tag == "MainCamera") return camera;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var cameras = new List<Camera>();
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component component in go.m_Components)
                    {
                        var camera = component as Camera;
                        if ((object)camera != null && !camera.m_Destroyed && camera.enabled) cameras.Add(camera);
                    }
                }
                return cameras.ToArray();
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }

        // Width over height of the camera's part of the screen, unless set.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f) return m_Aspect;
                float h = Screen.height * m_Rect.height;
                return h > 0f ? Screen.width * m_Rect.width / h : 1f;
            }
            set { m_Aspect = value; }
        }

        private Vector3 ToLocal(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }

        private Vector3 ToWorld(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        // Half the height of the view at the given depth.
        private float HalfHeight(float depth)
        {
            return (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
        }

        /// <summary>
        /// Projection is always perspective here, and orthographicSize is stored but never read,
        /// whereas Unity projects orthographically when the camera is set to orthographic.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToLocal(position);
            float halfHeight = HalfHeight(local.z);
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f || halfWidth == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / halfWidth + 1f) * 0.5f, (local.y / halfHeight + 1f) * 0.5f, local.z);
        }

        private Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            float halfWidth = halfHeight * aspect;
            return ToWorld(new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(
                (m_Rect.x + viewport.x * m_Rect.width) * Screen.width,
                (m_Rect.y + viewport.y * m_Rect.height) * Screen.height,
                viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = m_Rect.width == 0f ? 0f : (position.x / Screen.width - m_Rect.x) / m_Rect.width;
            float vy = m_Rect.height == 0f ? 0f : (position.y / Screen.height - m_Rect.y) / m_Rect.height;
            return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        // Left, right, bottom, top, near, far; normals point into the frustum.
        internal Plane[] FrustumPlanes()
        {
            Transform t = transform;
            Quaternion rotation = t.rotation;
            Vector3 position = t.position;
            Vector3 forward = rotation * Vector3.forward;
            var planes = new Plane[6];
            float halfV = m_FieldOfView * 0.5f * Mathf.Deg2Rad;
            float halfH = (float)Math.Atan(Math.Tan(halfV) * aspect);
            planes[0] = new Plane(rotation * new Vector3((float)Math.Cos(halfH), 0f, (float)Math.Sin(halfH)), position);
            planes[1] = new Plane(rotation * new Vector3(-(float)Math.Cos(halfH), 0f, (float)Math.Sin(halfH)), position);
            planes[2] = new Plane(rotation * new Vector3(0f, (float)Math.Cos(halfV), (float)Math.Sin(halfV)), position);
            planes[3] = new Plane(rotation * new Vector3(0f, -(float)Math.Cos(halfV), (float)Math.Sin(halfV)), position);
            planes[4] = new Plane(forward, position + forward * m_NearClipPlane);
            planes[5] = new Plane(-forward, position + forward * m_FarClipPlane);
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return camera.FrustumPlanes();
        }
    }
}
