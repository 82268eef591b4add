// Stand-in for Unity's UnityEngine.Camera (not Unity's code): nothing is rendered; points are projected
// with a pinhole camera at the camera's transform looking along its forward axis, with a vertical field
// of view over a Screen.width x Screen.height screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;

        // The first enabled camera tagged "MainCamera" among the active ones, else the first enabled
        // camera, else null.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        // Pixels per unit of view-space x/z (and y/z) at the screen.
        private float FocalLength
        {
            get { return Screen.height * 0.5f / (float)Math.Tan(m_FieldOfView * 0.5f * Math.PI / 180.0); }
        }

        // Screen x, y in pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = FocalLength;
            return new Vector3(
                Screen.width * 0.5f + local.x / local.z * f,
                Screen.height * 0.5f + local.y / local.z * f,
                local.z);
        }

        // The ray from the near plane through the screen point (its z is ignored).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float f = FocalLength;
            Vector3 local = new Vector3((pos.x - Screen.width * 0.5f) / f, (pos.y - Screen.height * 0.5f) / f, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * m_NearClipPlane, direction.normalized);
        }
    }
}
