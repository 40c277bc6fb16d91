using UnityEngine;

namespace Game
{
	public class ConditionalToggle : MonoBehaviour
	{
	}
}
