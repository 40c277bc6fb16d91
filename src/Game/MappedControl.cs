/*
 * Every bindable input action, numbered implicitly from NONE at 0 up to COUNT at 80, which equals
 * the number of actions declared before it.
 */
namespace Game
{
	public enum MappedControl
	{
		NONE,
		SELECT,
		MULTISELECT,
		MOVE,
		INTERACT,
		ATTACK,
		ATTACK_CURSOR,
		CANCEL_ACTION,
		SELECT_ALL,
		ROTATE_FORMATION,
		STEALTH_TOGGLE,
		STEALTH_ON,
		STEALTH_OFF,
		/// <summary>
		/// The obsolete member keeps its slot so every later action keeps its number; removing it
		/// would drop every later value by one, and referring to it gives a warning pointing to
		/// REST.
		/// </summary>
		[System.Obsolete("Use REST")]
		Deprecated_CAMP,
		HIGHLIGHT_HOLD,
		HIGHLIGHT_TOGGLE,
		SLOW_TOGGLE,
		FAST_TOGGLE,
		RESTORE_SPEED,
		PAUSE,
		QUICKSAVE,
		QUICKLOAD,
		TOGGLE_HUD,
		CONV_CONTINUE,
		CLOSE_WINDOW,
		MB_CONFIRM,
		MB_CANCEL,
		NEXT_TAB,
		TOGGLE_CONSOLE,
		CHARACTER_SHEET,
		FORMATIONS,
		INVENTORY,
		JOURNAL,
		PARTY_MANAGER,
		SAVE,
		LOAD,
		STRONGHOLD,
		AREAMAP,
		EDIT_SPELLS,
		/// <summary>
		/// Kept in place for the same numbering reason, with EDIT_SPELLS as its replacement.
		/// </summary>
		[System.Obsolete("Use EDIT_SPELLS")]
		Deprecated_CHANT_EDITOR,
		OPTIONS,
		REST,
		PAN_CAMERA_LEFT,
		PAN_CAMERA_RIGHT,
		PAN_CAMERA_UP,
		PAN_CAMERA_DOWN,
		PAN_CAMERA,
		QUEUE,
		ZOOM_IN,
		ZOOM_OUT,
		NEXT_COMPANION,
		PREVIOUS_COMPANION,
		RESET_ZOOM,
		TAKE_ALL,
		NEXT_WEAPON_SET,
		FOLLOW_CAM,
		GAME_SPEED_CYCLE,
		MENU_CYCLE_LEFT,
		MENU_CYCLE_RIGHT,
		NEXT_ABILITY,
		PREVIOUS_ABILITY,
		UP_ABILITY,
		DOWN_ABILITY,
		CAST_SELECTED_ABILITY,
		UI_UP,
		UI_DOWN,
		UI_SELECT,
		MULTISELECT_NEGATIVE,
		WAIT,
		REST_OR_WAIT,
		ADVANCED_TOOLTIPS,
		WALK_TOGGLE,
		COMBAT_SPEED_UP,
		COMBAT_SPEED_DOWN,
		TOGGLE_AI,
		MOUSE_CAMERA_LOOKAHEAD,
		FOLLOW_CURSOR_MOVE,
		CRAFTING,
		TACTICAL_PASS,
		TACTICAL_WAIT,
		/// <summary>
		/// New actions go above COUNT so that it still equals the number of actions.
		/// </summary>
		COUNT
	}
}
