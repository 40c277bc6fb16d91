/*
 * The six attributes, Resolve at zero; Count equals 6.
 */
namespace Game.GameData
{
	public enum AttributeType
	{
		Resolve,
		Might,
		Dexterity,
		Intellect,
		Constitution,
		Perception,
		Count
	}
}
