/*
 * Tags an object with difficulty scaler flags. The implicit conversion lets a ScaledContent be
 * used directly as a DifficultyScaler, giving NONE when the reference is null or destroyed.
 */
using Game.GameData;

using UnityEngine;


namespace Game
{
    public class ScaledContent : MonoBehaviour
    {
        [Tooltip("The scalers that will apply to this object, if they are enabled.")]
        [EnumFlags]
        public DifficultyScaler Scalers;


        public static implicit operator DifficultyScaler(ScaledContent content)
        {
            return content ? content.Scalers : DifficultyScaler.NONE;
        }
    }
}
