/*
 * The big heads game option: while it is on, each character's head bone is drawn at twice its size.
 * Characters get it when they are enabled; Reset (on leaving a game) puts every head back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class BigHeads
    {
        public const float HeadScale = 2f;

        private static readonly Dictionary<Transform, Vector3> s_scaledHeads = new Dictionary<Transform, Vector3>();

        public static bool Enabled
        {
            get { return GameState.Option != null && GameState.Option.GetOption(GameOption.BoolOption.BIG_HEADS); }
        }

        /// <summary>Scales the character's head (the given bone, or else the first bone named like "head").</summary>
        public static void Apply(GameObject character, Transform head)
        {
            if (head == null && character != null)
            {
                foreach (Transform bone in character.GetComponentsInChildren<Transform>(true))
                {
                    if (bone.name.IndexOf("head", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        head = bone;
                        break;
                    }
                }
            }
            if (head != null && !s_scaledHeads.ContainsKey(head))
            {
                s_scaledHeads[head] = head.localScale;
                head.localScale = head.localScale * HeadScale;
            }
        }

        public static void Reset()
        {
            foreach (KeyValuePair<Transform, Vector3> pair in s_scaledHeads)
            {
                if (pair.Key != null)
                {
                    pair.Key.localScale = pair.Value;
                }
            }
            s_scaledHeads.Clear();
        }
    }
}
