/*
 * The default key bindings, which the player's own bindings start from. The first commit holds no default
 * mapping: the keys here are chosen.
 */
using UnityEngine;

namespace Game.UI
{
	/// <summary>
	/// Every binding is made once, inside CreateDefaultMapping, when the class is first used;
	/// nothing here changes the mapping afterwards.
	/// </summary>
	public static class MappedInput
	{
		/// <summary>
		/// readonly only fixes the reference: every reader of DefaultMapping gets the same
		/// ControlMapping object, not a copy of it.
		/// </summary>
		public static readonly ControlMapping DefaultMapping = CreateDefaultMapping();

		static ControlMapping CreateDefaultMapping()
		{
			var mapping = new ControlMapping();
			// Controls are bound, not keys, so one key may serve several controls: Mouse0 serves
			// SELECT, INTERACT and ATTACK, and LeftShift serves MULTISELECT and QUEUE. Rebinding
			// one of these leaves the others on the old key.
			mapping.Bind(MappedControl.SELECT, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.INTERACT, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.MOVE, new KeyControl(KeyCode.Mouse1));
			mapping.Bind(MappedControl.ATTACK, new KeyControl(KeyCode.Mouse0));
			mapping.Bind(MappedControl.MULTISELECT, new KeyControl(KeyCode.LeftShift));
			mapping.Bind(MappedControl.QUEUE, new KeyControl(KeyCode.LeftShift));
			mapping.Bind(MappedControl.CLOSE_WINDOW, new KeyControl(KeyCode.Escape));
			// Space is bound here and again to PAUSE further down, so these two controls share a
			// key.
			mapping.Bind(MappedControl.CONV_CONTINUE, new KeyControl(KeyCode.Space));
			mapping.Bind(MappedControl.SELECT_ALL, new KeyControl(KeyCode.Backspace));
			mapping.Bind(MappedControl.STEALTH_TOGGLE, new KeyControl(KeyCode.LeftAlt));
			mapping.Bind(MappedControl.ZOOM_IN, new KeyControl(KeyCode.KeypadPlus));
			mapping.Bind(MappedControl.ZOOM_OUT, new KeyControl(KeyCode.KeypadMinus));
			mapping.Bind(MappedControl.QUICKSAVE, new KeyControl(KeyCode.F5));
			mapping.Bind(MappedControl.QUICKLOAD, new KeyControl(KeyCode.F9));
			// The HUD's action bar (UIActionBarOnClick) and the windows it opens.
			mapping.Bind(MappedControl.ATTACK_CURSOR, new KeyControl(KeyCode.A));
			// These bindings are the single-letter keys used by the action bar and the windows it
			// opens.
			mapping.Bind(MappedControl.CANCEL_ACTION, new KeyControl(KeyCode.X));
			mapping.Bind(MappedControl.FORMATIONS, new KeyControl(KeyCode.F));
			mapping.Bind(MappedControl.INVENTORY, new KeyControl(KeyCode.I));
			mapping.Bind(MappedControl.JOURNAL, new KeyControl(KeyCode.J));
			mapping.Bind(MappedControl.AREAMAP, new KeyControl(KeyCode.M));
			mapping.Bind(MappedControl.PAUSE, new KeyControl(KeyCode.Space));
			mapping.Bind(MappedControl.OPTIONS, new KeyControl(KeyCode.O));
			mapping.Bind(MappedControl.CHARACTER_SHEET, new KeyControl(KeyCode.C));
			mapping.Bind(MappedControl.RESET_ZOOM, new KeyControl(KeyCode.Home));
			mapping.Bind(MappedControl.STRONGHOLD, new KeyControl(KeyCode.H));
			// SLOW_TOGGLE and FAST_TOGGLE sit on the neighbouring S and D keys.
			mapping.Bind(MappedControl.SLOW_TOGGLE, new KeyControl(KeyCode.S));
			mapping.Bind(MappedControl.FAST_TOGGLE, new KeyControl(KeyCode.D));
			mapping.Bind(MappedControl.REST_OR_WAIT, new KeyControl(KeyCode.R));
			mapping.Bind(MappedControl.PARTY_MANAGER, new KeyControl(KeyCode.P));
			// The caller receives this one instance, which is stored in DefaultMapping.
			return mapping;
		}
	}
}
