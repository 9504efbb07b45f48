// Stand-in for the 2D camera asset: follows its targets and keeps the view inside numeric boundaries.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Each LateUpdate puts the camera (x, y) on the average of its targets' positions plus their
    /// offsets, keeps z, then lets the enabled numeric boundaries of its object clamp the view.</summary>
    public class ProCamera2D : MonoBehaviour
    {
        public List<CameraTarget> CameraTargets = new List<CameraTarget>();

        private void LateUpdate()
        {
            float x = 0, y = 0;
            int count = 0;
            foreach (CameraTarget target in CameraTargets)
            {
                if (target.TargetTransform == null) continue;
                Vector3 position = target.TargetTransform.position;
                x += position.x + target.TargetOffset.x;
                y += position.y + target.TargetOffset.y;
                count++;
            }
            if (count > 0) transform.position = new Vector3(x / count, y / count, transform.position.z);

            Camera camera = GetComponent<Camera>();
            foreach (ProCamera2DNumericBoundaries boundaries in GetComponents<ProCamera2DNumericBoundaries>())
                if (boundaries.enabled) boundaries.Clamp(camera);
        }
    }

    public class CameraTarget
    {
        public Transform TargetTransform;
        public Vector2 TargetOffset;
    }

    /// <summary>Keeps the camera's view edges inside the boundaries that are switched on; a view wider
    /// than both boundaries is centred between them.</summary>
    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public bool UseLeftBoundary;
        public float LeftBoundary;
        public bool UseRightBoundary;
        public float RightBoundary;
        public bool UseBottomBoundary;
        public float BottomBoundary;

        internal void Clamp(Camera camera)
        {
            float halfHeight = camera != null ? camera.orthographicSize : 0f;
            float halfWidth = camera != null ? halfHeight * camera.aspect : 0f;
            Vector3 position = transform.position;
            position.x = Limit(position.x, halfWidth, UseLeftBoundary, LeftBoundary, UseRightBoundary, RightBoundary);
            position.y = Limit(position.y, halfHeight, UseBottomBoundary, BottomBoundary, false, 0);
            transform.position = position;
        }

        private static float Limit(float centre, float half, bool useLow, float low, bool useHigh, float high)
        {
            if (useLow && useHigh && high - low < 2 * half) return (low + high) / 2;
            if (useLow && centre - half < low) return low + half;
            if (useHigh && centre + half > high) return high - half;
            return centre;
        }
    }
}
