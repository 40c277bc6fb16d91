using UnityEngine;

namespace Game
{
	public static partial class Scripts
	{
	}
}
