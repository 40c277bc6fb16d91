using UnityEngine;

public class LevelInfo : MonoBehaviour
{
}
