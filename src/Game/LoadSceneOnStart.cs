/*
 * Component holding a single reference to a map game data entry; RequireType restricts it to
 * MapGameData, and the class defines no methods.
 */
using Game.GameData;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// This class should be used for minimal scenes like boot scenes, so that we can always ensure that we transition to the main startup
    /// flow for the game. Imagine it like attaching a start scene route to a scene manually.
    /// </summary>
    public class LoadSceneOnStart : MonoBehaviour
    {
        [Onyx.RequireType(typeof(MapGameData))]
        public MapGameDataReference Scene;
    }
}
