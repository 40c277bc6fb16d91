using UnityEngine;

namespace Game
{
	public class PartyManager : MonoBehaviour
	{
	}
}
