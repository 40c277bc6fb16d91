/*
 * The default key bindings, which the player's own bindings start from. The first commit holds no default
 * mapping: the keys here are chosen.
 */
using UnityEngine;

namespace Game.UI
{
	public static class MappedInput
	{
		public static readonly ControlMapping DefaultMapping = CreateDefaultMapping();

		static ControlMapping CreateDefaultMapping()
		{
			var mapping = new ControlMapping();
			mapping.Bind(MappedControl.SELECT, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.INTERACT, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.MOVE, new KeyControl(KeyCode.Mouse1));
			mapping.Bind(MappedControl.ATTACK, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.MULTISELECT, new KeyControl(KeyCode.LeftShift));
			mapping.Bind(MappedControl.QUEUE, new KeyControl(KeyCode.LeftShift));
			mapping.Bind(MappedControl.CLOSE_WINDOW, new KeyControl(KeyCode.Escape));
			mapping.Bind(MappedControl.CONV_CONTINUE, new KeyControl(KeyCode.Space));
			mapping.Bind(MappedControl.SELECT_ALL, new KeyControl(KeyCode.Backspace));
			mapping.Bind(MappedControl.STEALTH_TOGGLE, new KeyControl(KeyCode.LeftAlt));
			mapping.Bind(MappedControl.ZOOM_IN, new KeyControl(KeyCode.KeypadPlus));
			mapping.Bind(MappedControl.ZOOM_OUT, new KeyControl(KeyCode.KeypadMinus));
			mapping.Bind(MappedControl.QUICKSAVE, new KeyControl(KeyCode.F5));
			mapping.Bind(MappedControl.QUICKLOAD, new KeyControl(KeyCode.F9));
			return mapping;
		}
	}
}
