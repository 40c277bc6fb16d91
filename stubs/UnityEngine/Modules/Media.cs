// Stands in for the engine's audio and video modules: silent sources and players that keep their settings and let
// time pass as a clip of that length would.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }
    // Plays nothing, so there is nothing to stop.
    public class AudioSource : Behaviour
    {
        public void Stop() { }
    }
}

namespace UnityEngine.Video
{
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

    public class VideoClip : Object
    {
        public ulong frameCount { get; internal set; }
        public double frameRate { get; internal set; }
        internal double length => frameRate > 0 ? frameCount / frameRate : 0;
    }

    // Plays no picture: once prepared with a clip, it runs for the clip's length and then reports its loop point (a
    // MonoBehaviour here so that the player loop drives it).
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        VideoClip m_clip;
        public VideoClip clip { get => m_clip; set { m_clip = value; isPrepared = false; isPlaying = false; time = 0; } }
        public bool isLooping { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public double time { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public void Prepare() => isPrepared = m_clip != null;
        public void Play() { Prepare(); isPlaying = isPrepared; }
        public void Stop() { isPlaying = false; time = 0; }
        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (time < m_clip.length) return;
            time = isLooping ? time - m_clip.length : m_clip.length;
            if (!isLooping) isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
