/*
 * Loads GUI textures by path on demand and caches each one found, per instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class IconManager
    {
        private Dictionary<String, Texture> m_iconCache = new Dictionary<string, Texture>();

        public Texture GetIcon(String path)
        {
            if (string.IsNullOrEmpty(path)) return null;

            Texture t = null;
            if (m_iconCache.TryGetValue(path, out t))
            {
                return t;
            }

            t = ResourceManager.LoadTexture(path, AssetBundleHint.GUI);
            // Failed loads are not cached, so a missing path is retried on every call.
            if (t)
            {
                m_iconCache[path] = t;
                return t;
            }

            return null;
        }
    }
}
