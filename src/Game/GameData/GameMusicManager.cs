/*
 * Plays the game's music on top of the scene's tracks: music that a UI window or movie asks for (the
 * highest priority request plays), and scripted music that scripts push and pop like a stack (the top
 * one plays; popping resumes the one below).
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class GameMusicManager : SingletonBehavior<GameMusicManager>
    {
        private struct UIMusicRequest
        {
            public string Track;
            public int Priority;
        }

        private readonly List<UIMusicRequest> m_uiMusic = new List<UIMusicRequest>();
        private readonly List<string> m_scriptedMusic = new List<string>();
        private string m_playingUIMusic;

        public void PlayUIMusic(string track, int priority)
        {
            if (string.IsNullOrEmpty(track))
            {
                return;
            }
            m_uiMusic.Add(new UIMusicRequest { Track = track, Priority = priority });
            RefreshUIMusic();
        }

        public void StopUIMusic(string track, int priority)
        {
            int index = m_uiMusic.FindIndex(r => r.Track == track && r.Priority == priority);
            if (index >= 0)
            {
                m_uiMusic.RemoveAt(index);
                RefreshUIMusic();
            }
        }

        /// <summary>Plays the highest priority request (the latest among equals) and stops the one it replaces.</summary>
        private void RefreshUIMusic()
        {
            string best = null;
            int bestPriority = int.MinValue;
            foreach (UIMusicRequest request in m_uiMusic)
            {
                if (request.Priority >= bestPriority)
                {
                    best = request.Track;
                    bestPriority = request.Priority;
                }
            }
            if (best == m_playingUIMusic)
            {
                return;
            }
            Stop(m_playingUIMusic);
            m_playingUIMusic = best;
            Play(best);
        }

        public void PushScriptedMusic(string audioEvent)
        {
            if (m_scriptedMusic.Count > 0)
            {
                Stop(m_scriptedMusic[m_scriptedMusic.Count - 1]);
            }
            m_scriptedMusic.Add(audioEvent);
            Play(audioEvent);
        }

        public void PopScriptedMusic()
        {
            if (m_scriptedMusic.Count == 0)
            {
                return;
            }
            Stop(m_scriptedMusic[m_scriptedMusic.Count - 1]);
            m_scriptedMusic.RemoveAt(m_scriptedMusic.Count - 1);
            if (m_scriptedMusic.Count > 0)
            {
                Play(m_scriptedMusic[m_scriptedMusic.Count - 1]);
            }
        }

        public void StopScriptedMusic()
        {
            if (m_scriptedMusic.Count > 0)
            {
                Stop(m_scriptedMusic[m_scriptedMusic.Count - 1]);
            }
            m_scriptedMusic.Clear();
        }

        /// <summary>Puts the music into its None state (which stops it) while a load runs.</summary>
        public void SetAmbientNoneOnLoad()
        {
            if (GlobalMusicManager.Instance)
            {
                GlobalMusicManager.Instance.PlayNone();
            }
        }

        private void Play(string audioEvent)
        {
            if (!string.IsNullOrEmpty(audioEvent) && GlobalAudioManager.Instance)
            {
                GlobalAudioManager.Instance.PlayEvent(audioEvent, gameObject);
            }
        }

        private void Stop(string audioEvent)
        {
            if (!string.IsNullOrEmpty(audioEvent) && GlobalAudioManager.Instance)
            {
                GlobalAudioManager.Instance.StopEvent(audioEvent, 0f, gameObject);
            }
        }
    }
}
