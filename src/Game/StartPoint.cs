using UnityEngine;

namespace Game
{
	public class StartPoint : MonoBehaviour
	{
	}
}
