/*
 * An inspectable that also has a short description, for lists such as character creation.
 */
namespace Game.GameData
{
	public interface IInspectableWithShort : IInspectable
	{
		string GetShortDescription();
	}
}
