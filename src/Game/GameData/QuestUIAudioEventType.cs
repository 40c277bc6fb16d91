/*
 * Lists quest UI audio event kinds numbered 0 to 3, with QuestComplete as the default, and each
 * takes display text from its Description attribute.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;

namespace Game.GameData
{
	public enum QuestUIAudioEventType
	{
		[System.ComponentModel.Description("Quest Complete")]
		QuestComplete,
		
		[System.ComponentModel.Description("Quest Failed")]
		QuestFailed,
		
		[System.ComponentModel.Description("Quest Recieved")]
		QuestRecieved,
		
		[System.ComponentModel.Description("Quest Updated")]
		QuestUpdated,
	}
}
