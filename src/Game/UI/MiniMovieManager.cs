/*
 * Plays a video clip, loaded by path through ResourceManager, into a RenderTexture that a
 * UITexture displays. PlayMovieAtPath loads the clip and starts preparing it. It also makes sure a
 * texture of the effective size exists and resets the display. Finally it starts a coroutine that
 * calls Play only once preparation finishes. m_PlayStarted and m_endReached are shared between
 * that coroutine, the loop-point callback, Update and StopMovie. StopMovie releases the clip and
 * texture; it runs on disable, and from Update when a non-looping clip has ended. SetPath plays a
 * path with looping on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace Game.UI
{
    public class MiniMovieManager : MonoBehaviour
    {
        private VideoPlayer m_videoPlayer;
        private VideoClip m_videoClip;
        private bool m_endReached;
        public UITexture DisplayUITexture;

        private bool m_PlayStarted = false;
        private float m_totalTimePlaying = 0.0f;

        private RenderTexture m_renderTexture;
        public int RenderWidth = 1920;
        public int RenderHeight = 1080;

        private int m_renderWidth;
        private int m_renderHeight;

        /// <summary>
        /// The setter clamps to 0..1, so 1.5 is stored as 1. Both accessors need the VideoPlayer
        /// that Awake fetched.
        /// </summary>
        public float Alpha
        {
            get { return m_videoPlayer.targetCameraAlpha; }
            set { m_videoPlayer.targetCameraAlpha = Mathf.Clamp01(value); }
        }

        private void Awake()
        {
            m_videoPlayer = GetComponent<VideoPlayer>();
            m_videoPlayer.targetCamera = UICamera.currentCamera;
            m_videoPlayer.loopPointReached += OnLoopPointReached;
        }

        private void OnDisable()
        {
            StopMovie();
        }

        private void OnDestroy()
        {
            ComponentUtils.NullOutObjectReferences(this);

        }

        private void Update()
        {
            if (m_videoClip != null)
            {
                if (m_PlayStarted)
                {
                    // Unscaled time, so the count keeps rising while Time.timeScale is 0.
                    m_totalTimePlaying += Time.unscaledDeltaTime;
                }
                // m_endReached is only set by OnLoopPointReached while looping is off. isLooping
                // is checked again in case Loop(true) was called since.
                if (m_endReached && !m_videoPlayer.isLooping)
                    StopMovie();
            }
        }

        public void SetRenderTexture(RenderTexture rt)
        {
            m_videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            m_videoPlayer.targetTexture = rt;
            DisplayUITexture.mainTexture = rt;
        }

        public bool IsMoviePlaying()
        {
            // Once m_PlayStarted is set, an unprepared player still counts as playing, while a
            // prepared one counts only while isPlaying.
            return m_PlayStarted && (!m_videoPlayer.isPrepared || m_videoPlayer.isPlaying);
        }

        public float GetMovieDuration()
        {
            if (IsMoviePlaying())
            {
                // Frames divided by rate gives seconds; for example, 300 frames at 30 fps gives
                // 10.
                var mvDuration = m_videoPlayer.clip.frameCount / m_videoPlayer.clip.frameRate;
                return (float)mvDuration;
            }
            else
            {
                return 0.0f;
            }
        }

        public void StopMovie()
        {
            if (m_videoClip != null)
            {
                m_videoPlayer.Stop();
                // The clip is detached from the player before its asset is unloaded.
                m_videoPlayer.clip = null;
                Resources.UnloadAsset(m_videoClip);
            }

            if (m_renderTexture != null)
            {
                // Cleared first so the active target is not left pointing at the destroyed
                // texture.
                if (RenderTexture.active == m_renderTexture)
                    RenderTexture.active = null;

                ResourceManager.DestroyTexture(m_renderTexture);
                m_renderTexture = null;
            }

            // Reset even when nothing was loaded, so IsMoviePlaying returns false afterwards.
            m_videoClip = null;
            m_PlayStarted = false;
            m_endReached = false;
        }

        public void Loop(bool state)
        {
            if (m_videoPlayer)
                m_videoPlayer.isLooping = state;
        }

        /// <summary>
        /// Zero means fall back to RenderWidth/RenderHeight; for example, SetDimensions(0, 720)
        /// with the defaults gives a 1920x720 texture.
        /// </summary>
        public void SetDimensions(int width, int height)
        {
            m_renderWidth = width;
            m_renderHeight = height;
        }

        public void SetPath(string path)
        {
            Loop(true);
            PlayMovieAtPath(path, 0.25f);
        }

        public bool PlayMovieAtPath(string path, float alphaFadeOutTime)
        {
            // An empty path stops the player and blacks out the display, but keeps the current
            // clip and texture.
            if (string.IsNullOrEmpty(path))
            {
                m_videoPlayer.Stop();
                DisplayUITexture.color = Color.black;
                return false;
            }
            else
            {
                if (m_videoClip != null)
                {
                    m_videoPlayer.Stop();
                    m_videoPlayer.clip = null;
                    Resources.UnloadAsset(m_videoClip);
                }
                m_videoClip = ResourceManager.LoadAsset(path, AssetBundleHint.Movies, false, RootObjectContainer.ContainerType.LocalScene) as VideoClip;
                if (m_videoClip == null)
                {
                    Debug.LogError("The specified movie asset could not be loaded ('" + path + "')");
                    return false;
                }

                m_videoPlayer.EnableAudioTrack(0, false); // disable the first audio track

                m_videoPlayer.clip = m_videoClip;
                m_videoPlayer.Prepare();

                // A texture is created only when none exists or its size differs from the
                // effective width and height.
                if (m_renderTexture == null ||
                    m_renderTexture.width != (m_renderWidth == 0 ? RenderWidth : m_renderWidth) ||
                    m_renderTexture.height != (m_renderHeight == 0 ? RenderHeight : m_renderHeight))
                {
                    if (m_renderTexture != null)
                    {
                        if (RenderTexture.active == m_renderTexture)
                            RenderTexture.active = null;
                        ResourceManager.DestroyTexture(m_renderTexture);
                    }
                    m_renderTexture = new RenderTexture(m_renderWidth == 0 ? RenderWidth : m_renderWidth,
                                                        m_renderHeight == 0 ? RenderHeight : m_renderHeight,
                                                        0,
                                                        RenderTextureFormat.ARGB32);
                    m_renderTexture.name = "MovieTexture";

                    // The new texture is cleared to black and the previously active target is
                    // restored, so the display shows black until the first video frame arrives.
                    var lastRenderTexture = RenderTexture.active;

                    UnityEngine.Graphics.SetRenderTarget(m_renderTexture);
                    GL.Clear(true, true, Color.black);
                    UnityEngine.Graphics.SetRenderTarget(lastRenderTexture);

                    SetRenderTexture(m_renderTexture);
                }

                m_videoPlayer.targetCameraAlpha = 1.0f;
                DisplayUITexture.alpha = 1.0f;
                DisplayUITexture.color = Color.white;
                m_totalTimePlaying = 0.0f;
                // Playback starts asynchronously, so true is returned before anything has played.
                StartCoroutine(StartMoviePlayback());

                return true;
            }
        }

        private void OnLoopPointReached(VideoPlayer video)
        {
            if (!m_videoPlayer.isLooping)
                m_endReached = true;
        }

        private IEnumerator StartMoviePlayback()
        {
            // Waits at least one frame, then polls each frame until the Prepare started in
            // PlayMovieAtPath completes.
            yield return null; // delay one frame

            while (!m_videoPlayer.isPrepared)
            {
                yield return null;
            }

            m_PlayStarted = true;
            // Resetting the end flag here keeps a loop point reached by an earlier clip from
            // stopping this one.
            m_endReached = false;
            m_totalTimePlaying = 0.0f;

            if (m_videoPlayer)
                m_videoPlayer.Play();
        }
    }
}
