using Onyx;
using UnityEngine;

namespace Game.UI
{
	public interface ICraftingWindow
	{
	}
}
