// Stand-in for the engine's UI, events and video player: Graphic, Image, Text, RawImage, Button, GridLayoutGroup, UnityEvent, VideoPlayer.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(listener => listener == call);
        internal void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class RawImage : Graphic { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource { Url = 1 }
    public enum VideoAspectRatio { Stretch = 5 }
    public enum VideoAudioOutputMode { Direct = 2 }

    /// <summary>Keeps what it is given; no video is decoded: Prepare makes a player with a URL prepared, Play plays it (preparing first).</summary>
    public class VideoPlayer : Behaviour
    {
        readonly Dictionary<ushort, bool> mutedTracks = new();
        public VideoSource source { get; set; }
        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        internal bool isPrepared, isPlaying;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => mutedTracks[trackIndex] = mute;
        /// <summary>
        /// Preparation completes at once; Unity prepares asynchronously and sets isPrepared later.
        /// </summary>
        public void Prepare() => isPrepared = !string.IsNullOrEmpty(url);
        public void Play() { Prepare(); isPlaying = isPrepared; }
        public void Stop() { isPlaying = false; isPrepared = false; }
    }
}
