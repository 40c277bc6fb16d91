using UnityEngine;

namespace Game
{
	public class SceneTransition : MonoBehaviour
	{
	}
}
