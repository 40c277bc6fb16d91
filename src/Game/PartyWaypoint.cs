/*
 * A place a cutscene shot puts the party or walks it to; the party members stand around it.
 */
using UnityEngine;

namespace Game
{
    public class PartyWaypoint : MonoBehaviour
    {
    }
}
