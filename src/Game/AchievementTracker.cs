using UnityEngine;

namespace Game
{
	public class AchievementTracker : MonoBehaviour
	{
	}
}
