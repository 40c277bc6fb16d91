using Game.GameData;

namespace Game.UI
{
	/// <summary>
	/// A populator that spawns a prefab for each attribute.
	/// </summary>
	[ClassTooltip("Populates the child for each Attribute in the game.")]
	public class UIAttributesPopulator : UIPopulator
	{
		/// <summary>
		/// Called on Start.
		/// </summary>
		protected override void OnyxStart()
		{
			base.OnyxStart();

			var ordering = GuiStringTable.AttributeDisplayOrder;
			Populate(ordering.Length);

			for (int attributeIdx = 0; attributeIdx < ordering.Length; attributeIdx++)
			{
				var stat = ActivateClone<UICharacterSheetStatLine>(attributeIdx);

				stat.SelectedObject = CustomGameDataLookup.GetAttributeGameDataObject((AttributeType)attributeIdx);
				stat.gameObject.name = ordering.IndexOf((AttributeType)attributeIdx) + "." + stat.SelectedObject.ToString();
			}
		}
	}
}
