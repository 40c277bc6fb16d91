/*
 * Asset grouping several LoadingTipList assets in one serialized array.
 */
using UnityEngine; 

namespace Game
{
    public class LoadingTipListList : ScriptableObject
    {
        public LoadingTipList[] Lists;
    }
}
