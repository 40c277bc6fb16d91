using Onyx;
using UnityEngine;

namespace Game
{
	public enum HUDVisibleFlags
	{
	}
}
