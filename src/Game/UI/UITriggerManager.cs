using Onyx;
using UnityEngine;

namespace Game.UI
{
	public enum UITriggerManager
	{
	}
}
