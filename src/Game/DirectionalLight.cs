/*
 * Marks a scene's directional light with its role; the renderer looks for the Main one (and marks
 * the first directional light it finds, or one it creates, as Main when there is none).
 */
using UnityEngine;

namespace Game
{
    public class DirectionalLight : MonoBehaviour
    {
        public enum DirectionLightType
        {
            Main,
            Secondary,
        }

        public DirectionLightType LightType = DirectionLightType.Main;
    }
}
