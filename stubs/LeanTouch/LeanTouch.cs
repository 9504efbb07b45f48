// Stand-in for the touch input asset: turns the host's finger into finger events each frame.
using System;
using UnityEngine;

namespace Lean.Touch
{
    /// <summary>Sends the host's finger to the static handlers: down on the frame it touches, set while it
    /// touches, up on the frame it lifts.</summary>
    public class LeanTouch : MonoBehaviour
    {
        public static Action<LeanFinger> OnFingerDown;
        public static Action<LeanFinger> OnFingerSet;
        public static Action<LeanFinger> OnFingerUp;

        private void Update()
        {
            StandIn.FingerState state = StandIn.Host.Fingers;
            var finger = new LeanFinger(state.ScreenPosition, state.OverGui);
            if (state.WentDown) OnFingerDown?.Invoke(finger);
            if (state.IsDown) OnFingerSet?.Invoke(finger);
            if (state.WentUp) OnFingerUp?.Invoke(finger);
        }
    }

    public class LeanFinger
    {
        internal LeanFinger(Vector2 screenPosition, bool isOverGui)
        {
            ScreenPosition = screenPosition;
            IsOverGui = isOverGui;
        }

        internal Vector2 ScreenPosition { get; }

        /// <summary>Whether the finger touched a GUI element.</summary>
        public bool IsOverGui { get; }

        /// <summary>The finger's point in the world, <paramref name="distance"/> in front of the camera.</summary>
        public Vector3 GetWorldPosition(float distance, Camera camera) =>
            camera.ScreenToWorldPoint(new Vector3(ScreenPosition.x, ScreenPosition.y, distance));
    }
}
