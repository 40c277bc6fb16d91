using UnityEngine;
using Game.UI;

namespace Game
{

	/// <summary>
	/// Just a tag to differentiate the temporary UIRoot we generate on Startup from the user created
	/// UIRoots.
	/// </summary>
	public class UIRootTemporary : MonoBehaviour
	{
		// Intentionally left empty
	}
}
