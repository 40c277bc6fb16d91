/*
 * Empty component with no fields or methods; its presence alone marks the object.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIOptionsSliderTag : MonoBehaviour
	{
	}
}
