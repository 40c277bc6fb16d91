/*
 * Asset holding a serialized array of Portrait entries.
 */
using UnityEngine;

namespace Game
{
    public class PortraitList : ScriptableObject
    {
        public Portrait[] portraits;
    }
}
