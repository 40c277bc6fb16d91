/*
 * Dropdown entry that wraps a custom AI behavior with its name and description; it displays as its
 * name.
 */
namespace Game.UI
{
	public struct UICharacterBehaviorSelectDropdownData
	{
		public CustomAIBehavior Setting;
		public string Name;
		public string Desc;

		public UICharacterBehaviorSelectDropdownData(CustomAIBehavior setting, string name, string desc)
		{
			Setting = setting;
			Name = name;
			Desc = desc;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
