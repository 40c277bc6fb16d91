/*
 * Quest categories; Count equals 12, the number of categories before it.
 */
namespace Game
{
	public enum QuestType
	{
		MainQuest,
		Quest,
		Task,
		Journal,
		FactionHuana,
		FactionPirate,
		FactionVTC,
		FactionRDC,
		MainQuestLAX1,
		MainQuestLAX2,
		MainQuestLAX3,
		MainQuestLAX4,
		Count
	}
}
