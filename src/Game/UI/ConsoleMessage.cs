/*
 * One line of the game's console (the combat and dialogue log): its text, the longer text its
 * tooltip shows, the character it is about, which log it belongs to, its colour, what clicking it does and any data
 * its window attaches (the attack a batched message reports is in Console.BatchedAttackMessages.cs).
 */
using UnityEngine;

namespace Game.UI
{
	public partial class ConsoleMessage
	{
		public string Message;
		public string VerboseMessage;
		public GameObject Character;
		public ConsoleState State;
		public Color Color;
		public object UserData;
		/// <summary>Runs when the player clicks the line, e.g. to open the journal entry it names.</summary>
		public System.Action OnClickCallback;
		/// <summary>Game time, in seconds since start-up, when the message was added.</summary>
		public float Time;

		public ConsoleMessage(string message, GameObject character, ConsoleState state, Color color)
			: this(message, string.Empty, character, state, color)
		{
		}

		public ConsoleMessage(string message, string verboseMessage, GameObject character, ConsoleState state, Color color)
		{
			Message = message ?? string.Empty;
			VerboseMessage = string.IsNullOrEmpty(verboseMessage) ? Message : verboseMessage;
			Character = character;
			State = state;
			Color = color;
			Time = UnityEngine.Time.realtimeSinceStartup;
		}

		public override string ToString() { return Message; }
	}
}
