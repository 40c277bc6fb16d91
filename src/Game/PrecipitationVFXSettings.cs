/*
 * Declares an empty game-data structure: no fields of its own and no Parse override.
 */
using UnityEngine;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PrecipitationVFXSettings : GameDataStructure
        {
            public PrecipitationVFXSettings()
            {
            }


        }
    } //GameData
} //Game
