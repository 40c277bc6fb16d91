using UnityEngine;

namespace Game
{
	public class CameraControl : MonoBehaviour
	{
	}
}
