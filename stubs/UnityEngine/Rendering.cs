// Stand-in for the engine's rendering: Screen, Camera (orthographic view), sprites, textures, materials, visibility messages, effects.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920; Unity reports the real display size.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        internal float aspect => (float)Screen.width / Screen.height;

        internal static Camera[] Enabled => Engine.Objects.Where(g => g.Live && g.activeInHierarchy)
            .SelectMany(g => g.GetComponents<Camera>()).Where(c => c.enabled).ToArray();

        internal Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect,
                               c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        /// <summary>
        /// Only the transform position is tested, so a sprite that reaches into view with its
        /// centre outside counts as unseen; Unity uses the renderer's bounds.
        /// </summary>
        internal bool Sees(Vector3 p)
        {
            var c = transform.position;
            return Mathf.Abs(p.x - c.x) <= orthographicSize * aspect && Mathf.Abs(p.y - c.y) <= orthographicSize;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Takes the size from PNG bytes; false (size kept) when the bytes are not a PNG image.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            // Unity's LoadImage also accepts JPG and decodes the pixels; here only the size in the
            // PNG header is read.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(sig)) return false;
            static int Int(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
            width = Int(data, 16); height = Int(data, 20);
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture?.name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        bool visible;

        /// <summary>After LateUpdate: visible when inside an enabled camera's view; visible to not sends OnBecameInvisible.</summary>
        internal static void UpdateVisibility()
        {
            var cameras = Camera.Enabled;
            foreach (var go in Engine.Objects.ToArray())
                foreach (var r in go.GetComponents<SpriteRenderer>())
                {
                    bool live = go.Live && go.activeInHierarchy;
                    bool now = live && cameras.Any(c => c.Sees(r.transform.position));
                    bool was = r.visible;
                    r.visible = now;
                    if (was && !now && live) Engine.SendToObject(go, "OnBecameInvisible");
                }
        }
    }

    public class ParticleSystem : Component
    {
        internal bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        /// <summary>The last state played or trigger set.</summary>
        internal string LastState;
        public void SetTrigger(string name) => LastState = name;
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => LastState = stateName;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    /// <summary>Editor drawing helpers: nothing is drawn outside the editor.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class Canvas : Behaviour
    {
        /// <summary>Layouts are not computed here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
