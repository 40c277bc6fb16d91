using UnityEngine;

namespace Game
{
	public class QuestManager : MonoBehaviour
	{
	}
}
