// Stands in for UnityEngine.Camera: keeps its settings and maps between screen and world points; draws nothing.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }

        public float aspect
        {
            // Unity takes aspect from the camera's pixel rectangle and lets code set it; here it
            // has no setter and follows Screen's fixed size.
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x * 2f - 1f) * half * aspect, (position.y * 2f - 1f) * half, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            if (half == 0f)
                return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3((local.x / (half * aspect) + 1f) / 2f, (local.y / half + 1f) / 2f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
