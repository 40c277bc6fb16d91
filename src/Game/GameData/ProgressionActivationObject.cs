/*
 * Chooses what a progression activates on: Self (0, the default) or AnimalCompanion.
 */
namespace Game.GameData
{
	public enum ProgressionActivationObject
	{
		Self,
		[System.ComponentModel.Description("Animal Companion")]
		AnimalCompanion,
	}
}
