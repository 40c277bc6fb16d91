using UnityEngine;

namespace Game
{
	public class ConversationManager : MonoBehaviour
	{
	}
}
