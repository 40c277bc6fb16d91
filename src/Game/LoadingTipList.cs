/*
 * Asset holding loading tips together with settings for restricting the list by loading screen
 * area, act or map name. The indexer and Length pass straight through to Tips.
 */
using UnityEngine; 

namespace Game
{
    public class LoadingTipList : ScriptableObject
    {
        public Game.GameData.LoadingScreenType Area;
        public bool RestrictByArea;
        [HideInInspector]
        public bool RestrictByAct;

        public bool RestrictByMapName;

        /// <summary>
        /// Defaults to an empty array, so Length is 0 on a fresh instance rather than throwing.
        /// </summary>
        public LoadingTip[] Tips = new LoadingTip[0];
        [HideInInspector]
        public int Act = 1;
        public string MapName = string.Empty;

        public LoadingTip this[int index]
        {
            get { return Tips[index]; }
            set { Tips[index] = value; }
        }

        public int Length { get { return Tips.Length; } }
    } 
}
