/*
 * Empty MonoBehaviour that declares no fields or behavior.
 */
using UnityEngine;

public class LevelRenderSettings : MonoBehaviour
{

}
