/*
 * Lists audio cues for stealth, pick-pocketing, lockpicking and traps, each labelled through
 * DescriptionAttribute.
 */
namespace Game.GameData
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// No member sets a value, so each takes its position counted from zero. Inserting or
	/// reordering members renumbers every later one; TrapFailed is 20.
	/// </summary>
	public enum StealthUIAudioEventType
	{
		[Description("Pick-Pocket Begin")]
		PickPocketBegin,

		[Description("Caught Pick-Pocketing")]
		CaughtPickPocketing,

		[Description("Caught Stealing")]
		CaughtStealing,

		[Description("Stealth On")]
		StealthOn,

		[Description("Stealth Off")]
		StealthOff,

		[Description("Stealth Investigated")]
		StealthInvestigated,

		[Description("Stealth Safe")]
		StealthSafe,

		[Description("Stealth Safer")]
		StealthSafer,

		[Description("Stealth Slightly Safer")]
		StealthSlightlySafer,

		[Description("Stealth Unsafe")]
		StealthUnsafe,

		[Description("Stealth Danger")]
		StealthDanger,

		[Description("Stealth Extreme Danger")]
		StealthExtremeDanger,

		[Description("Stealth Force Break")]
		StealthForceBreak,

		[Description("Lockpick Failed")]
		LockpickFailed,

		[Description("Lockpick Success")]
		LockpickSuccess,

		/// <summary>
		/// The label does not match the member name.
		/// </summary>
		[Description("Detected Hidden Object")]
		HiddenDiscovered,

		[Description("Detected Trap")]
		TrapDiscovered,

		/// <summary>
		/// Being declared late, LockpickStart is 17, apart from the other lockpick values.
		/// </summary>
		[Description("Lockpick Start")]
		LockpickStart,

		[Description("Trap Start")]
		TrapStart,

		[Description("Trap Success")]
		TrapSuccess,

		[Description("Trap Failed")]
		TrapFailed,
	}
}
