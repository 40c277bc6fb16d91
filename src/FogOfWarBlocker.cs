/*
 * Unity component holding one serialized flag, BlockFogOfWar, with no behaviour of its own.
 */
using UnityEngine;

public class FogOfWarBlocker : MonoBehaviour
{
    public bool BlockFogOfWar;
}
